namespace WPFHelpers.Compilers
{
    /// <summary>
    /// The C# to JavaScript compiler of the web screens. Only the method templates that
    /// <see cref="CsToJsObject.GetCsMethod"/> formats are written here (a gap of 087: the class was
    /// declared nowhere); the module templates and the compile stand-in Graphics' web export calls
    /// are in CsToJs.GraphicsDocument.cs (AddProjectDlls, RemoveProjectDlls are called only by the
    /// studio, not built yet).
    /// </summary>
    public partial class CsToJs
    {
        /// <summary>
        /// A method whose label is a bare name: {0} the return type, {1} the name, {2} the body.
        /// The compiled JavaScript holds it as "function {1}()", the header GDocument.GetJSCode
        /// cuts each function out by.
        /// </summary>
        public const string csModuleMethosTemplate1 = "public static {0} {1}()\r\n{{\r\n{2}\r\n}}\r\n";

        /// <summary>
        /// A method whose label carries its own parameter list ("Name(object sender)"): {0} the
        /// return type, {1} the label, {2} the body.
        /// </summary>
        public const string csModuleMethosTemplate2 = "public static {0} {1}\r\n{{\r\n{2}\r\n}}\r\n";
    }
}
