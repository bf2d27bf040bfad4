using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Helpers;
using ContentControl = System.Windows.Controls.ContentControl;

namespace Graphics.Objects
{
    /// <summary>
    /// The group screen (a frame that shows another screen of the project): the members its piece and
    /// callers use and none declares, written from them: the screen shown first, the frame's
    /// scroll bars, the screens it can show (for the property grid's choice, the pre-cache list and the
    /// web export's sizes), the check that a screen does not show itself, and its element: a frame whose
    /// ContentControl receives, at run time, the screen the engine opens in it (a ScrollViewer holding the
    /// screen's view). The selected-screen expression and the cache settings are GObjects.Core.cs's.
    /// </summary>
    [DataContract(Name = "GGroupScreen", Namespace = "Graphics.Objects")]
    public partial class GGroupScreen
    {
        [DataMember(Name = "InitialScreen")]
        private GValidatedPropCombo initialScreenList;

        [DataMember(Name = "HorizontalScroll")]
        private GPropBool horizontalScroll;

        [DataMember(Name = "VerticalScroll")]
        private GPropBool verticalScroll;

        private Border frame;
        private ContentControl contentControl;
        private List<string> screens;

        public GGroupScreen()
        {
            InitializeSettings();
        }

        [OnDeserialized]
        private void OnGroupScreenDeserialized(StreamingContext context)
        {
            InitializeSettings();
        }

        private void InitializeSettings()
        {
            initialScreenList ??= new GValidatedPropCombo();
            horizontalScroll ??= new GPropBool();
            verticalScroll ??= new GPropBool();
            SelectedScreen.PropertyName = "SelectedScreen";
        }

        #region Properties

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)1)]
        [AttributeDisplayName("DisplayName_SelectedValue")]
        [AttributeDescription("Description_SelectedValue")]
        public GValidatedPropCombo InitialScreenList
        {
            get { return initialScreenList; }
            set { initialScreenList = value; }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)2)]
        [AttributeDisplayName("DisplayName_THorizontalScroll")]
        [AttributeDescription("Description_THorizontalScroll")]
        [AttributeTooltip("PropertyGrid_Config_HorizontalScroll")]
        public GPropBool HorizontalScroll
        {
            get { return horizontalScroll; }
            set { horizontalScroll = value; }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)2)]
        [AttributeDisplayName("DisplayName_TVerticalScroll")]
        [AttributeDescription("Description_TVerticalScroll")]
        [AttributeTooltip("PropertyGrid_Config_VerticalScroll")]
        public GPropBool VerticalScroll
        {
            get { return verticalScroll; }
            set { verticalScroll = value; }
        }

        /// <summary>
        /// Where the engine puts the screen it opens in the frame (a ScrollViewer holding its view).
        /// </summary>
        [Browsable(false)]
        public ContentControl ContentControl
        {
            get
            {
                _ = Component;
                return contentControl;
            }
        }

        #endregion

        #region Screens

        /// <summary>
        /// The screens of the project (names relative to the Graphics folder, without ".gra").
        /// </summary>
        private static List<string> ProjectScreens()
        {
            List<string> names = new List<string>();
            Paths.GetDocumentsWithSubFolders(Paths.GraphicsPath, names, "*.gra", "");
            return names;
        }

        /// <summary>
        /// The screens the frame can show: the web export gives the page the size of each.
        /// </summary>
        private void LoadScreensExpression()
        {
            screens = ProjectScreens();
        }

        /// <summary>
        /// Fills the choices of the screen shown first (index 0: none) and of the screens kept loaded,
        /// keeping the screen chosen before.
        /// </summary>
        public void groupScreen_getScreensList()
        {
            List<string> names = ProjectScreens();
            string chosen = initialScreenList.SelectedIndex > 0 ? initialScreenList.SelectedValue : null;

            List<string> options = new List<string> { "" };
            options.AddRange(names);
            initialScreenList.Options = options;
            initialScreenList.SelectedIndex = chosen != null && options.Contains(chosen) ? options.IndexOf(chosen) : 0;

            if (Cache.PreCachedList != null)
            {
                Cache.PreCachedList.AllGraphics.Clear();
                foreach (string name in names)
                    Cache.PreCachedList.AllGraphics.Add(name);
            }
            screens = names;
        }

        /// <summary>
        /// A screen may be shown in a group screen of another screen only: a screen shown in itself would
        /// open without end. The message says which screen refers back.
        /// </summary>
        public static bool CanSetScreen(string screen, string parentName, GDocument document, ref string error)
        {
            if (string.IsNullOrEmpty(screen) || string.IsNullOrEmpty(parentName))
                return true;

            string shown = screen.Replace('/', '\\').TrimEnd('\\');
            string parent = parentName.Replace('/', '\\');
            if (parent.EndsWith(".gra", StringComparison.OrdinalIgnoreCase))
                parent = parent.Substring(0, parent.Length - 4);

            bool same = string.Equals(shown, parent, StringComparison.OrdinalIgnoreCase)
                || parent.EndsWith("\\" + shown, StringComparison.OrdinalIgnoreCase);
            if (same)
                error = string.Format(StringTable.GGroupScreen_InitialScreenCrossReference, screen);
            return !same;
        }

        /// <summary>
        /// The screen the frame shows now (its full name); the screen shown first while none was opened.
        /// </summary>
        public string GetCurrentScreen()
        {
            if (contentControl?.Content is ScrollViewer viewer && viewer.Content is GTabRuntimeView view && view.Document is GDocument document)
                return document.FullName;
            return initialScreenList.SelectedIndex > 0 ? initialScreenList.SelectedValue : string.Empty;
        }

        #endregion

        #region Component

        protected override FrameworkElement CreateComponent()
        {
            if (disposed)
                return null;
            if (frame == null)
            {
                contentControl = new ContentControl
                {
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    VerticalContentAlignment = VerticalAlignment.Stretch
                };
                frame = new Border
                {
                    BorderBrush = Brushes.Gray,
                    BorderThickness = new Thickness(ConfigSuite.RuntimeConfiguration.Program.IsRuntime ? 0 : 1),
                    Background = Brushes.Transparent,
                    Child = contentControl
                };
            }
            return frame;
        }

        protected override void LoadComponentData()
        {
            if (!CheckViability())
                return;
            base.LoadComponentData();
            // In the designer the frame names the screen shown first.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime && contentControl != null && contentControl.Content == null | contentControl.Content is string)
                contentControl.Content = initialScreenList.SelectedIndex > 0 ? initialScreenList.SelectedValue : Name?.Text;
        }

        public Border GetPreviewObject()
        {
            _ = Component;
            return frame;
        }

        #endregion

        #region Object

        public override Type getScriptWrapper()
        {
            return typeof(IGroupScreen);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new ScriptGroupScreen(this);
        }

        public override Size getDefaultSize()
        {
            return new Size(300, 200);
        }

        public override string getIndex()
        {
            return "groupscreen";
        }

        public override object Clone()
        {
            GGroupScreen clone = (GGroupScreen)base.Clone();
            clone.initialScreenList = initialScreenList.Clone() as GValidatedPropCombo;
            clone.horizontalScroll = horizontalScroll.Clone() as GPropBool;
            clone.verticalScroll = verticalScroll.Clone() as GPropBool;
            clone.SelectedScreen = SelectedScreen.Clone() as GExpr;
            clone.Cache = Cache.Clone() as GPropCache;
            clone.frame = null;
            clone.contentControl = null;
            clone.screens = null;
            return clone;
        }

        #endregion
    }
}
