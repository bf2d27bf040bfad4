/*
 * A plain holder for a compile outcome: a success flag, raw output, generated script code, an
 * error message and formatted copies of both sources.
 */
using System.CodeDom.Compiler;
using Kernel.Helpers;
using Microsoft.CSharp;
using System.Windows;
using ConfigSuite.ProjectSettings;


namespace WPFHelpers.Compilers
{
    public class SkcResult
    {
        public bool Success { get; set; }
        public string Output { get; set; }
        public string JsCode { get; set; }
        public string ErrorMessage { get; set; }

        public string JsCodeFormatted { get; set; }
        public string CsCodeFormatted { get; set; }
    }
}
