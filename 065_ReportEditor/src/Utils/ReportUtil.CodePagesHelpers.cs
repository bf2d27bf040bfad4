using System;
using System.Text;

namespace ReportEditor.Utils
{
    // Members of ReportUtil that its pieces use and none declares, written from those calls.
    public abstract partial class ReportUtil
    {
        /// <summary>
        /// The RTF of a report names its text's Windows code page (ansicpg1252), which .NET reads only
        /// once the code pages are registered: RtfPipe's conversion to HTML (the HTML and PDF outputs)
        /// needs them. Registered with ReportUtil's static fields, before any of its methods runs.
        /// </summary>
        private static readonly bool codePagesRegistered = RegisterCodePages();

        private static bool RegisterCodePages()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            return true;
        }

        private sealed partial class ReportInfoHolder
        {
            /// <summary>The report whose charts BuildCharts lays out (InvokeOnDispatcher hands it in and reads it back).</summary>
            public ReportInfo Details;
        }

        /// <summary>
        /// The comparers and converters the tag replacement hands to Sort and ConvertAll (ReportUtil.ExportWithCharts.cs).
        /// </summary>
        private sealed class CallbackCache
        {
            public static readonly CallbackCache Instance = new CallbackCache();

            /// <summary>Descending ordinal order: "@A10" comes before its prefix "@A1".</summary>
            internal int CompareDescending(string x, string y)
            {
                return string.CompareOrdinal(y, x);
            }

            /// <summary>Puts back the space Split took after each word.</summary>
            internal string AppendSpace(string part)
            {
                return part + " ";
            }
        }

        /// <summary>
        /// A report file that can't be written (no extension, unknown format, missing folder): the same
        /// warning the runtime logs for an invalid save path.
        /// </summary>
        private static void SetBaloonFeedback(string fileName)
        {
            LogInvalidSavePath(fileName);
        }

        /// <summary>
        /// The file of a report that could not be built or has no file name (ReportWorker).
        /// </summary>
        private static void LogReportNotWritten(string path)
        {
            LogInvalidSavePath(path);
        }

        /// <summary>
        /// The write of a report built for a file (SaveReportAsync): the file its ReportInfo names, in the
        /// format its extension gives (ProcessFileOutput).
        /// </summary>
        private static Action GenereteReportDocument(ReportInfo reportInfo)
        {
            return () => ProcessFileOutput(reportInfo, false);
        }
    }
}
