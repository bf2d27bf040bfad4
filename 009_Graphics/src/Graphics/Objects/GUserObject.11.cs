using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.AttributeHelper;
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;
using Graphics.Objects;
using System.Windows.Media;
using System.IO;
using WPFHelpers.Collections;
using ConfigSuite.Internationalization;
using System.Xml.Serialization;
using System.ComponentModel;
using ImagesEditor;
using Kernel.Helpers;
using System.Security.Policy;
using System.Text.Json.Serialization;
using System.Text.Json;

namespace Graphics.Objects {
    [AttributeDisplayName("DisplayName_GUserObject")]
    [DataContract(Name = "GUserObject", Namespace = "Graphics.Objects")]
    public partial class GUserObject : AbstractGObjectWithActionRotatable, Kernel.Tag.IEventHandler 
    {
        [DataMember(Name = "TemplateParentInfo")] GTemplateParent templateParent;
        [DataMember(Name = "ObjectTags")] GDictionaryOfObjectTags objectTags;
        [DataMember(Name = "Background")] GPropBrush backgroundBrush;
        [DataMember(Name = "Stretch")] GPropCombo stretch;
        [DataMember(Name = "RunOnTagChangedScriptOnBeggining")] GPropBool _RunOnTagChangedScriptOnBeggining;
        [DataMember(Name = "TemplateParent")] string templateParentName;

        [AttributeTooltip("PropertyGrid_Brushes_Background")]
        [AttributeDisplayName("DisplayName_BackgroundColor")]
        [AttributeDescription("Description_BackgroundColor")]
        [Browsable(false)]
        public GPropBrush Background {
            get { return backgroundBrush; }
            // Outside template loading, SetChanging is raised before the brush is assigned and
            // SetChanged after. During loading, neither call is made.
            set {
                if (!LoadingTemplate)
                    SetChanging("UserObjectBackground");
                backgroundBrush = value;
                if (LoadingTemplate)
                    return; 
                SetChanged("UserObjectBackground");
            }
        }

        [AttributeDescription("Description_ParentTemplate")]
        [AttributeTooltip("PropertyGrid_Info_DocumentTemplate")]
        [AttributeCategory("Category_Info")]
        [AttributeDisplayName("DisplayName_ParentTemplate")]
        [ReadOnly(true)]
        public GTemplateParent TemplateParentInfo {
            get {return templateParent; }
            set { templateParent = value; }
        }

        [AttributeTooltip("PropertyGrid_Config_RunScriptsOnOpen")]
        [AttributeDisplayName("DisplayName_RunOnTagChangedScriptOnBeggining")]
        [AttributeDescription("Description_RunOnTagChangedScriptOnBeggining")]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(1)]
        public GPropBool RunOnTagChangedScriptOnBeggining {
            get { return _RunOnTagChangedScriptOnBeggining; }
            set {
                _RunOnTagChangedScriptOnBeggining = value;
            }
        }
          

        [AttributeDisplayName("DisplayName_ObjectTags")]
        [AttributeTooltip("PropertyGrid_Config_ObjectTags")]
        [AttributeDescription("Description_ObjectTags")]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(1)]
        public GDictionaryOfObjectTags ObjectTags {
            get {
                // Created lazily so callers never get null, even when the value was missing from
                // serialized data.
                if (objectTags == null)
                    objectTags = new GDictionaryOfObjectTags();
                return objectTags;
            }
            set {
                // SetChanging is skipped during undo/redo so that restoring the tags is not
                // recorded as a new change. SetChanged is skipped only while a template is
                // loading.
                if (!inUndoRedoFlag)
                    SetChanging("ObjectTags");
                objectTags = value;
                if (LoadingTemplate)
                    return;
                SetChanged("ObjectTags");
            }
        }

        PHIObservableCollectionWpf<IGraphicObject> childObjects;

        [Browsable(false)]
        public PHIObservableCollectionWpf<IGraphicObject> Children {
            get { return childObjects; }
            set { childObjects = value; }
        }

        Canvas canvas;
        GSize size;

        [AttributeTooltip("PropertyGrid_Config_Stretch")]
        [AttributeDisplayName("DisplayName_Stretch")]
        [AttributeCategory("Category_Configuration")]
        [AttributeDescription("Description_Stretch")]
        [OrderCategory(2)]
        public GPropCombo Stretch
        {
            get { return stretch; }
            set
            {
                // Assigning the same instance is ignored. Nothing is notified even when the value
                // does change.
                if (stretch == value)
                    return;
                stretch = value;
            }
        }
        bool isCompoundUndoActive;
        public bool IsGeneratedByDashboard;

        [AttributeTooltip("PropertyGrid_Brushes")]
        [AttributeCategory("Category_Brushes")]
        [AttributeDisplayName("DisplayName_GBrushes")]
        [AttributeDescription("Description_GBrushes")]
        [OrderCategory(4)]
        public GBrushes _Brushes
        {
            get
            {
                // After disposal the getter returns null rather than recreating the brushes.
                if (disposed)
                    return null;
                if (brushes == null)
                    brushes = new GBrushes(this);
                return brushes;
            }
        }
        GBrushes brushes;
        Dictionary<ITagProperty, IEvent> eventsByProperty = new Dictionary<ITagProperty, IEvent>();
      

        GDocument document;

        [Browsable(false)]
        public bool IncludeBackground {
            get {
                // With no loadable template, no background is included.
                if (TemplateDocument == null)
                    return false;
                return TemplateDocument.IncludeBackground;
            }
        }

        [Browsable(false)]
        public GDocument TemplateDocument
        {
            get {
                if (document == null)
                {
                    var templatesFolderPath = ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer ?
                        Paths.RemoteProjectPath
                        : Paths.ProjectPath;
                    string templatesPath = Paths.FormPath(templatesFolderPath, "Templates\\");

                    // The template is looked up as "<project>/Templates/<ParentName>.tplt"; the
                    // remote viewer reads from the remote project path instead of the local one.
                    // If the file is absent, document stays null and the lookup is retried on
                    // every get.
                    if (TemplateParentInfo != null && File.Exists(templatesPath + TemplateParentInfo.ParentName + ".tplt"))
                        document = new GDocument(true).Open(templatesPath + TemplateParentInfo.ParentName + ".tplt") as GDocument;
                   
                }
                return document;
            }
            set
            {
                document = value;
            }
        }

        [Browsable(false)]
        public double Ratio {
            // Width over height; a zero height yields Infinity or NaN rather than an exception,
            // because the division is on doubles. For example, 400 by 200 gives 2.
            get { return size._Width / size._Height; } 
        }

        private bool isBackgroundLoaded;
        private bool forceNotify;
        private bool isSizeUpdating;
        private bool isReloadPending;
        private bool isNotificationSuppressed;
        private bool inUndoRedoFlag;
        private bool isStretchChanging;
        private Dictionary<string, string> properties;
        private bool isLayoutDirty;

        public bool CanOpenTemplate() {
            if (TemplateDocument != null)
                return TemplateDocument.CanOpenTemplate();
            return true;
        }

        [Browsable(false)]
        public override string NamePrefix
        {
            get
            {
                return StringTable.GUserObject_NamePrefix;
            }
        }

        protected override System.Windows.FrameworkElement CreateComponent()
        {
            // A disposed object builds no component.
            if (disposed)
                return null;

            // The canvas and child collection are reused across calls, so rebuilding the component
            // keeps the same instances.
            if (canvas == null)
                canvas = new Canvas();

            if (childObjects == null)
                childObjects = new PHIObservableCollectionWpf<IGraphicObject>();

            // Permission is checked before the fallback load, so a template that is only reachable
            // through Paths.TemplatesPath is not permission-checked here. When no document is
            // found, CanOpenTemplate returns true and the not-found label below is shown instead.
            if (CanOpenTemplate() == false)
                return new Label() { Content = string.Format(StringTable.TemplateSecurity_WithoutPermission, TemplateDocument.Name) };

            if (TemplateDocument == null && templateParent != null && string.IsNullOrEmpty(templateParent.ParentName) == false)
            {
                // This fallback opens from Paths.TemplatesPath, not the folder chosen in
                // TemplateDocument, and runs without a File.Exists check, so Open must cope with a
                // missing file.
                TemplateDocument = new GDocument(true).Open(Paths.TemplatesPath + templateParent.ParentName + ".tplt") as GDocument;
            }

            // The label replaces the canvas as the component, so size, scaling and background are
            // not applied while the template is missing.
            if (TemplateDocument == null)
                return new Label() { Content = string.Format(StringTable.TemplateNotFoundException, templateParent?.ParentName) };

            // Size must be read before RebuildCanvas and UpdateScaleTransform, which depend on it.
            size = GetSize(false);
            RebuildCanvas();
            UpdateScaleTransform();

            if (backgroundBrush != null && backgroundBrush.SelectedBrush != null)
            {
                backgroundBrush.UpdateImageSource();
                canvas.Background = backgroundBrush.SelectedBrush;
            }
            else
            {
                canvas.Background = System.Windows.Media.Brushes.Transparent;
            }

            // Runs last so the initial values recorded are the ones after sizing and scaling.
            ResetLayoutInitialValues();
            return canvas;
        }

        /// <summary>
        /// Records the current size and location of this object and of each child as their initial
        /// values. Values that already match are left alone.
        /// </summary>
#if false // repeat of GUserObject.Layout.cs ResetLayoutInitialValues (its CommitChildLayout is the local ResetChildInitialValues there)
        private void CommitLayout() {
            if (Size.Width.InitialValue != Size.Width.Value)
                Size.Width.InitialValue = Size.Width.Value;
            if (Size.Height.InitialValue != Size.Height.Value)
                Size.Height.InitialValue = Size.Height.Value;
            if (Location.Top.InitialValue != Location.Top.Value)
                Location.Top.InitialValue = Location.Top.Value;
            if (Location.Left.InitialValue != Location.Left.Value)
                Location.Left.InitialValue = Location.Left.Value;

            foreach (IGraphicObject child in Children)
            {
                CommitChildLayout(child);
            }
        }
#endif
    }
}
