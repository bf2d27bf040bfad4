namespace Kernel.Clients
{
    using GrpcProto.Protos;
    using ConfigSuite.ProjectSettings;
    using Kernel.Engine;
    using Kernel.Helpers;
    using Kernel.Messages;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ConfigSuite.Configuration;
    using ConfigSuite.Internationalization;

    public partial class TagsClientEngine : AbstractEngine
    {
        #region Public Methods

        /// <summary>
        /// Remove the provided group name from the list of opc groups.
        /// </summary>
        /// <param name="groupName"> The name of the group to be removed.</param>
        /// <returns>Bool true or false</returns>
        public bool DeleteTagsGroup(string groupName)
        {

            try
            {
                // The name is checked before the client is used, so a name with an invalid folder
                // character is never sent to the service. A null groupName makes Any throw; the
                // catch below turns that into false.
                if (groupName.Any(c => Kernel.Helpers.Constants.InvalidFolderChars.Contains(c)))
                {
                    string msg = string.Format(StringTable.SVTags_Exception_InvalidCharacteres, "group name", "SVTags.DeleteTagsGroup");
                    Kernel.Helpers.RuntimeLogger.Log(LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.FunctionLibrary, msg);
                    return false;
                }

                if (!ClientUnavailable())
                {
                    return m_TagsServer.DeleteTagsGroup(new DeleteTagsGroupRequest() { GroupName = groupName }).Deleted;
                }
            }
            catch (Exception ex)
            {

            }
            // False covers an invalid name, an unavailable client, an exception and a service
            // reply of not deleted alike.
            return false;
        }

        /// <summary>
        /// Add the tags into a specified mnemonic.
        /// If the provided group name doesnt exists already, it si going to be created by sv service. 
        /// Tags must be defines as Tag.ModelName.Variable.Variable(Number #) (tag[1])
        /// </summary>
        /// <param name="groupName">Name of the mnemonic used to group tags. </param>
        /// <param name="tagsName">List of tags names in format Tag.ModelName.Variable.Variable(Number #) </param>
        /// <returns>Bool true or false</returns>
        public bool AddTagsToGroup(string groupName, List<string> tagsName)
        {
            try
            {
                if (groupName.Any(c => Kernel.Helpers.Constants.InvalidFolderChars.Contains(c)))
                {
                    string msg = string.Format(StringTable.SVTags_Exception_InvalidCharacteres, "group name", "SVTags.AddTagsToGroup");
                    Kernel.Helpers.RuntimeLogger.Log(LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.FunctionLibrary, msg);
                    return false;
                }

                if (!ClientUnavailable())
                {
                    // The collection initializer adds every name to the repeated protobuf field. A
                    // null list throws inside the try and ends as false. The service creates the
                    // group if it does not exist yet.
                    return m_TagsServer.AddTagsToGroup(new AddTagsToGroupRequest() { GroupName = groupName, TagsName = { tagsName } }).Added;
                }
            }
            catch (Exception ex)
            {

            }
            return false;
        }

        /// <summary>
        /// Removes the specified tags names from the provided group name
        /// </summary>
        /// <param name="groupName">Name of the opc group </param>
        /// <param name="tagsName">Tag name as Tag.<model name>.<variable name>.<variable name>(Number of variable) or Tag.<model name>.<variable name>.<variable name> for non indexed</param>
        /// <returns>Bool true or false</returns>
        public bool RemoveTagsFromGroup(string groupName, List<string> tagsName)
        {
            try
            {
                if (groupName.Any(c => Kernel.Helpers.Constants.InvalidFolderChars.Contains(c)))
                {
                    string msg = string.Format(StringTable.SVTags_Exception_InvalidCharacteres, "group name", "SVTags.RemoveTagsFromGroup");
                    Kernel.Helpers.RuntimeLogger.Log(LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.FunctionLibrary, msg);
                    return false;
                }

                if (!ClientUnavailable())
                {
                    // Tags are matched by the full name format given in the summary, with or
                    // without the index.
                    return m_TagsServer.RemoveTagsFromGroup(new RemoveTagsFromGroupRequest() { GroupName = groupName, TagsName = { tagsName } }).Removed;
                }
            }
            catch (Exception ex)
            {

            }
            return false;
        }

        /// <summary>
        /// Returns a dictionary containing the properties of an alarm notification.
        /// </summary>
        private static Dictionary<string, string> CreateDictionary(AlarmNotificationItemProto c)
        {
            // Keys compare with OrdinalIgnoreCase, so a caller asking for "email" or "HIHI" gets
            // the same entry as "Email" or "HiHi". The limit flags hold bool.ToString() text, so
            // they read "True" or "False". Email and Whatsapp list the aliases of the notification
            // items that have that flag set, joined with ';'. For example, item A (email), B
            // (WhatsApp) and C (both) give Email "A;C" and Whatsapp "B;C". Both are an empty
            // string when no item matches.
            return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
                { "Alias", c.Alias},
                { "LoLo", c.IsLoLo.ToString()},
                { "Lo", c.IsLo.ToString()},
                { "Hi", c.IsHi.ToString()},
                { "HiHi", c.IsHiHi.ToString()},
                { "Deviation", c.IsDeviation.ToString()},
                { "Freeze", c.IsFreeze.ToString()},
                { "True",  c.IsTrue.ToString()},
                { "False", c.IsFalse.ToString()},
                { "Email", string.Join(";", c.NotificationItems.Where(oo => oo.IsEmail == true).Select(oo => oo.Alias).ToList()) },
                { "Whatsapp", string.Join(";", c.NotificationItems.Where(oo => oo.IsWhatsApp == true).Select(oo => oo.Alias).ToList()) },
                { "Subject", c.Subject },
                { "Body", c.Body },
                { "IsEnabled", c.IsEnabled.ToString() },
            };
        }

        /// <summary>
        /// Returns a list of dictionaries, each one contains all the information from a notification.
        /// </summary>
        /// <param name="groupName">Notificatiob poc group name - from notifications.ini</param>
        /// <returns>List of dictionaries </returns>
        public List<Dictionary<string, string>> GetNotificationInfo(string groupName)
        {
            try
            {
                if (groupName.Any(c => Kernel.Helpers.Constants.InvalidFolderChars.Contains(c)))
                {
                    string msg = string.Format(StringTable.SVTags_Exception_InvalidCharacteres, "group name", "SVTags.GetNotificationInfo");
                    Kernel.Helpers.RuntimeLogger.Log(LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.FunctionLibrary, msg);
                }

                if (!ClientUnavailable())
                {
                    var resp = m_TagsServer.GetNotificationsInfo(new GetNotificationsInfoRequest() { GroupName = groupName }).Notifications;
                    // Each proto notification is flattened through CreateDictionary, so every
                    // entry has the same key set.
                    return resp.Select(c => CreateDictionary(c)).ToList();
                }
            }
            catch (Exception ex)
            {

            }
            // Failure gives an empty list, never null, so callers can enumerate the result without
            // a check.
            return new List<Dictionary<string, string>>();
        }

        /// <summary>
        /// Returns a dicionary with all the information from a single notification (including all attached notification items (bool true for given variable))
        /// </summary>
        /// <param name="groupName">Notificatiob poc group name - from notifications.ini</param>
        /// <param name="notificationAlias">Notification name</param>
        /// <returns>Dictionary containing all information from notification</returns>
        public Dictionary<string, string> GetNotificationInfo(string groupName, string notificationAlias)
        {
            try
            {
                if (groupName.Any(c => Kernel.Helpers.Constants.InvalidFolderChars.Contains(c)))
                {
                    string msg = string.Format(StringTable.SVTags_Exception_InvalidCharacteres, "group name", "SVTags.GetNotificationInfo");
                    Kernel.Helpers.RuntimeLogger.Log(LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.FunctionLibrary, msg);
                }

                if (!ClientUnavailable())
                {
                    var resp = m_TagsServer.GetNotificationInfo(new GetNotificationInfoRequest() { GroupName = groupName, NotificationAlias = notificationAlias }).Notification;
                    return CreateDictionary(resp);
                }
            }
            catch (Exception ex)
            {

            }
            // Failure gives an empty dictionary. Callers that index a key such as "Alias" must
            // check that the key exists first.
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Create an OPC notification record on sv service, and uses provided properties on the dictionary to create the record. 
        /// Returns the error code reported by the service, or -1 if the request could not be made.
        /// </summary>
        /// <param name="groupName">Notificatiob poc group name - from notifications.ini</param>
        /// <param name="alias">Notification alias used to be created</param>
        /// <param name="properties">Dictionary containing properties to be sent to sv.</param>
        /// <returns>Error code</returns>
        public int CreateNotification(string groupName, string alias, Dictionary<string, string> properties)
        {
            try
            {
                if (groupName.Any(c => Kernel.Helpers.Constants.InvalidFolderChars.Contains(c)))
                {
                    string msg = string.Format(StringTable.SVTags_Exception_InvalidCharacteres, "group name", "SVTags.CreateNotification");
                    Kernel.Helpers.RuntimeLogger.Log(LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.FunctionLibrary, msg);
                }

                if (!ClientUnavailable())
                {
                    // The properties are copied into the request's map field. The return value is
                    // the service's own error code; -1 below is this client's own value for no
                    // reply.
                    return m_TagsServer.CreateNotification(new CreateNotificationRequest() { GroupName = groupName, Alias = alias, Properties = { properties } }).Error;
                }
            }
            catch
            {

            }
            // -1 means the call was never completed: the client was unavailable or the request
            // threw.
            return -1;
        }

        /// <summary>
        /// Removed specified notification from list.
        /// </summary>
        /// <param name="groupName">Notificatiob poc group name - from notifications.ini</param>
        /// <param name="alias">Notification alias used to be deleted</param>
        /// <returns>Error code reported by the service, or -1 if the request could not be made</returns>
        public int DeleteNotification(string groupName, string alias)
        {
            try
            {
                if (groupName.Any(c => Kernel.Helpers.Constants.InvalidFolderChars.Contains(c)))
                {
                    string msg = string.Format(StringTable.SVTags_Exception_InvalidCharacteres, "group name", "SVTags.DeleteNotification");
                    Kernel.Helpers.RuntimeLogger.Log(LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.FunctionLibrary, msg);
                }

                if (!ClientUnavailable())
                {
                    return m_TagsServer.DeleteNotification(new DeleteNotificationRequest() { GroupName = groupName, Alias = alias }).Error;
                }
            }
            catch
            {

            }
            // -1 means no reply was received, just as in CreateNotification.
            return -1;
        }

        public List<string> GetViewerTags(ref List<string> retentives)
        {
            try
            {
                if (!ClientUnavailable())
                {
                    var resp = m_TagsServer.GetViewerTags(new GetViewerTagsRequest() { });
                    if (retentives is not null)
                    {
                        // Retentive tags are appended to the caller's list, not put in its place,
                        // so entries already in it stay. When the list is null, retentives are
                        // skipped and only the viewer tags come back.
                        retentives.AddRange(resp.Retentives.ToList());
                    }
                    // On an unavailable client or an exception this returns an empty list, and
                    // retentives is left as it was.
                    return resp.Tags.ToList();
                }
            }
            catch
            {

            }
            return new List<string>();
        }

        public List<string> GetAlarmConfig(string docName)
        {
            try
            {
                if (!ClientUnavailable())
                {
                    var resp = m_TagsServer.GetAlarmConfig(new GetAlarmConfigRequest() { DocName = docName });
                    if (!resp.HasError)
                    {
                        // Null here means the service sent no config. The same null is returned on
                        // a service error, an unavailable client or an exception, so callers
                        // cannot tell these cases apart.
                        return resp.Config is null ? null : resp.Config.ToList();

                    }
                }
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        public bool SetAlarmConfig(string docName, int saveType, string connItem)
        {
            try
            {
                if (!ClientUnavailable())
                {
                    // saveType and connItem go through unchanged. Their meaning is decided by the
                    // service.
                    return m_TagsServer.SetAlarmConfig(new SetAlarmConfigRequest() { DocName = docName, SaveType = saveType, ConnItem = connItem }).Ok;
                }
            }
            catch (Exception ex)
            {
            }
            // False covers both a reply without Ok and a call that never completed.
            return false;
        }

        public List<string> GetSaveHist(string tagName)
        {
            try
            {
                if (!ClientUnavailable())
                {
                    var resp = m_TagsServer.GetSaveHist(new GetSaveHistRequest() { TagName = tagName });
                    if (!resp.HasError)
                    {
                        // Null follows the same rules as GetAlarmConfig: no config, a service
                        // error, no client or an exception.
                        return resp.Config is null ? null : resp.Config.ToList();

                    }
                }
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        public bool SetSaveHist(string tagName, bool saveAlarmHist, int daysToKeep)
        {
            try
            {
                if (!ClientUnavailable())
                {
                    // daysToKeep is sent without a range check. The service decides what zero or
                    // negative values mean.
                    return m_TagsServer.SetSaveHist(new SetSaveHistRequest() { TagName = tagName, SaveAlarmHist = saveAlarmHist, DaysToKeep = daysToKeep }).Ok;
                }
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        #endregion
    }
}
