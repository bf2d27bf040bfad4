/*
 * Gates electronic signing of a named object inside a graphic document. The two name-based entry
 * points return false unless auditing is enabled, both names are non-empty and the viewer tag
 * manager is running, and they log an error for an empty name. They then resolve the object
 * through GetEsignObject. While the viewer is running that lookup asks the service client;
 * otherwise it loads the .gra document from the graphics folder, searching subfolders when needed.
 * ShowEsignWindow opens a login dialog for the object and keeps the entered comment in the shared
 * EsignCommentary. ValidateEsign passes supplied credentials straight to
 * SecurityHandler.CanEsignObject without a dialog.
 */
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using Graphics.Objects;
using Kernel.AppClient;
using Kernel.Messages;
using Kernel.Security;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WPFHelpers.Dialogs;

namespace Graphics.Helpers
{
    public class EsignHelper
    {
        /// <summary>
        /// Shared by all callers and overwritten on every object-based ShowEsignWindow call: it
        /// holds the dialog comment after a confirmed dialog and is reset to empty otherwise, so it
        /// reflects only the most recent call.
        /// </summary>
        public static string EsignCommentary = "";
        public static bool ShowEsignWindow(string docName, string objName)
        {
            IObjectSecurity esignObject = null;
            if (!ProjectSettingsHandler.AuditEnabled) return false;
            if (string.IsNullOrEmpty(docName)) { Kernel.Helpers.RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.GraphicsControl, string.Format(ConfigSuite.Internationalization.StringTable.ShowESignWindow_Error_Parameters,"SVSecurity.ShowEsignWindow")); return false; }
            if (string.IsNullOrEmpty(objName)) { Kernel.Helpers.RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.GraphicsControl, string.Format(ConfigSuite.Internationalization.StringTable.ShowESignWindow_Error_Parameters, "SVSecurity.ShowEsignWindow")); return false; }
            if (ViewerTagManager.IsRunning)
            {
                // The entry point's name is passed along so that lookup failures can be logged
                // against it.
                esignObject = GetEsignObject(docName,objName, "SVSecurity.ShowEsignWindow");
            }
            else
            {
                return false;
            }

            if (esignObject != null)
                return ShowEsignWindow(esignObject);
            else
                return false;
        }
        public static bool ValidateEsign(string docName, string objName, string user, string password, string message, string comment, string actionTrue, string actionFalse)
        {
            IObjectSecurity esignObject = null;
            if (!ProjectSettingsHandler.AuditEnabled) return false;
            if (string.IsNullOrEmpty(docName)) { Kernel.Helpers.RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.GraphicsControl, string.Format(ConfigSuite.Internationalization.StringTable.ShowESignWindow_Error_Parameters, "SVSecurity.ValidateEsign")); return false; }
            if (string.IsNullOrEmpty(objName)) { Kernel.Helpers.RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.GraphicsControl, string.Format(ConfigSuite.Internationalization.StringTable.ShowESignWindow_Error_Parameters, "SVSecurity.ValidateEsign")); return false; }
            if (ViewerTagManager.IsRunning)
            {
                esignObject = GetEsignObject(docName, objName, "SVSecurity.ValidateEsign");
            }
            else
            {
                return false;
            }

            if (esignObject != null)
                return SecurityHandler.CanEsignObject(esignObject, user, password, message, comment, actionTrue, actionFalse);
            else
                return false;
        }
        /// <summary>
        /// Returns null, after logging which part failed, when the document cannot be created or
        /// holds no object of that name.
        /// </summary>
        public static IObjectSecurity GetEsignObject(string docName, string objName, string functioNameLog)
        {
            IObjectSecurity securityObject = null;
            
            if (ViewerTagManager.IsRunning)
            {
                return ServiceClientHelper.GetIObjectSecurity(docName, objName, functioNameLog);
            }
            else
            {
                string fullPath = Path.Combine(Kernel.Helpers.Paths.GraphicsPath, docName);
                // When docName.gra is not directly in the graphics folder, the tree is searched;
                // fullPath then holds the found file path including ".gra", or "" if nothing
                // matched.
                if (!File.Exists(Path.Combine(Kernel.Helpers.Paths.GraphicsPath, docName + ".gra")))
                    fullPath = FindGraphicDirectory(Kernel.Helpers.Paths.GraphicsPath, docName + ".gra");

                // The ".gra" extension is removed before CreateDocument; a top-level fullPath
                // never carried it.
                GDocument doc = new GEditor().CreateDocument(fullPath.Replace(".gra","")) as GDocument;
                if (doc == null) { Kernel.Helpers.RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.GraphicsControl, string.Format(ConfigSuite.Internationalization.StringTable.ShowESignWindow_Error_GraphicName, functioNameLog, docName)); return null; }
                // Matching is an exact, case-sensitive comparison of the item's name text, and
                // only the first match is used if names repeat.
                securityObject = doc.Items.FirstOrDefault(x => x.Name.Text == objName);

                if (securityObject != null) return securityObject;
                else 
                {
                    Kernel.Helpers.RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.GraphicsControl, string.Format(ConfigSuite.Internationalization.StringTable.ShowESignWindow_Error_ObjectName, functioNameLog, objName, docName));
                    return null;
                }
            }
        }
        /// <summary>
        /// Depth-first search: it checks startDir itself, then recurses into each subdirectory in
        /// the order GetDirectories returns them, and stops at the first hit. An empty string means
        /// "not found below here", which lets the loop move on to the next sibling.
        /// </summary>
        private static string FindGraphicDirectory(object startDir, object targetFile)
        {
            // Verifica si el archivo buscado está en el directorio actual
            if (File.Exists(Path.Combine((string)startDir, (string)targetFile)))
            {
                return Path.Combine((string)startDir, (string)targetFile);
            }

            // Busca en los subdirectorios
            string[] subDirs = Directory.GetDirectories((string)startDir);
            for (int i = 0; i < subDirs.Length; i++)
            {
                string subDir = subDirs[i];
                string result = FindGraphicDirectory(subDir, targetFile);
                if (result != "")
                {
                    return result;
                }
            }

            // Si no encontró en este nivel, retorna una cadena vacía
            return "";
        }


        /// <summary>
        /// The commentary is handed to the login dialog along with the object, and a null obj
        /// returns false without showing anything.
        /// </summary>
        public static bool ShowEsignWindow(IObjectSecurity obj, string commentary = "")
        {
            if (obj == null) return false;
            LoginDialog loginDialog = new LoginDialog(null, false, true, null, null, obj, commentary);
            bool? dialogResult = loginDialog.ShowDialog();
            // Only an explicit true result stores the comment; a cancelled or closed dialog (false
            // or null) clears it.
            if (dialogResult.HasValue && dialogResult.Value)
                EsignCommentary = loginDialog.Comment;
            else
                EsignCommentary = "";
            // A null dialog result maps to false.
            return dialogResult.GetValueOrDefault();
        }
    }
}
