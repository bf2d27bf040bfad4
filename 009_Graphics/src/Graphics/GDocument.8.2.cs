using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Graphics.Dialogs.Controls;

using Kernel.Logic;
using Kernel.Tag;
using ConfigSuite.Security;
using Editors;

using System.Runtime.Serialization;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Graphics
{
    /// <summary>
    /// Documento
    /// </summary>
    [KnownType(typeof(GTextBox))]
    [KnownType(typeof(GSymbol))]
    [KnownType(typeof(GPolygon))]
    [KnownType(typeof(GSmartMessage))]
    [KnownType(typeof(GDataGrid))]
    [KnownType(typeof(GDashboard))]
    [KnownType(typeof(GListBox))]
    [KnownType(typeof(GDateTimePicker))]
    [KnownType(typeof(GTrend))]
    [KnownType(typeof(GPolyLine))]
    [KnownType(typeof(GLabel))]
    [KnownType(typeof(GMatrixGrid))]
    [KnownType(typeof(MultiTagViewer))]
    [KnownType(typeof(GRectangle))]
    [KnownType(typeof(GGroupbox))]
    [KnownType(typeof(GGrouping))]
    [KnownType(typeof(GTrendScottPlot))]
    [KnownType(typeof(GNetControl))]
    [KnownType(typeof(EventsConfiguration))]
    [KnownType(typeof(PropertiesConfiguration))]
    [KnownType(typeof(MethodsConfiguration))]
    [KnownType(typeof(GTab))]
    [KnownType(typeof(GGroupScreen))]
    [KnownType(typeof(GMenu))]
    [KnownType(typeof(GUserObject))]
    [KnownType(typeof(GBarGraph))]
    [KnownType(typeof(GScatterGraph))]
    [KnownType(typeof(GPieGraph))]
    [KnownType(typeof(object[]))]
    [KnownType(typeof(GLogicalUnit))]
    [KnownType(typeof(GLogicalUnitItem))]
    [KnownType(typeof(GLogicalExpr))]
    [KnownType(typeof(GLogicalExprItem))]
    [KnownType(typeof(GButton))]
    [KnownType(typeof(GSlider))]
    [KnownType(typeof(GVideoPlayer))]
    [KnownType(typeof(GEllipse))]
    [KnownType(typeof(GCheckBox))]
    [KnownType(typeof(GLocation))]
    [KnownType(typeof(GSize))]
    [KnownType(typeof(GBrowserCtrl))]
    [KnownType(typeof(GComboBox))]
    [KnownType(typeof(GViewElement))]
    [KnownType(typeof(GAlarm))]
    [KnownType(typeof(GRadioButton))]
    [KnownType(typeof(BitmapImage))]
    [KnownType(typeof(MatrixTransform))]
    [KnownType(typeof(GLine))]
    [KnownType(typeof(LinearGradientBrush))]
    [KnownType(typeof(ImageBrush))]
    [KnownType(typeof(SolidColorBrush))]
    [KnownType(typeof(GBitmap))]
    [KnownType(typeof(RadialGradientBrush))]
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        #region variables

#if false // repeat of GDocument.12.2.cs
        /// <summary>
        /// Runtime View of the current graphic
        /// </summary>
        private GViewElement viewElement;
#endif

        #endregion

        #region properties
        /// <summary>
        /// Owner window
        /// </summary>
        public Graphics.Objects.ScriptObjects.IGWindow Window { get { return hostWindow; } set { hostWindow = value; } }

        /// <summary>
        /// Graphic cache
        /// </summary>
        public GPropCache Cache { get { return propCache; } set { propCache = value; } }
        
#if false // repeat of GDocument.12.2.cs
        /// <summary>
        /// Tamanho da janela
        /// </summary>
        public virtual GSize WindowSize { get; set; }
#endif

        /// <summary>
        /// Localização da janela
        /// </summary>
        public virtual GLocation WindowLocation { get { return windowLocation; } set { windowLocation = value; } }

#if false // repeat of GDocument.12.2.cs
        /// <summary>
        /// Title of the window
        /// </summary>
        public virtual GExpr Title { get; set; }
#endif

        // The serialized name "CanCanEditDoAction" differs from the property name; it is the key
        // stored in saved documents, so renaming it would stop existing files from loading these
        // permissions.
        [DataMember(Name = "CanCanEditDoAction")]
        protected LocalSecurityConfig m_oCanEditDoActionPermissions = new LocalSecurityConfig();
        /// <summary>
        /// Gets if the user has permissions to edit and run actions
        /// </summary>
        public LocalSecurityConfig CanEditDoAction { get { return this.m_oCanEditDoActionPermissions; } }

        // The initializer does not run when DataContractSerializer builds the object, since it
        // skips constructors; if a saved document lacks this member, the field stays null after
        // loading.
        [DataMember(Name = "CanOpenThisGraphic")]
        protected LocalSecurityConfig m_oCanOpenThisGraphicPermissions = new LocalSecurityConfig();
        /// <summary>
        /// Gets if the user has permissions to open the graphic
        /// </summary>
        public LocalSecurityConfig CanOpenThisGraphic { get { return this.m_oCanOpenThisGraphicPermissions; } }


        // These three permission fields are the only members of this class marked DataMember, so
        // window size, location, title and the dirty flag are not saved through this contract. The
        // getter returns the same instance each time, so callers edit the stored set in place
        // rather than replacing it.
        [DataMember(Name = "CanCloseThisGraphic")]
        protected LocalSecurityConfig m_oCanCloseThisGraphicPermissions = new LocalSecurityConfig();
        /// <summary>
        /// Gets if the user has permissions to close the graphic
        /// </summary>
        public LocalSecurityConfig CanCloseThisGraphic { get { return this.m_oCanCloseThisGraphicPermissions; } }

        /// <summary>
        /// Says if the graphic is dirty
        /// </summary>
        public override bool IsDirty { get; set; } = false;
        #endregion
    }
}
