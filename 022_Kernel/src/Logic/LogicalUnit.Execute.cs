/*
 * Runs one compiled script function through reflection and turns its result into the type the
 * caller wants. The generic Execute remembers the arguments, calls the object-returning Execute,
 * then converts the result, returning default after logging any failure. The object Execute finds
 * the method under _functionName in Methods and fills in missing arguments. While the call runs,
 * it publishes this unit through CurrentExecutingUnit and the engine-name event; a failing call is
 * logged and gives back InvalidResult. The rest handles parse-line handlers, disposal and the
 * defaults restored after deserialization.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using ConfigSuite.Internationalization;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

namespace Kernel.Logic
{
    public partial class LogicalUnit : ILogicalUnit, IDisposable
    {
        public virtual T Execute<T>(object[] lst = null)
        {
            try
            {
                // Only a non-empty array replaces m_lastExecutionParams, so a call with null or an
                // empty array keeps the previous arguments.
                if (lst != null && lst.Length > 0)
                    m_lastExecutionParams = lst;

                var ret = Execute(lst);

                // For bool, the ScriptVar itself goes to Convert.ToBoolean; for any other T, its
                // ScriptVarValue is converted.
                if (ret is ScriptVar var)
                    return typeof(T) == typeof(bool)
                        ? (T)Convert.ChangeType(Convert.ToBoolean(ret), typeof(T))
                        : (T)Convert.ChangeType(var.ScriptVarValue, typeof(T));

                switch (ret)
                {
                    // Strings and DateTime values are wrapped as ScriptVar before the final
                    // conversion.
                    case string _:
                        ret = (ScriptVar)ret.ToString();
                        break;
                    case DateTime dateTime:
                        ret = (ScriptVar)dateTime;
                        break;
                }

                // A value that cannot convert to T throws here, so the catch logs it and the
                // caller receives default(T).
                return (T)Convert.ChangeType(ret, typeof(T));
            }
            catch (Exception e)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, StringTable.ExecutionFailed, e);
                return default;
            }
        }

        public static LogicalUnit CurrentExecutingUnit => _currentExecutingUnit;

        /// <summary>
        /// The early returns of null below are not logged, unlike exceptions raised by the
        /// function.
        /// </summary>
        public virtual object Execute(object[] lst = null)
        {
            ParameterInfo[] prminfos = null;
            object result = null;
            EditorReference er = null;
            object[] callerArgs = null;

            try
            {
                if (CompiledObject == null) return null;

                if (Methods == null) return null;

                if (!Methods.ContainsKey(_functionName)) return null;

                var curMI = Methods[_functionName];

                if (curMI == null)
                    return null;

                prminfos = Methods[_functionName].GetParameters();

                // Arguments are rebuilt whenever the method has parameters, or when a non-empty
                // array meets a parameterless method. Example: three parameters and lst = {5}
                // gives {5, default, default}, taking each default from GetDefaultValue. Null
                // entries are replaced by defaults too, and extra entries are dropped.
                if (prminfos.Length > 0 || (lst != null && lst.Length != prminfos.Length))
                {
                    var args = new object[prminfos.Length];

                    for (var i = 0; i < prminfos.Length; i++)
                        args[i] = lst != null && i < lst.Length && lst[i] != null
                            ? lst[i]
                            : GetDefaultValue(prminfos.ElementAt(i).ParameterType);

                    // The caller's array is kept so values written back by the call can be copied
                    // into it.
                    callerArgs = lst;
                    lst = args;
                }

                // The handler is attached only for this call, and the finally block removes it
                // even when Invoke throws.
                TagProperty.GetEngineNameEvent += GetEngineInfo;
                // The field is static, so CurrentExecutingUnit names the unit whose function is
                // running, whichever instance started it.
                _currentExecutingUnit = this;
                result = Methods[_functionName].Invoke(CompiledObject, lst);
                // Values the function gave back through its ref parameters reach the caller's array.
                if (callerArgs != null && callerArgs != lst) Array.Copy(lst, callerArgs, Math.Min(lst.Length, callerArgs.Length));
                _currentExecutingUnit = null;

                return result;
            }
            catch (Exception e) //thread safe encapsulation
            {
                // The inner exception's message is preferred because reflection wraps exceptions
                // thrown by the invoked method.
                var sourceText = SourceCode;
                er = RuntimeReference.GetEngineRuntimeReference(_engine);

                if (_ev?.Info is IRuntimeLoggerHelp rl_help)
                {
                    var parentName = rl_help.ParentName;
                    var childName = rl_help.ItemName;

                    // For a "GViewElement" child, the message names the parent and the function
                    // instead of the child.
                    if (childName == "GViewElement")
                    {
                        sourceText = string.Format(StringTable.LogicalUnit_Error_GraphicElement, parentName,
                            FunctionName,
                            e.InnerException != null ? e.InnerException.Message : e.Message);
                    }
                    else
                    {
                        sourceText =
                            string.Format(
                                StringTable.LogicalUnit_Error_Graphics, parentName, childName,
                                e.InnerException != null ? e.InnerException.Message : e.Message);
                    }

                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error,
                        new MessageData(sourceText, CompiledObject.GetType().Name, e, er));
                }
                else
                {
                    sourceText = string.Format(StringTable.LogicalUnit_Error, _functionName,
                        e.InnerException != null ? e.InnerException.Message : e.Message);

                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error,
                        new MessageData(sourceText, CompiledObject != null ? CompiledObject.GetType().Name : "", e,
                            er));
                }

                // Callers see InvalidResult rather than an exception.
                result = InvalidResult;
            }
            finally
            {
                TagProperty.GetEngineNameEvent -= GetEngineInfo;
            }

            return result;
        }

        /// <summary>
        /// The EngineInfo is built once and cached, so its Info keeps the function name from that
        /// moment even if FunctionName changes later.
        /// </summary>
        private EngineInfo GetEngineInfo()
        {
            if (_engineInfo == null)
                _engineInfo = new EngineInfo(_engine)
                {
                    Info = _functionName
                };

            return _engineInfo;
        }

        public string DefaultCode => GetFunctionFromCode(string.Empty, false);

        public virtual string Id
        {
            get => _id;
            // Setting Id also rewrites the function name, so Id "42" gives "Func____42"; a later
            // FunctionName set overrides it.
            set
            {
                _id = value;
                _functionName = $"Func____{_id}";
            }
        }

        public virtual string FunctionName
        {
            get => _functionName;
            set => _functionName = value;
        }

        public event ParseLineHandler ParseLineEvent
        {
            add => m_postParseLine += value;
            remove => m_postParseLine -= value;
        }

        /// <summary>
        /// Any handler with the same method is removed first, so registering a handler twice leaves
        /// only one subscription.
        /// </summary>
        public void RegisterOnParseLineEvent(ParseLineHandler handler)
        {
            if (m_postParseLine != null)
            {
                UnregisterOnParseLineEvent(handler);
                ParseLineEvent += handler;
            }
            else
                ParseLineEvent += handler;
        }

        public void UnregisterOnParseLineEvent(ParseLineHandler handler)
        {
            if (m_postParseLine != null)
            {
                // Handlers are matched by method only, not target, so the same method bound to
                // different instances is removed as well.
                var delList = m_postParseLine.GetInvocationList();

                foreach (var deleg in delList)
                    if (deleg.Method == handler.Method)
                        ParseLineEvent -= (ParseLineHandler)deleg;
            }
        }

        /// <summary>
        /// Dropping the cached parsed code forces it to be produced again on next use.
        /// </summary>
        public void resetParsedCode()
        {
            _parsedCode = null;
        }

        public Dictionary<string, string> ScreenTagsDic
        {
            get => m_vectorTagContext;
            set => m_vectorTagContext = value;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed references are cleared only on an explicit Dispose, and _disposed makes later
        /// calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;
            if (disposing)
            {
                _id = null;
                _functionName = null;
                _code = null;
                _retType = null;
                _compiledObject = null;
                _parsedCode = null;
                _errorMessage = null;
                _funcParams = null;
            }

            _disposed = true;
        }


        /// <summary>
        /// After deserialization, fields missing from the stream are null, so the lists are
        /// recreated, SourceCode becomes empty and the return type falls back to "void".
        /// </summary>
        [OnDeserialized]
        public void Deserialized(StreamingContext context)
        {
            if (_eventTags == null) _eventTags = new List<string>();

            if (_screenTags == null) _screenTags = new List<string>();

            if (_screenTagsPropCall == null) _screenTagsPropCall = new List<string>();

            if (SourceCode == null)
            {
                SourceCode = "";
            }

            if (string.IsNullOrEmpty(_retType))
                _retType = "void";

            // The flag is only ever set here, never cleared.
            if (HasTagExpression)
                m_bAddressesITag = true;
        }
    }
}
