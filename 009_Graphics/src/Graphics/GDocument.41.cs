/*
 * Builds a graphic document in one of two modes and supplies reflection and naming helpers for its
 * objects. The constructor creates the document's collections first, because the window and
 * security setup read titleExpr, screenTags, propCache and templateSecurityItems. A normal
 * document gets a window sized to the project resolution and InitializeSecurity. That method wires
 * permission, title, property-cache and screen-tag handlers and then calls UpdateSecurity. A user
 * object gets a fixed 700 by 500 window, only the screen-tag handlers and an editor.
 * GetTypeMembers keeps a static per-type cache of member names, and ObjectsName flattens groups
 * into a map from names to script wrapper types.
 */
using ConfigSuite.Security;
using Editors;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Media;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, Kernel.Tag.IEventHandler
    {
        public GDocument(bool isUserObject = false)
        {
            // Collections are created before InitializeWindow and InitializeSecurity run, because
            // both use titleExpr, screenTags, propCache or templateSecurityItems.
            graphicObjects = new List<IGraphicObject>();
            titleExpr = new GExpr();
            settingEnabled = true;
            settingLevel = 1;
            templateSecurityItems = new List<GTemplateSecurityItem>();
            objectsByName = new Dictionary<string, IGraphicObject>();
            propCache = new GPropCache();
            screenTags = new DictionaryOfScreenTags();
            referencedNames = new List<string>();
            nameMap = new Dictionary<string, string>();
            additionalNames = new List<string>();

            IsUserObject = isUserObject;

            // Both branches subscribe OnEventFired to Closed. Only the normal branch calls
            // InitializeSecurity, so a user object gets no permission configs, title handlers or
            // property-cache notifications.
            if (!isUserObject)
            {
                this.Closed += OnEventFired;
                InitializeWindow(false);
                InitializeSecurity();
            }
            else
            {
                this.Closed += OnEventFired;
                InitializeWindow(true);
                // The screen-tag handlers are registered here directly because InitializeSecurity,
                // which registers them for normal documents, is skipped in this branch.
                ScreenTags.RegisterOnPropertyChanging(OnScreenTagChanging2);
                ScreenTags.RegisterOnPropertyChanged(OnScreenTagPropertyChanged);
                // An editor that is already set is kept; only a missing one is created.
                if (Editor == null)
                    Editor = new GEditor(true);
            }
        }

        public static List<string> GetTypeMembers(System.Type type)
        {
            // The cache is static and shared by all documents. The first call for a type builds
            // its list, and later calls return that same list instance.
            if (m_dTypeMembers == null)
                m_dTypeMembers = new Dictionary<System.Type, List<string>>();

            if (!m_dTypeMembers.ContainsKey(type))
            {
                m_dTypeMembers.Add(type, new List<string>());

                // Names are deduplicated, so overloads give a single entry. Methods that return
                // void are left out. For example, a property Name adds "Name" and also its getter
                // "get_Name", while the void setter is skipped.
                foreach (PropertyInfo pi in type.GetProperties())
                {
                    if (!m_dTypeMembers[type].Contains(pi.Name))
                    {
                        m_dTypeMembers[type].Add(pi.Name);
                    }
                }
                foreach (MethodInfo mi in type.GetMethods())
                {
                    if (mi.ReturnType != typeof(void))
                    {
                        if (!m_dTypeMembers[type].Contains(mi.Name))
                        {
                            m_dTypeMembers[type].Add(mi.Name);
                        }
                    }
                }
                // Properties and non-void methods of every implemented interface are added too.
                // Explicitly implemented interface members are not public on the type, so
                // type.GetProperties and type.GetMethods do not find them.
                System.Type[] innerTypes = type.GetInterfaces();
                if (innerTypes.Length > 0)
                {
                    foreach (System.Type iType in innerTypes)
                    {
                        foreach (PropertyInfo pi in iType.GetProperties())
                        {
                            if (!m_dTypeMembers[type].Contains(pi.Name))
                            {
                                m_dTypeMembers[type].Add(pi.Name);
                            }
                        }
                        foreach (MethodInfo mi in iType.GetMethods())
                        {
                            if (mi.ReturnType != typeof(void))
                            {
                                if (!m_dTypeMembers[type].Contains(mi.Name))
                                {
                                    m_dTypeMembers[type].Add(mi.Name);
                                }
                            }
                        }
                    }
                }

            }

            return m_dTypeMembers[type];
        }

        public Dictionary<string, System.Type> ObjectsName()
        {
            // The first name wins: a later item or nested object with the same Name.Text is
            // skipped.
            Dictionary<string, System.Type> nameObjList = new Dictionary<string, System.Type>();
            foreach (IGraphicObject item in Items)
            {
                if (!nameObjList.ContainsKey(item.Name.Text))
                    nameObjList.Add(item.Name.Text, item.getScriptWrapper().GetType());
                // Groups are walked recursively through their own ObjectsName, after the group's
                // own name is added. For example, with Items [G1 containing A, then a top-level
                // A], A stays mapped to the wrapper type from inside G1.
                if (item is GGrouping)
                {
                    foreach (KeyValuePair<string, System.Type> pair in ((GGrouping)item).ObjectsName())
                    {
                        if (!nameObjList.ContainsKey(pair.Key))
                            nameObjList.Add(pair.Key, pair.Value);
                    }
                }
            }
            return nameObjList;
        }

        private void InitializeWindow(bool isUserObject = false)
        {
            if (isUserObject)
            {
                GSize userObjectSize = new GSize();
                userObjectSize._Height = 500d;
                userObjectSize._Width = 700d;
                // The display tags hold the size as expression text, here "500" and "700".
                userObjectSize.DisplayHeightTag.Expression = userObjectSize._Height.ToString();
                userObjectSize.DisplayWidthTag.Expression = userObjectSize._Width.ToString();
                windowSize = userObjectSize;
                windowLocation = new GLocation();
                titleExpr.Expression = "UserObject";
                backgroundBrush = Brushes.WhiteSmoke;
                textValue = "";
                settingEnabled = true;
                WindowType = WindowType.WithTag;

                // Identity, serial number and the security list are filled only when unset, so
                // values assigned earlier are kept.
                if (objectGuid == Guid.Empty)
                    objectGuid = Guid.NewGuid();
                if (serialNumber == null)
                    serialNumber = Kernel.ProjectInfo.LicenseInfo.LicenseSerialNumber;
                if (templateSecurityItems == null)
                    templateSecurityItems = new List<GTemplateSecurityItem>();
            }
            else
            {
                // A normal document starts centred on screen, resizable, with a white background
                // and the title expression "Graphics".
                windowSize = CreateScreenSize();
                windowLocation = new GLocation();
                titleExpr.Expression = "Graphics";
                optionFlag1 = false;
                optionFlag2 = false;
                optionFlag3 = false;
                optionFlag4 = true;
                optionFlag5 = true;
                optionFlag6 = false;
                optionFlag7 = true;
                optionFlag8 = false;
                optionFlag9 = false;
                backgroundBrush = Brushes.White;
                textValue = "";
                startupLocation = GraphicsDocProperty.GraphicWindowStartupLocation.CenterScreen;
                windowStyle = GraphicsDocProperty.GraphicWindowStyle.ThreeDBorderWindow;
                resizeMode = GraphicsDocProperty.GraphicResizeMode.CanResize;
                WindowType = WindowType.WithTag;
                // Script tags are visible only when userObjectFlag is set.
                screenTags.ScriptVisibility = userObjectFlag ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private GSize CreateScreenSize()
        {
            GSize docSize = new GSize();
            // The size comes from the project resolution settings and is mirrored into the display
            // tags as text. For example, a width of 1920 gives the expression "1920".
            docSize._Width = ConfigSuite.ProjectSettings.ProjectSettingsHandler.ResolutionWidth;
            docSize._Height = ConfigSuite.ProjectSettings.ProjectSettingsHandler.ResolutionHeight;
            docSize.DisplayWidthTag.Expression = docSize._Width.ToString();
            docSize.DisplayHeightTag.Expression = docSize._Height.ToString();

            return docSize;
        }

        private void InitializeSecurity()
        {
            // On the thread named SAVE_HTML_THREAD_NAME nothing below runs, so no handlers are
            // registered and UpdateSecurity is not called.
            if (Thread.CurrentThread.Name == SAVE_HTML_THREAD_NAME)
                return;

            // Existing permission configs are kept, and only missing ones are created, one each
            // for Close, EditDoAction and Open.
            if (m_oCanCloseThisGraphicPermissions == null)
                m_oCanCloseThisGraphicPermissions = new LocalSecurityConfig(EPermissionType.Close);
            if (m_oCanEditDoActionPermissions == null)
                m_oCanEditDoActionPermissions = new LocalSecurityConfig(EPermissionType.EditDoAction);
            if (m_oCanOpenThisGraphicPermissions == null)
                m_oCanOpenThisGraphicPermissions = new LocalSecurityConfig(EPermissionType.Open);

            // Each config sends permission configuration to ApplySecurityPermissions and its
            // property changes to HandlePropertyChanged.
            m_oCanCloseThisGraphicPermissions.RegisterOnConfigurePermissions(ApplySecurityPermissions);
            m_oCanEditDoActionPermissions.RegisterOnConfigurePermissions(ApplySecurityPermissions);
            m_oCanOpenThisGraphicPermissions.RegisterOnConfigurePermissions(ApplySecurityPermissions);

            m_oCanCloseThisGraphicPermissions.RegisterOnPropertyChanged(HandlePropertyChanged);
            m_oCanEditDoActionPermissions.RegisterOnPropertyChanged(HandlePropertyChanged);
            m_oCanOpenThisGraphicPermissions.RegisterOnPropertyChanged(HandlePropertyChanged);

            ScreenTags.RegisterOnPropertyChanged(OnScreenTagPropertyChanged);
            ScreenTags.RegisterOnPropertyChanging(OnScreenTagChanging2);

            titleExpr.RegisterOnAcceptExpressionValueEvent(Title_AcceptExpressionValueEvent);
            titleExpr.RegisterOnPropertyChanged(HandlePropertyChanged);

            // Change notification is turned on for the cache, which is then wired to
            // HandlePropertyChanged like the permission configs and the title.
            propCache.SetNotificationChanges(true);
            propCache.RegisterOnPropertyChanged(HandlePropertyChanged);

            // UpdateSecurity runs last, after every handler above has been registered.
            UpdateSecurity();
        }
    }
}
