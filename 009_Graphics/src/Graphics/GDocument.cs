/*
 * Builds the script-facing view of a graphics document and sets up a new document's starting
 * state. GetTypeMembers lists the public property names and non-void method names of a type and of
 * its interfaces, keeping one list per type in a static dictionary shared by every document.
 * ObjectsName maps each object name in the document, including objects nested in groupings, to
 * that object's script wrapper type. The constructor creates every collection first and then
 * applies one of two sets of window defaults, one for user objects and one for ordinary graphics
 * windows.
 */
using DynamicExpresso;
using Editors;
using ConfigSuite.Security;
using ConfigSuite.ProjectSettings;
using Graphics.Objects;
using Graphics.Objects.Properties;
using static Graphics.Objects.Properties.GraphicsDocProperty;
using Graphics.Objects.ScriptObjects;
using Graphics.Objects.ChartObjects;
using Kernel.Logic;
using Kernel.Tag;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Graphics.Dialogs.Controls;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        /// <summary>
        /// Retrieves the names of the properties and non-void methods
        /// of a type and of its interfaces, caching the result per type.
        /// </summary>
        /// <returns></returns>
        public static List<string> GetTypeMembers(Type type)
        {
            // has the type been resolved before?
            if (m_dTypeMembers == null)
            {
                // The dictionary is created on first use. Every later call reuses it, so each type
                // is reflected at most once.
                m_dTypeMembers = new Dictionary<Type, List<string>>();
            }
            // Only the first request for a type fills its list. Later requests return that same
            // list instance, so a caller that changes the returned list also changes what later
            // callers receive.
            if (!m_dTypeMembers.ContainsKey(type))
            {
                m_dTypeMembers.Add(type, new List<string>());
                // GetProperties with no arguments yields public static and instance properties,
                // including inherited ones.
                foreach (PropertyInfo pi in type.GetProperties())
                {
                    if (!m_dTypeMembers[type].Contains(pi.Name))
                        m_dTypeMembers[type].Add(pi.Name);
                }
                // Property accessors such as get_Name count as non-void public methods, so their
                // names are listed alongside the property names.
                foreach (MethodInfo mi in type.GetMethods())
                {
                    if (mi.ReturnType != typeof(void))
                    {
                        if (!m_dTypeMembers[type].Contains(mi.Name))
                            m_dTypeMembers[type].Add(mi.Name);
                        m_dTypeMembers[type].Add(mi.Name);
                    }
                }
                // Add interfaces
                Type[] interfaces = type.GetInterfaces();
                // Interface members are scanned separately so that members implemented explicitly,
                // which are not public on the class, still contribute their names.
                if (interfaces.Length > 0)
                {
                    foreach (Type inface in interfaces)
                    {
                        foreach (PropertyInfo pi in inface.GetProperties())
                        {
                            if (!m_dTypeMembers[type].Contains(pi.Name))
                                m_dTypeMembers[type].Add(pi.Name);
                        }
                        foreach (MethodInfo mi in inface.GetMethods())
                        {
                            if (mi.ReturnType != typeof(void))
                            {
                                if (!m_dTypeMembers[type].Contains(mi.Name))
                                    m_dTypeMembers[type].Add(mi.Name);
                                m_dTypeMembers[type].Add(mi.Name);
                            }
                        }
                    }
                }
            }
            return m_dTypeMembers[type];
        }

        /// <summary>
        /// Walks the top-level Items in order, and the first object seen with a given name wins.
        /// For example, if two objects are both named Pump1, only the first one's wrapper type is
        /// kept.
        /// </summary>
        public Dictionary<string, Type> ObjectsName()
        {
            Dictionary<string, Type> objectNames = new Dictionary<string, Type>();
            foreach (IGraphicObject graphicObject in Items)
            {
                if (!objectNames.ContainsKey(graphicObject.Name.Text))
                {
                    objectNames.Add(graphicObject.Name.Text, graphicObject.getScriptWrapper());
                }
                // Names from inside a grouping are merged after the grouping's own name,
                // recursively through nested groupings. Any name already present is skipped.
                if (graphicObject is GGrouping grouping)
                {
                    foreach (KeyValuePair<string, Type> pair in grouping.ObjectsName())
                    {
                        if (!objectNames.ContainsKey(pair.Key))
                            objectNames.Add(pair.Key, pair.Value);
                    }
                }
            }
            return objectNames;
        }

        #region ctor
        public GDocument(bool isUserObject = false) : base()
        {
            // All collections and titleExpr must exist before ResetWindowDefaults runs, because it
            // writes titleExpr.Expression and screenTags.
            graphicObjects = new List<IGraphicObject>();
            titleExpr = new GExpr();
            canResize = true;
            version = 1;
            templateSecurityItems = new List<GTemplateSecurityItem>();
            objectsByName = new Dictionary<string, IGraphicObject>();
            propCache = new GPropCache();
            screenTags = new DictionaryOfScreenTags();

            tagNames = new List<string>();
            propertyValues = new Dictionary<string, string>();

            runtimeViewOrder = new List<string>();

            this.IsUserObject = isUserObject;

            if (isUserObject)
            {
                this.Closed += OnIgnoredEvent;
                ResetWindowDefaults(true);

                // Only user objects subscribe to screen tag changing and changed notifications.
                ScreenTags.RegisterOnPropertyChanged(OnScreenTagChanged2);

                ScreenTags.RegisterOnPropertyChanging(OnScreenTagChanging2);

                // An editor is created only when none is attached yet.
                if (this.Editor == null)
                {
                    this.Editor = new GEditor(true);
                }
            }
            else
            {
                this.Closed += OnIgnoredEvent;
                ResetWindowDefaults(false);
                // Permissions are initialized only for ordinary documents, not for user objects.
                InitializePermissions();
            }
        }

        private void ResetWindowDefaults(bool asUserObject = false)
        {
            if (asUserObject)
            {
                // User objects get a fixed 700 by 500 size. The display tags hold the text form of
                // those numbers, "700" and "500".
                GSize size = new GSize();
                size._Height = 500d;
                size._Width = 700d;
                size.DisplayHeightTag.Expression = size._Height.ToString();
                size.DisplayWidthTag.Expression = size._Width.ToString();
                windowSize = size;

                windowLocation = new GLocation();

                titleExpr.Expression = "UserObject";
                background = Brushes.WhiteSmoke;
                backgroundPictureUri = "";
                canResize = true;
                WindowType = WindowType.WithTag;
                // An existing identity is kept, and a new Guid is generated only when the field is
                // still empty.
                if (guid == Guid.Empty)
                    guid = Guid.NewGuid();
                // The license serial number is copied in only when none is set yet.
                if (serialNumber == null)
                    serialNumber = Kernel.ProjectInfo.LicenseInfo.LicenseSerialNumber;
                if (templateSecurityItems == null)
                    templateSecurityItems = new List<GTemplateSecurityItem>();
            }
            else
            {
                // Ordinary documents start at the project's resolution instead of the fixed
                // user-object size.
                windowSize = ComputeWindowSize();
                windowLocation = new GLocation();

                titleExpr.Expression = "Graphics";
                startMaximized = false;
                isDialog = false;
                singleWindow = false;
                showInTaskBar = true;
                showHeaderButtons = true;
                fullScreen = false;
                canMove = true;
                horizontalScroll = false;
                verticalScroll = false;
                background = Brushes.White;
                backgroundPictureUri = "";
                windowLocationSetting = GraphicWindowStartupLocation.CenterScreen;
                windowStyle = GraphicWindowStyle.ThreeDBorderWindow;
                resizeMode = GraphicResizeMode.CanResize;
                WindowType = WindowType.WithTag;

                // The branch is chosen by the asUserObject argument, but ScriptVisibility reads
                // the isUserObject field.
                screenTags.ScriptVisibility = this.isUserObject ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private GSize ComputeWindowSize()
        {
            // Copies the resolution width and height from ProjectSettingsHandler, then mirrors
            // them as text in the display tag expressions. For example, a width of 1920 becomes
            // the expression "1920".
            GSize newSize = new ()
            {
                _Width = ProjectSettingsHandler.ResolutionWidth,
                _Height = ProjectSettingsHandler.ResolutionHeight
            };
            newSize.DisplayWidthTag.Expression = newSize._Width.ToString();
            newSize.DisplayHeightTag.Expression = newSize._Height.ToString();
            return newSize;
        }
        #endregion
    }

}
