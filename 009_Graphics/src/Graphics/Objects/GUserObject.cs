#region

using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using Kernel;
using Tag = Kernel.Tag;
using WPFHelpers.Collections;

#endregion

namespace Graphics.Objects;

#if false // repeat of GUserObject.11.cs
[AttributeDisplayName("DisplayName_GUserObject"), DataContract(Name = "GUserObject", Namespace = "Graphics.Objects")]
#endif
public partial class GUserObject : AbstractGObjectWithActionRotatable, Tag.IEventHandler
{
#if false // repeat of GUserObject.11.cs: a ref over its field, GUserObject.Joins.cs
    [DataMember(Name = "TemplateParentInfo")]
    private GTemplateParent templateParentInfo;
#endif
    
#if false // repeat of GUserObject.11.cs
    [DataMember(Name = "ObjectTags")]
    private GDictionaryOfObjectTags objectTags;
    
    [DataMember(Name = "Background")]
    private GPropBrush backgroundBrush;
#endif
    
#if false // repeat of GUserObject.11.cs: a ref over its field, GUserObject.Joins.cs
    [DataMember(Name = "Stretch")]
    private GPropCombo stretchCombo;
#endif
    
#if false // repeat of GUserObject.11.cs: a ref over its field, GUserObject.Joins.cs
    [DataMember(Name = "RunOnTagChangedScriptOnBeggining")]
    private GPropBool runOnTagChangedScript;
#endif
    
    public bool LoadingTemplate { get; set; }
    
#if false // repeat of GUserObject.11.cs
    [DataMember(Name = "TemplateParent")]
    private string templateParentName;
    
    private System.Windows.Controls.Canvas canvas;
#endif
    
#if false // repeat of GUserObject.11.cs: a ref over its field, GUserObject.Joins.cs
    private GSize cachedSize;
#endif
    
    private bool isBrushUpdating = false;
    
#if false // repeat of GUserObject.11.cs
    public bool IsGeneratedByDashboard;
#endif
    
#if false // repeat of GUserObject.11.cs: a ref over its field, GUserObject.Joins.cs
    private PHIObservableCollectionWpf<IGraphicObject> childItems;
#endif
    
#if false // repeat of GUserObject.11.cs
    [BrowsableAttribute(false)]
    public PHIObservableCollectionWpf<IGraphicObject> Children
    {
        get
        {
            return this.childItems;
        }
        set
        {
            this.childItems = value;
        }
    }
#endif
    
    private Dictionary<Tag.ITagProperty, Tag.IEvent> tagEventMap = new Dictionary<Tag.ITagProperty, Tag.IEvent>();
    
#if false // repeat of GUserObject.11.cs
    private GBrushes brushes = null;
    
    private GDocument document = null;
#endif
    
    private bool isSizeChanged;
    
    private bool forceProcessChanged;
    
    private bool isSizeDirty;
    
    private bool isCompoundActive;
    
    private bool isBatchChanging;
    
    private bool inUndoRedo;
    
    private bool isBrushesChanged;
    
    private Dictionary<string, string> extraSettings;
    
    private bool isLayoutReady;
    
#if false // repeat of GUserObject.11.cs
    [AttributeDescription("Description_BackgroundColor"), AttributeDisplayName("DisplayName_BackgroundColor"), AttributeTooltip("PropertyGrid_Brushes_Background"), Browsable(false)]
    public GPropBrush Background
    {
        get
        {
            return this.backgroundBrush;
        }
        set
        {
            // While a template loads, no change notice is raised on either side of the assignment.
            if (!this.LoadingTemplate)
            {
                SetChanging("UserObjectBackground");
            }
            this.backgroundBrush = value;
            if (!this.LoadingTemplate)
            {
                SetChanged("UserObjectBackground");
            }
        }
    }
    
    [AttributeCategory("Category_Info"), AttributeDisplayName("DisplayName_ParentTemplate"), AttributeDescription("Description_ParentTemplate"), AttributeTooltip("PropertyGrid_Info_DocumentTemplate"), ReadOnly(true)]
    public GTemplateParent TemplateParentInfo
    {
        get
        {
            return this.templateParentInfo;
        }
        set
        {
            this.templateParentInfo = value;
        }
    }
    
    [AttributeCategory("Category_Configuration"), AttributeDisplayName("DisplayName_RunOnTagChangedScriptOnBeggining"), AttributeDescription("Description_RunOnTagChangedScriptOnBeggining"), AttributeTooltip("PropertyGrid_Config_RunScriptsOnOpen"), OrderCategory(1)]
    public GPropBool RunOnTagChangedScriptOnBeggining
    {
        get
        {
            return this.runOnTagChangedScript;
        }
        set
        {
            this.runOnTagChangedScript = value;
        }
    }
    
    [AttributeCategory("Category_Configuration"), AttributeDisplayName("DisplayName_ObjectTags"), AttributeDescription("Description_ObjectTags"), AttributeTooltip("PropertyGrid_Config_ObjectTags"), OrderCategory(1)]
    public GDictionaryOfObjectTags ObjectTags
    {
        // Never returns null: a missing dictionary is created on first read, so callers can add
        // entries directly.
        get
        {
            while (this.objectTags == null)
            {
                this.objectTags = new GDictionaryOfObjectTags(); 
            }
        
            return this.objectTags;
        }
        set
        {
            // The changing notice is skipped during undo or redo. The changed notice is skipped
            // only while a template loads.
            if (!this.inUndoRedo)
            {
                base.SetChanging("ObjectTags");
            }
            this.objectTags = value;
            if (this.LoadingTemplate)
            {
                return;
            }
            SetChanged("ObjectTags");
        }
    }
    
    [AttributeCategory("Category_Configuration"), AttributeDisplayName("DisplayName_Stretch"), AttributeDescription("Description_Stretch"), AttributeTooltip("PropertyGrid_Config_Stretch"), OrderCategory(2)]
    public GPropCombo Stretch
    {
        get
        {
            return this.stretchCombo;
        }
        set
        {
            // Assigns only when a different instance is given and raises no change notice.
            if(this.stretchCombo != value)
            {
                this.stretchCombo = value;
            }
        }
    }
    
    [AttributeCategory("Category_Brushes"), AttributeDisplayName("DisplayName_GBrushes"), AttributeDescription("Description_GBrushes"), AttributeTooltip("PropertyGrid_Brushes"), OrderCategory(4)]
    public GBrushes _Brushes
    {
        // After disposal this returns null instead of creating a new brush set.
        get
        {
            if (this.disposed) return null;
        
            // Created lazily on first read and bound to this object.
            while (this.brushes == null)
            {
                this.brushes = new GBrushes(this); 
            }
        
            return this.brushes;
        }
    }
    
    [Browsable(false)]
    public bool IncludeBackground
    {
        get
        {
            // Without a loaded template, no background is included.
            if(this.TemplateDocument != null)
            {
                return this.TemplateDocument.IncludeBackground;
            }
            return false;
        }
    }
    
    [Browsable(false)]
    public GDocument TemplateDocument
    {
        // The template is read from the remote project folder in a remote viewer and from the
        // local project otherwise, at "<project>\Templates\<ParentName>.tplt".
        get
        {
            string sPTh = string.Empty;
            string text;
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer)
            {
                text = Kernel.Helpers.Paths.ProjectPath;
            }
            else
            {
                text = Kernel.Helpers.Paths.RemoteProjectPath;
            }
            sPTh = Kernel.Helpers.Paths.FormPath (text, "Templates\\");
            // Once loaded, the document is cached and reused. While the file is missing the result
            // stays null, and the check runs again on every read.
            if (this.document == null && this.templateParentInfo != null && System.IO.File.Exists (sPTh + this.TemplateParentInfo.ParentName + ".tplt"))
            {
                this.document = new GDocument(true).Open (sPTh + this.TemplateParentInfo.ParentName + ".tplt") as GDocument;
            }
            return this.document;
        }
        set
        {
            this.document = value;
        }
    }
    
    [Browsable(false)]
    public double Ratio
    {
        // Width divided by height of the size captured in CreateComponent; for example 200 by 100
        // gives 2. A zero height gives infinity or NaN.
        get
        {
            return this.cachedSize._Width / this.cachedSize._Height;
        }
    }
    
    public bool CanOpenTemplate()
    {
        // With no template loaded, permission is granted, so a missing template shows the
        // not-found notice instead of the permission notice.
        if (this.TemplateDocument != null)
        {
            return this.TemplateDocument.CanOpenTemplate();
        }
        return true;
    }
    
    [Browsable(false)]
    public override string NamePrefix
    {
        get
        {
            return ConfigSuite.Internationalization.StringTable.GUserObject_NamePrefix;
        }
    }
    
    protected override System.Windows.FrameworkElement CreateComponent()
    {
        if (this.disposed)
        {
            return null;
        }
        // The canvas and the child collection are created once and reused when the component is
        // rebuilt.
        if (this.canvas == null)
        {
            this.canvas = new System.Windows.Controls.Canvas();
        }
        if (this.childItems == null)
        {
            this.childItems = new PHIObservableCollectionWpf<IGraphicObject>();
        }
        // This check runs before any fallback load. It can fail only when TemplateDocument is
        // non-null, so reading its Name in the notice is covered.
        if (!CanOpenTemplate ())
        {
            return new Label()
            {
                Content = string.Format (ConfigSuite.Internationalization.StringTable.TemplateSecurity_WithoutPermission, this.TemplateDocument.Name)
            };
        }
        // Second attempt: load from Paths.TemplatesPath when the project-relative lookup found
        // nothing.
        if (this.TemplateDocument == null && this.templateParentInfo != null && !string.IsNullOrEmpty (this.templateParentInfo.ParentName))
        {
            this.TemplateDocument = new GDocument(true).Open (Kernel.Helpers.Paths.TemplatesPath + this.templateParentInfo.ParentName + ".tplt") as GDocument;
        }
        if (this.TemplateDocument == null)
        {
            return new Label
            {
                Content = string.Format(ConfigSuite.Internationalization.StringTable.TemplateNotFoundException, this.templateParentInfo?.ParentName)
            };
        }
        // The size is captured before the objects are rebuilt and scaled, and Ratio reads this
        // value.
        this.cachedSize = GetSize(false);
        RebuildTemplateObjects();
        UpdateScaleTransform();
        if (this.backgroundBrush != null && this.backgroundBrush.SelectedBrush != null)
        {
            // The image source is refreshed before the brush is assigned to the canvas. Without a
            // chosen brush the canvas is transparent.
            this.backgroundBrush.UpdateImageSource();
            this.canvas.Background = this.backgroundBrush.SelectedBrush;
        }
        else
        {
            this.canvas.Background = (System.Windows.Media.Brush)System.Windows.Media.Brushes.Transparent;
        }
        ResetLayoutInitialValues();
        return this.canvas;
    }
#endif
}
