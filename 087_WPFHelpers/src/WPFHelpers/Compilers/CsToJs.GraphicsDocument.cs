namespace WPFHelpers.Compilers
{
    /// <summary>
    /// The module templates and the module compile GDocument's web export calls. The
    /// compile of a whole C# module to JavaScript is an outside compiler that is not in the sources:
    /// this stand-in reports that nothing was compiled, and GDocument then keeps the JavaScript each
    /// object's code was already turned into by CsToJsObject.
    /// </summary>
    public partial class CsToJs
    {
        /// <summary>
        /// A screen's module: {0} the using directives, {1} the static declarations, {2} the methods
        /// (csModuleMethosTemplate1/2).
        /// </summary>
        public const string csModuleTemplate = "{0}\r\nnamespace WebScreen\r\n{{\r\npublic static class Screen\r\n{{\r\n{1}\r\n{2}\r\n}}\r\n}}\r\n";

        /// <summary>
        /// A screen's module with its objects: {0} the using directives, {1} the objects' declarations,
        /// {2} the name of the service object, {3} the static declarations, {4} the objects' methods.
        /// </summary>
        public const string csModuleTemplateObject = "{0}\r\nnamespace WebScreen\r\n{{\r\npublic static class Screen\r\n{{\r\n{1}\r\nprivate static dynamic {2};\r\n{3}\r\n{4}\r\n}}\r\n}}\r\n";

        /// <summary>
        /// Compiles a module (one of the templates above, filled) to JavaScript; name is the screen's
        /// path under the graphics folder. Stand-in: no JavaScript, the reason in ErrorMessage.
        /// </summary>
        public SkcResult ConvertCsToJs(string csCode, string name)
        {
            return new SkcResult
            {
                Success = false,
                Output = csCode,
                JsCode = null,
                ErrorMessage = "No C# to JavaScript module compiler is installed: " + name,
                CsCodeFormatted = csCode
            };
        }
    }
}
