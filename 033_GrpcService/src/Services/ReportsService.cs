/*
 * Serves gRPC requests that print a report, convert a report to another file format, or save a
 * report file. On Linux each call throws NotImplementedException, which its own catch block hands
 * to LinuxHelper with the method's label. Print and ChangeFormat look up the ReportDocument by
 * file name and validate the request. They then start an async helper without awaiting it, so the
 * empty reply returns while the report work still runs. Failures are only logged, never reported
 * in the reply.
 */
using System.Runtime.InteropServices;
using ConfigSuite.Internationalization;
using Grpc.Core;
using GrpcProto.Protos;
using GrpcService.HelpersGrpc;
using Kernel.Helpers;
using Kernel.Messages;
using Microsoft.Extensions.Logging;
using Editors;
using ReportEditor;
using ReportEditor.Utils;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
using Path = System.IO.Path;

namespace GrpcService.Services
{
    public class ReportsService : Reports.ReportsBase
    {
        /// <summary>
        /// Only SaveFile writes to this logger; the other calls log through RuntimeLogger.
        /// </summary>
        private readonly ILogger<ReportsService> _logger;
        public ReportsService(ILogger<ReportsService> logger)
        {
            _logger = logger;
        }
        /// <summary>
        /// The reply is empty whatever happens, so a caller cannot tell whether the report was
        /// found or printed.
        /// </summary>
        public override Task<PrintReply> Print(PrintRequest request, ServerCallContext context)
        {
            try
            {
                // Throwing here rather than returning lets the dedicated catch block handle the
                // Linux case apart from real errors.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    throw new NotImplementedException();
                }
                else
                {
                    ReportDocument val = PHIReportsUtil.GetReportDocument(request.ReportFileName);
                    if (val == null)
                    {
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Report, string.Format(StringTable.PHIReport_Error_Print_NotFound, request.ReportFileName));
                    }
                    else
                    {
                        // Not awaited: Print returns while the printing task is still queued or
                        // running.
                        PrintReportAsync(val, request.ReportFileName);
                    }
                }
            }
            catch (NotImplementedException)
            {
                LinuxHelper.HandleLinuxNotImplementedException("SVReport.Print()");
            }
            catch (Exception exception)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Report, string.Format(StringTable.PHIReport_Error_Print_Exception, exception.Message));
            }

            return Task.FromResult(new PrintReply());
        }

        /// <summary>
        /// Each call creates its own StaTaskScheduler, runs the report work as one task on it, and
        /// disposes the scheduler after that task ends.
        /// </summary>
        private async Task PrintReportAsync(ReportDocument document, string reportFileName)
        {
            var printContext =
            new
            {
                reportFileName = reportFileName,
                doc = document
            };

            // Print passes only non-null documents, so this check guards other callers.
            if (printContext.doc == null)
            {
                return;
            }

            StaTaskScheduler scheduler = new StaTaskScheduler(4);
            await Task.Factory.StartNew(() =>
            {
                // No target file name is given, and the output kind comes from the document; a
                // result with no value means nothing is produced.
                var reportInfo = ReportUtil.GetReportInfo(printContext.reportFileName, null, printContext.doc.Output);

                if (!reportInfo.HasValue)
                {
                    return;
                }

                // Printer output prints and File output writes a file; any other output value
                // falls through to the final return and does nothing.
                if (printContext.doc.Output == eReportOutput.Printer)
                {
                    ReportUtil.PrintReport(reportInfo.Value);
                    return;
                }

                if (printContext.doc.Output != eReportOutput.File)
                {
                    return;
                }

                ReportUtil.ProcessFileOutput(reportInfo.Value, false);
            }, CancellationToken.None, TaskCreationOptions.None, scheduler);
            // Runs only after the awaited task completes, so the scheduler is not disposed while
            // the report work is still running on it.
            scheduler.Dispose();
        }

        public override Task<ChangeFormatReply> ChangeFormat(ChangeFormatRequest request, ServerCallContext context)
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    throw new NotImplementedException();
                }
                else
                {
                    string newFormat = request.NewFormat;
                    string newReportFile = request.ReportFileName;
                    // newFormat becomes the file extension, so it must be non-empty and contain no
                    // invalid file-name characters; "pdf" passes.
                    if (string.IsNullOrEmpty(newFormat) || newFormat.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    {
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Report, StringTable.PHIReport_Error_ChangeFormat_EmptyFormat);
                        return Task.FromResult(new ChangeFormatReply());
                    }
                    if (string.IsNullOrEmpty(newReportFile))
                    {
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Report, StringTable.PHIReport_Error_ChangeFormat_EmptyPath);
                        return Task.FromResult(new ChangeFormatReply());
                    }
                    ReportDocument val = PHIReportsUtil.GetReportDocument(request.ReportFileName);
                    // A missing document, or a Path with no directory part, leaves this empty and
                    // ends in the not-found error.
                    string directoryName = val != null ? Path.GetDirectoryName(val.Path) : "";
                    if (string.IsNullOrEmpty(directoryName))
                    {
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Report, string.Format(StringTable.PHIReport_Error_ChangeFormat_NotFound, newReportFile));
                        return Task.FromResult(new ChangeFormatReply());
                    }
                    // The existing file, found in the directory of val.Path, is deleted before the
                    // conversion is even started.
                    if (request.Delete)
                    {
                        string text = Path.Combine(directoryName, val.FileName);
                        if (File.Exists(text))
                        {
                            File.Delete(text);
                        }
                    }
                    // The folder comes from val.FileName and the base name from the request. For
                    // example, FileName "Reports\Daily.rpt", request "Daily.rpt" and format "pdf"
                    // give "Reports\Daily.pdf".
                    string fileName = Path.Combine(Path.GetDirectoryName(val.FileName), Path.GetFileNameWithoutExtension(newReportFile) + "." + newFormat);
                    // Not awaited, like the print path: the reply returns before the new file is
                    // written.
                    ChangeFormatAsync(request.ReportFileName, fileName);
                }
            }
            catch (NotImplementedException)
            {
                LinuxHelper.HandleLinuxNotImplementedException("SVReport.ChangeFormat()");
            }
            catch (Exception exception)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Report, string.Format(StringTable.PHIReport_Error_ChangeFormat_Exception, exception.Message));
            }

            return Task.FromResult(new ChangeFormatReply());
        }

        private async Task ChangeFormatAsync(string reportFileName, string fileName)
        {
            var formatContext =
            new
            {
                reportFileName = reportFileName,
                fileName = fileName
            };

            StaTaskScheduler scheduler = new StaTaskScheduler(4);
            await Task.Factory.StartNew(() =>
            {
                // Output is forced to File with the computed target name, whatever output the
                // document itself specifies.
                var reportInfo = ReportUtil.GetReportInfo(formatContext.reportFileName, formatContext.fileName, eReportOutput.File);

                if (!reportInfo.HasValue)
                {
                    return;
                }

                ReportUtil.ProcessFileOutput(reportInfo.Value, false);
            }, CancellationToken.None, TaskCreationOptions.None, scheduler);
            scheduler.Dispose();
        }

        public override Task<SaveFileReply> SaveFile(SaveFileRequest request, ServerCallContext context)
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    throw new NotImplementedException();
                }
                else
                {
                    // Arguments are passed straight through with no checks; any exception is
                    // logged with the ILogger, including the exception itself.
                    ReportUtil.Save(request.ReportFile, request.Path);
                }
            }
            catch (NotImplementedException)
            {
                LinuxHelper.HandleLinuxNotImplementedException("SVReport.SaveFile()");
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "SVReport.SaveFile() failed: {Message}", exception.Message);
            }

            return Task.FromResult(new SaveFileReply());
        }
    }
}
