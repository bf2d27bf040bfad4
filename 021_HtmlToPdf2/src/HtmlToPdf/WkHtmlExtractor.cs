/*
 * Copies an executable embedded as a manifest resource in this assembly to a folder under the
 * user's temp path, so that it can be run from disk. Create builds the instance and extracts the
 * file only when it is not already there. The folder name combines the assembly version and the
 * process bitness, so each version and bitness get their own copy. If writing fails with an
 * IOException, the partial file is deleted and the error is swallowed.
 */
#pragma warning disable 1591,1573,0419,0168
namespace HtmlToPdf {

    using System;
    using System.IO;

    using System.Reflection;

    using System.Runtime.CompilerServices;

    internal sealed class WkHtmlExtractor
    {
        /// <summary>
        /// Callers get an instance only after extraction has been attempted, so ExecutablePath
        /// points to a file that exists unless writing it failed.
        /// </summary>
        public static WkHtmlExtractor Create()
        {
            WkHtmlExtractor extractor = new WkHtmlExtractor();
            extractor.EnsureExtracted();
            return extractor;
        }

        [SpecialName]
        public string ExecutablePath() => WkHtmlExtractor.GetExecutablePath();

        private WkHtmlExtractor()
        {
        }

        private void EnsureExtracted()
        {
            // An existing file is reused without checking its contents, and the versioned folder
            // keeps different builds from sharing it.
            if (File.Exists(this.ExecutablePath()))
                return;

            this.WriteExecutable(WkHtmlExtractor.ReadEmbeddedExecutable());
        }

        private static byte[] ReadEmbeddedExecutable() {
            Stream manifestResourceStream = WkHtmlExtractor.GetResourceStream();
            try
            {
                // The buffer is sized from the stream length, and the whole resource is requested
                // in a single Read call.
                byte[] buffer = new byte[manifestResourceStream.Length];
                manifestResourceStream.Read(buffer, 0, buffer.Length);
                return buffer;
            }
            finally
            {
                if (manifestResourceStream != null)
                {
                    ((IDisposable)manifestResourceStream).Dispose();
                }
            }
        }

        private static Stream GetResourceStream() => Assembly.GetExecutingAssembly().GetManifestResourceStream("HtmlToPdf.Assets.WkHtmlToPdf.exe");

        private void WriteExecutable(byte[] assemblyBytes)
        {
            try
            {
                if (!Directory.Exists(WkHtmlExtractor.GetExtractionDirectory()))
                {
                    Directory.CreateDirectory(WkHtmlExtractor.GetExtractionDirectory());
                }

                // FileMode.Create overwrites any file already at the path.
                FileStream fileStream = File.Open(this.ExecutablePath(), FileMode.Create);
                try
                {
                    fileStream.Write(assemblyBytes, 0, assemblyBytes.Length);
                }
                finally
                {
                    ((IDisposable)fileStream)?.Dispose();
                }
            }
            catch (IOException)
            {
                // Remove a partly written file so a later run extracts it again.
                try
                {
                    File.Delete(this.ExecutablePath());
                }
                catch (IOException)
                {
                }
            }
        }

        private static string GetExecutablePath() => Path.Combine(WkHtmlExtractor.GetExtractionDirectory(), "WkHtmlToPdf.exe");

        private static string GetExtractionDirectory() => Path.Combine(Path.GetTempPath(), "HtmlToPdf", WkHtmlExtractor.GetVersionFolderName());

        private static string GetVersionFolderName() => string.Format("{0}_{1}", Assembly.GetExecutingAssembly().GetName().Version, Environment.Is64BitProcess ? 64 : 32);
    }
}
