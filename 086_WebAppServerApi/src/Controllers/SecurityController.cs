using Microsoft.AspNetCore.Mvc;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using Editors;
using Graphics;
using Graphics.Objects;
using Kernel.ProjectInfo;
using Kernel.Security;
using ServiceCommonTypes;
using ServiceCommonTypes.Tags;
using WebAppServerApi.Classes;
using WebAppServerApi.Helpers;
using LogLevel = ConfigSuite.ProjectSettings.LogLevel;
using Kernel.Messages;
using WebAppServerApi.Models;
using Kernel.Helpers;

namespace WebAppServerApi.Controllers
{
    [Route("[controller]")]
    [ApiController]
    public class SecurityController : ControllerBase
    {
        /// <summary>
        /// Enum to represent the return value of canOpenGraphic action.
        /// </summary>
        public enum CanOpenGraphicResponse
        {
            Invalid = -1,
            False = 0,
            True = 1,
        }

        [HttpGet("CheckServer")]
        public bool CheckServer()
        {
            return true;
        }

        [HttpPost("CheckServer")]
        public bool CheckServer(PageGuidModel pageGuidModel)
        {
            return WebApiServer.getCurrentWebViewer(pageGuidModel.pageGuid) is not null;
        }

        /// <summary>
        /// Method to check if user can register viewer(from server).
        /// </summary>
        /// <returns> 1 for true, 0  for false</returns>
        [HttpGet("canRegisterViewer")]
        public bool CanRegisterViewer()
        {
            return WebApiServer.CanAddNewViewer(Request);
        }

        /// <summary>
        /// Method to register viewer(from server). Server keeps track of every user(equalls one switchPage + pageGuid).
        /// </summary>
        /// <param name="model"> An object of type GraphicsModel. It may have these values:
        /// pageGuid: Unique id for every switchPage, graphicName: Name of graphic, screenPath: Path of the screen </param>
        /// <returns>1 for true, 0  for false</returns>
        [HttpPost("registerViewer")]
        public bool RegisterViewer([FromBody] GraphicsModel model)
        {
            if (!WebApiServer.CanAddNewViewer(Request))
            {
                return false;
            }
            string key = WebApiServer.GetClientIp(Request);
            LicenseInfo.RemoveDisconnectedIpAtWeb(key);
            WebApiServer.TryAddViewer(model.pageGuid, model.graphicName, model.screenPath);
            return true;
        }

        [HttpPost("browserAlive")]
        public void BrowserAliveOld()
        {
            string key = WebApiServer.GetClientIp(Request);
            if (LicenseInfo.CheckDisconnectedIpAtWeb(key))
            {
                return;
            }
            LicenseInfo.AddViewerConnected(key);
            LicenseInfo.UpdateConnectedViewerPing(key);
        }

        [HttpPost("IsBrowserAlive")]
        public void BrowserAlive([FromBody] Object requestData)
        {
            string key = WebApiServer.GetClientIp(Request);
            if (LicenseInfo.CheckDisconnectedIpAtWeb(key))
            {
                return;
            }
            LicenseInfo.AddViewerConnected(key);
            LicenseInfo.UpdateConnectedViewerPing(key);

            if(requestData is JsonElement) //If requestData is not null
            {
                JsonElement elem = (JsonElement)requestData;
                if(elem.TryGetProperty("pageGuid", out JsonElement pageGuidPropertyValue))
                {
                    var webViewer = WebApiServer.GetWebViewer(pageGuidPropertyValue.GetString(), false);
                    if (webViewer is null)
                    {
                        return;
                    }
                    webViewer.IncrementCount();
                    if (elem.TryGetProperty("docNameId", out JsonElement docNameProperty))
                    {
                        webViewer.IncrementCount(docNameProperty.GetString());
                    }
                }
            }
        }

        /// <summary>
        /// Method to check if user can close graphic.
        /// </summary>
        /// <param name="model"> An object of type GraphicsModel. It may have these values:
        /// graphicName: Name of graphic, pageGuid: Unique id for every switchPage </param>
        /// <returns>1 for true, 0  for false</returns>
        [HttpPost("canCloseGraphic")]
        public bool CanCloseGraphic([FromBody] GraphicsModel model)
        {
            bool result = false;
            try
            {
                if(String.IsNullOrEmpty(model.graphicName)) 
                {
                    return result;
                }
                string path = Paths.FormPath(Paths.GraphicsPath, model.graphicName);
                GEditor editor = new GEditor();
                IDocument? doc = editor.CreateDocument(model.graphicName);
                var webViewer = WebApiServer.getCurrentWebViewer(model.pageGuid);
                if (webViewer is null || webViewer.CurrentUser is null || doc is null)
                {
                    return true;
                }
                result = PermissionHandler.CanCloseGraphics(doc as IGraphicSecurity, webViewer.CurrentUser.UserProfile);
                if (!result)
                {
                    string message = string.Format(StringTable.Security_CantCloseGraphic, webViewer.CurrentUser.Name, model.graphicName);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Runtime, message);
                } 
            }
            catch (Exception ex)
            {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.CoreData, ex.Message);
                   result = false;
            }
            return result;
        }

        /// <summary>
        /// Method to check if user can open graphic.
        /// </summary>
        /// <param name="model"> An object of type GraphicPageGuidModel. It may have these values:
        /// graphicName: Name of graphic, pageGuid: Unique id for every switchPage </param>
        /// <returns>-1 for invalid data, 0 for false, 1 for true</returns>
        [HttpPost("canOpenGraphic")]
        public int CanOpenGraphic([FromBody] GraphicPageGuidModel model)
        {
            var returnValue = CanOpenGraphicResponse.Invalid;
            try
            {
                string path = model.graphicName;

                var guid = model.pageGuid;

                bool tpltIsNew;
                bool gExists;
                bool result;
                string logMessage;
                string graphicPath;

                if (string.IsNullOrEmpty(path))
                {
                    returnValue = CanOpenGraphicResponse.False;
                    return (int)returnValue;
                }

                if (path.Contains("*SV_SV*"))
                {
                    path = path.Replace("*SV_SV*", "/");
                }

                var webViewer = WebApiServer.getCurrentWebViewer(guid);
                if (webViewer is null || webViewer.CurrentUser is null)
                {
                    returnValue = CanOpenGraphicResponse.Invalid;
                    return (int)returnValue;
                }

                string gPath = Paths.FormPath(Paths.GraphicsPath, $"{path}.gra")
                              .Replace(Path.DirectorySeparatorChar.ToString(), "/");

                string tpltPath = Paths.FormPath(Paths.TemplatesPath, $"{path}.tplt")
                                   .Replace(Path.DirectorySeparatorChar.ToString(), "/");

                gExists = System.IO.File.Exists(gPath);
                tpltIsNew = !gExists;
                graphicPath = tpltIsNew ? tpltPath : gPath;

                if (!gExists && !System.IO.File.Exists(tpltPath))
                {
                    returnValue = CanOpenGraphicResponse.Invalid;
                    return (int)returnValue;
                }

                result = false;
                IDocument? doc = OpenGraphicDocument(tpltIsNew, graphicPath);
                if (doc is not null)
                {
                    result = PermissionHandler.CanOpenGraphics(doc as IGraphicSecurity, webViewer.CurrentUser.UserProfile);
                }

                if (result)
                {
                    returnValue = CanOpenGraphicResponse.True;
                    return (int)returnValue;
                }

                logMessage = string.Format(StringTable.Security_CantOpenGraphic, webViewer.CurrentUser.Name, path);
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Runtime, logMessage);
                returnValue = CanOpenGraphicResponse.False;
            }
            catch (Exception)
            {
                // Hide server unhandled exception
                returnValue = CanOpenGraphicResponse.Invalid;
            }

            return (int)returnValue;
        }

        private GDocument? OpenGraphicDocument(bool isTemplate, string path)
        {
            IDocument? doc = null;

            Thread t = new Thread(Open);
            t.SetApartmentState(ApartmentState.STA);

            t.Start();
            t.Join(); //Wait to return the value

            return doc as GDocument;

            void Open()
            {
                try
                {
                    doc = new GDocument(isTemplate).Open(path);
                }
                catch (Exception ex)
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.CoreData, ex.Message);
                    doc = null;
                }
            }
        }


        /// <summary>
        /// Method to check if user can execute do action of a selected object.
        /// </summary>
        /// <param name="model"> An object of type GraphicPageGuidModel. It may have these values:
        /// graphicName: Name of graphic, pageGuid: Unique id for every switchPage </param>
        /// <returns> a dictionary where the first entry is Disabled objects and the other is Enabled</returns>
        [HttpPost("objectsIsEnabled")]
        public Dictionary<string, string[]> ObjectsIsEnabled([FromBody] GraphicPageGuidModel model)
        {
            string path = model.graphicName;
            var guid = model.pageGuid;

            if (String.IsNullOrEmpty(path))
                return new Dictionary<string, string[]>();

            if (path.Contains("*SV_SV*"))
            {
                path = path.Replace("*SV_SV*", "/");
            }

            var dictionary = new Dictionary<string, string[]>();
            var disabledObjects = new List<string>();
            var enabledObjects = new List<string>();

            var gEditor = new GEditor();
            var tpltEditor = new GEditor(true);
            string gPath = Paths.FormPath(Paths.GraphicsPath, path + "." + gEditor.Extention).Replace("\\", "/");
            string tpltPath = Paths.FormPath(Paths.TemplatesPath, path + "." + tpltEditor.Extention).Replace("\\", "/");

            var doc = OpenGraphicDocument(!System.IO.File.Exists(gPath), System.IO.File.Exists(gPath) ? gPath : tpltPath);
            
            var webViewer = WebApiServer.getCurrentWebViewer(guid);
            if (doc is not null && webViewer is not null && webViewer.CurrentUser is not null)
            {
                foreach (IGraphicObject graphicObject in doc.Items)
                {
                    if (graphicObject is GViewElement) //guard. Nested objects are only valid inside group object. GViewElement is not child of AbstractGObject
                        continue;
                    if (!PermissionHandler.CanEditDoAction(graphicObject, webViewer.CurrentUser.UserProfile))
                    {
                        disabledObjects.Add(graphicObject.Name.Text);
                        continue;
                    }

                    //Enabled - Visibility
                    if (graphicObject is AbstractGObject gObject)
                    {
                        bool hasTag = ((gObject.IsEnabled.LogicalExpr != null) && (gObject.IsEnabled.LogicalExpr.HasTagExpression));
                        if (hasTag == false)
                        {
                            if (gObject.IsEnabled.ExpressionBool == true)
                            {
                                enabledObjects.Add(graphicObject.Name.Text);
                            }
                            else
                            {
                                disabledObjects.Add(graphicObject.Name.Text);
                            }
                        }
                    }
                }
            }

            dictionary["DisabledObjects"] = disabledObjects.ToArray();
            dictionary["EnabledObjects"] = enabledObjects.ToArray();
            return dictionary;
        }

        /// <summary>
        /// Method to get activated time.
        /// </summary>
        /// <param name="model"> An object of type PageGuidModel. It may have these values:
        ///  pageGuid: Unique id for every switchPage </param>
        /// <returns> date as string</returns>
        [HttpPost("getActivatedTime")]
        public string getActivatedTime([FromBody] PageGuidModel model)
        {
            var webViewer = WebApiServer.getCurrentWebViewer(model.pageGuid);
            if (webViewer is not null)
            {
                var time = webViewer.ActivatedTime;
                return time.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator, System.Globalization.CultureInfo.InvariantCulture);
            }
            return "";
        }

        /// <summary>
        /// Method to get login blocked time on 'login blocked'
        /// </summary>
        /// <param name="model"> An object of type PageGuidModel. It may have these values:
        ///  pageGuid: Unique id for every switchPage </param>
        /// <returns> Seconds left of the login block, or -1 if the login is not blocked</returns>
        [HttpPost("getLoginBlockTime")]
        public int getLoginBlockTime([FromBody] PageGuidModel model)
        {
            var webViewer = WebApiServer.getCurrentWebViewer(model.pageGuid);
            
            if (webViewer is null)
            {
                return -1;
            }

            if (webViewer.IsLoginBlocked)
            {
                return webViewer.LoginBlockSecondsLeft;
            }

            return -1;
        }
        /// <summary>
        /// Method to change activated time.
        /// </summary>
        /// <param name="model"> An object of type GraphicsModel. It may have these values:
        /// pageGuid: Unique id for every switchPage, newTime: the new activated time </param>
        [HttpPost("setActivatedTime")]
        public void setActivatedTime([FromBody] GraphicsModel model)
        {
            try
            {
                var webViewer = WebApiServer.getCurrentWebViewer(model.pageGuid);
                DateTime date;
                IFormatProvider theCultureInfo = new System.Globalization.CultureInfo("en-US", true);
                Console.WriteLine(model.newTime);
                Console.WriteLine(ProjectSettingsHandler.DateFormat + " " + ProjectSettingsHandler.TimeFormat);

                date = System.DateTime.ParseExact(model.newTime, ProjectSettingsHandler.DateFormat + " " + ProjectSettingsHandler.TimeFormat, theCultureInfo);

                if (webViewer is not null)
                {
                    webViewer.ActivatedTime = date;
                }
            }
            catch
            {

            }
          
        }

        /// <summary>
        /// Method to get current user
        /// </summary>
        /// <param name="model"> An object of type PageGuidModel. It may have these values:
        /// pageGuid: Unique id for every switchPage </param>
        /// <returns> current user</returns>
        [HttpPost("getCurrentUser")]
        public string getCurrentUser([FromBody] PageGuidModel model)
        {
            var webViewer = WebApiServer.getCurrentWebViewer(model.pageGuid);
            if(webViewer is not null)
            {
                if(webViewer.CurrentUser != null)
                {
                    return webViewer.CurrentUser.Name;
                }
            }
            return "";
        }

        /// <summary>
        /// Method to get current user (called by web server)
        /// </summary>
        /// <param name="model"> An object of type PageGuidModel. It may have these values:
        /// pageGuid: Unique id for every switchPage </param>
        /// <returns> current user</returns>
        [HttpPost("getCurrentUser2")]
        public Object? getCurrentUser2([FromBody] PageGuidModel model)
        {
            var webViewer = WebApiServer.getCurrentWebViewer(model.pageGuid);
            if (webViewer is not null)
            {
                if (webViewer.CurrentUser is not null)
                {
                    var ret = new
                    {
                        CanCloseGr = webViewer.CurrentUser.UserProfile.CanCloseGraphics,
                        CanExecuteTask = webViewer.CurrentUser.UserProfile.CanSwitchTask
                    };
                    return ret;
                }
            }
            return null;
        }

        /// <summary>
        /// Method to set current user
        /// </summary>
        /// <param name="model"> An object of type GraphicsModel. It may have these values:
        /// pageGuid: Unique id for every switchPage, newUser: name of the new user</param>
        [HttpPost("setCurrentUser")]
        public void setCurrentUser([FromBody] GraphicsModel model)
        {
            var webViewer = WebApiServer.getCurrentWebViewer(model.pageGuid);
            if (webViewer is not null) { 
                var user = SecurityHandler.TryGetUser(model.newUser, null, null);
                if (user is not null)
                {
                    webViewer.CurrentUser = user;
                }
            }
        }

        /// <summary>
        /// Method to check security info.
        /// </summary>
        /// <param name="model"> An object of type SecurityInfoModel. It may have these values:
        /// graphicName: Name of graphic, project: Project info to be checked, lastModified: the file last modified date, pageGuid: Unique id for every switchPage </param>
        /// <returns>ServiceCommonTypes.CheckSecurityWeb class as JSON string</returns>
        [HttpPost("GetSecurityInfo")]
        public string GetSecurityInfo([FromBody] SecurityInfoModel model)
        {
            string ip = WebApiServer.GetClientIp(Request);
            if (LicenseInfo.CheckDisconnectedIpAtWeb(ip))
            {
                var disconClient = new CheckSecurityWeb() { IsDisconnected = true };
                return JsonHelper.ConvertToJsonString(disconClient);
            }
            LicenseInfo.AddViewerConnected(ip);
            var lic = new CheckSecurityWeb();

            if (model.VerifyAll)
            {
                // Check project
                lic.CheckProject = CheckProjectKey(model.project, model.lastModified);

                // Check can open graphic
                lic.CanOpenGraphic = CanOpenGraphic(new GraphicPageGuidModel
                {
                    graphicName = model.graphicName,
                    pageGuid = model.pageGuid
                });

                // Check objects is enabled
                lic.ObjectsIsEnabled = ObjectsIsEnabled(new GraphicPageGuidModel
                {
                    graphicName = model.graphicName,
                    pageGuid = model.pageGuid
                });
            }

            // Security objects
            lic.CurrentUser = getCurrentUser(new PageGuidModel { pageGuid = model.pageGuid });
            lic.ActivatedTime = getActivatedTime(new PageGuidModel { pageGuid = model.pageGuid });
            lic.CanLogoff = lic.CurrentUser != ProjectSettingsHandler.InitialUser;
            lic.IsDisconnected = false;

            return JsonHelper.ConvertToJsonString(lic);
        }

        /// <summary>
        /// Method to check project. Called by runtime.
        /// </summary>
        /// <param name="model"> An object of type ProjectModel. It may have these values:
        /// project: Encrypted key from project, lastModified: the file last modified date </param>
        /// <returns>1 for true, 0  for false</returns>
        [HttpPost("checkProject")]
        public bool CheckProject([FromBody] ProjectModel model)
        {
            return CheckProjectKey(model.project, model.lastModified);
        }

        private bool CheckProjectKey(string encryptedProject, string lastModified)
        {
            try
            {
                string[] parts = new ConfigSuite.Security.Crypt().Decrypt(encryptedProject).Split('&');

                if (parts.Length > 1)
                {
                    string key = parts[0];

                    if (key.Equals(ProjectSettingsHandler.Guid))
                        return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// Method to check if security is disabled.
        /// </summary>
        /// <returns>Security disabled state</returns>
        [HttpPost("isSecurityEnabled")]
        public bool IsSecurityEnabled()
        {
            string val = ConfigSuite.Security.PermissionConfig._crypt.Decrypt(ProjectSettingsHandler.SecurityOff.ToString());

            return val == bool.FalseString;
        }
    }
}
