/*
 * Static script-callable functions that manage email and WhatsApp aliases, save a capture of the
 * primary screen to an image file, and sound a beep. Each alias function decides per call where to
 * send the request: when ViewerTagManager.IsRunning is false it goes to LocalHelper, otherwise to
 * HelpersServiceClients, and that backend's result is returned unchanged. PrintScreen checks its
 * arguments in a fixed order, logging each failure and returning a distinct code, then copies the
 * screen region into a bitmap and saves it. Beep logs any exception instead of passing it to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Clients;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

namespace ZentaDex.Libs {
    public abstract partial class SVApplications {

        #region Email

        [DrasaLin(functionDesc: "int CreateEmail(string alias, Dictionary<string, string> properties)", //Declaration
            helpKey: "SVFunctionLibrary_SVApplications_CreateEmail")]
        public static int CreateEmail(string alias, Dictionary<string, string> properties) {
            // The flag is read on every call, so the same script can reach different backends
            // depending on whether the viewer is running at that moment.
            if (!ViewerTagManager.IsRunning) {
                return LocalHelper.CreateEmail(alias, properties);
            }
            return
                HelpersServiceClients.CreateEmail(alias, properties);
        }

        [DrasaLin(functionDesc: "int DeleteEmail(string alias)", //Declaration
            helpKey: "SVFunctionLibrary_SVApplications_DeleteEmail")]
        public static int DeleteEmail(string alias) {
            return !ViewerTagManager.IsRunning ? LocalHelper.DeleteEmail(alias) :
                HelpersServiceClients.DeleteEmail(alias);
        }

        #endregion

        #region WhatsApp

        [DrasaLin(functionDesc: "List<string> GetWhatsAppList()", //Declaration
            helpKey: "SVFunctionLibrary_SVApplications_GetWhatsAppList")]
        public static List<string> GetWhatsAppList() {
            return !ViewerTagManager.IsRunning ? LocalHelper.GetWhatsAppList() :
                HelpersServiceClients.GetWhatsAppList();
        }

        [DrasaLin(functionDesc: "List<string> GetWhatsAppSettings(string alias)", //Declaration
            helpKey: "SVFunctionLibrary_SVApplications_GetWhatsAppSettings")]
        public static Dictionary<string, string> GetWhatsAppSettings(string alias) {
            // The local branch calls a conversion method so that both branches return a dictionary
            // keyed by setting name.
            return !ViewerTagManager.IsRunning ? LocalHelper.GetWhatsAppSettingsAsDictionary(alias) :
                HelpersServiceClients.GetWhatsAppSettings(alias);
        }

        [DrasaLin(functionDesc: "int CreateWhatsApp(string alias, Dictionary<string, string> properties)", //Declaration
            helpKey: "SVFunctionLibrary_SVApplications_CreateWhatsApp")]
        public static int CreateWhatsApp(string alias, Dictionary<string, string> properties) {
            // Same routing rule as the email functions: local helper when the viewer is not
            // running, service client otherwise.
            if (!ViewerTagManager.IsRunning) {
                return LocalHelper.CreateWhatsApp(alias, properties);
            }
            return
                HelpersServiceClients.CreateWhatsApp(alias, properties);
        }

        [DrasaLin(functionDesc: "int DeleteWhatsApp(string alias)", //Declaration
            helpKey: "SVFunctionLibrary_SVApplications_DeleteWhatsApp")]
        public static int DeleteWhatsApp(string alias) {
            return !ViewerTagManager.IsRunning ? LocalHelper.DeleteWhatsApp(alias) :
                HelpersServiceClients.DeleteWhatsApp(alias);
        }

        #endregion

        #region Screen capture

        /// <summary>
        /// Return codes are 0 success, 1 empty path, 2 path not parsable as a URI, 3 left out of
        /// range, 4 top out of range, 5 bad width, 6 bad height, 7 right edge past the screen, 8
        /// bottom edge past the screen, 9 unsupported extension, 10 path is a folder, 11 existing
        /// file cannot be deleted, and -1 if capture or save throws. A width or height of -1 means
        /// "up to the screen edge".
        /// </summary>
        [DrasaLin(functionDesc: "int PrintScreen(string path, int left = 0, int top = 0, int width = -1, int height = -1)", //Declaration
            helpKey: "SVFunctionLibrary_SVApplications_PrintScreen")]
        public static int PrintScreen(string path, int left = 0, int top = 0, int width = -1, int height = -1) {
            // Keys have no leading dot because the extension is looked up after its dot is
            // stripped, and the comparer ignores case, so "shot.PNG" resolves to Png.
            var extensions = new Dictionary<string, ImageFormat>(StringComparer.InvariantCultureIgnoreCase) {
                ["jpg"] = ImageFormat.Jpeg,
                ["jpeg"] = ImageFormat.Jpeg,
                ["png"] = ImageFormat.Png,
                ["bmp"] = ImageFormat.Bmp,
                ["gif"] = ImageFormat.Gif,
                ["tiff"] = ImageFormat.Tiff,
                ["wmf"] = ImageFormat.Wmf,
                ["exif"] = ImageFormat.Exif,
                ["emf"] = ImageFormat.Emf, 
                ["icon"] = ImageFormat.Icon
            };

            if (string.IsNullOrEmpty(path)) {
                RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.FunctionLibrary, "The path cannot be empty");
                return 1;
            }

            if (!Uri.TryCreate(path, UriKind.RelativeOrAbsolute, out var _)) {
                RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.FunctionLibrary, "The path is invalid");
                return 2;
            }

            // All bounds are checked against the primary screen only, and the cast drops any
            // fractional part of the reported size.
            var screenWidth = (int)SystemParameters.PrimaryScreenWidth;
            var screenHeight = (int)SystemParameters.PrimaryScreenHeight;

            if (left < 0) {
                RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.FunctionLibrary, "The left position is outside the screen bounds");
                return 3;
            }

            // A left equal to the screen width still passes here, because only strictly larger
            // values are rejected.
            if (left > screenWidth) {
                RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.FunctionLibrary, "The left position is outside the screen bounds");
                return 3;
            }

            if (top < 0) {
                RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.FunctionLibrary, "The top position is outside the screen bounds");
                return 4;
            }

            if (top > screenHeight) {
                RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.FunctionLibrary, "The top position is outside the screen bounds");
                return 4;
            }

            // This cap is applied to explicit sizes before they are compared with the screen, so
            // anything above 16384 returns 5 or 6 rather than 7 or 8.
            const int MAX_SIZE = 16384;

            // Zero and anything below -1 are rejected, leaving -1 as the only negative value
            // allowed, since it acts as the fill-to-edge sentinel.
            if (width == 0) {
                RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.FunctionLibrary, "The width cannot be negative or exceed the screen size");
                return 5;
            }

            if (width < -1)
            {
                RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.FunctionLibrary, "The width cannot be negative or exceed the screen size");
                return 5;
            }

            if (width > MAX_SIZE) {
                RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.FunctionLibrary, "The width cannot be negative or exceed the screen size");
                return 5;
            }

            // Example: screen width 1920, left 100, width -1 gives width 1820, so left + width is
            // exactly 1920 and the next check passes.
            if (width == -1) {
                width = screenWidth - left;
            }

            // Example: left 1800 with width 200 reaches 2000, which is past 1920, so 7 is
            // returned.
            if (left + width > screenWidth) {
                RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.FunctionLibrary, "The right position is outside the screen bounds");
                return 7;
            }

            if (height == 0) {
                RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.FunctionLibrary, "The height cannot be negative or exceed the screen size");
                return 6;
            }

            if (height < -1) {
                RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.FunctionLibrary, "The height cannot be negative or exceed the screen size");
                return 6;
            }

            if (height > MAX_SIZE) {
                RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.FunctionLibrary, "The height cannot be negative or exceed the screen size");
                return 6;
            }

            // Same sentinel rule as width: with screen height 1080 and top 80, height becomes
            // 1000.
            if (height == -1) {
                height = screenHeight - top;
            }

            if (top + height > screenHeight) {
                RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.FunctionLibrary, "The bottom position is outside the screen bounds");
                return 8;
            }

            // GetExtension includes the dot, for example ".jpg", which is why Substring(1) is
            // used. A path with no extension is saved as PNG under the name exactly as given, with
            // no extension added.
            var extension = Path.GetExtension(path);
            ImageFormat format;
            if (string.IsNullOrEmpty(extension)) {
                format = ImageFormat.Png;
            }
            else if (!extensions.TryGetValue(extension.Substring(1), out format)) {
                RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.FunctionLibrary, "The image format is invalid");
                return 9;
            }

            // This runs after the format check, so a folder whose name ends in an unknown
            // extension returns 9, not 10.
            if (Directory.Exists(path)) {
                RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.FunctionLibrary, "The given path points to a folder");
                return 10;
            }

            // The old file is removed before the capture is attempted, so if the capture later
            // fails and -1 is returned, the previous file is already gone.
            if (File.Exists(path)) {
                try {
                    File.Delete(path);
                }
                catch {
                    RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.FunctionLibrary, "File already exists and can't be deleted");
                    return 11;
                }
            }

            try {
                // The using declarations dispose the graphics and the bitmap when the try block
                // ends, whether or not an exception was thrown.
                using var bitmap = new Bitmap(width, height);
                using var g = System.Drawing.Graphics.FromImage(bitmap);
                // Copies a width-by-height block starting at (left, top) on screen into the
                // bitmap's top-left corner.
                g.CopyFromScreen(left, top, 0, 0, bitmap.Size, CopyPixelOperation.SourceCopy);
                bitmap.Save(path, format);
            }
            catch (Exception ex) {
                RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.FunctionLibrary, string.Format("Unexpected error occured when trying to saving screen capture: {0}", ex.Message));
                return -1;
            }

            return 0;
        }
        #endregion

        #region Audio

        [DrasaLin(functionDesc: "void Beep()", //Declaration
            helpKey: "SVFunctionLibrary_SVApplications_Beep1")]
        public static void Beep() {
            // Beep has no return value, so a caller cannot tell a failed beep from a successful
            // one except through the runtime log.
            try {
                Console.Beep();
            }
            catch (Exception ex) {
                // The log text comes from a localized format string, with the exception message
                // filled into it.
                var message = string.Format(StringTable.SVApplications_Beep_Exception, ex.Message);
                RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.FunctionLibrary, message);
            }
        }
        #endregion
    }
}
