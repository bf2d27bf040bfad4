/*
 * Presents a GDocument in a property grid and writes the grid's edits back to the document. The
 * constructor builds one editor wrapper per editable setting, fills it from the document and
 * subscribes it to OnSubPropertyChanging and OnSubPropertyChanged. From then on, an edit inside a
 * wrapper passes through those two handlers. OnSubPropertyChanging reports the edit under a name
 * through SetChanging. OnSubPropertyChanged copies the new value into the document and reports it
 * through SetChanged. The security settings, scripts and screen tags are read straight from the
 * document, and Validate gathers the checks of the size, location, background and screen tag
 * scripts into one list.
 */
using System.ComponentModel;
using System;
using System.Collections.Generic;
using Editors;
using Editors.PropertyObjects;
using Kernel.Messages;
using System.Windows;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;
using AvalonDock;
using Kernel.Helpers;
using ConfigSuite.Security;
using System.Security;
using ConfigSuite.Internationalization;
using System.Windows.Media;
using Kernel.Logic;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Every visible member falls into one of two groups. It is either a read-only pass-through to
    /// the document or a wrapper built once in the constructor. The attributes give each member
    /// string keys for its category, display name, description and tooltip, plus an OrderCategory
    /// number.
    /// </summary>
    [AttributeHelper.AttributeDisplayName("DisplayName_GDocument")]
    public class GraphicsDocProperty : GenericDocProperty, ICommomProperties
    {
        /// <summary>
        /// Read-only pass-through with no backing field: it is fetched from GDocument on every
        /// read, so it needs a non-null document, and this class never raises a change for it.
        /// </summary>
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Category_Security_PriorityValue)]
        [AttributeHelper.AttributeCategory("Category_Security")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Security_CanCloseThisGraphic")]
        [AttributeHelper.AttributeDescription("Description_CanCloseThisGraphic")]
        [AttributeHelper.AttributeDisplayName("DisplayName_CanCloseThisGraphic")]
        public LocalSecurityConfig CanCloseThisGraphic
        {
            get
            {
                return this.GDocument.CanCloseThisGraphic;
            }
        }

        /// <summary>
        /// Same pass-through pattern as CanCloseThisGraphic, reading the open permission from the
        /// document on each access.
        /// </summary>
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Category_Security_PriorityValue)]
        [AttributeHelper.AttributeCategory("Category_Security")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Security_CanOpenThisGraphic")]
        [AttributeHelper.AttributeDescription("Description_CanOpenThisGraphic")]
        [AttributeHelper.AttributeDisplayName("DisplayName_CanOpenThisGraphic")]
        public LocalSecurityConfig CanOpenThisGraphic
        {
            get
            {
                return this.GDocument.CanOpenThisGraphic;
            }
        }

        /// <summary>
        /// Pass-through for the action permission; the grid name differs from the property name,
        /// but both read GDocument.CanEditDoAction.
        /// </summary>
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Category_Security_PriorityValue)]
        [AttributeHelper.AttributeCategory("Category_Security")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Security_CanDoAction")]
        [AttributeHelper.AttributeDescription("Description_CanDoAction")]
        [AttributeHelper.AttributeDisplayName("DisplayName_CanDoAction")]
        public LocalSecurityConfig CanEditDoAction
        {
            get
            {
                return this.GDocument.CanEditDoAction;
            }
        }


        /// <summary>
        /// Holds whatever GDocument.WindowSize returned at construction, or a new GSize when that
        /// was null.
        /// </summary>
        protected GSize m_WindowSize = null;
        /// <summary>
        /// Expandable through ExpandableObjectConverter, so the members of GSize appear as child
        /// rows. Edits in those rows reach the document through OnSubPropertyChanged, not through
        /// this setter.
        /// </summary>
        [AttributeHelper.OrderCategory((short)5)]
        [AttributeHelper.AttributeCategory("Category_Info")]
        [AttributeHelper.AttributeDisplayName("DisplayName_WindowSize")]
        [AttributeHelper.AttributeDescription("Description_WindowSize")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Info_WindowSize")]
        [AttributeHelper.IsChildCategorized(false)]
        [TypeConverter(typeof(ExpandableObjectConverter)), ExpandableObject]
        public virtual GSize WindowSize
        {
            get
            {
                return this.m_WindowSize;
            }
            set
            {
                // The setter only swaps the field and raises WindowSize; it neither writes to
                // GDocument nor raises SetChanging.
                this.m_WindowSize = value;
                base.SetChanged("WindowSize");
            }
        }

        /// <summary>
        /// Filled the same way as m_WindowSize: the document's location when present, else a new
        /// GLocation.
        /// </summary>
        protected GLocation m_WindowLocation = null;
        [AttributeHelper.AttributeCategory("Category_Info")]
        [AttributeHelper.OrderCategory((short)4)]
        [AttributeHelper.AttributeDisplayName("DisplayName_WindowLocation")]
        [AttributeHelper.AttributeDescription("Description_WindowLocation")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Info_WindowLocation")]
        [AttributeHelper.IsChildCategorized(false)]
        [TypeConverter(typeof(ExpandableObjectConverter)), ExpandableObject]
        public virtual GLocation WindowLocation
        {
            get
            {
                return this.m_WindowLocation;
            }
            set
            {
                this.m_WindowLocation = value;
                base.SetChanged("WindowLocation");
            }
        }

        /// <summary>
        /// Filled from GDocument.Cache when present, else a new GPropCache; OnSubPropertyChanged
        /// copies its edits member by member into GDocument.Cache.
        /// </summary>
        protected GPropCache m_Cache = null;
        [AttributeHelper.AttributeDisplayName("DisplayName_Cache")]
        [AttributeHelper.AttributeDescription("Description_Cache")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Info_Cache")]
        [AttributeHelper.OrderCategory((short)6)]
        [AttributeHelper.AttributeCategory("Category_Info")]
        [TypeConverter(typeof(ExpandableObjectConverter)), ExpandableObject]
        [AttributeHelper.IsChildCategorized(false)]
        public GPropCache Cache
        {
            get
            {
                return this.m_Cache;
            }
            set
            {
                this.m_Cache = value;
                base.SetChanged("Cache");
            }
        }


        /// <summary>
        /// Text editor filled from the title's Expression, so the grid shows and edits the
        /// expression rather than an evaluated title.
        /// </summary>
        protected PropEdit m_sTitle = null;
        [AttributeHelper.OrderCategory((short)3)]
        [AttributeHelper.AttributeCategory("Category_Info")]
        [AttributeHelper.AttributeDisplayName("DisplayName_Title")]
        [AttributeHelper.AttributeDescription("Description_Title")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Info_Title")]
        public virtual PropEdit Title
        {
            get
            {
                return this.m_sTitle;
            }
            set
            {
                this.m_sTitle = value;
                base.SetChanged("Title");
            }
        }


        /// <summary>
        /// Each PropBool field below copies one document flag at construction and writes it back in
        /// OnSubPropertyChanged under the same name.
        /// </summary>
        protected PropBool m_bStartMaximized = null;
        [AttributeHelper.OrderCategory((short)5)]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.AttributeDisplayName("DisplayName_StartMaximized")]
        [AttributeHelper.AttributeDescription("Description_StartMaximized")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_StartMaximized")]
        public virtual PropBool StartMaximized
        {
            get
            {
                return this.m_bStartMaximized;
            }
            set
            {
                this.m_bStartMaximized = value;
                base.SetChanged("StartMaximized");
            }
        }

        protected PropBool m_bDialog = null;
        [AttributeHelper.OrderCategory((short)7)]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.AttributeDisplayName("DisplayName_Dialog")]
        [AttributeHelper.AttributeDescription("Description_Dialog")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_Dialog")]
        public virtual PropBool Dialog
        {
            get
            {
                return this.m_bDialog;
            }
            set
            {
                this.m_bDialog = value;
                base.SetChanged("Dialog");
            }
        }

        /// <summary>
        /// Hidden together with m_bMove while the window style index is 0.
        /// </summary>
        protected PropBool m_bShowHeaderButtons = null;
        [AttributeHelper.OrderCategory((short)3)]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.AttributeDisplayName("DisplayName_ShowHeaderButtons")]
        [AttributeHelper.AttributeDescription("Description_ShowHeaderButtons")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_ShowHeaderButtons")]
        public virtual PropBool ShowHeaderButtons
        {
            get
            {
                return this.m_bShowHeaderButtons;
            }
            set
            {
                this.m_bShowHeaderButtons = value;
                base.SetChanged("ShowHeaderButtons");
            }
        }

        protected PropBool m_bMove = null;
        [AttributeHelper.AttributeDescription("Description_CanDoMove")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory((short)6)]
        [AttributeHelper.AttributeDisplayName("DisplayName_CanDoMove")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_EnableMovement")]
        public virtual PropBool Move
        {
            get
            {
                return this.m_bMove;
            }
            set
            {
                this.m_bMove = value;
                base.SetChanged("Move");
            }
        }

        /// <summary>
        /// Horizontal and vertical scrolling are separate flags, each with its own branch in
        /// OnSubPropertyChanged.
        /// </summary>
        protected PropBool m_bHorizontalScroll = null;
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory((short)9)]
        [AttributeHelper.AttributeDisplayName("DisplayName_DHorizontalScroll")]
        [AttributeHelper.AttributeDescription("Description_DHorizontalScroll")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_HorizontalScroll")]
        public virtual PropBool HorizontalScroll
        {
            get
            {
                return this.m_bHorizontalScroll;
            }
            set
            {
                this.m_bHorizontalScroll = value;
                base.SetChanged("HorizontalScroll");
            }
        }

        protected PropBool m_bVerticalScroll = null;
        [AttributeHelper.OrderCategory((short)10)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_VerticalScroll")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.AttributeDisplayName("DisplayName_DVerticalScroll")]
        [AttributeHelper.AttributeDescription("Description_DVerticalScroll")]
        public virtual PropBool VerticalScroll
        {
            get
            {
                return this.m_bVerticalScroll;
            }
            set
            {
                this.m_bVerticalScroll = value;
                base.SetChanged("VerticalScroll");
            }
        }

        protected PropBool m_bSingleWindow = null;
        [AttributeHelper.AttributeDisplayName("DisplayName_SingleWindow")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_SingleWindow")]
        [AttributeHelper.AttributeDescription("Description_SingleWindow")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory((short)8)]
        public virtual PropBool SingleWindow
        {
            get
            {
                return this.m_bSingleWindow;
            }
            set
            {
                this.m_bSingleWindow = value;
                base.SetChanged("SingleWindow");
            }
        }

        protected PropBool m_bShowInTaskBar = null;
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory((short)4)]
        [AttributeHelper.AttributeDisplayName("DisplayName_ShowInTaskBar")]
        [AttributeHelper.AttributeDescription("Description_ShowInTaskBar")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_ShowInTaskBar")]
        public virtual PropBool ShowInTaskBar
        {
            get
            {
                return this.m_bShowInTaskBar;
            }
            set
            {
                this.m_bShowInTaskBar = value;
                base.SetChanged("ShowInTaskBar");
            }
        }

        protected PropBool m_bFullScreen = null;
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory((short)2)]
        [AttributeHelper.AttributeDisplayName("DisplayName_FullScreen")]
        [AttributeHelper.AttributeDescription("Description_FullScreen")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_FullScreen")]
        public virtual PropBool FullScreen
        {
            get
            {
                return this.m_bFullScreen;
            }
            set
            {
                this.m_bFullScreen = value;
                base.SetChanged("FullScreen");
            }
        }

        /// <summary>
        /// Kept out of the grid by Browsable(false); it is still filled in the constructor and
        /// checked by Validate.
        /// </summary>
        protected GPropBrush m_Background = null;
        [AttributeHelper.AttributeDescription("Description_Background")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Brushes_Background")]
        [Browsable(false)]
        [AttributeHelper.AttributeDisplayName("DisplayName_BackgroundColor")]
        public virtual GPropBrush Background
        {
            get
            {
                return this.m_Background;
            }
            set
            {
                // SetChanging uses GDocBackground, the same name OnSubPropertyChanging uses for
                // edits inside the brush, and it is raised before the field is replaced.
                // SetChanged then uses Background.
                base.SetChanging("GDocBackground");
                this.m_Background = value;
                base.SetChanged("Background");
            }
        }

        /// <summary>
        /// Created on the first read of _Brushes and kept for later reads.
        /// </summary>
        private GBrushes _GBrushes = null;

        [AttributeHelper.AttributeCategory("Category_Brushes")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Brushes")]
        [AttributeHelper.AttributeDisplayName("DisplayName_GBrushes")]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Category_Brushes_PriorityValue)]
        [AttributeHelper.AttributeDescription("Description_DocGBrushes")]
        public GBrushes _Brushes
        {
            get
            {
                // Once the base reports disposal the getter returns null, and it never builds a
                // new GBrushes after that point.
                if (base._disposed)
                {
                    return null;
                }
                if (this._GBrushes == null)
                {
                    // Created only on demand, so a wrapper whose _Brushes is never read never
                    // holds a GBrushes.
                    this._GBrushes = new GBrushes(this);
                }
                return this._GBrushes;
            }
        }

        /// <summary>
        /// Combo whose SelectedIndex is cast to GraphicWindowStartupLocation when it is written to
        /// the document.
        /// </summary>
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory((short)12)]
        [AttributeHelper.AttributeDisplayName("DisplayName_WindowLocationSetting")]
        [AttributeHelper.AttributeDescription("Description_WindowLocationSetting")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_WindowLocationSetting")]
        public virtual PropCombo WindowLocationSetting
        {
            get
            {
                return this.m_WindowLocationSetting;
            }
            set
            {
                this.m_WindowLocationSetting = value;
                base.SetChanged("WindowLocationSetting");
            }
        }

        protected PropCombo m_WindowLocationSetting = null;

        /// <summary>
        /// Values equal the combo indices. The constructor adds the options in this same order, and
        /// OnSubPropertyChanged casts SelectedIndex straight to this enum, so reordering either
        /// side changes which location is stored.
        /// </summary>
        public enum GraphicWindowStartupLocation : int
        {
            CenterScreen = 0,
            CenterOwner = 1,
            Manual = 2,
        }
        /// <summary>
        /// Combo whose SelectedIndex is cast to GraphicWindowStyle; index 0 also controls whether
        /// the Move and ShowHeaderButtons rows are shown.
        /// </summary>
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory((short)13)]
        [AttributeHelper.AttributeDisplayName("DisplayName_WindowStyle")]
        [AttributeHelper.AttributeDescription("Description_WindowStyle")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_WindowStyle")]
        public virtual PropCombo WindowStyle
        {
            get
            {
                return this.m_WindowStyle;
            }
            set
            {
                this.m_WindowStyle = value;
                base.SetChanged("WindowStyle");
            }
        }

        protected PropCombo m_WindowStyle = null;

        /// <summary>
        /// Index order must match the four style options added in the constructor; None at 0 is the
        /// value that hides Move and ShowHeaderButtons.
        /// </summary>
        public enum GraphicWindowStyle : int
        {
            None = 0,
            ToolWindow = 1,
            SingleBorderWindow = 2,
            ThreeDBorderWindow = 3,
        }
        /// <summary>
        /// Combo whose SelectedIndex is cast to GraphicResizeMode in OnSubPropertyChanged.
        /// </summary>
        protected PropCombo m_ResizeMode = null;
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory((short)10)]
        [AttributeHelper.AttributeDisplayName("DisplayName_ResizeMode")]
        [AttributeHelper.AttributeDescription("Description_ResizeMode")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_ResizeMode")]
        public virtual PropCombo ResizeMode
        {
            get
            {
                return this.m_ResizeMode;
            }
            set
            {
                this.m_ResizeMode = value;
                base.SetChanged("ResizeMode");
            }
        }

        /// <summary>
        /// Index order must match the three resize options in the constructor: 0 NoResize, 1
        /// CanMinimize, 2 CanResize.
        /// </summary>
        public enum GraphicResizeMode : int
        {
            NoResize = 0,
            CanMinimize = 1,
            CanResize = 2,
        }
        protected PropCombo m_WindowType = null;
        /// <summary>
        /// Hidden from the grid. Its two options map by index onto WindowType, and its setter
        /// raises the name WindowType, not ComboWindowType.
        /// </summary>
        [Browsable(false)]
        public virtual PropCombo ComboWindowType
        {
            get
            {
                return this.m_WindowType;
            }
            set
            {
                this.m_WindowType = value;
                base.SetChanged("WindowType");
            }
        }

        /// <summary>
        /// Script hooks are read through GDocument.ViewElement on every access, so they need both
        /// the document and its ViewElement to be set.
        /// </summary>
        [AttributeHelper.OrderCategory((short)6)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Script_OnOpen")]
        [AttributeHelper.AttributeDescription("Description_OnOpen")]
        [AttributeHelper.AttributeCategory("Category_Script")]
        [AttributeHelper.AttributeDisplayName("DisplayName_OnOpen")]
        public GLogic OnOpen
        {
            get
            {
                return this.GDocument.ViewElement.OnOpen;
            }
        }

        /// <summary>
        /// Same access path as OnOpen, with the order number following it inside the script
        /// category.
        /// </summary>
        [AttributeHelper.OrderCategory((short)7)]
        [AttributeHelper.AttributeDisplayName("DisplayName_OnWhile")]
        [AttributeHelper.AttributeDescription("Description_OnWhile")]
        [AttributeHelper.AttributeCategory("Category_Script")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Script_OnWhile")]
        public GLogic OnWhile
        {
            get
            {
                return this.GDocument.ViewElement.OnWhile;
            }
        }

        /// <summary>
        /// Last of the three script hooks, also read from ViewElement on each access.
        /// </summary>
        [AttributeHelper.AttributeTooltip("PropertyGrid_Script_OnClose")]
        [AttributeHelper.AttributeCategory("Category_Script")]
        [AttributeHelper.OrderCategory((short)8)]
        [AttributeHelper.AttributeDescription("Description_OnClose")]
        [AttributeHelper.AttributeDisplayName("DisplayName_OnClose")]
        public GLogic OnClose
        {
            get
            {
                return this.GDocument.ViewElement.OnClose;
            }
        }

        /// <summary>
        /// Pass-through to the document's screen tag dictionary; entries changed through it raise
        /// no SetChanged from this class.
        /// </summary>
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory((short)2)]
        [AttributeHelper.AttributeDescription("Description_ScreenTags")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_ScreenTags")]
        [AttributeHelper.AttributeDisplayName("DisplayName_ScreenTags")]
        public DictionaryOfScreenTags ScreenTags
        {
            get
            {
                return this.GDocument.ScreenTags;
            }
        }

        /// <summary>
        /// Typed view of the base field m_doc. The as cast yields null when m_doc holds something
        /// other than a GDocument, and every pass-through above then fails on access. Setting it
        /// goes through base.Document.
        /// </summary>
        [Browsable(false)]
        [HidePropertyAttribute]
        public virtual GDocument GDocument
        {
            get
            {
                return this.m_doc as GDocument;
            }
            set
            {
                base.Document = value;
            }
        }

        /// <summary>
        /// The wrappers are created, filled and subscribed only when the base constructor left
        /// m_doc non-null. With a null document every wrapper field stays null.
        /// </summary>
        public GraphicsDocProperty(GDocument doc)
            : base(doc)
        {
            if (this.m_doc != null)
            {
                // A GSize created here, because the document had none, first reaches the document
                // only when a size edit runs through OnSubPropertyChanged.
                this.m_WindowSize = (this.GDocument.WindowSize != null ? this.GDocument.WindowSize : new GSize());
                // The width and height display tags are enabled before the handlers are attached.
                this.m_WindowSize.DisplayWidthTag.IsEnabled = true;
                this.m_WindowSize.DisplayHeightTag.IsEnabled = true;
                // Size and location subscribe to both events; OnSubPropertyChanging groups their
                // changing side under the single name WindowLocationSize.
                this.m_WindowSize.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubPropertyChanged));
                this.m_WindowSize.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnSubPropertyChanging));
                this.m_WindowLocation = (this.GDocument.WindowLocation != null ? this.GDocument.WindowLocation : new GLocation());
                this.m_WindowLocation.DisplayLeftTag.IsEnabled = true;
                this.m_WindowLocation.DisplayTopTag.IsEnabled = true;
                this.m_WindowLocation.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubPropertyChanged));
                this.m_WindowLocation.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnSubPropertyChanging));
                // The option order here must match GraphicWindowStartupLocation: index 0
                // CenterScreen, 1 CenterOwner, 2 Manual.
                this.m_WindowLocationSetting = new PropCombo();
                List<string> list = new List<string>();
                list.Add(StringTable.GDocPropWindowsStartupLocation_CenterScreen);
                list.Add(StringTable.GDocPropWindowsStartupLocation_CenterOwner);
                list.Add(StringTable.GDocPropWindowsStartupLocation_Manual);
                this.m_WindowLocationSetting.Options = list;
                // The stored enum is cast to int to select the option, which is the reverse of the
                // cast OnSubPropertyChanged applies when writing back.
                this.m_WindowLocationSetting.SelectedIndex = (int)this.GDocument.WindowLocationSetting;
                // The combos subscribe only to Changed, so choosing an option raises no
                // SetChanging through this class.
                this.m_WindowLocationSetting.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubPropertyChanged));
                // The four style options follow GraphicWindowStyle order, None first.
                this.m_WindowStyle = new PropCombo();
                List<string> list2 = new List<string>();
                list2.Add(StringTable.GDocPropWindowsStyle_None);
                list2.Add(StringTable.GDocPropWindowsStyle_ToolWindow);
                list2.Add(StringTable.GDocPropWindowsStyle_SingleBorder);
                list2.Add(StringTable.GDocPropWindowsStyle_3DBorder);
                this.m_WindowStyle.Options = list2;
                this.m_WindowStyle.SelectedIndex = (int)this.GDocument.WindowStyle;
                this.m_WindowStyle.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubPropertyChanged));
                // The resize options follow GraphicResizeMode order.
                this.m_ResizeMode = new PropCombo();
                List<string> list3 = new List<string>();
                list3.Add(StringTable.GDocPropResizeMode_NoResize);
                list3.Add(StringTable.GDocPropResizeMode_CanMinimize);
                list3.Add(StringTable.GDocPropResizeMode_CanResize);
                this.m_ResizeMode.Options = list3;
                this.m_ResizeMode.SelectedIndex = (int)this.GDocument.ResizeMode;
                this.m_ResizeMode.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubPropertyChanged));
                // Two window type options, for indices 0 and 1 of WindowType.
                this.m_WindowType = new PropCombo();
                List<string> list4 = new List<string>();
                list4.Add(StringTable.GDocPropWindowType_Regular);
                list4.Add(StringTable.GDocPropWindowType_WithTag);
                this.m_WindowType.Options = list4;
                this.m_WindowType.SelectedIndex = (int)this.GDocument.WindowType;
                this.m_WindowType.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubPropertyChanged));
                this.m_sTitle = new PropEdit();
                // Reads Title.Expression, so the document's Title object must already exist.
                this.m_sTitle.Text = this.GDocument.Title.Expression;
                this.m_sTitle.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubPropertyChanged));
                this.m_sTitle.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnSubPropertyChanging));
                // StartMaximized and Dialog subscribe only to Changed, like the combos.
                this.m_bStartMaximized = new PropBool();
                this.m_bStartMaximized.Value = this.GDocument.StartMaximized;
                this.m_bStartMaximized.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubPropertyChanged));
                this.m_bDialog = new PropBool();
                this.m_bDialog.Value = this.GDocument.Dialog;
                this.m_bDialog.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubPropertyChanged));
                // ShowHeaderButtons and Move also subscribe to Changing; their changing events
                // fall through to the event's own property name.
                this.m_bShowHeaderButtons = new PropBool();
                this.m_bShowHeaderButtons.Value = this.GDocument.ShowHeaderButtons;
                this.m_bShowHeaderButtons.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubPropertyChanged));
                this.m_bShowHeaderButtons.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnSubPropertyChanging));
                this.m_bMove = new PropBool();
                this.m_bMove.Value = this.GDocument.Move;
                this.m_bMove.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubPropertyChanged));
                this.m_bMove.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnSubPropertyChanging));
                // This check needs m_WindowStyle, m_bMove and m_bShowHeaderButtons to be built
                // already. Style index 0 (None) hides the Move and ShowHeaderButtons rows from the
                // start, the same rule OnSubPropertyChanged applies when the style changes later.
                if (this.m_WindowStyle.SelectedIndex == 0)
                {
                    this.m_bMove.Visibility = Visibility.Collapsed;
                    this.m_bShowHeaderButtons.Visibility = Visibility.Collapsed;
                }
                this.m_bHorizontalScroll = new PropBool();
                this.m_bHorizontalScroll.Value = this.GDocument.HorizontalScroll;
                this.m_bHorizontalScroll.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubPropertyChanged));
                this.m_bVerticalScroll = new PropBool();
                this.m_bVerticalScroll.Value = this.GDocument.VerticalScroll;
                this.m_bVerticalScroll.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubPropertyChanged));
                // The dynamic option is hidden; the brush and picture URI are then filled from the
                // document.
                this.m_Background = new GPropBrush()
                {
                    ShowDynamic = Visibility.Collapsed
                };
                this.m_Background.SelectedBrush = this.GDocument.Background;
                this.m_Background.UriToPicture = this.GDocument.BackgroundPictureUri;
                // Notifications are switched off after the brush and URI are set, and before the
                // handlers are attached.
                this.m_Background.SetNotificationChanges(false);
                this.m_Background.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubPropertyChanged));
                this.m_Background.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnSubPropertyChanging));
                this.m_bSingleWindow = new PropBool();
                this.m_bSingleWindow.Value = this.GDocument.SingleWindow;
                this.m_bSingleWindow.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubPropertyChanged));
                // ShowInTaskBar and FullScreen subscribe to both events; SingleWindow only to
                // Changed.
                this.m_bShowInTaskBar = new PropBool();
                this.m_bShowInTaskBar.Value = this.GDocument.ShowInTaskBar;
                this.m_bShowInTaskBar.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubPropertyChanged));
                this.m_bShowInTaskBar.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnSubPropertyChanging));
                this.m_bFullScreen = new PropBool();
                this.m_bFullScreen.Value = this.GDocument.FullScreen;
                this.m_bFullScreen.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubPropertyChanged));
                this.m_bFullScreen.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnSubPropertyChanging));
                // Like m_WindowSize, but unlike it, a GPropCache created here is never assigned to
                // the document by this class.
                this.m_Cache = (this.GDocument.Cache != null ? this.GDocument.Cache : new GPropCache());
                this.m_Cache.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubPropertyChanged));
                this.m_Cache.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnSubPropertyChanging));
            }
        }

        /// <summary>
        /// Maps the wrapper that is about to change to the name passed to SetChanging. Cache and
        /// Background are matched by reference, location, size and title through Equals. Every
        /// other wrapper subscribed to Changing passes the event's own property name.
        /// </summary>
        private void OnSubPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (sender == this.m_Cache)
            {
                base.SetChanging("Cache");
                return;
            }
            // Location and size share one name, so an edit to either is reported in the same way.
            if (sender.Equals(this.m_WindowLocation) || sender.Equals(this.m_WindowSize))
            {
                base.SetChanging("WindowLocationSize");
                return;
            }
            // Uses GDocBackground, the same name the Background setter passes before replacing the
            // brush.
            if (sender == this.m_Background)
            {
                base.SetChanging("GDocBackground");
                return;
            }
            // ShowHeaderButtons, Move, ShowInTaskBar and FullScreen are the wrappers that reach
            // the final else.
            if (sender.Equals(this.m_sTitle))
                base.SetChanging("Title");
            else
                base.SetChanging(e.PropertyName);
        }

        /// <summary>
        /// Finds which wrapper raised the event, copies its current value into the matching
        /// GDocument member, and raises SetChanged under that member's name. The branches are
        /// tested in order and at most one runs. Combo indices are cast straight to their enums,
        /// and C# accepts an index outside the named values without an error.
        /// </summary>
        private void OnSubPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Events named IsCommonPropertyEqual are dropped before any branch, so they never
            // reach the document or raise SetChanged.
            if (e.PropertyName == "IsCommonPropertyEqual")
                return;

            if (sender == this.m_Cache)
            {
                // Switching the cache copies the flag, enables the options combo to match it, and
                // copies the instances enabled state from the editor.
                if (e.PropertyName == "IsEnable")
                {
                    this.GDocument.Cache.IsEnable.Value = this.m_Cache.IsEnable.Value;
                    this.GDocument.Cache.Options.PropComboEnabled = this.m_Cache.IsEnable.Value;
                    this.GDocument.Cache.Instances.IsEnable = this.m_Cache.Instances.IsEnable;
                }
                else if (e.PropertyName == "Options")
                {
                    // Changing the option copies the index and also the instances enabled state,
                    // which can depend on the chosen option.
                    this.GDocument.Cache.Options.SelectedIndex = this.m_Cache.Options.SelectedIndex;
                    this.GDocument.Cache.Instances.IsEnable = this.m_Cache.Instances.IsEnable;
                }
                else if (e.PropertyName == "Instances")
                {
                    this.GDocument.Cache.Instances.Value = this.m_Cache.Instances.Value;
                }
                // Every cache event, including names none of the branches handle, ends in
                // SetChanged for Cache.
                base.SetChanged("Cache");
            }
            else if (sender == this.m_Background)
            {
                // A null selected brush is stored as Brushes.Transparent, so this path never gives
                // the document a null background; the picture URI is copied as is, null included.
                this.GDocument.Background = this.m_Background.SelectedBrush ?? Brushes.Transparent;
                this.GDocument.BackgroundPictureUri = this.m_Background.UriToPicture;
                base.SetChanged("Background");
            }
            else if (sender == this.m_bDialog)
            {
                this.GDocument.Dialog = this.m_bDialog.Value;
                base.SetChanged("Dialog");
            }
            else if (sender == this.m_bShowInTaskBar)
            {
                this.GDocument.ShowInTaskBar = this.m_bShowInTaskBar.Value;
                base.SetChanged("ShowInTaskBar");
            }
            else if (sender == this.m_bFullScreen)
            {
                this.GDocument.FullScreen = this.m_bFullScreen.Value;
                base.SetChanged("FullScreen");
            }
            else if (sender == this.m_bStartMaximized)
            {
                this.GDocument.StartMaximized = this.m_bStartMaximized.Value;
                base.SetChanged("StartMaximized");
            }
            else if (sender == this.m_ResizeMode)
            {
                // The cast relies on the option order set in the constructor.
                this.GDocument.ResizeMode = (GraphicsDocProperty.GraphicResizeMode)this.m_ResizeMode.SelectedIndex;
                base.SetChanged("ResizeMode");
            }
            else if (sender == this.m_WindowType)
            {
                // The window type index is cast to WindowType; the two options are indices 0 and
                // 1.
                this.GDocument.WindowType = (WindowType)this.m_WindowType.SelectedIndex;
                base.SetChanged("WindowType");
            }
            else if (sender == this.m_sTitle)
            {
                // The edit box text becomes the title's Expression, the same member it was filled
                // from.
                this.GDocument.Title.Expression = this.m_sTitle.Text;
                base.SetChanged("Title");
            }
            else if (sender == this.m_WindowLocation)
            {
                // When Left carries a logical tag expression, the numeric value is written back.
                // Otherwise, and only outside undo or redo, the number is rounded with F0 into the
                // tag expression, so a Left of 120.6 becomes the text 121.
                if (e.PropertyName == "Left")
                {
                    if (this.m_WindowLocation._LeftTag.LogicalExpr != null && m_WindowLocation._LeftTag.LogicalExpr.HasTagExpression)
                        this.m_WindowLocation.Left.Value = ((GLocation)sender).Left.Value;
                    else if (!this.m_WindowLocation.InUndoRedo)
                        this.m_WindowLocation._LeftTag.Expression = this.m_WindowLocation._Left.ToString("F0");
                    // Left is reported before WindowLocation below, so listeners get the child
                    // name first.
                    base.SetChanged("Left");
                }
                else if (e.PropertyName == "Top")
                {
                    // Same rule for Top: a value of 75.2 becomes the expression text 75 when no
                    // tag expression is set.
                    if (this.m_WindowLocation._TopTag.LogicalExpr != null && m_WindowLocation._TopTag.LogicalExpr.HasTagExpression)
                        this.m_WindowLocation.Top.Value = ((GLocation)sender).Top.Value;
                    else if (!this.m_WindowLocation.InUndoRedo)
                        this.m_WindowLocation._TopTag.Expression = this.m_WindowLocation._Top.ToString("F0");
                    base.SetChanged("Top");
                }
                // Runs for every location event, including names other than Left and Top. This is
                // also where a location created in the constructor first reaches the document.
                this.m_WindowLocation.Changed = true;
                this.GDocument.WindowLocation = this.m_WindowLocation;
                base.SetChanged("WindowLocation");
            }
            else if (sender == this.m_WindowLocationSetting)
            {
                this.GDocument.WindowLocationSetting = (GraphicsDocProperty.GraphicWindowStartupLocation)this.m_WindowLocationSetting.SelectedIndex;
                base.SetChanged("WindowLocationSetting");
            }
            else if (sender == this.m_bHorizontalScroll)
            {
                this.GDocument.HorizontalScroll = this.m_bHorizontalScroll.Value;
                base.SetChanged("HorizontalScroll");
            }
            else if (sender == this.m_bVerticalScroll)
            {
                this.GDocument.VerticalScroll = this.m_bVerticalScroll.Value;
                base.SetChanged("VerticalScroll");
            }
            else if (sender == this.m_WindowSize)
            {
                // Same pattern as Left and Top: Height and Width either keep their value under a
                // tag expression or have it written into the tag text with F0.
                if (e.PropertyName == "Height")
                {
                    if (this.m_WindowSize._HeightTag.LogicalExpr != null && m_WindowSize._HeightTag.LogicalExpr.HasTagExpression)
                        this.m_WindowSize.Height.Value = ((GSize)sender).Height.Value;
                    else if (!this.m_WindowSize.InUndoRedo)
                        this.m_WindowSize._HeightTag.Expression = this.m_WindowSize._Height.ToString("F0");
                    base.SetChanged("Height");
                }
                else if (e.PropertyName == "Width")
                {
                    if (this.m_WindowSize._WidthTag.LogicalExpr != null && m_WindowSize._WidthTag.LogicalExpr.HasTagExpression)
                        this.m_WindowSize.Width.Value = ((GSize)sender).Width.Value;
                    else if (!this.m_WindowSize.InUndoRedo)
                        this.m_WindowSize._WidthTag.Expression = this.m_WindowSize._Width.ToString("F0");
                    base.SetChanged("Width");
                }

                // After any size event, each item that is an AbstractGObject and not a
                // GViewElement is moved back when its far edge passes twice the window extent on
                // that axis. The new offset centres the item, since top = (windowHeight -
                // itemHeight) / 2. With a window height of 600, an item 300 high at top 1000
                // (bottom 1300, more than 1200) moves to top 150; an item 800 high moves to -100.
                foreach (IGraphicObject graphicObject in this.GDocument.Items)
                {
                    if (graphicObject is GViewElement || !(graphicObject is AbstractGObject))
                        continue;

                    // InUndoRedo is raised on each item's location only while its edges are
                    // rewritten, and lowered again right after.
                    graphicObject.Location.InUndoRedo = true;
                    // this.WindowSize is m_WindowSize, so the test uses the size that was just
                    // edited.
                    if (graphicObject.Location._Top + graphicObject.Size._Height > 2.0 * this.WindowSize._Height)
                        graphicObject.Location._Top = -((graphicObject.Size._Height - this.WindowSize._Height) / 2.0);
                    if (graphicObject.Location._Left + graphicObject.Size._Width > 2.0 * this.WindowSize._Width)
                        graphicObject.Location._Left = -((graphicObject.Size._Width - this.WindowSize._Width) / 2.0);
                    graphicObject.Location.InUndoRedo = false;
                }

                // As with location, this runs for every size event and is where a GSize created in
                // the constructor first reaches the document.
                this.m_WindowSize.Changed = true;
                this.GDocument.WindowSize = this.m_WindowSize;
                base.SetChanged("WindowSize");
            }
            else if (sender == this.m_WindowStyle)
            {
                this.GDocument.WindowStyle = (GraphicsDocProperty.GraphicWindowStyle)this.m_WindowStyle.SelectedIndex;
                // Style index 0 (None) hides Move and ShowHeaderButtons and any other index shows
                // them; this must stay in step with the same check in the constructor.
                if (this.m_WindowStyle.SelectedIndex == 0)
                {
                    this.m_bMove.Visibility = Visibility.Collapsed;
                    this.m_bShowHeaderButtons.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.m_bMove.Visibility = Visibility.Visible;
                    this.m_bShowHeaderButtons.Visibility = Visibility.Visible;
                }
                base.SetChanged("WindowStyle");
            }
            else if (sender == this.m_bSingleWindow)
            {
                // The remaining flags follow the simple pattern: copy the value and report the
                // change under the same name.
                this.GDocument.SingleWindow = this.m_bSingleWindow.Value;
                base.SetChanged("SingleWindow");
            }
            else if (sender == this.m_bShowHeaderButtons)
            {
                this.GDocument.ShowHeaderButtons = this.m_bShowHeaderButtons.Value;
                base.SetChanged("ShowHeaderButtons");
            }
            else if (sender == this.m_bMove)
            {
                this.GDocument.Move = this.m_bMove.Value;
                base.SetChanged("Move");
            }
        }

        /// <summary>
        /// Returns a fixed key, the same for every instance of this class.
        /// </summary>
        public override string getIndex()
        {
            return "GraphicsDocument";
        }

        /// <summary>
        /// Uses &amp;= instead of &amp;&amp; so each check runs even after an earlier one fails,
        /// and every problem lands in errors in one pass. The result is true only if all checks
        /// pass. It reads m_WindowSize, m_WindowLocation and m_Background, which the constructor
        /// fills only when a document was given.
        /// </summary>
        public override bool Validate(ref List<Kernel.Messages.MessageData> errors, string propertyName = "", string objectName = "", string fileName = "")
        {
            bool local = this.m_WindowSize.Validate("", ref errors, propertyName, objectName, fileName, "");
            local &= this.m_WindowLocation.Validate("", ref errors, propertyName, objectName, fileName, "");
            local &= this.m_Background.Validate("", ref errors, propertyName, objectName, fileName, "");
            // Screen tags come from base.Items. A null collection skips the loop, and tags without
            // an OnChangeScript are not checked.
            if (base.Items != null)
            {
                foreach (ScreenTagItem screenTag in base.Items)
                {
                    if (screenTag.OnChangeScript != null)
                        local &= screenTag.OnChangeScript.Validate("", ref errors, propertyName, objectName, fileName, "");
                }
            }
            return local;
        }
    }
}
