/*
 * Wraps a cached gRPC Reports client for printing, changing the format of and saving report files.
 * Each method gets the client through Client, sends one request with a 60-second deadline, and
 * then sets the cached client to null whether the call succeeds or throws, so the next call builds
 * a fresh channel. Exceptions are logged at Info severity and not rethrown. Before calling the
 * server, SaveFile checks locally that the named report exists under the report path.
 */
using System;
using System.IO;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using GrpcProto.Protos;
using Kernel.Helpers;
using Logger = Kernel.Helpers.Logger;
using Paths = Kernel.Helpers.Paths;
using Severity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace Kernel.AppClient
{
    public abstract class ReportsClientHelper
    {
        private static Reports.ReportsClient _client;

        /// <summary>
        /// Builds the client on first read and keeps it in _client until Close or one of the
        /// methods sets it back to null.
        /// </summary>
        public static Reports.ReportsClient Client => _client ?? (_client = new Reports.ReportsClient(GrpcCertificateHelper.CreateGrpcChannel(false)));

        public static void Close() => _client = null;

        public static void Print(string reportFileName)
        {
            try
            {
                // The deadline is 60000 ms, or 60 seconds, from the current UTC time.
                Client.Print(new PrintRequest {ReportFileName = reportFileName}, deadline: DateTime.UtcNow.AddMilliseconds(60000));
                _client = null;
            }
            catch (Exception ex)
            {
                _client = null;
                Logger.Log(Severity.Info, ex, "ReportsClientHelper.Print");
            }

            return;
        }

        public static void ChangeFormat(string reportFileName, string newFormat, bool delete)
        {
            try
            {
                Client.ChangeFormat(new ChangeFormatRequest { ReportFileName = reportFileName, NewFormat = newFormat, Delete = delete }, deadline: DateTime.UtcNow.AddMilliseconds(60000));
                _client = null;
            }
            catch (Exception ex)
            {
                _client = null;
                Logger.Log(Severity.Info, ex, "ReportsClientHelper.ChangeFormat");
            }

            return;
        }

        public static void SaveFile(string reportFile, string path)
        {
            try
            {
                var done = false;
                string reportFileName = "";
                string reportFolder = "";
                if (string.IsNullOrWhiteSpace(reportFile))
                {
                    _client = null;
                    Logger.Log(Severity.Info, string.Format(StringTable.FileNotFound, reportFile));
                    return;
                }

                // The target path must carry an extension, so a value such as "out" is rejected
                // and "out.pdf" is accepted.
                if (string.IsNullOrWhiteSpace(Path.GetExtension(path)))
                {
                    _client = null;
                    Logger.Log(Severity.Info, StringTable.Filewithoutextension);
                    return;
                }

                // Separators are made to match the local platform first, so the split below finds
                // subfolders written with either slash.
                fix(ref reportFile);
                var sep = Path.DirectorySeparatorChar;
                if (reportFile.Contains(sep))
                {
                    // For example, on Linux "sales/east/q1" gives reportFileName "q1" and
                    // reportFolder Paths.ReportPath plus "sales/east". The two are joined by plain
                    // concatenation, with no separator added.
                    var pos = reportFile.LastIndexOf(sep);
                    var str = pos + 1;
                    reportFileName = reportFile.Substring(str, reportFile.Length - str);
                    reportFolder = Paths.ReportPath + reportFile.Substring(0, pos);
                }
                else
                {
                    reportFileName = reportFile;
                    reportFolder = Paths.ReportPath;
                }

                if (!Directory.Exists(reportFolder))
                {
                    _client = null;
                    Logger.Log(Severity.Info, StringTable.Directory_Error);
                    return;
                }

                // The name is compared without its extension, so reportFile is expected without
                // ".rep". The comparison is exact and case-sensitive.
                var files = Paths.GetFiles(reportFolder, "*.rep");
                for (var i = 0; i < files.Length; i++)
                {
                    if (Path.GetFileNameWithoutExtension(files[i]) == reportFileName)
                    {
                        done = true;
                        break;
                    }
                }

                if (!done)
                {
                    _client = null;
                    Logger.Log(Severity.Info, string.Format(StringTable.FileNotFound, reportFileName));
                    return;
                }

                // The server receives the whole normalized relative path, including any
                // subfolders, not just the bare name.
                Client.SaveFile(new SaveFileRequest {ReportFile = reportFile, Path = path}, deadline: DateTime.UtcNow.AddMilliseconds(60000));
                _client = null;
            }
            catch (Exception ex)
            {
                _client = null;
                Logger.Log(Severity.Info, ex, "ReportsClientHelper.SaveFile");
            }

            return;
        }

        /// <summary>
        /// Converts the other platform's separator to the local one: on Windows each '/' becomes
        /// '\\', and elsewhere each '\\' becomes '/'.
        /// </summary>
        private static void fix(ref string path)
        {
            var separatornotwindows = '/';
            var separatorwindows = '\\';
            char localCharSeparator = Path.DirectorySeparatorChar;
            if (localCharSeparator == separatorwindows)
            {
                path = path.Replace(separatornotwindows, localCharSeparator);
                return;
            }

            if (localCharSeparator == separatornotwindows)
                path = path.Replace(separatorwindows, localCharSeparator);
        }
    }
}
