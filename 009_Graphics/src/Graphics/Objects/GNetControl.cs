using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Controls.Dialogs;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Editors;
using Graphics.Dialogs.Controls;
using Graphics.Objects.Bindings;
using Graphics.Objects.Extensions;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.AppClient;
using Kernel.Attributes;
using Kernel.Bindings;
using Kernel.Clients;
using Kernel.Dialogs;
using Kernel.Dialogs.PropertyGridEditor;
using Kernel.Extensions;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Object;
using Kernel.Project;
using Kernel.Tag;
using Kernel.Tags;
using Microsoft.CSharp;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Serialization;
using System.Security.Policy;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Shapes;

namespace Graphics.Objects
{
    [AttributeDisplayName("DisplayName_GNetControl")]
    [DataContract(Name = "GNetControl", Namespace = "Graphics.Objects")]
    public partial class GNetControl : AbstractGObjectNetControls, ICloneable, IEventHandler
    {
#if false // repeat of GNetControl.15.cs
        public Assembly m_assembly;

        public Type m_tControl;
#endif

        #region ConfigSuite

        private EventInfo controlEventInfo = null;

#if false // repeat of GNetControl.15.cs
        private object controlInstance = null;
#endif

        private Dictionary<string, EventsConfiguration> eventConfigurations = new Dictionary<string, EventsConfiguration>();

        #endregion

        private string controlName;

        private string classSourceCode;

        private Type controlBaseType = null;

        private EventInspector eventInspector;

        private EventInspector changedInspector;

        private Dictionary<string, object> propertyValues = new Dictionary<string, object>();

#if false // repeat of GNetControl.15.cs
        public static readonly Type[] NetControlSupportedSuperTypes;

        /// <summary>
        /// These DataMember names are the keys in saved projects. Changing a Name stops existing
        /// files from restoring that value.
        /// </summary>
        [DataMember(Name = "ControlTypeName")]
        private string controlTypeName;
#endif

        [DataMember(Name = "ControlAssemblyName")]
        private string controlAssemblyName;

        [DataMember(Name = "Content")]
        private GControlGAC content = new GControlGAC();

#if false // repeat of GNetControl.15.cs
        [DataMember(Name = "IsBrowseable")]
        private bool isBrowseable = false;

        [DataMember(Name = "PathBrowse")]
        private string pathBrowse = null;

        private bool hasChanged = false;
#endif

        private System.Timers.Timer pollTimer = null;

        private bool ignoreSetFailure = false;

        private BackgroundWorker backgroundWorker = null;
        private UniversalEventHandler universalEventHandler;

#if false // repeat of GNetControl.15.cs
        public GNetControl()
        {
        }

        /// <summary>
        /// This stores the full type and assembly names so that ControlType can resolve the type
        /// again after deserialization, when m_assembly and m_tControl are null.
        /// </summary>
        public GNetControl(Type t)
        {
            #region internal-constructor-arguments, erlaubte Typen: Assembly, Type
            m_tControl = t;
            m_assembly = t.Assembly;
            #endregion

            ControlTypeName = m_tControl.FullName;

            ControlAssemblyName = m_assembly.FullName;

            Rectangle r = new Rectangle();
            r.Width = 200;
            r.Height = 22;
        }

        [Browsable(false)]
        public override string NamePrefix
        {
            get { return StringTable.GNetControl_NamePrefix; }
        }

        [AttributeTooltip("PropertyGrid_Config_NETBrowser")]
        [AttributeDescription("Description_GNetConfig")]
        [AttributeDisplayName("DisplayName_GNetConfig")]
        [OrderCategory(1)]
        [AttributeCategory("Category_Configuration")]
        public GControlGAC Config
        {
            get { return content; }
            set
            {
                content = value;
            }
        }

        [Browsable(false)]
        [HideProperty]
        public string ControlTypeName { get
            {
                return controlTypeName;
            }
            set
            {
                controlTypeName = value;
            }
        }

        [Browsable(false)]
        [HideProperty]
        public string ControlAssemblyName
        {
            get
            {
                return controlAssemblyName;
            }
            set
            {
                controlAssemblyName = value;
            }
        }

        [Browsable(false)]
        [HideProperty]
        public string InterfaceSourceCode
        {
            get { return controlName; }
            private set { controlName = value; }
        }

        [HideProperty]
        [Browsable(false)]
        public string ClassSourceCode
        {
            get { return classSourceCode; }
            private set { classSourceCode = value; }
        }

        [HideProperty]
        [Browsable(false)]
        public Type ControlType
        {
            // Resolves lazily and caches in m_assembly and m_tControl. The order is: an assembly
            // already loaded under ControlAssemblyName, then the bytes of the PathBrowse file,
            // then Assembly.Load by the stored name. Nothing loads while ControlAssemblyName is
            // null.
            get
            {
                if (m_assembly == null)
                {
                    if (ControlAssemblyName != null)
                    {
                        if (LogicalHelper.IsAssemblyLoaded(ControlAssemblyName))
                        {
                            m_assembly = LogicalHelper.GetLoadedAssembly(ControlAssemblyName);
                        }
                        else if (!string.IsNullOrEmpty(PathBrowse))
                        {
                            // In remote mode the file lives on the file service, so the whole
                            // stream is read into memory before loading.
                            if (Program.IsRemote)
                            {
                                RStream rstream = new RStream(PathBrowse, null, false);
                                byte[] byFile = null;

                                byFile = new byte[rstream.Length];
                                rstream.Read(byFile, 0, (int)rstream.Length);

                                rstream.Close();

                                m_assembly = Assembly.Load(byFile);
                            }
                            else
                            {
                                byte[] byFile = null;

                                byFile = System.IO.File.ReadAllBytes(PathBrowse);

                                // This loads from bytes rather than from the path, so the
                                // resulting assembly has an empty Location. The IsBrowseable
                                // setter relies on that case.
                                m_assembly = Assembly.Load(byFile);
                            }
                        }
                        else
                        {
                            m_assembly = Assembly.Load(ControlAssemblyName);
                        }
                    }

                }

                if (m_tControl == null)
                {
                    if (m_assembly != null)
                    {
                        m_assembly.GetType(ControlTypeName);

                        // The type is only resolved on an STA thread, because WPF controls must be
                        // constructed there. On any other thread m_tControl stays null, this
                        // returns null, and the next call tries again.
                        if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
                        {
                            // This creates a throwaway instance so that the runtime type is taken
                            // from a real object. GetType with true throws if ControlTypeName is
                            // not in the assembly.
                            m_tControl = Activator.CreateInstance(m_assembly.GetType(ControlTypeName, true)).GetType();
                        }
                    }
                }

                return m_tControl;
            }
        }

        [Browsable(false)]
        [HideProperty]
        public bool IsBrowseable
        {
            get
            {
                return isBrowseable;
            }
            set
            {
                // This acts only when the value changes from false to true. Turning browsing off
                // keeps the last PathBrowse.
                if (isBrowseable != value && value)
                {
                    if (m_assembly != null)
                    {
                        if (!string.IsNullOrEmpty(m_assembly.Location))
                        {
                            PathBrowse = m_assembly.Location;
                        }
                        else
                        {
                            // This branch handles an assembly loaded from bytes, which has no
                            // Location. The path is set only when the DLL under NetControlPath is
                            // listed among the project's imported controls. Otherwise PathBrowse
                            // keeps its previous value.
                            string s = Paths.GetPathRelativeFromProjectPath(System.IO.Path.Combine(Paths.NetControlPath, m_assembly.GetName().Name + ".dll"));
                            if (ProjectSettingsHandler.ImportedNetControls.Contains(s))
                            {
                                PathBrowse = System.IO.Path.Combine(Paths.NetControlPath, m_assembly.GetName().Name + ".dll");
                            }
                        }
                    }
                }
                isBrowseable = value;
            }
        }

        [Browsable(false)]
        [HideProperty]
        public string PathBrowse
        {
            // This getter has side effects. An existing path or null is returned unchanged.
            // Otherwise the same file name is tried under NetControlPath, and failing that the
            // path is rebuilt under the current project folder. The repaired path is stored and
            // copied into every method, property and event entry of Config.
            get
            {
                if (File.Exists(pathBrowse))
                {
                    return pathBrowse;
                }

                if (pathBrowse == null)
                {
                    return pathBrowse;
                }

                string szPathBrowse = System.IO.Path.Combine(Paths.NetControlPath, System.IO.Path.GetFileName(pathBrowse));

                if (File.Exists(szPathBrowse))
                {
                    pathBrowse = szPathBrowse;
                }
                else
                {
                    pathBrowse = FixPathNetControl(pathBrowse);
                }

                if (Config.ControlMethods != null)
                {
                    for (int i = 0; i < Config.ControlMethods.Count; i++)
                    {
                        Config.ControlMethods[i].AssemblyPath = pathBrowse;
                    }
                }

                if (Config.ControlProperties != null)
                {
                    for (int i = 0; i < Config.ControlProperties.Count; i++)
                    {
                        Config.ControlProperties[i].AssemblyPath = pathBrowse;
                    }
                }

                if (Config.ControlEvents != null)
                {
                    for (int i = 0; i < Config.ControlEvents.Count; i++)
                    {
                        Config.ControlEvents[i].AssemblyPath = pathBrowse;
                    }
                }

                return pathBrowse;
            }
            set
            {
                pathBrowse = value;
            }
        }

        /// <summary>
        /// This keeps the segments that follow the segment equal to Paths.ProjectFile and appends
        /// them to ProjectPath. With ProjectFile "Proj", "C:\Old\Proj\Controls\A.dll" becomes
        /// ProjectPath + "\Controls\A.dll". If no segment matches, ProjectPath alone is returned.
        /// Every segment equal to the project file name is dropped, not just the first. Only
        /// backslash separates segments.
        /// </summary>
        public string FixPathNetControl(string pathBrowse)
        {
            string szProjectFileName = Paths.ProjectFile;

            bool found = false;

            string[] aFolders = pathBrowse.Split('\\');

            System.Text.StringBuilder sbPath = new System.Text.StringBuilder();

            foreach (string folder in aFolders)
            {
                if (folder == szProjectFileName)
                {
                    found = true;
                    continue;
                }

                if (found)
                {
                    sbPath = sbPath.Append("\\" + folder);
                }
            }

            return Paths.ProjectPath + sbPath.ToString();
        }

        public void RefreshHasChanged()
        {
            hasChanged = true;
        }
#endif
    }
}
