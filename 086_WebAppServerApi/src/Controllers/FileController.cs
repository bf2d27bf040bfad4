/*
 * Exposes file operations over HTTP POST, taking a path and text from a FileModel body. One static
 * file stream and one static append writer are shared by every request and guarded by a single
 * lock, so fileAppendText must run before writeLine or closeStreamWrite have any effect. WriteFile
 * and ReadFile instead open and release the file within each call, log any failure, and report it
 * as false or an empty string.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using Microsoft.AspNetCore.Mvc;
using System;
using System.IO;
using WebAppServerApi.Models;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace WebAppServerApi.Controllers
{
    [ApiController]
    [Route("[controller]")]
    public class FileController : ControllerBase
    {
        /// <summary>
        /// Static because ASP.NET Core creates a new controller per request, so this is the only
        /// way state outlives one call; only FileStreamCreate assigns it.
        /// </summary>
        private static FileStream? fileStream = null;
        private static StreamWriter? streamWriter = null;
        /// <summary>
        /// One lock guards both static fields, so stream and writer calls from concurrent requests
        /// run one at a time.
        /// </summary>
        private static readonly object streamLock = new object();

        [HttpPost("fileExists")]
        public bool FileExists([FromBody] FileModel model)
        {

            return System.IO.File.Exists(model.path);
        }

        [HttpPost("fileStreamCreate")]
        public void FileStreamCreate([FromBody] FileModel model)
        {
            lock (streamLock)
            {
                if (FileController.fileStream != null)
                {
                    FileController.fileStream.Dispose();
                    FileController.fileStream.Close();
                    FileController.fileStream = null;
                }
                // File.Create creates the file or truncates an existing one, so prior content is
                // lost.
                FileController.fileStream = System.IO.File.Create(model.path);
            }

        }

        [HttpPost("closeFileStream")]
        public void CloseFileStream()
        {
            lock (streamLock)
            {
                if (FileController.fileStream != null) FileController.fileStream.Close();
            }
        }


        [HttpPost("fileAppendText")]
        public void FileAppendText([FromBody] FileModel model)
        {
            lock (streamLock)
            {
                if (FileController.streamWriter != null)
                {
                    FileController.streamWriter.Dispose();
                    FileController.streamWriter.Close();
                    FileController.streamWriter = null;
                }
                // AppendText opens the file for appending and creates it if absent; the previous
                // writer is released first so only one writer is held at a time.
                FileController.streamWriter = System.IO.File.AppendText(model.path);
            }
        }

        [HttpPost("writeLine")]
        public void WriteLine([FromBody] FileModel model)
        {
            lock (streamLock)
            {
                // If no writer has been opened by fileAppendText, the line is dropped without
                // error.
                if (FileController.streamWriter == null) return;
                FileController.streamWriter.WriteLine(model.text);
            }
        }

        [HttpPost("closeStreamWrite")]
        public void CloseStreamWrite()
        {
            lock (streamLock)
            {
                if (FileController.streamWriter == null) return;
                FileController.streamWriter.Close();
            }
        }

        [HttpPost("WriteFile")]
        public bool WriteFile([FromBody] FileModel model)
        {
            bool result=true;
            string error = "";
            try
            {
                // This constructor overwrites an existing file, and the using block closes it even
                // when Write throws.
                using (StreamWriter sw = new StreamWriter(model.path))
                {
                    sw.Write(model.text);
                }
            }
            catch (Exception e) {
                // The exception message fills the localized template and goes to the log; the
                // caller only sees false.
                error = string.Format(StringTable.Trend_SaveConfig_Exception, e.Message);
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Trend, error);
                result = false;
            }
            return result;
        }

        [HttpPost("ReadFile")]
        public string ReadFile([FromBody] FileModel model)
        {
            string output = "";
            string error = "";
            try
            {
                // A missing file is logged and returns "", the same result as an empty file.
                if (System.IO.File.Exists(model.path))
                {

                    using StreamReader sr = new StreamReader(model.path);
                    output = sr.ReadToEnd();
                }
                else
                {
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Trend, StringTable.Trend_LoadConfig_NoFile);
                }
            }
            catch (Exception e)
            {
                error = string.Format(StringTable.Trend_LoadConfig_Exception, e.Message);
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Trend, error);
                output = "";
            }
            return output;
        }
    }
}
