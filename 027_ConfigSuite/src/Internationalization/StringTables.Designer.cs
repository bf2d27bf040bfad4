namespace ConfigSuite.Internationalization {
    public partial class StringTable {

        /// <summary>
        ///   Looks up a localized string similar to Enable WatchDog:.
        /// </summary>
        public static string WatchDog_IsEnabled {
            get {
                return ResourceManager.GetString("WatchDog_IsEnabled", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Message:.
        /// </summary>
        public static string WatchDog_Message {
            get {
                return ResourceManager.GetString("WatchDog_Message", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Priority:.
        /// </summary>
        public static string WatchDog_Priority {
            get {
                return ResourceManager.GetString("WatchDog_Priority", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time:.
        /// </summary>
        public static string WatchDog_Time {
            get {
                return ResourceManager.GetString("WatchDog_Time", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Web-Acess:  The user {0} has no permission!.
        /// </summary>
        public static string Web_User_Without_Permission {
            get {
                return ResourceManager.GetString("Web_User_Without_Permission", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Web is closed.
        /// </summary>
        public static string WebClose {
            get {
                return ResourceManager.GetString("WebClose", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to WebFunction_NotSupported:  {0}.
        /// </summary>
        public static string WebFunction_NotSupported {
            get {
                return ResourceManager.GetString("WebFunction_NotSupported", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to WebLog Error! Wrong user input..
        /// </summary>
        public static string WebLogError {
            get {
                return ResourceManager.GetString("WebLogError", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Web is opened.
        /// </summary>
        public static string WebOpen {
            get {
                return ResourceManager.GetString("WebOpen", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error! Directory does not exist. Please choose another directory.
        ///
        ///.
        /// </summary>
        public static string WebPath_FolderNonExist {
            get {
                return ResourceManager.GetString("WebPath_FolderNonExist", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to  Web-Acess: The folder to view options is {0}.
        /// </summary>
        public static string WebPath_FolderView {
            get {
                return ResourceManager.GetString("WebPath_FolderView", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to WebPort_Changed: From {0} to {1}.
        /// </summary>
        public static string WebPort_Changed {
            get {
                return ResourceManager.GetString("WebPort_Changed", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to WebPort_PortAreadyInUse:  {0}.
        /// </summary>
        public static string WebPort_PortAreadyInUse {
            get {
                return ResourceManager.GetString("WebPort_PortAreadyInUse", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Web is starting.
        /// </summary>
        public static string WebStarting {
            get {
                return ResourceManager.GetString("WebStarting", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Web is stopping.
        /// </summary>
        public static string WebStopping {
            get {
                return ResourceManager.GetString("WebStopping", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ¿Confirm Delete?.
        /// </summary>
        public static string WhatsApp_ConfirmDelete {
            get {
                return ResourceManager.GetString("WhatsApp_ConfirmDelete", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phone Number:.
        /// </summary>
        public static string WhatsApp_PhoneNumber {
            get {
                return ResourceManager.GetString("WhatsApp_PhoneNumber", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Twilio Account SID:.
        /// </summary>
        public static string WhatsApp_TwilioAccountSID {
            get {
                return ResourceManager.GetString("WhatsApp_TwilioAccountSID", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Auth Token:.
        /// </summary>
        public static string WhatsApp_TwilioAuthToken {
            get {
                return ResourceManager.GetString("WhatsApp_TwilioAuthToken", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to XML files|*.xml|All files|*.*.
        /// </summary>
        public static string XmlFilesFilter {
            get {
                return ResourceManager.GetString("XmlFilesFilter", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error when try to zip project {0}.
        /// </summary>
        public static string ZipProjectError {
            get {
                return ResourceManager.GetString("ZipProjectError", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fit to Window.
        /// </summary>
        public static string ZoomControler_FitToWindow {
            get {
                return ResourceManager.GetString("ZoomControler_FitToWindow", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zoom In.
        /// </summary>
        public static string ZoomIn {
            get {
                return ResourceManager.GetString("ZoomIn", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zoom Out.
        /// </summary>
        public static string ZoomOut {
            get {
                return ResourceManager.GetString("ZoomOut", o3oUdgGF9ZV);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select the zoom level.
        /// </summary>
        public static string ZoomSelectLevel {
            get {
                return ResourceManager.GetString("ZoomSelectLevel", o3oUdgGF9ZV);
            }
        }
    }
}
