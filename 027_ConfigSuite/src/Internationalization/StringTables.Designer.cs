namespace ConfigSuite.Internationalization {
    public partial class StringTable {

        /// <summary>
        ///   Looks up a localized string similar to Enable WatchDog:.
        /// </summary>
        public static string WatchDog_IsEnabled {
            get {
                return ResourceManager.GetString("WatchDog_IsEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Message:.
        /// </summary>
        public static string WatchDog_Message {
            get {
                return ResourceManager.GetString("WatchDog_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Priority:.
        /// </summary>
        public static string WatchDog_Priority {
            get {
                return ResourceManager.GetString("WatchDog_Priority", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time:.
        /// </summary>
        public static string WatchDog_Time {
            get {
                return ResourceManager.GetString("WatchDog_Time", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Web-Acess:  The user {0} has no permission!.
        /// </summary>
        public static string Web_User_Without_Permission {
            get {
                return ResourceManager.GetString("Web_User_Without_Permission", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Web is closed.
        /// </summary>
        public static string WebClose {
            get {
                return ResourceManager.GetString("WebClose", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to WebFunction_NotSupported:  {0}.
        /// </summary>
        public static string WebFunction_NotSupported {
            get {
                return ResourceManager.GetString("WebFunction_NotSupported", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to WebLog Error! Wrong user input..
        /// </summary>
        public static string WebLogError {
            get {
                return ResourceManager.GetString("WebLogError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Web is opened.
        /// </summary>
        public static string WebOpen {
            get {
                return ResourceManager.GetString("WebOpen", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error! Directory does not exist. Please choose another directory.
        ///
        ///.
        /// </summary>
        public static string WebPath_FolderNonExist {
            get {
                return ResourceManager.GetString("WebPath_FolderNonExist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to  Web-Acess: The folder to view options is {0}.
        /// </summary>
        public static string WebPath_FolderView {
            get {
                return ResourceManager.GetString("WebPath_FolderView", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to WebPort_Changed: From {0} to {1}.
        /// </summary>
        public static string WebPort_Changed {
            get {
                return ResourceManager.GetString("WebPort_Changed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to WebPort_PortAreadyInUse:  {0}.
        /// </summary>
        public static string WebPort_PortAreadyInUse {
            get {
                return ResourceManager.GetString("WebPort_PortAreadyInUse", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Web is starting.
        /// </summary>
        public static string WebStarting {
            get {
                return ResourceManager.GetString("WebStarting", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Web is stopping.
        /// </summary>
        public static string WebStopping {
            get {
                return ResourceManager.GetString("WebStopping", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ¿Confirm Delete?.
        /// </summary>
        public static string WhatsApp_ConfirmDelete {
            get {
                return ResourceManager.GetString("WhatsApp_ConfirmDelete", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phone Number:.
        /// </summary>
        public static string WhatsApp_PhoneNumber {
            get {
                return ResourceManager.GetString("WhatsApp_PhoneNumber", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Twilio Account SID:.
        /// </summary>
        public static string WhatsApp_TwilioAccountSID {
            get {
                return ResourceManager.GetString("WhatsApp_TwilioAccountSID", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Auth Token:.
        /// </summary>
        public static string WhatsApp_TwilioAuthToken {
            get {
                return ResourceManager.GetString("WhatsApp_TwilioAuthToken", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to XML files|*.xml|All files|*.*.
        /// </summary>
        public static string XmlFilesFilter {
            get {
                return ResourceManager.GetString("XmlFilesFilter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error when try to zip project {0}.
        /// </summary>
        public static string ZipProjectError {
            get {
                return ResourceManager.GetString("ZipProjectError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fit to Window.
        /// </summary>
        public static string ZoomControler_FitToWindow {
            get {
                return ResourceManager.GetString("ZoomControler_FitToWindow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zoom In.
        /// </summary>
        public static string ZoomIn {
            get {
                return ResourceManager.GetString("ZoomIn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zoom Out.
        /// </summary>
        public static string ZoomOut {
            get {
                return ResourceManager.GetString("ZoomOut", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select the zoom level.
        /// </summary>
        public static string ZoomSelectLevel {
            get {
                return ResourceManager.GetString("ZoomSelectLevel", resourceCulture);
            }
        }
    }
}
