/*
 * Decides whether a profile may do runtime actions: edit or act on graphic objects, e-sign, open
 * or close graphics, start or shut down the application, open the task manager and switch tasks.
 * It also builds the lists of permission entries that apply to an object or graphic. Each Can
 * check starts with IsSecurityOff, and a true answer there bypasses every other rule. Per-object
 * checks first look for an explicit per-profile entry in a local security config, and for domain
 * profiles they try each dependent profile. They then fall back to the parent graphic's entries
 * where the overload supports it, and finally to the profile's own default flag. File-based
 * overloads read that config from the graphic file's XML, and static runtime flags suspend
 * IsReadOnly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using ConfigSuite.RuntimeConfiguration;
using Kernel.Helpers;
using Kernel.Messages;

namespace Kernel.Security
{
    /// <summary>
    /// Holds only static members; being abstract, it cannot be created directly.
    /// </summary>
    public abstract class PermissionHandler
    {
        #region Variables

        /// <summary>
        /// Cached result of IsSecurityOff, null until the setting has been read. Only a cached true
        /// short-circuits later calls; a cached false is re-read on every call. Once security is
        /// seen as off, only a forced call notices it being switched back on.
        /// </summary>
        private static bool? _isSecurityOff;

        #endregion

        #region Check permissions for kernel tasks

        /// <summary>
        /// Is the security management disable.
        /// </summary>
        /// <param name="forced">Is it a forced check. If true the cached value is ignored.</param>
        /// <returns>True if the security management is disable.</returns>
        public static bool IsSecurityOff(bool forced = false)
        {
            // Any failure while reading or decrypting the setting falls to the catch and reports
            // security as on (false), leaving the cache unchanged.
            try
            {
                // Cache hit only for a true value and only when not forced. Example: with a cached
                // false, the method re-reads ProjectSettingsHandler.SecurityOff.
                if (!forced && _isSecurityOff != null && _isSecurityOff.Value)
                    return _isSecurityOff.Value;

                string sSecurityOff = ProjectSettingsHandler.SecurityOff;

                // The empty-setting answer of true is not cached, so the setting is read again on
                // the next call.
                if (string.IsNullOrEmpty(sSecurityOff)) //Per le applicazioni precedenti alla versione 4.0
                    return true;

                // The stored setting is decrypted and parsed with Convert.ToBoolean; text that is
                // not a boolean throws and ends in the catch. Whatever value parses is cached, but
                // only true is reused later.
                _isSecurityOff = Convert.ToBoolean(PermissionConfig._crypt?.Decrypt(sSecurityOff));
                return _isSecurityOff.Value;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Has the user permission to edit/doAction on the graphic object.
        /// </summary>
        /// <param name="oGraphicObject">The graphic object you ask to edit/doAction</param>
        /// <returns>True if the user has permission to edit/doAction the object.</returns>
        public static bool CanEditDoAction(IObjectSecurity oGraphicObject)
        {
            // Uses SecurityHandler.CurrentProfile; the overload taking a profile holds the rules.
            return CanEditDoAction(oGraphicObject, SecurityHandler.CurrentProfile);
        }
        
        public static bool CanEditDoAction(LocalSecurityConfig localSecurityConfig)
        {
            return CanEditDoAction(localSecurityConfig, SecurityHandler.CurrentProfile);
        }

        /// <summary>
        /// Has the user permission to edit/doAction on the graphic object.
        /// </summary>
        /// <param name="oGraphicObject">The graphic object you ask to edit/doAction</param>
        /// <param name="currentProfile">Profile on which make the check.</param>
        /// <returns>True if the user has permission to edit/doAction the object.</returns>
        public static bool CanEditDoAction(IObjectSecurity oGraphicObject, Profile currentProfile)
        {
            // res carries the latest explicit answer found; null means no entry applied yet.
            bool? res = null;
            // Security off grants the action before the object is even examined.
            if (IsSecurityOff())
                return true;

            // A null object is denied, while an object with no CanEditDoAction config is allowed
            // outright.
            if (oGraphicObject == null)
                return false;

            if (oGraphicObject.CanEditDoAction == null)
                return true;

            // Domain profiles with dependents are judged through those dependents: one explicit
            // true from any of them grants access at once.
            if (currentProfile.IsDomainProfile && currentProfile.DependentProfiles.Count > 0)
            {
                foreach (Profile profile in currentProfile.DependentProfiles)
                {
                    if (res == true)
                        continue;

                    // res is overwritten on each pass, so after the loop it holds only the last
                    // dependent's answer. Example: A gives false and B has no entry, so res is
                    // null and the parent graphic is consulted. If A has no entry and B gives
                    // false, res is false and false is returned.
                    res = oGraphicObject.CanEditDoAction.getLocalPermission(profile.Id);
                    if (res == null || !res.Value) continue;
                    return true;
                }

                if (res != null) return res.Value;

                // With no parent CanEditDoAction config the domain profile is allowed. Otherwise
                // the same dependent search runs against the parent's map.
                if (oGraphicObject.ParentSecurity?.CanEditDoAction == null)
                    return true;

                foreach (Profile profile in currentProfile.DependentProfiles)
                {
                    if (res == true)
                        continue;

                    // Again only the last dependent's parent answer survives. If it is still null,
                    // the check below falls to the domain profile's own CanEditDoAction flag.
                    res = oGraphicObject.ParentSecurity.CanEditDoAction.getLocalPermission(profile.Id);
                    if (res == null || !res.Value) continue;
                    return true;
                }
            }
            else
            {
                // For a plain profile, the object's own explicit entry wins, then the parent's
                // entry; a parent without a CanEditDoAction config counts as true.
                res = oGraphicObject.CanEditDoAction.getLocalPermission(currentProfile.Id);
                if (res != null) return res.Value;

                // Example: profile 7 has no entry on the object and 7→false on the parent, so the
                // result is false. With no parent config the result is true. A parent config
                // lacking 7 gives null, so the profile default decides.
                res = oGraphicObject.ParentSecurity?.CanEditDoAction == null
                    ? true
                    : oGraphicObject.ParentSecurity.CanEditDoAction.getLocalPermission(currentProfile.Id);
            }

            if (res != null) return res.Value;

            // Reached only when neither the object, its parent nor any dependent profile has an
            // explicit entry.
            return currentProfile.CanEditDoAction;
        }

        /// <summary>
        /// Has the user permission to edit/doAction on the graphic object.
        /// </summary>
        /// <param name="oPermissionsObjects">The graphic object you ask to edit/doAction</param>
        /// <param name="currentProfile">Profile on which make the check.</param>
        /// <returns>True if the user has permission to edit/doAction the object.</returns>
        public static bool CanEditDoAction(LocalSecurityConfig oPermissionsObjects, Profile currentProfile)
        {
            // Same dependent-profile rules as the IObjectSecurity overload, applied to a bare
            // config. There is no parent fallback, so a missing entry goes straight to the
            // profile's CanEditDoAction flag.
            bool? res = null;
            if (IsSecurityOff())
                return true;

            if (oPermissionsObjects == null)
                return false;

            // A config with a null Permissions map allows the action.
            if (oPermissionsObjects.Permissions == null)
                return true;

            if (currentProfile.IsDomainProfile && currentProfile.DependentProfiles.Count > 0)
            {
                foreach (Profile profile in currentProfile.DependentProfiles)
                {
                    if (res == true)
                        continue;

                    // As above, when no dependent answers true, only the last dependent's answer
                    // survives the loop.
                    res = oPermissionsObjects.getLocalPermission(profile.Id);
                    if (res == null || !res.Value) continue;
                    return true;
                }
            }
            else
                res = oPermissionsObjects.getLocalPermission(currentProfile.Id);

            if (res != null) return res.Value;

            return currentProfile.CanEditDoAction;
        }

        /// <summary>
        /// Has the user permission to e-sign on the graphic object.
        /// </summary>
        /// <param name="oGraphicObject">The graphic object you ask to e-sign</param>
        /// <param name="profile">Profile on which make the check.</param>
        /// <returns>True if the user has permission to e-sign the object.</returns>
        public static bool CanEsign(IObjectSecurity oGraphicObject, Profile profile)
        {
            bool? res = null;
            if (IsSecurityOff())
                return true;

            if (oGraphicObject == null)
                return false;

            // E-signing has no parent lookup: a null CanEsign config allows it, otherwise the
            // object's entry is used, then profile.CanEsign.
            if (oGraphicObject.CanEsign == null)
                return true;

            if (profile.IsDomainProfile && profile.DependentProfiles.Count > 0)
            {
                foreach (Profile depProfile in profile.DependentProfiles)
                {
                    if (res == true)
                        continue;

                    res = oGraphicObject.CanEsign.getLocalPermission(depProfile.Id);
                    if (res == null || !res.Value) continue;
                    return true;
                }
            }
            else
                res = oGraphicObject.CanEsign.getLocalPermission(profile.Id);

            if (res != null) return res.Value;

            return profile.CanEsign;
        }

        public static bool CanOpenGraphics(IGraphicSecurity oGraphicDocument)
        {
            return CanOpenGraphics(oGraphicDocument, SecurityHandler.CurrentProfile);
        }

        public static bool CanOpenGraphics(IGraphicSecurity oGraphicDocument, Profile currentProfile)
        {
            bool? res = null;
            if (IsSecurityOff())
                return true;

            if (oGraphicDocument == null)
                return false;

            // Unlike the edit and e-sign checks, a null profile is denied here.
            if (currentProfile == null)
                return false;

            if (currentProfile.IsDomainProfile && currentProfile.DependentProfiles.Count > 0)
            {
                foreach (Profile profile in currentProfile.DependentProfiles)
                {
                    if (res == true)
                        continue;

                    // A missing CanOpenThisGraphic config yields null through ?. and so falls to
                    // the profile's CanOpenGraphics default instead of allowing outright.
                    res = oGraphicDocument.CanOpenThisGraphic?.getLocalPermission(profile.Id);
                    if (res == null || !res.Value) continue;
                    return true;
                }
            }
            else
                res = oGraphicDocument.CanOpenThisGraphic?.getLocalPermission(currentProfile.Id);

            if (res != null)
                return res.Value;

            return currentProfile.CanOpenGraphics;
        }

        /// CanOpenGraphics su elementi del sinottico solo se la security del documento prevede
        /// questa opzione
        public static bool CanOpenGraphics(string sGraphicName, Profile currentProfile)
        {
            bool? res = null;
            if (IsSecurityOff())
                return true;

            // The path must exist on disk; the graphic's security is parsed from the file on every
            // call.
            if (!File.Exists(sGraphicName))
                return false;

            if (currentProfile == null)
                return false;

            // Only the first element named CanOpenThisGraphic is used. A null result from a failed
            // read leaves every lookup null, so the profile default decides.
            var oSecurity = ReadGraphicSecurityConfig(sGraphicName, "CanOpenThisGraphic");

            if (currentProfile.IsDomainProfile && currentProfile.DependentProfiles.Count > 0)
            {
                foreach (Profile profile in currentProfile.DependentProfiles)
                {
                    if (res == true)
                        continue;

                    res = oSecurity?.getLocalPermission(profile.Id);
                    if (res == null || !res.Value) continue;
                    return true;
                }
            }
            else
                res = oSecurity?.getLocalPermission(currentProfile.Id);

            if (res != null)
                return res.Value;

            return currentProfile.CanOpenGraphics;
        }

        public static bool CanCloseGraphics(IGraphicSecurity oGraphicDocument)
        {
            return CanCloseGraphics(oGraphicDocument, SecurityHandler.CurrentProfile);
        }

        public static bool CanCloseGraphics(string sGraphicName)
        {
            return CanCloseGraphics(sGraphicName, SecurityHandler.CurrentProfile);
        }

        /// <summary>
        /// Same flow as the document-based CanOpenGraphics, using CanCloseThisGraphic and the
        /// profile's CanCloseGraphics default.
        /// </summary>
        public static bool CanCloseGraphics(IGraphicSecurity oGraphicDocument, Profile currentProfile)
        {
            bool? res = null;
            if (IsSecurityOff())
                return true;

            if (oGraphicDocument == null)
                return false;

            if (currentProfile == null)
                return false;

            if (currentProfile.IsDomainProfile && currentProfile.DependentProfiles.Count > 0)
            {
                foreach (Profile profile in currentProfile.DependentProfiles)
                {
                    if (res == true)
                        continue;

                    // A missing CanCloseThisGraphic config yields null and falls to the profile
                    // default.
                    res = oGraphicDocument.CanCloseThisGraphic?.getLocalPermission(profile.Id);
                    if (res == null || !res.Value) continue;
                    return true;
                }
            }
            else
                res = oGraphicDocument.CanCloseThisGraphic?.getLocalPermission(currentProfile.Id);

            if (res != null)
                return res.Value;

            return currentProfile.CanCloseGraphics;
        }

        public static bool CanCloseGraphics(string sGraphicName, Profile currentProfile)
        {
            bool? res = null;
            if (IsSecurityOff())
                return true;

            if (!File.Exists(sGraphicName))
                return false;

            if (currentProfile == null)
                return false;

            // Same flow as the file-based CanOpenGraphics, reading the CanCloseThisGraphic element
            // instead.
            var oSecurity = ReadGraphicSecurityConfig(sGraphicName, "CanCloseThisGraphic");
            if (currentProfile.IsDomainProfile && currentProfile.DependentProfiles.Count > 0)
            {
                foreach (Profile profile in currentProfile.DependentProfiles)
                {
                    if (res == true)
                        continue;

                    res = oSecurity?.getLocalPermission(profile.Id);
                    if (res == null || !res.Value) continue;
                    return true;
                }
            }
            else
                res = oSecurity?.getLocalPermission(currentProfile.Id);

            if (res != null)
                return res.Value;

            return currentProfile.CanCloseGraphics;
        }

        /// CanStartApp sull'applicazione
        public static bool CanStartApp()
        {
            if (IsSecurityOff())
                return true;
            // The dependent-profile logic is left to the profile itself through
            // GetDependentCanStartApp.
            return SecurityHandler.CurrentProfile.GetDependentCanStartApp();
        }

        /// CanShutdownApp sull'applicazione
        public static bool CanShutdownApp()
        {
            if (IsSecurityOff())
                return true;

            // With no current profile, shutdown is allowed.
            if (SecurityHandler.CurrentProfile == null)
                return true;

            return SecurityHandler.CurrentProfile.GetDependentCanShutdownApp();
        }

        public static bool CanOpenTaskManager()
        {
            if (IsSecurityOff())
                return true;

            // As with shutdown, no current profile means no restriction.
            if (SecurityHandler.CurrentProfile == null)
                return true;

            return SecurityHandler.CurrentProfile.GetDependentCanOpenTaskManager();
        }

        public static bool CanSwitchTask()
        {
            if (IsSecurityOff())
                return true;

            if (SecurityHandler.CurrentProfile == null)
                return true;

            return SecurityHandler.CurrentProfile.GetDependentCanSwitchTask();
        }

        public static bool IsReadOnly()
        {
            // Read-only applies only at runtime, and never while the tag manager is initializing
            // or security is off.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime || IsInitializingTagManager || IsSecurityOff())
                return false;

            // Server updates and a redundancy server also bypass read-only, so they may write even
            // when the profile would forbid it.
            if (IsServerUpdate || Kernel.Helpers.RedundancyHelper.IsRedundancyServer)
                return false;

            bool returnvalue = SecurityHandler.CurrentProfile.GetDependentIsReadOnly();
            // An information entry is logged on every read-only answer, so frequent calls produce
            // repeated log lines.
            if (returnvalue)
                RuntimeLogger.Log(LogLevel.MessageSeverity.INFORMATION, RuntimeSource.Security, StringTable.Security_ReadOnly_Error);

            return returnvalue;
        }
        
        public static List<PermissionConfig> getCanEditDoActionPermissions(IObjectSecurity oGraphicObject)
        {
            // The list is built in layers: project-wide entries first, then the parent graphic's
            // (flag true, LOADED_GRAPHIC), then the object's own (flag false, OBJECT). Without a
            // current project setting it starts from an empty list.
            var res = ProjectSettingsHandler.CurrentProjectSetting != null ?
                ProjectSettingsHandler.CurrentProjectSetting.getCanEditDoActionPermissions() :
                new List<PermissionConfig>();

            // The list is passed by reference, so each getPermissions call works on the result of
            // the earlier layers; the order of these calls sets the order of the layers.
            if (oGraphicObject != null && oGraphicObject.ParentSecurity != null && oGraphicObject.ParentSecurity.CanEditDoAction != null)
                oGraphicObject.ParentSecurity.CanEditDoAction.getPermissions(ref res, true, EPermissionLocation.LOADED_GRAPHIC);

            if (oGraphicObject != null && oGraphicObject.CanEditDoAction != null)
                oGraphicObject.CanEditDoAction.getPermissions(ref res, false, EPermissionLocation.OBJECT);
            return res;
        }

        public static List<PermissionConfig> getCanEsignPermissions(IObjectSecurity oGraphicObject)
        {
            // E-sign lists have no parent-graphic layer, only the project entries and the object's
            // own.
            var res = ProjectSettingsHandler.CurrentProjectSetting != null ?
                ProjectSettingsHandler.CurrentProjectSetting.getCanEsignPermissions() :
                new List<PermissionConfig>();
            
            if (oGraphicObject != null && oGraphicObject.CanEsign != null)
                oGraphicObject.CanEsign.getPermissions(ref res, false, EPermissionLocation.OBJECT);
            return res;
        }

        public static List<PermissionConfig> getCanEditDoActionPermissions(IGraphicSecurity oGraphicDocument)
        {
            var res = ProjectSettingsHandler.CurrentProjectSetting != null ?
                ProjectSettingsHandler.CurrentProjectSetting.getCanEditDoActionPermissions() :
                new List<PermissionConfig>();

            // Graphic-level lists add only the document's own entries, tagged LOADED_GRAPHIC.
            if (oGraphicDocument != null && oGraphicDocument.CanEditDoAction != null)
                oGraphicDocument.CanEditDoAction.getPermissions(ref res, false, EPermissionLocation.LOADED_GRAPHIC);
            return res;
        }

        public static List<PermissionConfig> getCanOpenGraphicsPermissions(IGraphicSecurity oGraphicDocument)
        {
            var res = ProjectSettingsHandler.CurrentProjectSetting != null ?
                ProjectSettingsHandler.CurrentProjectSetting.getCanOpenGraphicsPermissions() :
                new List<PermissionConfig>();

            if (oGraphicDocument != null && oGraphicDocument.CanOpenThisGraphic != null)
                oGraphicDocument.CanOpenThisGraphic.getPermissions(ref res, false, EPermissionLocation.LOADED_GRAPHIC);
            return res;
        }

        public static List<PermissionConfig> getCanCloseGraphicsPermissions(IGraphicSecurity oGraphicDocument)
        {
            var res = ProjectSettingsHandler.CurrentProjectSetting != null ?
                ProjectSettingsHandler.CurrentProjectSetting.getCanCloseGraphicsPermissions() :
                new List<PermissionConfig>();

            if (oGraphicDocument != null && oGraphicDocument.CanCloseThisGraphic != null)
                oGraphicDocument.CanCloseThisGraphic.getPermissions(ref res, false, EPermissionLocation.LOADED_GRAPHIC);
            return res;
        }
        #endregion

        #region Check Permissions for other tasks

        public static LocalSecurityConfig ReadGraphicSecurityConfig(string sGraphicFilePath, string sPermissionType)
        {
            try
            {
                // The whole graphic file is loaded as XML and searched for elements whose local
                // name equals sPermissionType, at any depth and in any namespace.
                XNamespace defaultNamespace = "http://schemas.microsoft.com/2003/10/Serialization/Arrays";
                XNamespace secNamespace = "ConfigSuite.Security";
                LocalSecurityConfig res = new LocalSecurityConfig();
                XDocument xSecurity = XDocument.Load(sGraphicFilePath);
                if (xSecurity == null)
                    return null;

                // Each KeyValueOflongboolean entry beneath a match becomes a key/value pair. A
                // missing Key text converts to 0 and a missing Value text to false, following
                // Convert's handling of null strings.
                var query = from element in xSecurity.Descendants()
                            let localName = element.Name.LocalName
                            where localName == sPermissionType
                            select new
                            {
                                Type = element.Element(secNamespace + "Type")?.Value,
                                Permissions = (from childElement in element.Descendants(defaultNamespace + "KeyValueOflongboolean")
                                               select new
                                               {
                                                   Key = Convert.ToInt64(childElement.Element(defaultNamespace + "Key")?.Value),
                                                   Value = Convert.ToBoolean(childElement.Element(defaultNamespace + "Value")?.Value)
                                               }).ToList()
                            };

                // The query is lazy, so only the first matching element is materialized.
                var q = query.FirstOrDefault();
                // No matching element gives an empty config rather than null, so callers fall back
                // to profile defaults.
                if (q == null)
                    return res;

                foreach (var item in q.Permissions)
                    res.Permissions.Add(item.Key, item.Value);
                
                return res;
            }
            catch (Exception e)
            {
                // Load, parse or conversion errors are logged and return null; callers treat that
                // as having no entries.
                RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.Security, e.Message);
                return null;
            }
        }

        /// <summary>
        /// Legge le informazioni dal file grafico per ottenere le security di azioni dentro gli oggetti
        /// (no security per oggetti)
        /// </summary>
        public static Dictionary<string, Dictionary<long?, bool?>> ReadObjectsSecurityConfig(string sGraphicFilePath, string type)
        {
            try
            {
                var xSecurity = XDocument.Load(sGraphicFilePath);
                if (xSecurity == null)
                    return null;

                XNamespace defaultNamespace = "http://schemas.microsoft.com/2003/10/Serialization/Arrays";
                XNamespace graphicsPropertiesNamespace = "Graphics.Objects.Properties";
                XNamespace xsiInstanceNamespace = "http://www.w3.org/2001/XMLSchema-instance";

                // Every element named anyType, other than those typed GViewElement, becomes one
                // entry keyed by its name text.
                var query = from element in xSecurity.Descendants()
                            where element.Name.LocalName == "anyType" &&
                                  element.Attribute(xsiInstanceNamespace + "type")?.Value !=
                                  "GViewElement" //Ignoro i TEXT che non sono IGraphicElement
                            select new
                            {
                                // Descendants also reaches nested elements, so the first Name
                                // found anywhere below supplies the name. Permissions must be a
                                // direct child of an element named by type and hold
                                // KeyValueOflongboolean entries directly. A duplicate key there
                                // makes ToDictionary throw.
                                Name = (from childElement in element.Descendants()
                                        where childElement.Name.LocalName == "Name"
                                        select new
                                        {
                                            Text = childElement.Element(graphicsPropertiesNamespace + "Text")?.Value
                                        }).FirstOrDefault(),
                                Permissions = element.Descendants()
                                    .Where(subElement => subElement.Name.LocalName == type)
                                    .Elements()
                                    .Where(subElement => subElement.Name.LocalName == "Permissions")
                                    .Elements(defaultNamespace + "KeyValueOflongboolean")
                                    .Select(childElement => new
                                    {
                                        Key = Convert.ToInt64(childElement.Element(defaultNamespace + "Key")?.Value),
                                        Value = Convert.ToBoolean(childElement.Element(defaultNamespace + "Value")?.Value)
                                    })
                                    .ToDictionary(item => item?.Key, item => item?.Value)
                            };

                // Keyed by object name: a duplicate name, a null name text or a missing Name
                // element throws, and the catch returns null for the whole file. Example: two
                // objects sharing one name give null.
                var permissionsDictionary = query.ToDictionary(item => item.Name.Text, item => item?.Permissions);
                // An empty result returns null rather than an empty dictionary.
                if (permissionsDictionary != null && permissionsDictionary.Count > 0)
                    return permissionsDictionary;

                return null;
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.Security, e.Message);
                return null;
            }
        }
        #endregion

        #region Only Runtime

        /// <summary>
        /// Set from outside during a server update; while true, IsReadOnly returns false.
        /// </summary>
        public static bool IsServerUpdate = false;
        /// <summary>
        /// Set from outside while the tag manager initializes; while true, IsReadOnly returns
        /// false.
        /// </summary>
        public static bool IsInitializingTagManager = false;
        public static object ServerUpdateLocker = new object();
        #endregion
    }
}
