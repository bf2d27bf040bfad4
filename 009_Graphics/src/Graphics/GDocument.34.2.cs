/*
 * Writes a graphic document's generated HTML page to disk and, when that document is the project's
 * startup screen, also writes an index.html into the web folder. The page goes to path first, with
 * any occurrence of projectId replaced by an encrypted token. For the startup screen, index.html
 * is either a redirect to that screen (local tag server) or a form asking for a tag server name or
 * IP. Errors are logged rather than thrown, and the one writer is released in finally on every
 * exit path.
 */
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using ConfigSuite.Internationalization;
using Editors;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.IO;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGraphicSecurity, IEventHandler, IGDocumentWrapper
    {
        #region Methods

        public void WriteHTMLFile(string htmlString, string path, string projectId, string webPath)
        {
            string htmRelPath = "";
            string htmlString2;
            string srcHtml = "";
            StreamWriter htmlFile = null;

            try
            {
                // The folder is cut at the last '/', so path is expected to use forward slashes;
                // for example 'web/screens/Main.html' gives 'web/screens/'.
                if (!Directory.Exists(path.Substring(0, path.LastIndexOf("/") + 1)))
                {
                    Directory.CreateDirectory(path.Substring(0, path.LastIndexOf("/")));
                }

                if (!string.IsNullOrEmpty(projectId))
                {
                    if (htmlString.Contains(projectId))
                    {
                        // The token joins the project Guid with the current local time before
                        // encryption, so each write embeds a different value where projectId
                        // appeared.
                        string tmp = ProjectSettingsHandler.Guid + "&" + DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                        tmp = new Crypt().Encrypt(tmp);
                        htmlString = htmlString.Replace(projectId, tmp);
                    }
                }

                // Removing an existing file first means the new page fully replaces the old one.
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }

                // The same writer is later pointed at index.html, so it must be closed before
                // reassignment to flush this page's content.
                htmlFile = new StreamWriter(path);
                htmlFile.WriteLine(htmlString);

                htmRelPath = WebRelativePath;

                // Only the startup screen produces an index.html; other documents return here, and
                // finally still closes the page writer.
                if (ProjectSettingsHandler.CurrentProjectSetting.StartupScreen != FullNameDocument)
                {
                    return;
                }

                // A backslash in the document name switches the script path prefix used in the tag
                // server form from WebRelativePath to './'.
                if (FullNameDocument.Contains("\\"))
                {
                    htmRelPath = "./";
                }

                // This branch writes a redirect page, while the other branch writes a form for
                // entering the tag server address.
                bool? isLocalTagServer = ProjectSettingsHandler.CurrentProjectSetting.IsLocalTagServer;
                if (isLocalTagServer.Value)
                {
                    if (File.Exists(webPath + "\\index.html"))
                    {
                        File.Delete(webPath + "\\index.html");
                    }

                    // For example a startup screen 'Screens\Main' becomes 'Screens/Main.html', the
                    // target the redirect script loads.
                    srcHtml = ProjectSettingsHandler.CurrentProjectSetting.StartupScreen.Replace("\\", "/") + ".html";

                    string htmlString3 = "";

                    htmlString3 = "<html><head><script type=\"text/javascript\">" +
                                  "function load(){window.location.href = \" " + srcHtml + "\";}" +
                                  "</script></head>" +
                                  "<body onload=\"load()\"></body></html> ";

                    if (File.Exists(webPath + "\\index.html"))
                    {
                        File.Delete(webPath + "\\index.html");
                    }

                    // Closing here flushes the startup page to disk before the writer is reused
                    // for index.html.
                    htmlFile.Dispose();
                    htmlFile.Close();

                    htmlFile = new StreamWriter(webPath + "\\index.html");
                    htmlFile.WriteLine(htmlString3);
                }
                else
                {
                    if (File.Exists(webPath + "\\index.html"))
                    {
                        File.Delete(webPath + "\\index.html");
                    }

                    htmlFile.Dispose();
                    htmlFile.Close();

                    htmlFile = new StreamWriter(webPath + "\\index.html");

                    // The form loads jQuery and jQuery UI from the project's web API paths plus
                    // OperationInvoke.min.js, then places a welcome label, a prompt, a text box
                    // and a submit button at fixed pixel positions.
                    htmlString2 = "<!DOCTYPE html><html><body>";

                    htmlString2 = htmlString2 + "<script src=\"" + htmRelPath + Paths.WebApiJqPlotPath + "\\jquery.min.js\"></script>";
                    htmlString2 = htmlString2 + "<script src=\"" + htmRelPath + Paths.WebApiJqueryUIPath + "\\jquery-ui.js\"></script>";
                    htmlString2 = htmlString2 + "<script src=\"OperationInvoke.min.js\"></script>";

                    htmlString2 = htmlString2 + "<div id=\"TagServer_Label1\" style=\"position: absolute; left: 121px; top: 79px; width: 337px; height: 31px; Color: #000000; background: #FFFFFF; font-size: 16px; font-family: 'Segoe UI', sans; text-align:Left;  \" >" + "Welcome to QUAMELIN SmartView Web Server." + "</div>";
                    htmlString2 = htmlString2 + "<div id=\"TagServer_Label2\" style=\"position: absolute; left: 121px; top: 162px; width: 126px; height: 20px; Color: #000000; background: #FFFFFF; font-size: 12px; font-family: 'Segoe UI', sans; text-align:Left;  \" >" + "Tag Server Name/IP:" + "</div>";
                    htmlString2 = htmlString2 + "<input id=\"TagServer_TextBoxID\" type=\"text\" style=\"position: absolute; left: 245px; top: 156px; width: 204px; height: 26px; Color: #000000; background: #FFFFFF; font-size: 12px; font-family: 'Segoe UI', sans;\" value=''>";
                    htmlString2 = htmlString2 + "<button id=\"TagServer_ButtonSubmit\" type=\"button\" value=\"SUBMIT\" style=\"position: absolute; left: 483px; top: 156px; width: 72px; height: 28px; Color: #000000; background: #FFFFFF; font-size: 12px; font-family: 'Segoe UI', sans;\">" + "SUBMIT" + "</button>";

                    htmlString2 = htmlString2 + "</body></html>";

                    htmlFile.WriteLine(htmlString2);
                }
            }
            catch (Exception e)
            {
                string s;
                // The log entry names the document and the exception message and carries the
                // exception itself for the editor reference.
                s = string.Format(StringTable.HTMLFileError, this.FullNameDocument, e.Message);
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, new MessageData(s, this.FullNameDocument, null, Path, e, GetEditorReference()));
            }
            finally
            {
                //Cerrar archivo, liberar memoria
                if (htmlFile != null)
                {
                    // Releases whichever file the writer holds at exit, the page or index.html,
                    // including after the early return or an exception.
                    htmlFile.Dispose();
                    htmlFile.Close();
                    htmlFile = null;
                }
            }
        }

        #endregion Methods
    }
}
