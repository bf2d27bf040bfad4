/*
 * Holds one function's name, C# body, return type and tag flag, and turns them either into a C#
 * method through string templates or into JavaScript through a chain of text rewrites. The
 * constructor rewrites "ILogicalUnit" to "object" in the name and body. GetCsMethod picks one of
 * two templates depending on whether the name ends with a closing parenthesis. ThreatJsCode works
 * on the code passed to it, not on the stored body, and runs it through a fixed order of
 * declaration, date, file, network, list, operator and foreach treatments, several of them gated
 * by substring checks, before logging calls it cannot convert. The Get…Replacements methods build
 * fresh search-and-replace tables of literal strings on every call.
 */
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WPFHelpers.Compilers
{
    /// <summary>
    /// To transform C# code to Javascript code.
    /// </summary>
    public partial class CsToJsObject : IDisposable
    {
        /// <summary>
        /// Name after the constructor's "ILogicalUnit" rewrite. It becomes the {1} argument of both
        /// C# templates, and its last character alone decides which template GetCsMethod uses.
        /// </summary>
        private string functionLabel = "";

        /// <summary>
        /// The Run-time Learning visual book webAutomate funtion name.
        /// </summary>
        public string FunctionName => functionLabel;

        /// <summary>
        /// Body text used as the {2} template argument. ThreatJsCode does not read it and converts
        /// only the code handed to it as a parameter.
        /// </summary>
        private string csCodeText = "";

        /// <summary>
        /// The Run-time Learning visual book webAutomate funtion C# code.
        /// </summary>
        public string CsCode
        {
            get { return csCodeText; }
            set { csCodeText = value; }
        }

        private string jsCodeText = "";

        /// <summary>
        /// The Run-time Learning visual book webAutomate funtion JavaScript code.
        /// </summary>
        public string JsCode
        {
            get => jsCodeText;
            set => jsCodeText = value;
        }

        /// <summary>
        /// False unless the constructor is given true; the parameterless constructor leaves it
        /// false.
        /// </summary>
        private bool canAssignTag = false;

        /// <summary>
        /// Is the Run-time Learning visual book webAutomate funtion JavaScript code has to assing the returned value to a tag?
        /// </summary>
        public bool CanAssingValueToTag
        {
            get => canAssignTag;
            set => canAssignTag = value;
        }

        /// <summary>
        /// Return type placed as the {0} argument of the C# template. The parameterized constructor
        /// defaults it to "void", while the parameterless one leaves it empty.
        /// </summary>
        private string methodKind = "";

        /// <summary>
        /// The Run-time Learning visual book webAutomate funtion return data type.
        /// </summary>
        public string MethodType
        {
            get { return methodKind; }
            set { methodKind = value; }
        }

        private bool isDisposed;

        /// <summary>
        /// The Run-time Learning visual book webAutomate funtion object constructor.
        /// </summary>
        public CsToJsObject()
        {
            // The text fields start as empty strings rather than null, so a default-constructed
            // object can reach GetCsMethod and its EndsWith call without a null check.
            this.functionLabel = "";
            this.csCodeText = "";
            this.jsCodeText = "";
            this.methodKind = "";
        }

        /// <summary>
        /// he Run-time Learning visual book webAutomate funtion object constructor.
        /// </summary>
        /// <param name="functionName">The Run-time Learning visual book webAutomate funtion name.</param>
        /// <param name="csCode">The Run-time Learning visual book webAutomate funtion C# code.</param>
        /// <param name="methodType">The Run-time Learning visual book webAutomate funtion return data type.</param>
        public CsToJsObject(string functionName, string csCode, bool canAssingValueToTag = false, string methodType = "void")
        {
            // These resets are overwritten just below. The name and code arguments must not be
            // null, because Replace is called on them directly and would throw
            // NullReferenceException.
            this.functionLabel = "";
            this.csCodeText = "";
            this.jsCodeText = "";
            this.methodKind = "";

            // Every ordinal occurrence of "ILogicalUnit" becomes "object", including inside longer
            // identifiers. For example, "Run(ILogicalUnit u)" becomes "Run(object u)" and
            // "ILogicalUnitList" becomes "objectList".
            this.functionLabel = functionName.Replace("ILogicalUnit", "object");
            this.csCodeText = csCode.Replace("ILogicalUnit", "object");
            this.canAssignTag = canAssingValueToTag;
            // methodType is stored as given, so an "ILogicalUnit" return type is not rewritten the
            // way the name and body are.
            this.methodKind = methodType;
        }

        /// <summary>
        /// To obtain the assemblable C# Code of Run-time Learning visual book webAutomate funtion 
        /// </summary>
        /// <returns>The Run-time Learning visual book webAutomate funtion assemblable C# Code.</returns>
        public string GetCsMethod()
        {
            // A name such as "Init(object u)" already carries its parameter list and goes to
            // template 2, while a bare "Init" goes to template 1. Only the final character is
            // tested, so "Init(" without a closing parenthesis also goes to template 1. Both
            // templates receive the return type, name and body as {0}, {1} and {2}.
            if (this.functionLabel.EndsWith(")"))
            {
                return string.Format(CsToJs.csModuleMethosTemplate2, this.methodKind, this.functionLabel, this.csCodeText);
            }
            else
            {
                return string.Format(CsToJs.csModuleMethosTemplate1, this.methodKind, this.functionLabel, this.csCodeText);
            }
        }

        /// <summary>
        /// To obtain the assemblable JavaScript Code of Run-time Learning visual book webAutomate funtion 
        /// </summary>
        /// <returns>The Run-time Learning visual book webAutomate funtion assemblable JavaScript Code.</returns>
        public string ThreatJsCode(string code, Dictionary<string, string> TemplateChildrenWebNames = null, string functionName = "")
        {
            // These two treatments run on every input before any check. Every later Contains test
            // is therefore made on text they have already rewritten, not on the original C#.
            code = JSCodeDeclaringTreatment(code);
            code = JSCodeDateTreatment(code);

            // The guard omits the "(", but ReplaceTimeSpanFromSeconds only rewrites the form
            // followed by "(". So text like "System.TimeSpan.FromSeconds)" passes this guard and
            // comes back unchanged.
            if (code.Contains("System.TimeSpan.FromSeconds"))
            {
                code = ReplaceTimeSpanFromSeconds(code);
            }

            // Either casing triggers the call, so both C# "ToString" and already lowercase
            // "toString" text are handed to ConvertToStringCalls.
            if (code.Contains("toString") == true || code.Contains("ToString") == true)
            {
                code = ConvertToStringCalls(code);
            }

            // This is a plain substring test, so any identifier containing "File." or
            // "Directory.", such as "SVFile.", also sends the code through the file-system
            // treatment.
            if ((code.Contains("File.") == true) || (code.Contains("Directory.") == true))
            {
                code = JSCodeSystemIOTreatment(code);
            }

            // Only the "System.Net." prefix triggers the network pass. The SVDBConnection rename
            // is unconditional on the name and also hits longer identifiers that contain it.
            if (code.Contains("System.Net.")) code = JSCodeSystemNetTreatment(code);
            if (code.Contains("SVDBConnection")) code = code.Replace("SVDBConnection", "SVDatabase");

            // The date ToString treatment needs both a date construction or FormatDate call and a
            // lowercase "toString". Both are tested on text already processed by every step above,
            // including ConvertToStringCalls.
            if (code.Contains("new Date") == true || code.Contains("FormatDate") == true )
            {
                if (code.Contains("toString") == true)
                {
                    code = JSCodeDateToStringTreatment(code);
                }
            }

            // These are plain text swaps, so whatever arguments follow, such as a format provider,
            // are carried into the JavaScript call unchanged.
            if (code.Contains("System.Decimal.Parse")) code = code.Replace("System.Decimal.Parse", "parseFloat");
            if (code.Contains("System.Boolean.Parse")) code = code.Replace("System.Boolean.Parse", "ParseBoolean");

            // From here on, the dialog-result, list, operator, foreach and declaration treatments
            // run on every input in this order, each taking the previous result. The operator
            // treatment alone receives the child-name map, which is null when the caller omits it.
            code = JSCodeDialogResultTreatment(code);

            code = JSCodeListTreatment(code);
            code = JSCodeOperatorsTreatment(code, TemplateChildrenWebNames, false); ;
            code = JSCodeForeachTreatment(code);
            code = JSCodeDeclaringTreatment(code);

            // Cela retire en cas d'utilisation de var index et non si la variable est index occurence
            if (code.Contains("var index ") || code.Contains("var index=") || code.Contains("var index,") || code.Contains("var index;"))
            {                
                // The four checks require "var index" to be followed by a space, "=", "," or ";".
                // A declaration such as "var indexCount" therefore does not trigger this call.
                code = RemoveSpecificStringFromCode("indexMTV", code, "index");
            }

            // Detection only logs. The returned code is the same whether or not an unsupported
            // call is found, so conversion is never stopped here.
            DetectFunctionNotSupported(code, functionName);

            return code;
        }

        /// <summary>
        /// If some Functions are actually not supported then log a error message...
        /// </summary>
        private void DetectFunctionNotSupported(string code, string functionName)
        {
            // Only DorvaRex.BrowseItem is checked here; the message is formatted with that call
            // name and logged at Error severity.
            if (code.Contains("DorvaRex.BrowseItem("))
            {
                // The function name goes in as the second MessageData argument, so the log entry
                // identifies the function whose code contained the call.
                MessageData MessageData = new MessageData(String.Format(ConfigSuite.Internationalization.StringTable.WebFunction_NotSupported, "DorvaRex.BrowseItem()"), functionName);
                Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, MessageData);
            }
        }

        #region Help methods

        /// <summary>
        /// Returns a new table on each call. The IsLeapYear value is a nested conditional over the
        /// [P] positions: for a value v there, v=8 gives true, v=100 gives false (divisible by 100
        /// but not by 400), and v=400 gives true.
        /// </summary>
        private Dictionary<string, string> GetDateReplacements()
        {
            // Keys are literal text, not patterns. Where one key contains another, the longer is
            // listed first: ".DayOfWeek" before ".Day", "DateTime.get_Now();" before
            // "DateTime.get_Now()", and "new DateTime()." before "new DateTime()", "new DateTime("
            // and "new DateTime". The namespaced "System.Convert.ToDateTime(" maps to
            // ParseDateExact, while the shorter "Convert.ToDateTime(" and "ToDateTime(" keys map
            // to FormatDate. Doubled braces in the interpolated "new DateTime()." value produce a
            // literal "{0}". DateTimePickerFormat entries first strip the namespace, then turn
            // each member into an integer literal.
            Dictionary<string, string> dateStructures = new Dictionary<string, string>()
            {
                { "$$DateTime",                                    "" },
                { ".ctor",                                         "" },
                { "System.DateTime",                               "DateTime" },
                { "System.Convert.ToDate(",                        "FormatDate(" },
                { "System.Convert.ToDateTime(",                    "ParseDateExact(" },
                { "System.Convert.ToDateTime$",                    "ParseDateExact$" },
                { "Convert.ToDate(",                               "FormatDate(" },
                { "Convert.ToDateTime(",                           "FormatDate(" },
                { "ToDate(",                                       "FormatDate(" },
                { "ToDateTime(",                                   "FormatDate(" },
                { "DateTime.get_Now();",                           $"ReformatDate(new Date(), \"\");" },
                { "DateTime.Now;",                                 $"ReformatDate(new Date(), \"\");" },
                { " = DateTime.get_Now().",                        $" = (ReformatDate(new Date(), \"\"))." },
                { " = DateTime.Now.",                              $" = (ReformatDate(new Date(), \"\"))." },
                { "DateTime.get_Now()",                            $"(ReformatDate(new Date(), \"\"))" },
                { "DateTime.get_MaxValue",                         "3155378975999999999" },
                { "DateTime.MaxValue",                             "3155378975999999999" },
                { "DateTime.get_MinValue",                         "0" },
                { "DateTime.MinValue",                             "0" },
                { "new DateTime().",                               $"ReformatDate(new Date(), \"\"); {{0}} = {{0}}." },
                { "new DateTime()",                                "ReformatDate(new Date(), \"\")" },
                { "new DateTime(",                                 $"ReformatDate(new Date([M][F)]" },
                { "Date.Date_formatFR",                            "ReformatDate_FR" },
                { ".Date",                                         $"[R]new Date(ThreatVarToJSDate(([TDV]))).getDate() + \"/\" + (new Date(ThreatVarToJSDate(([TDV]))).getMonth() + 1) + \"/\" + new Date(ThreatVarToJSDate(([TDV]))).getFullYear() + \" 12:00:00 AM\"" },
                { ".DayOfWeek",                                    $"[R]new Date(ThreatVarToJSDate(([TDV]))).getDay()" },
                { ".Day",                                          $"[R]new Date(ThreatVarToJSDate(([TDV]))).getDate()" },
                { ".Hour",                                         $"[R]new Date(ThreatVarToJSDate(([TDV]))).getHours()" },
                { ".Millisecond",                                  $"[R]new Date(ThreatVarToJSDate(([TDV]))).getMilliseconds()" },
                { ".Minute",                                       $"[R]new Date(ThreatVarToJSDate(([TDV]))).getMinutes()" },
                { ".Month",                                        $"[R](new Date(ThreatVarToJSDate(([TDV]))).getMonth() + 1)" },
                { ".Second",                                       $"[R]new Date(ThreatVarToJSDate(([TDV]))).getSeconds()" },
                { ".Year",                                         $"[R]new Date(ThreatVarToJSDate(([TDV]))).getFullYear()" },
                { ".get_Date()",                                   $"[R]new Date(ThreatVarToJSDate(([TDV]))).getDate() + \"/\" + (new Date(ThreatVarToJSDate(([TDV]))).getMonth() + 1) + \"/\" + new Date(ThreatVarToJSDate(([TDV]))).getFullYear() + \" 12:00:00 AM\"" },
                { ".get_Day()",                                     $"[R]new Date(ThreatVarToJSDate(([TDV]))).getDate()" },
                { ".get_DayOfWeek()",                               $"[R]new Date(ThreatVarToJSDate(([TDV]))).getDay()" },
                { ".get_Hour()",                                    $"[R]new Date(ThreatVarToJSDate(([TDV]))).getHours()" },
                { ".get_Millisecond()",                             $"[R]new Date(ThreatVarToJSDate(([TDV]))).getMilliseconds()"},
                { ".get_Minute()",                                  $"[R]new Date(ThreatVarToJSDate(([TDV]))).getMinutes()" },
                { ".get_Month()",                                   $"[R](new Date(ThreatVarToJSDate(([TDV]))).getMonth() + 1)" },
                { ".get_Second()",                                  $"[R]new Date(ThreatVarToJSDate(([TDV]))).getSeconds()" },
                { ".get_Year()",                                    $"[R]new Date(ThreatVarToJSDate(([TDV]))).getFullYear()" },
                { ".get_TimeOfDay()",                               $"[R](new Date(ThreatVarToJSDate(([TDV]))).getHours() + \":\" + new Date(ThreatVarToJSDate(([TDV]))).getMinutes() + \":\" + new Date(ThreatVarToJSDate(([TDV]))).getSeconds() + \":\" + new Date(ThreatVarToJSDate(([TDV]))).getMilliseconds())" },
                { ".TimeOfDay",                                     $"[R](new Date(ThreatVarToJSDate(([TDV]))).getHours() + \":\" + new Date(ThreatVarToJSDate(([TDV]))).getMinutes() + \":\" + new Date(ThreatVarToJSDate(([TDV]))).getSeconds() + \":\" + new Date(ThreatVarToJSDate(([TDV]))).getMilliseconds())" },
                { ".AddDays(",                                      $"[R]DateTime_AddDays([TDV], " },
                { ".AddHours(",                                     $"[R]DateTime_AddHours([TDV], " },
                { ".AddMilliseconds(",                              $"[R]DateTime_AddMilliseconds([TDV], "},
                { ".AddMinutes(",                                   $"[R]DateTime_AddMinutes([TDV], "},
                { ".AddMonths(",                                    $"[R]DateTime_AddMonths([TDV], " },
                { ".AddSeconds(",                                   $"[R]DateTime_AddSeconds([TDV], " },
                { ".AddYears(",                                     $"[R]DateTime_AddYears([TDV], "},
                { ".Equals",                                        " == " },
                { "DateTime.IsLeapYear(",                           $"([P] % 4 == 0 ? ([P] % 100 != 0 ? true : ([P] % 400 == 0 ? true : false)) : false)[R)]" },
                { "DateTime.ParseExact$$",                          $"ParseDateExact$$" },
                { "DateTime.Parse",                                 $"Date.parse[F]" },
                { "System.Windows.Forms.DateTimePickerFormat",      $"DateTimePickerFormat" },
                { "DateTimePickerFormat.Long",                      $"1" },
                { "DateTimePickerFormat.Short",                     $"2" },
                { "DateTimePickerFormat.Time",                      $"4" },
                { "DateTimePickerFormat.Custom",                    $"8" },                
                { "new DateTime",                                   "FormatDate" },
                { "DateTime(",                                      "FormatDate(" }
            };

            // JavaScript getMonth() counts months from zero, which is why the .Month,
            // .get_Month(), .Date and .get_Date() values add 1 to it. getDay() needs no offset
            // because it starts at 0 for Sunday, as DayOfWeek does.
            return dateStructures;
        }

        /// <summary>
        /// Returns a new table on each call. Each UI property assignment such as ".Text = " appears
        /// in four spacing variants ahead of the bare ".Text" key. Applied top to bottom, an
        /// assignment therefore becomes ".set_Text(" before the remaining reads become
        /// ".get_Text()".
        /// </summary>
        private Dictionary<string, string> GetGeneralReplacements()
        {
            // "SVString.Remove(" and "SVString.Insert(" are first masked as
            // "{.REMOVEISAMETHODOFARRAYS}" and "{.INSERTISAMETHODOFARRAYS}", since the doubled
            // braces in those interpolated values leave single braces that match the plain restore
            // keys. Then "SVDatabase." and "SVString." become "SVDatabaseDOT" and "SVStringDOT".
            // While masked, these names contain no ".Remove(", ".Insert(", ".Count" or
            // ".Contains(", so the list rewrites between mask and restore cannot alter them. The
            // four entries after ".get_Item(" put them back, and "SVDatabase.Select" is listed
            // after that restore so it still matches. The ".Remove(" value also holds a literal
            // "{0}".
            Dictionary<string, string> listStructures = new Dictionary<string, string>()
            {
                { "SVString.Remove(", $"{{.REMOVEISAMETHODOFARRAYS}}" },
                { "SVString.Insert(", $"{{.INSERTISAMETHODOFARRAYS}}" },
                
                { "SVDatabase.", "SVDatabaseDOT" },
                { "SVString.", "SVStringDOT" },
                
                { "$$Object",                                                "" },
                { "$$Double",                                                "" },
                { "$$String",                                                "" },
                { "$$Single",                                                "" },
                { "$$Int32",                                                 "" },
                { ".ctor",                                                   "" },
                { "new List<",                                               "[][R)]" },
                { "new List <",                                              "[][R)]" },
                { "new JSList(), ",                                          "(" },
                { "new JSList(",                                             "[][R)]" },
                { "new System.Collections.Generic.List(",                    "[][R)]" },
                { "new System.Collections.Generic.List<",                    "[][R)]" },
                { "new System.Collections.Generic.List$1(",                  "[][R)]" },
                { "System.Collections.Generic.List<",                        "var[R>]" },
                { "List<",                                                   "var[R>]" },
                { "List <",                                                  "var[R>]" },
                { "new System.Collections.Generic.Dictionary<",              "new JSDictionary()[R)]" },
                { "new System.Collections.Generic.Dictionary$2(",            "new JSDictionary()[R)]" },
                { "new Dictionary<",                                         "new JSDictionary()[R)]" },
                { "System.Collections.Generic.Dictionary<",                 "var[R>]" },
                { "Dictionary<",                                             "var[R>]" },
                
                { "System.Linq.Enumerable.Count$1$$IEnumerable$1",      $"[PI0][P1].length[R)][F]" },
                { ".Count()",                                           ".length" },
                { ".Count",                                             ".length" },
                { ".get_Count()",                                       ".length" },
                { ".Add(",                                              ".push(" },
                { ".AddRange(",                                         ".push(..." },
                { ".Clear(",                                            ".splice(0" },
                { ".Contains(",                                         ".includes(" },
                { ".ForEach(",                                          ".forEach(" },
                { ".GetRange(",                                         ".slice(" },
                { ".IndexOf(",                                          ".indexOf(" },
                { ".Insert(",                                           ".splice([P0], 0, [P1][R)]" },
                { ".LastIndexOf(",                                      ".lastIndexOf(" },
                { ".Remove(",                                           $" = {{0}}.filter(item => item !== [P0][R)]" },
                { ".RemoveAll(",                                        ".splice(0" },
                { ".RemoveAt(",                                         ".splice([P0], 1[R)]" },
                { ".Reverse(",                                          ".reverse(" },
                { ".Sort(",                                             ".sort(" },
                { ".ToArray(",                                          $"[R)]" },
                { ".get_Item(",                                         $"[[P)0]][R)]" },

                { "SVDatabaseDOT",                                      "SVDatabase." },
                { "SVStringDOT",                                        "SVString." },
                { "{.INSERTISAMETHODOFARRAYS}",                         "SVString.Insert(" },
                { "{.REMOVEISAMETHODOFARRAYS}",                         "SVString.Remove(" },
               
                { "new TimeSpan(",                                      "moment.duration(" },
                { "new System.TimeSpan(",                               "moment.duration(" },
                { "TimeSpan ",                                          "var " },
                { "System.TimeSpan.op_Addition(",                       $"new TimeSpan([P0]._millis + [P1]._millis)[R)+]" },
                { "System.TimeSpan.op_Subtraction(",                    $"new TimeSpan([P0]._millis - [P1]._millis)[R)+]" },
                { "Date.op_Subtraction(",                               $"new TimeSpan([P0] - [P1])[R)+]" },
                { "DateTime.op_Subtraction(",                           $"new TimeSpan(new Date([P0]) - new Date([P1]))[R)+]" },
                { "DateTime.op_Subtraction$",                           $"new TimeSpan(new Date([P0]) - new Date([P1]))[R)+]$" },

                { "new System.Windows.",                                "\"\"[R)]" },
                { "System.Windows.",                                    "var [R ]" },

                { "SVString.Format(",                                   "String.prototype.format(" },
                { "System.String.Format(",                             "String.prototype.format(" },
                { "String.Format(",                                     "String.prototype.format(" },
                { "System.String.Width(",                               "String.prototype.width(" },
                { "String.Width(",                                      "String.prototype.width(" },
                { "System.String.IsNullOrEmpty(",                       "isNullOrEmpty(" },
                { "System.String.IsNullOrWhiteSpace(",                  "isNullOrWhiteSpace(" },

                { "System.Globalization.CultureInfo.get_CurrentCulture().get_NumberFormat().get_NumberDecimalSeparator()",      $"System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator" },
                { "System.Globalization.CultureInfo.get_CurrentCulture().get_Name()",                                           $"System.Globalization.CultureInfo.CurrentCulture.Name" },
                { "System.Globalization.CultureInfo.get_CurrentCulture()",                                                      $"System.Globalization.CultureInfo.CurrentCulture.Name" },

                { "System.Globalization.CultureInfo.get_InvariantCulture().get_NumberFormat().get_NumberDecimalSeparator()",    $"System.Globalization.CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator" },
                { "System.Globalization.CultureInfo.get_InvariantCulture().get_Name()",                                         $"System.Globalization.CultureInfo.InvariantCulture.Name" },
                { "System.Globalization.CultureInfo.get_InvariantCulture()",                                                    $"System.Globalization.CultureInfo.InvariantCulture.Name" },

                {"System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator",                         $"\"{System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator}\"" },
                {"System.Globalization.CultureInfo.CurrentCulture.Name",                                                        $"\"{System.Globalization.CultureInfo.CurrentCulture.Name}\"" },
                {"System.Globalization.CultureInfo.CurrentCulture",                                                             $"\"{System.Globalization.CultureInfo.CurrentCulture.Name}\"" },

                {"System.Globalization.CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator",                       $"\"{System.Globalization.CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator}\"" },
                {"System.Globalization.CultureInfo.InvariantCulture.Name",                                                      $"\"{System.Globalization.CultureInfo.InvariantCulture.Name}\"" },
                {"System.Globalization.CultureInfo.InvariantCulture",                                                           $"\"{System.Globalization.CultureInfo.InvariantCulture.Name}\"" },
                {"System.Convert.ToString(",                                   "[P0].toString([P1][R)]" },
                {"Kernel.Tag.ScriptVar.op_Implicit(",                          "[P0][R)+]" },

                {"System.Single.Parse(",                                     "parseFloat(" },                    
                {"System.Single.Parse$$",                                    "parseFloat$$" },
                {"Microsoft.Toolkit.HighPerformance.Helpers.BitHelper",        "BitHelper" },
                {"BitHelper.IsBitSet(",                                        "IsBitSet(" },

                { ".IsVisible = ",      $".set_IsVisible([F)]" },
                { ".IsVisible= ",       $".set_IsVisible([F)]" },
                { ".IsVisible =",       $".set_IsVisible([F)]" },
                { ".IsVisible=",        $".set_IsVisible([F)]" },

                { ".IsEnabled = ",      $".set_IsEnabled([F)]" },
                { ".IsEnabled= ",       $".set_IsEnabled([F)]" },
                { ".IsEnabled =",       $".set_IsEnabled([F)]" },
                { ".IsEnabled=",        $".set_IsEnabled([F)]" },

                { ".Text = ",           $".set_Text([F)]" },
                { ".Text= ",            $".set_Text([F)]" },
                { ".Text =",            $".set_Text([F)]" },
                { ".Text=",             $".set_Text([F)]" },

                { ".Top = ",            $".set_Top([F)]" },
                { ".Top= ",             $".set_Top([F)]" },
                { ".Top =",             $".set_Top([F)]" },
                { ".Top=",              $".set_Top([F)]" },

                { ".Left = ",           $".set_Left([F)]" },
                { ".Left= ",            $".set_Left([F)]" },
                { ".Left =",            $".set_Left([F)]" },
                { ".Left=",             $".set_Left([F)]" },

                { ".Width = ",          $".set_Width([F)]" },
                { ".Width= ",           $".set_Width([F)]" },
                { ".Width =",           $".set_Width([F)]" },
                { ".Width=",            $".set_Width([F)]" },

                { ".Height = ",         $".set_Height([F)]" },
                { ".Height= ",          $".set_Height([F)]" },
                { ".Height =",          $".set_Height([F)]" },
                { ".Height=",           $".set_Height([F)]" },

                { ".Angle = ",          $".set_Angle([F)]" },
                { ".Angle= ",           $".set_Angle([F)]" },
                { ".Angle =",           $".set_Angle([F)]" },
                { ".Angle=",            $".set_Angle([F)]" },

                { ".CenterMarker = ",   $".set_CenterMarker([F)]" },
                { ".CenterMarker= ",    $".set_CenterMarker([F)]" },
                { ".CenterMarker =",    $".set_CenterMarker([F)]" },
                { ".CenterMarker=",     $".set_CenterMarker([F)]" },

                { ".IsChecked = ",      $".set_IsChecked([F)]" },
                { ".IsChecked= ",       $".set_IsChecked([F)]" },
                { ".IsChecked =",       $".set_IsChecked([F)]" },
                { ".IsChecked=",        $".set_IsChecked([F)]" },

                { ".FontColor = ",      $".set_FontColor([F)]" },
                { ".FontColor= ",       $".set_FontColor([F)]" },
                { ".FontColor =",       $".set_FontColor([F)]" },
                { ".FontColor=",        $".set_FontColor([F)]" },

                { ".IsVisible",         ".get_IsVisible()" },
                { ".IsEnabled",         ".get_IsEnabled()" },
                { ".Text",              ".get_Text()" },

                { ".Top",               ".get_Top()" },
                { ".Left",              ".get_Left()" },
                { ".Width",             ".get_Width()" },
                { ".Height",            ".get_Height()" },
                { ".Angle",             ".get_Angle()" },

                { "SVDatabase.Select",  $"Array.from(SVDatabase.Select[F)]" },

                { ".IsChecked",         ".get_IsChecked()" },
                { ".FontColor",         ".get_FontColor()" },

                { ".replace(",          ".toString().replace(" },
                { ".Substring(" ,       ".substr(" }
            };

            // The culture values are interpolated when this method runs, so they embed the
            // converter's own current culture as a quoted JavaScript literal. Getter chains such
            // as "get_CurrentCulture().get_NumberFormat().get_NumberDecimalSeparator()" are first
            // rewritten to property form, which the later entries then turn into that literal.
            // Under a culture whose separator is ",", the JavaScript receives "\",\"".
            return listStructures;
        }

        /// <summary>
        /// Returns a new table on each call for System.IO path, file and directory calls.
        /// </summary>
        private Dictionary<string, string> GetFileSystemReplacements()
        {
            // "System.IO." and "IO." prefixes are reduced to "Path.", "File." and "Directory."
            // first, so each rewrite key only needs the short form. Existing "SVFile." text,
            // including the output of the two GetFileName entries, is masked as "SVFileNOREPLACE."
            // so that keys like "File.Exists(" cannot match inside "SVFile.Exists(". The mask is
            // removed right after the last "File." entry. The later "Directory." keys cannot match
            // "SVFile.DirectoryExists(" because no dot precedes "Exists".
            Dictionary<string, string> fileStructures = new Dictionary<string, string>()
            {
                { "$$String",                      "" },
                { "$$Int32",                       "" },
                { ".ctor",                         "" },
                { "System.IO.Path.",               "Path." },
                { "IO.Path.",                      "Path." },
                { "System.IO.File.",               "File." },
                { "IO.File.",                      "File." },
                { "System.IO.Directory.",          "Directory." },
                { "IO.Directory.",                 "Directory." },
                { "Path.GetFileName(",             "SVFile.GetFileName(" },
                { "Path.GetFileNameWithoutExtension(","SVFile.GetFileNameWithoutExtension(" },
                { "SVFile.",                       "SVFileNOREPLACE." },
                { "File.AppendAllText(",           "SVFile.Write2([P0], [P1][R)]" },
                { "File.Copy(",                    "SVFile.Copy2([P0], [P1][R)]" },
                { "File.Create(",                  "SVFile.Create([P0][R)]" },
                { "File.Delete(",                  "SVFile.DeleteFile2(" },
                { "File.Exists(",                  "SVFile.FileExists(" },
                { "File.Move(",                    "SVFile.Move2([P0], [P1][R)]" },
                { "File.Open(",                    "SVFile.Open([P0], true[R)]" },
                { "File.OpenRead(",                "SVFile.Open([P0], false[R)]" },
                { "File.OpenText(",                "SVFile.Open([P0], false[R)]" },
                { "File.OpenWrite(",               "SVFile.Open([P0], true[R)]" },
                { "File.ReadAllLines(",            "SVFile.ReadBuffer([R)]" },
                { "File.ReadAllText(",             "SVFile.ReadBuffer([R)]" },
                { "File.ReadLines(",               "SVFile.ReadBuffer([R)]" },
                { "File.WriteAllText(",            "SVFile.Write(" },
                { "SVFileNOREPLACE.",              "SVFile." },

                { "Directory.CreateDirectory(",    "SVFile.CreateDirectory([P0][R)]" },
                { "Directory.Delete(",             "SVFile.DeleteDirectory([P0][R)]" },
                { "Directory.EnumerateDirectories(","SVFile.GetDirectories([P0][R)]" },
                { "Directory.EnumerateFiles(",     "SVFile.GetFiles([P0][R)]" },
                { "Directory.Exists(",             "SVFile.DirectoryExists(" },
                { "Directory.GetDirectories(",     "SVFile.GetDirectories([P0][R)]" },
                { "Directory.GetDirectoryRoot(",   "SVFile.GetDirectoryRoot([P0][R)]" },
                { "Directory.GetFiles(",           "SVFile.GetFiles([P0][R)]" },
                { "Directory.Move(",               "SVFile.MoveDirectory(" }
            };

            // ReadAllLines, ReadAllText and ReadLines share one ReadBuffer value. Open and
            // OpenWrite pass true, while OpenRead and OpenText pass false.
            return fileStructures;
        }

        /// <summary>
        /// Only the exact call "System.Net.Dns.GetHostName()" with empty parentheses has an entry;
        /// no other System.Net text is mapped by this table.
        /// </summary>
        private Dictionary<string, string> GetNetReplacements()
        {
            Dictionary<string, string> networkStructures = new Dictionary<string, string>()
            {
                { "System.Net.Dns.GetHostName()",       "SVGetHostName()" },
            };

            return networkStructures;
        }

        /// <summary>
        /// Declared static; like the other table builders it reads no instance fields, and it holds
        /// a single entry for "new int[".
        /// </summary>
        private static Dictionary<string, string> GetArrayReplacements()
        {
            Dictionary<string, string> structures = new Dictionary<string, string>()
            {
                { "new int[",                      "[R;" }
            };
            return structures;
        }

        /// <summary>
        /// Rewrites every "System.TimeSpan.FromSeconds(" occurrence and keeps the argument and
        /// closing parenthesis in place, so "System.TimeSpan.FromSeconds(5)" becomes
        /// "JsTimeSpanFromSeconds(5)". The input must not be null, because Contains is called on
        /// it.
        /// </summary>
        private string ReplaceTimeSpanFromSeconds(string code)
        {
            if (code.Contains("System.TimeSpan.FromSeconds("))
            {
                code = code.Replace("System.TimeSpan.FromSeconds(", "JsTimeSpanFromSeconds(");
            }

            return code;
        }
    }
    #endregion Help methods
}
