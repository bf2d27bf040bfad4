using System.Reflection;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.IO;
using System;
using System.Linq;
using System.Windows.Shapes;
using System.Windows;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using Kernel;
using Kernel.Logic;
using Kernel.Tag;
using Kernel.Helpers;
using Graphics.Dialogs.Controls;
using ConfigSuite;
using Editors;
using Graphics.Objects.Properties;
using ConfigSuite.ProjectSettings;
using System.Timers;
using System.Text;
using System.Threading;
using ConfigSuite.RuntimeConfiguration;
using Microsoft.CodeAnalysis;
using Kernel.AppClient;
using System.Text.Json;
using Microsoft.CodeAnalysis.Emit;
using System.CodeDom;
using System.Reflection.Emit;

namespace Graphics.Objects
{
#if false // repeat of GNetControl.cs
    [DataContract(Name = "GNetControl", Namespace = "Graphics.Objects")]
    [AttributeHelper.AttributeDisplayName(displayName: "DisplayName_GNetControl")]
#endif
    public partial class GNetControl : AbstractGObjectNetControls, ICloneable, IEventHandler
    {
        public Assembly m_assembly;
        public Type m_tControl;
        private EventInfo BoundEvent;
        private object controlInstance;
        private Dictionary<string, EventsConfiguration> EventConfigurations = new Dictionary<string, EventsConfiguration>();
        private string ControlTag;
        private string ControlLabel;
        private Type ControlBaseType;
        private EventInspector ActiveInspector;
        private EventInspector BaseInspector;
        private Dictionary<string, object> settingValues = new Dictionary<string, object>();
        private System.Timers.Timer PollTimer;
        private bool isInitialized = false;
        private BackgroundWorker LoadWorker;
        private UniversalEventHandler EventDispatcher;
        public static readonly Type[] NetControlSupportedSuperTypes;

        #region ATTRIBUTES

        /// <summary>
        /// Serialized member names are part of the saved format; ControlAssemblyName2 is stored
        /// under the name "ControlAssemblyName", and renaming a DataMember breaks loading of
        /// existing files.
        /// </summary>
        [DataMember(Name = nameof(ControlTypeName))]
        private string controlTypeName;

#if false // repeat of GNetControl.cs (controlAssemblyName, the same data member): a ref over it, GNetControl.Joins.cs
        [DataMember(Name = nameof(ControlAssemblyName))]
        private string ControlAssemblyName2;
#endif

        /// <summary>
        /// The configuration is stored under the name "Content" and exposed through the Config
        /// property.
        /// </summary>
#if false // repeat of GNetControl.cs: a ref over content, GNetControl.Joins.cs
        [DataMember(Name = "Content")]
        private GControlGAC ControlContent = new GControlGAC();
#endif

        [DataMember(Name = nameof(IsBrowseable))]
        private bool isBrowseable = false;

        [DataMember(Name = nameof(PathBrowse))]
        private string pathBrowse;

        private bool hasChanged;

        #endregion C# ATTRIBUTES

        #region CONSTRUCTORS

        public GNetControl() : base()
        {

        }

        /// <summary>
        /// Builds the object from a known control type, recording the full assembly and type names
        /// so that ControlType can resolve them again later.
        /// </summary>
        public GNetControl(Type t) : base()
        {
            m_tControl = t;
            m_assembly = t.Assembly;
            ControlAssemblyName = m_assembly.FullName;
            ControlTypeName = m_tControl.FullName;
            Rectangle rectangle = new Rectangle();
            rectangle.Width = 200;
            rectangle.Height = 22;
        }

        #endregion CONSTRUCTORS

        #region PROPERTIES

        [Browsable(false)]
        public override string NamePrefix
        {
            get { return ConfigSuite.Internationalization.StringTable.GNetControl_NamePrefix; }
        }

        [AttributeHelper.AttributeDescription("Description_GNetConfig")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_NETBrowser")]
        [AttributeHelper.AttributeDisplayName("DisplayName_GNetConfig")]
        [AttributeHelper.OrderCategory(1)]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        public GControlGAC Config
        {
            get { return ControlContent; }
            set { ControlContent = value; }
        }

        [Browsable(false)]
        [HideProperty]
        public string ControlTypeName
        {
            get { return controlTypeName; }
            set
            {
                // Assigning an equal name is ignored.
                if (controlTypeName == value) return;
                else
                    controlTypeName = value;
            }
        }

        [Browsable(false)]
        [HideProperty]
        public string ControlAssemblyName
        {
            get { return ControlAssemblyName2; }
            set
            {
                ControlAssemblyName2 = value;
            }
        }

        [Browsable(false)]
        [HideProperty]
        public string InterfaceSourceCode
        {
            get { return ControlTag; }
            private set
            {
                if (ControlTag == value) return;
                else
                    ControlTag = value;
            }
        }

        [Browsable(false)]
        [HideProperty]
        public string ClassSourceCode
        {
            get { return ControlLabel; }
            private set { ControlLabel = value; }
        }

        /// <summary>
        /// Type du control stocké dans l'assemby
        /// </summary>
        [Browsable(false)]
        [HideProperty]
        public Type ControlType
        {
            get
            {
                // The assembly is resolved lazily in this order: one already loaded under the same
                // full name, then the file at PathBrowse (through RStream when the program runs
                // remotely, otherwise from local disk), and finally Assembly.Load by name when no
                // path is stored.
                if (m_assembly == null)
                {
                    if (ControlAssemblyName != null)
                    {
                        if (LogicalHelper.IsAssemblyLoaded(ControlAssemblyName))
                            m_assembly = LogicalHelper.GetLoadedAssembly(ControlAssemblyName);
                        else
                        {
                            if (!string.IsNullOrEmpty(this.PathBrowse))
                            {
                                byte[] result = null;
                                if (ConfigSuite.RuntimeConfiguration.Program.IsRemote)
                                {
                                    using (Stream stream = new RStream(PathBrowse, null, false))
                                    {
                                        result = new byte[stream.Length];
                                        // The stream is sized once from its Length, so this read
                                        // assumes the remote file's length is known before
                                        // reading.
                                        stream.Read(result, 0, (int)stream.Length);
                                        stream.Close();
                                    }
                                }
                                else
                                {
                                    result = File.ReadAllBytes(PathBrowse);
                                }
                                // Loading from a byte array leaves Assembly.Location empty, which
                                // is why IsBrowseable cannot rely on Location alone.
                                m_assembly = Assembly.Load(result);
                            }
                            else
                            {
                                m_assembly = Assembly.Load(ControlAssemblyName);
                            }
                        }
                    }
                }
                if (m_tControl == null)
                {
                    if (m_assembly != null)
                    {
                        m_assembly.GetType(ControlTypeName);
                        // The type is taken from a freshly created instance, and controls need an
                        // STA thread to be constructed, so off an STA thread m_tControl stays null
                        // and this getter returns null.
                        if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
                            m_tControl = Activator.CreateInstance(m_assembly.GetType(ControlTypeName, true)).GetType();
                    }
                }
                return m_tControl;
            }
        }

        [Browsable(false)]
        [HideProperty]
        public bool IsBrowseable
        {
            get { return isBrowseable; }
            set
            {
                if (isBrowseable == value)
                    return;

                isBrowseable = value;

                // Only the switch to true fills PathBrowse; turning browsing off keeps whatever
                // path was stored.
                if (!IsBrowseable)
                    return;

                if (m_assembly != null)
                {
                    if (!string.IsNullOrEmpty(m_assembly.Location))
                    {
                        PathBrowse = m_assembly.Location;
                    }
                    else
                    {
                        // For an assembly without a location, the DLL under NetControlPath is used
                        // only when its project-relative path appears in the imported net controls
                        // list.
                        string relativePath = Paths.GetPathRelativeFromProjectPath(System.IO.Path.Combine(Paths.NetControlPath, string.Concat(m_assembly.GetName().Name, ".dll")), true, "");
                        if (ProjectSettingsHandler.ImportedNetControls.Contains(relativePath))
                        {
                            PathBrowse = System.IO.Path.Combine(Paths.NetControlPath, string.Concat(m_assembly.GetName().Name, ".dll"));
                        }
                    }
                }
            }
        }

        [Browsable(false)]
        [HideProperty]
        public string PathBrowse
        {
            get
            {
                // File.Exists returns false for null, so the null check keeps a null path out of
                // the repair branch; a null path, or one that exists, is returned as is without
                // touching Config.
                if (!File.Exists(pathBrowse) && pathBrowse != null)
                {
                    // The first repair keeps only the file name and looks for it in the current
                    // NetControlPath, for example "D:\Old\NetControls\a.dll" becomes
                    // Path.Combine(NetControlPath, "a.dll").
                    string netControlFile = System.IO.Path.Combine(Paths.NetControlPath, System.IO.Path.GetFileName(pathBrowse));
                    if (File.Exists(netControlFile))
                        pathBrowse = netControlFile;
                    else
                        pathBrowse = FixPathNetControl(pathBrowse);
                }
                else
                    return pathBrowse;
                // Once the path has been repaired, the new value is pushed to every configured
                // method, property and event so they load from the same file.
                if (Config.ControlMethods != null)
                {
                    if (Config.ControlMethods.Count > 0)
                    {
                        for (int j = 0; j < Config.ControlMethods.Count; j++)
                        {
                            Config.ControlMethods[j].AssemblyPath = pathBrowse;
                        }
                    }
                }
                if (Config.ControlProperties != null)
                {
                    if (Config.ControlProperties.Count > 0)
                    {
                        for (int k = 0; k < Config.ControlProperties.Count; k++)
                        {
                            Config.ControlProperties[k].AssemblyPath = pathBrowse;
                        }
                    }
                }
                if (this.Config.ControlEvents != null)
                {
                        if (Config.ControlEvents.Count > 0)
                        {
                            for (int i = 0; i < Config.ControlEvents.Count; i++)
                            {
                                Config.ControlEvents[i].AssemblyPath = pathBrowse;
                            }
                        }
                }
                return pathBrowse;
            }

            set
            {
                // The setter stores the value as given; repair and propagation happen only when
                // the getter runs.
                if (pathBrowse == value)
                    return;
                pathBrowse = value;
            }
        }

        #endregion PROPERTIES

        #region METHODS
        /// <summary>
        /// Rebuilds a stored absolute path under the current project folder by keeping the segments
        /// from the first one equal to Paths.ProjectFile onward. For example, with ProjectFile
        /// "Proj", "C:\Old\Proj\Ctl\a.dll" becomes ProjectPath + "\Proj\Ctl\a.dll".
        /// </summary>
        public string FixPathNetControl(string pathBrowse)
        {
            // Only backslash separators are recognised, and segment matching is case-sensitive.
            string[] split = pathBrowse.Split('\\');
            string projectPath = "";
            bool seeIfNetControlPath = false;
            StringBuilder endPath = new StringBuilder();
            foreach (string s in split)
            {
                projectPath = s;
                // Once the project segment is seen, every later segment is kept, so if no segment
                // matches, only ProjectPath is returned.
                if (projectPath == Paths.ProjectFile)
                {
                    seeIfNetControlPath = true;
                }
                if (seeIfNetControlPath == true)
                {
                    endPath = endPath.Append("\\" + projectPath);
                }
            }
            return Paths.ProjectPath + endPath.ToString();
        }

        /// <summary>
        /// Flags the object as modified without changing any stored data.
        /// </summary>
        public void RefreshHasChanged()
        {
            hasChanged = true;
        }
        #endregion
    }
}
