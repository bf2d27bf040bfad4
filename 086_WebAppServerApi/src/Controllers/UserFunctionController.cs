/*
 * Runs a named static method from a function library assembly for an HTTP caller and returns the
 * outcome as JSON. The request names a class under the SmartView namespace, a method on that class
 * and a list of string arguments. The action loads the library and finds the method by reflection.
 * It then converts each string into the method's declared parameter type, invokes the method and
 * records the return value. Any exception on that path is caught and its message is reported
 * instead, so the caller gets a returnValue entry, an exception entry or an empty object.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Kernel.Helpers;
using ServiceCommonTypes;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using WebAppServerApi.Helpers;

namespace WebAppServerApi.Controllers;

/// <summary>
/// The route template takes the class name without its Controller suffix, so the action below
/// answers POST requests at UserFunction/executeUserFunction, with the model bound from the JSON
/// body.
/// </summary>
[Route("[controller]")]
[ApiController]
public class UserFunctionController : ControllerBase
{
    /// <summary>
    /// Function executor
    /// </summary>
    /// <param name="model"></param>
    /// <returns>json-sirialized results</returns>
    [HttpPost("executeUserFunction")]
    public object ExecuteUserFunction([FromBody] UserFunctionModel model)
    {
        // Holds at most one entry, returnValue or exception; it stays empty when the class or
        // method is not found, which serializes to {}.
        var resultDictionary = new Dictionary<string, object>();
        try
        {
            // The library is loaded on every request from the configured folder; a missing file
            // throws, and the catch turns that into an exception entry.
            Assembly a = System.Reflection.Assembly.LoadFile(Paths.FunctionLibraryPath + "SmartView.CustomLogic.UserFunction.dll");
            if (a == null)
                return null;

            // Scratch buffer reused by every array case below to hold the comma-split pieces of
            // one argument.
            var i = new string[] { };

            // Class lookup is by full name, so libName "Math" resolves to SmartView.Math; an
            // unknown name gives null and skips straight to the empty result.
            Type useFunctionsClassType = a.GetType("SmartView." + model.libName)!;
            if (useFunctionsClassType != null)
            {
                // Lookup is by name alone; if the class has several public overloads with that
                // name, reflection throws an ambiguity exception that ends up in the exception
                // entry.
                MethodInfo userFunction = useFunctionsClassType.GetMethod(model.functionName)!;

                if (userFunction != null)
                {
                    var parametersList = new object[model.parameters.Length];
                    var parametersInfo = userFunction.GetParameters();
                    if (parametersInfo != null)
                    {
                        // The argument count must match exactly; a mismatch returns null rather
                        // than a JSON string.
                        if (parametersInfo.Length != model.parameters.Length)
                            return null;

                        for (int j = 0; j < parametersInfo.Length; j++)
                        {
                            DateTime tempDate = new DateTime();
                            // Dispatch is on the short type name, so a by-reference string
                            // parameter appears as String& and is handled like a plain string.
                            string parameterTypeName = parametersInfo[j].ParameterType.Name;

                            int? intVal;
                            double? doubleVal;
                            switch (parameterTypeName)
                            {
                                case "UInt32":
                                case "Int32":
                                case "Int64":
                                case "UInt64":
                                case "UInt16":
                                case "Int16":
                                case "Int":
                                    // Integer targets go through int first: if ConvertToInt yields
                                    // 42 for an Int16 parameter, ChangeType produces a short 42,
                                    // and a value beyond the target's range makes ChangeType throw
                                    // an overflow exception. When the conversion yields null the
                                    // slot stays null, and Invoke passes the type's default value
                                    // for it.
                                    intVal = Converters.ConvertToInt(model.parameters[j]);
                                    if (intVal != null)
                                        parametersList[j] = Convert.ChangeType((int)intVal, parametersInfo[j].ParameterType);
                                    break;
                                case "Boolean":
                                    bool tempBool;

                                    // A flag that does not parse leaves the slot null rather than
                                    // failing the call.
                                    if (bool.TryParse(model.parameters[j], out tempBool))
                                        parametersList[j] = tempBool;
                                    break;
                                case "Boolean[]":
                                    // Array arguments are comma-separated lists parsed element by
                                    // element, so "true,false" becomes a two-element bool array;
                                    // any element that fails to parse throws and aborts the whole
                                    // call.
                                    i = model.parameters[j].Split(',');
                                    parametersList[j] = Array.ConvertAll(i, bool.Parse);
                                    break;
                                case "String&":
                                case "String":
                                    parametersList[j] = model.parameters[j];
                                    break;

                                case "Double":
                                case "Single":
                                    doubleVal = Converters.ConvertToDouble(model.parameters[j]);
                                    if (doubleVal != null)
                                        parametersList[j] = Convert.ChangeType((double)doubleVal, parametersInfo[j].ParameterType);

                                    break;
                                case "Double[]":
                                    i = model.parameters[j].Split(',');
                                    parametersList[j] = Array.ConvertAll(i, double.Parse);
                                    break;
                                case "Single[]":
                                    i = model.parameters[j].Split(',');
                                    parametersList[j] = Array.ConvertAll(i, float.Parse);
                                    break;
                                case "DateTime":
                                    tempDate = new DateTime();
                                    // Parsed with the current culture; on failure the slot stays
                                    // null, as with the scalar cases above.
                                    if (DateTime.TryParse(model.parameters[j], out tempDate))
                                        parametersList[j] = tempDate;
                                    break;
                                case "DateTime[]":
                                    i = model.parameters[j].Split(',');
                                    parametersList[j] = Array.ConvertAll(i, DateTime.Parse);
                                    break;
                                case "Object[]":
                                    i = model.parameters[j].Split(',');
                                    var objects = new object[i.Length];
                                    for (int k = 0; k < i.Length; k++)
                                    {
                                        // Each item takes the first type that parses, in the order
                                        // int, float, bool, string: "5,2.5,true,x" yields 5, 2.5f,
                                        // true and "x".
                                        string item = i[k];
                                        if (int.TryParse(item, out int itemInt))
                                            objects[k] = itemInt;
                                        else if (float.TryParse(item, out float itemFloat))
                                            objects[k] = itemFloat;
                                        else if (bool.TryParse(item, out bool itemBool))
                                            objects[k] = itemBool;
                                        else
                                            objects[k] = item;
                                    }
                                    parametersList[j] = objects;
                                    break;
                                case "Int32[]":
                                    i = model.parameters[j].Split(',');
                                    parametersList[j] = Array.ConvertAll(i, int.Parse);
                                    break;
                                case "Int64[]":
                                    i = model.parameters[j].Split(',');
                                    parametersList[j] = Array.ConvertAll(i, long.Parse);
                                    break;
                                case "Int[]":
                                    i = model.parameters[j].Split(',');
                                    parametersList[j] = Array.ConvertAll(i, int.Parse);
                                    break;
                                case "UInt32[]":
                                    i = model.parameters[j].Split(',');
                                    parametersList[j] = Array.ConvertAll(i, uint.Parse);
                                    break;
                                case "UInt64[]":
                                    i = model.parameters[j].Split(',');
                                    parametersList[j] = Array.ConvertAll(i, ulong.Parse);
                                    break;
                                case "UInt16[]":
                                    i = model.parameters[j].Split(',');
                                    parametersList[j] = Array.ConvertAll(i, ushort.Parse);
                                    break;
                                case "Int16[]":
                                    i = model.parameters[j].Split(',');
                                    parametersList[j] = Array.ConvertAll(i, short.Parse);
                                    break;
                                default:
                                    var str = model.parameters[j];
                                    // A null base type means the parameter is declared as object
                                    // or as an interface; there a bracketed value such as "[a,b]"
                                    // is passed as the string array {"a","b"}, and anything else
                                    // is passed as the raw string.
                                    if (parametersInfo[j].ParameterType.BaseType == null)
                                    {
                                        if (str.StartsWith('[') && str.EndsWith(']'))
                                        {
                                            str = str.Substring(1, str.Length - 2);
                                            parametersList[j] = str.Split(',');
                                        }
                                        else
                                        {
                                            parametersList[j] = str;
                                        }
                                    }
                                    else if (parametersInfo[j].ParameterType.BaseType.Name == "Array")
                                    {
                                        // Any other array type receives a plain string array of
                                        // comma-split pieces; Invoke accepts it only where a
                                        // string array fits the parameter, and otherwise its
                                        // argument exception is reported.
                                        string[] iss = str.Split(',');
                                        parametersList[j] = iss;
                                    }
                                    else
                                        parametersList[j] = str;
                                    break;
                            }
                        }

                        // A null target means only static methods can run, because Invoke throws
                        // for an instance method.
                        resultDictionary["returnValue"] = userFunction.Invoke(null, parametersList);
                    }
                }
            }
        }
        catch (Exception exception)
        {
            // Invoke wraps an exception thrown inside the called function, so the inner message is
            // preferred in order to report the function's own error.
            resultDictionary["exception"] = exception.InnerException?.Message ?? exception.Message;
        }
        // The dictionary is serialized here, so the action hands back JSON text as a string value.
        return JsonConvert.SerializeObject(resultDictionary);
    }
}
