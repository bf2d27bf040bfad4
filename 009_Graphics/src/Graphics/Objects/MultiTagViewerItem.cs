using ConfigSuite.Extensions;
using ConfigSuite.Internationalization;
using Editors;
using Graphics.Objects.ItemObjects;
using Kernel.Logic;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using WPFHelpers.Dialogs;
using WPFHelpers.IO;
using WPFHelpers.Popups;
using WPFHelpers.TexBox.Numeric;
using Kernel;
using Graphics.Objects.ExchangeBuffer;
using Graphics.Controls;
using System.Windows.Threading;
using Graphics.Dialogs;
using WPFHelpers.Expressions;
using WPFHelpers.Icons;
using Graphics.Objects.Properties;
using Graphics.Objects;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Threading;

namespace Graphics.Objects
{
    /// <summary>
    /// The contract name and namespace must stay as they are to read saved layouts. KnownType lets
    /// GItemExpr instances be read and written in members whose declared type is a base of it.
    /// </summary>
    [DataContract(Name = "MultiTagViewerItem", Namespace = "Graphics.Dialogs")]
    [KnownType(typeof(GItemExpr))]
    public class MultiTagViewerItem : INotifyPropertyChanged, INotifyPropertyChanging, IIndexableItem, ICloneable, IComparable
    {
        #region Attributes

        /// <summary>
        /// <para>PT: determtina sei se o objeto está subscrito para mudanças</para>
        /// <para>EN: determines if the object is subscribed to changes</para>
        /// </summary>
        private bool _isSubscribed = false;

        /// <summary>
        /// <para>PT: Delegate do ExpressionValue</para>
        /// <para>EN: ExpressionValue delegate</para>
        /// </summary>
        private AcceptExpressionValueHandler AcceptExpressionValueEventDelegate;

        /// <summary>
        /// <para>PT: Valor do cabeçalho deste item</para>
        /// <para>EN: Header of the item</para>
        /// </summary>
        [DataMember(Name = "Header")]
        private string _header;

        /// <summary>
        /// <para>PT: Ao que este item está vinculado</para>
        /// <para>EN: This object's reference of the visibility</para>
        /// </summary>
        [DataMember(Name = "IsVisible")]
        private GExpr _isVisible = new GExpr();

        /// <summary>
        /// <para>PT: Caminho deste item</para>
        /// <para>EN: This object's path</para>
        /// </summary>
        [DataMember(Name = "Path")]
        private string _path;

        /// <summary>
        /// <para>PT: Armazena a cor anterior</para>
        /// <para>EN: Stores the last background color</para>
        /// </summary>
        [DataMember(Name = "LastBackgroundColor")]
        private System.Windows.Media.Brush _lastBackgroundColor;

        /// <summary>
        /// <para>PT: Armazena a cor do background</para>
        /// <para>EN: Stores the backgound color</para>
        /// </summary>
        [DataMember(Name = "Background")]
        private GPropBrush _background = new GPropBrush();

        /// <summary>
        /// <para>PT: Armazena a cor do foreground</para>
        /// <para>EN: Stores the foreground color</para>
        /// </summary>
        [DataMember(Name = "Foreground")]
        private GPropBrush _foreground = new GPropBrush();

        /// <summary>
        /// <para>PT: Expressão de DynamicSource</para>
        /// <para>EN: DynamicSource Expression</para>
        /// </summary>
        [DataMember(Name = "DynamicSource", IsRequired = false)]
        private GItemExpr _dynamicSource = new GItemExpr();

        /// <summary>
        /// <para>PT: Expressão de BackgroundDynamicSource</para>
        /// <para>EN: BackgroundDynamicSource Expression</para>
        /// </summary>
        [DataMember(Name = "BackgroundDynamicSource", IsRequired = false)]
        private GItemExpr _backgroundDynamicSource = new GItemExpr();

        /// <summary>
        /// <para>PT: Expressão de ForegroundDynamicSource</para>
        /// <para>EN: ForegroundDynamicSource Expression</para>
        /// </summary>
        [DataMember(Name = "ForegroundDynamicSource", IsRequired = false)]
        private GItemExpr _foregroundDynamicSource = new GItemExpr();

        /// <summary>
        /// <para>PT: Armazena a largura deste item</para>
        /// <para>EN: Stores the width of the item</para>
        /// </summary>
        [DataMember(Name = "Width")]
        private double _width = 0;

        /// <summary>
        /// <para>PT: Valor associado ao path</para>
        /// <para>EN: Value associated with the path</para>
        /// </summary>
        [DataMember(Name = "GraphicObject")]
        private AbstractItemGraphicObject _graphicObject;

        /// <summary>
        /// <para>PT: Indica se esta coluna pode ser editada</para>
        /// <para>EN: Indicates whether this column can be edited</para>
        /// </summary>
        [DataMember(Name = "InputEnabled")]
        private bool _inputEnabled = false;

        /// <summary>
        /// <para>PT: Indica a posição do alinhamento do Header</para>
        /// <para>EN: Indicates the position of the Header alignment</para>
        /// </summary>
        [DataMember(Name = "HeaderAlign")]
        private Int32 _headerAlign = 0;

        /// <summary>
        /// <para>PT: Id da coluna</para>
        /// <para>EN: Column Id</para>
        /// </summary>
        [DataMember(Name = "ItemID")]
        private Guid _itemID = System.Guid.NewGuid();

        /// <summary>
        /// <para>PT: Seleciona o texto deste item quando em modo de edição (somente para colunas de texto)</para>
        /// <para>EN: Select the text of this item when in edit mode (only valid for text columns)</para>
        /// </summary>
        [DataMember(Name = "SelectTextOnFocus")]
        private bool _selectTextOnFocus = true;

        /// <summary>
        /// <para>PT: Tipo da Coluna</para>
        /// <para>EN: Column Type</para>
        /// </summary>
        [DataMember(Name = "DataSourceType")]
        private EnumLogicalExprItemReferenceType _dataSourceType;

        /// <summary>
        /// <para>PT: Objeto com os dados do DataGridTextColumn</para>
        /// <para>EN: Object with DataGridTextColumn properties</para>
        /// </summary>
        [DataMember(Name = "DataGridColumnObjectBytes")]
        private byte[] _dataGridColumnObjectBytes;

        /// <summary>
        /// Cache for HeaderAlign. It is not serialized and is recomputed from _headerAlign on each
        /// read.
        /// </summary>
        private HorizontalAlignment _horizontalHeaderAlign = System.Windows.HorizontalAlignment.Left;

        /// <summary>
        /// -1 until the owner assigns a position. It is not serialized, but IsEquals compares it.
        /// </summary>
        private int _index = -1;

        private bool _inUndoRedo = false;

        /// <summary>
        /// Not serialized directly. Deserialized rebuilds it from _dataGridColumnObjectBytes.
        /// </summary>
        private DataGridTemplateColumn _dataGridColumnObject = null;

        private bool _disposed = false;

        #endregion Attributes

        #region EventHandlers

        /// <summary>
        /// Replaces any previous handler. It reaches the children only on the next
        /// SetNotificationChanges call or GraphicObject assignment.
        /// </summary>
        public void AddItemExpressionValueHandler(AcceptExpressionValueHandler handler)
        {
            AcceptExpressionValueEventDelegate = handler;
        }

        /// <summary>
        /// Only forgets the delegate. Registrations already made with it are left in place.
        /// </summary>
        public void RemoveItemExpressionValueHandler()
        {
            AcceptExpressionValueEventDelegate = null;
        }

        #endregion

        /// <summary>
        /// <para>PT: Id da coluna</para>
        /// <para>EN: Column Id</para>
        /// </summary>
        public Guid ItemID
        {
            get
            {
                return _itemID;
            }
        }

        public bool IsSubscribed
        {
            get
            {
                return _isSubscribed;
            }
        }

        /// <summary>
        /// <para>PT: Valor do cabeçalho deste item</para>
        /// <para>EN: Header of the item</para>
        /// </summary>
        public string Header
        {
            get
            {
                return _header;
            }
            set
            {
                // The changing event is raised before the field changes, so listeners can still
                // read the old value. It is suppressed while InUndoRedo is set. The other tracked
                // setters follow the same order.
                if (value != _header)
                {
                    if (!InUndoRedo)
                        SetChanging("Header");

                    _header = value;
                    OnPropertyChanged("Header");
                }
            }
        }

        /// <summary>
        /// <para>PT: Armazena a posição do alinhamento do Header</para>
        /// <para>EN: Stores the position of the Header alignment</para>
        /// </summary>
        public HorizontalAlignment HeaderAlign
        {
            get
            {
                // Maps 0, 1 and 2 to Left, Center and Right. Any other index returns the last
                // value mapped, which starts as Left. For example, after index 1, setting 7 still
                // returns Center.
                switch (HeaderAlignIndex)
                {
                    case 0:
                        _horizontalHeaderAlign = HorizontalAlignment.Left;
                        break;
                    case 1:
                        _horizontalHeaderAlign = HorizontalAlignment.Center;
                        break;
                    case 2:
                        _horizontalHeaderAlign = HorizontalAlignment.Right;
                        break;
                }

                return _horizontalHeaderAlign;
            }
        }

        /// <summary>
        /// <para>PT: Armazena a posição do alinhamento do Header</para>
        /// <para>EN: Stores the position of the Header alignment</para>
        /// </summary>
        public int HeaderAlignIndex
        {
            get
            {
                return _headerAlign;
            }
            set
            {
                if (_headerAlign == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("HeaderAlignIndex");

                // HeaderAlign is derived from this index, so both names are announced.
                _headerAlign = value;
                OnPropertyChanged("HeaderAlignIndex");
                OnPropertyChanged("HeaderAlign");
            }
        }

        /// <summary>
        /// <para>PT: Ao que este item está vinculado</para>
        /// <para>EN: This object's reference of the visibility</para>
        /// </summary>
        public GExpr IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                // Unlike the other setters, this one has no equality check, so every assignment
                // raises both events.
                if (!InUndoRedo)
                    SetChanging("IsVisible");

                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// <para>PT: Caminho deste item</para>
        /// <para>EN: This object's path</para>
        /// </summary>
        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                if (value == _path)
                    return;

                if (!InUndoRedo)
                    SetChanging("Path");

                _path = value;
                OnPropertyChanged("Path");
            }
        }

        /// <summary>
        /// Same value as Path.
        /// </summary>
        public string InternalPath
        {
            get
            {
                return Path;
            }
        }

        /// <summary>
        /// <para>PT: Indica se esta coluna pode ser editada</para>
        /// <para>EN: Indicates whether this column can be edited</para>
        /// </summary>
        public bool InputEnabled
        {
            get
            {
                return _inputEnabled;
            }
            set
            {
                if (_inputEnabled == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("InputEnabled");

                _inputEnabled = value;
                OnPropertyChanged("InputEnabled");
            }
        }

        /// <summary>
        /// <para>PT: Seleciona o texto deste item quando em modo de edição (somente para colunas de texto)</para>
        /// <para>EN: Select the text of this item when in edit mode (only valid for text columns)</para>
        /// </summary>
        public bool SelectTextOnFocus
        {
            get
            {
                return _selectTextOnFocus;
            }
            set
            {
                if (_selectTextOnFocus == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("SelectTextOnFocus");

                _selectTextOnFocus = value;
                OnPropertyChanged("SelectTextOnFocus");
            }
        }

        /// <summary>
        /// <para>PT: Armazena a cor anterior</para>
        /// <para>EN: Stores the last background color</para>
        /// </summary>
        public Brush LastBackgroundColor
        {
            get
            {
                return _lastBackgroundColor;
            }
            // Not tracked: no changing event is raised and no equality check is made.
            set
            {
                _lastBackgroundColor = value;
                OnPropertyChanged("LastBackgroundColor");
            }
        }

        /// <summary>
        /// <para>PT: Armazena a cor do background</para>
        /// <para>EN: Stores the backgound color</para>
        /// </summary>
        public GPropBrush Background
        {
            get
            {
                return _background;
            }
            set
            {
                // Equality for brushes is decided by GPropBrush.CompareTo, not by reference.
                if (_background.CompareTo(value) != 0)
                {
                    if (!InUndoRedo)
                        SetChanging("Background");

                    _background = value;
                    OnPropertyChanged("Background");
                }
            }
        }

        /// <summary>
        /// <para>PT: Armazena a cor do foreground</para>
        /// <para>EN: Stores the foreground color</para>
        /// </summary>
        public GPropBrush Foreground
        {
            get
            {
                return _foreground;
            }
            set
            {
                if (_foreground.CompareTo(value) == 0)
                    return;

                if (!InUndoRedo)
                    SetChanging("Foreground");

                _foreground = value;
                OnPropertyChanged("Foreground");
            }
        }

        /// <summary>
        /// <para>PT: Expressão de DynamicSource</para>
        /// <para>EN: DynamicSource Expression</para>
        /// </summary>
        public GItemExpr DynamicSource
        {
            get
            {
                return _dynamicSource;
            }
            // Kept for older layouts. Deserialized moves its expression into
            // BackgroundDynamicSource.
            protected set
            {
                _dynamicSource = value;
            }
        }

        /// <summary>
        /// <para>PT: Expressão de BackgroundDynamicSource</para>
        /// <para>EN: BackgroundDynamicSource Expression</para>
        /// </summary>
        public GItemExpr BackgroundDynamicSource
        {
            get
            {
                InitExpr(_backgroundDynamicSource);
                return _backgroundDynamicSource;
            }
            protected set
            {
                _backgroundDynamicSource = value;
            }
        }

        /// <summary>
        /// <para>PT: Expressão de ForegroundDynamicSource</para>
        /// <para>EN: ForegroundDynamicSource Expression</para>
        /// </summary>
        public GItemExpr ForegroundDynamicSource
        {
            get
            {
                InitExpr(_foregroundDynamicSource);
                return _foregroundDynamicSource;
            }
            protected set
            {
                _foregroundDynamicSource = value;
            }
        }

        /// <summary>
        /// Skipped on the thread named "SaveHTMLThread". Both dynamic-source getters call this on
        /// every read, so the expression's Container always follows the current GraphicObject.
        /// </summary>
        public void InitExpr(GItemExpr e)
        {
            if (System.Threading.Thread.CurrentThread.Name == "SaveHTMLThread")
                return;

            if (e != null)
            {
                e.Container = this.GraphicObject;
            }
        }

        /// <summary>
        /// <para>PT: Armazena a largura deste item</para>
        /// <para>EN: Stores the width of the item</para>
        /// </summary>
        public double Width
        {
            get
            {
                return _width;
            }

            set
            {
                if (_width != value)
                {
                    if (!InUndoRedo)
                        SetChanging("Width");

                    _width = value;
                    OnPropertyChanged("Width");
                }
            }
        }

        public bool InUndoRedo
        {
            get
            {
                return _inUndoRedo;
            }
            set
            {
                _inUndoRedo = value;
            }
        }

        /// <summary>
        /// <para>PT: Tipo da Coluna</para>
        /// <para>EN: Column Type</para>
        /// </summary>
        public EnumLogicalExprItemReferenceType DataSourceType
        {
            get
            {
                return _dataSourceType;
            }
            set
            {
                // No change events are raised. The value is pushed to the cell object only when
                // one exists at the time.
                if (_dataSourceType != value)
                {
                    _dataSourceType = value;

                    if (_graphicObject != null)
                        _graphicObject.DataSourceType = _dataSourceType;
                }
            }
        }

        /// <summary>
        /// <para>PT: Propried para acesso ao objeto que representa propriedades do DataGridTextColumn</para>
        /// <para>EN: Property for accessing the object that represents DataGridTextColumn properties</para>
        /// </summary>
        public DataGridTemplateColumn DataGridColumnObject
        {
            get
            {
                return _dataGridColumnObject;
            }
            set
            {
                _dataGridColumnObject = value;
            }
        }

        /// <summary>
        /// Construtor do objeto que recebe um TreeViewItem
        /// </summary>
        /// <param name="item">O TreeViewItem</param>
        public MultiTagViewerItem(TreeViewItem item) : this()
        {
            // The path is the chain of TreeViewItem headers from the top item down, joined by
            // dots. For example, Plant > Pump1 > Speed gives "Plant.Pump1.Speed". The header
            // starts equal to the path, and the width starts at 60.
            this.Path = GetItemPath(item);
            this.Header = Path;
            this.Width = 60;
        }

        /// <summary>
        /// Construtor
        /// </summary>
        public MultiTagViewerItem()
        {
            // No handlers are attached yet, so these setters raise no events. GraphicObject is
            // assigned last because its setter clears IsDynamic on both brushes.
            IsVisible.Expression = "true";
            IsVisible.PropertyName = "Is Visible";
            Background.SelectedBrush = System.Windows.Media.Brushes.Transparent;
            Foreground.SelectedBrush = System.Windows.Media.Brushes.Black;
            SelectTextOnFocus = true;

            GraphicObject = new GItemText();
        }

        /// <summary>
        /// Método recursivo que pega caminho da coluna
        /// </summary>
        /// <param name="a">A coluna</param>
        /// <returns>O caminho dela na MTV</returns>
        private string GetItemPath(TreeViewItem a)
        {
            if (a == null)
                return "";

            // Recursion stops at the first parent that is not a TreeViewItem. Every Header on the
            // chain must be non-null for ToString.
            TreeViewItem relativeToParent = a.Parent as TreeViewItem;

            if (relativeToParent == null)
                return a.Header.ToString();

            return GetItemPath(relativeToParent) + "." + a.Header.ToString();
        }

        /// <summary>
        /// Two items are equal only when both Path and ItemID match. Content is compared by
        /// IsEquals instead.
        /// </summary>
        public override bool Equals(object obj)
        {
            Guid id = ItemID;

            MultiTagViewerItem item = obj as MultiTagViewerItem;

            if (item == null)
                return false;
            else if (Path != item.Path)
                return false;
            else if (id.Equals(item.ItemID))
                return true;

            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// <para>PT: Verifica os dados dos dois itens são iguais</para>
        /// <para>EN: Check if items are equals</para>
        /// </summary>
        /// <param name="item">O item</param>
        /// <returns>Os itens são iguais</returns>
        public bool IsEquals(MultiTagViewerItem item)
        {
            if (item == null)
                return false;
            else if (Header != item.Header)
                return false;

            else if (InputEnabled != item.InputEnabled)
                return false;

            else if (SelectTextOnFocus != item.SelectTextOnFocus)
                return false;

            else if (Width != item.Width)
                return false;

            else if (Path != item.Path)
                return false;

            else if (Background.CompareTo(item.Background) != 0)
                return false;

            else if (Foreground.CompareTo(item.Foreground) != 0)
                return false;

            else if (IsVisible.CompareTo(item.IsVisible) != 0)
                return false;
            else if (Index != item.Index)
                return false;
            else if (HeaderAlignIndex != item.HeaderAlignIndex)
                return false;

            if (GraphicObject != null)
            {
                if (item.GraphicObject == null)
                    return false;

                return ((IComparable)GraphicObject).CompareTo(item.GraphicObject) == 0;
            }

            return GraphicObject == item.GraphicObject;
        }

        /// <summary>
        /// <para>PT: Carrega as informações dos componentes que tem um container assinalado para o container que é passado por parâmetro</para>
        /// <para>EN: Load the components information that have an assigned container for the passed as parameter container</para>
        /// </summary>
        /// <param name="container">O Container que será assinalado</param>
        public void LoadComponentData(MultiTagViewer container)
        {
            ImageBrush background;

            try
            {
                // Nothing is loaded on the "SaveHTMLThread" thread. Any exception while reading
                // the thread name also ends the load.
                if (System.Threading.Thread.CurrentThread.Name == "SaveHTMLThread")
                    return;
            }
            catch
            {
                return;
            }

            IsVisible.Container = container;

            if (_graphicObject != null)
            {
                _graphicObject.LoadContainer();
            }

            background = Background.SelectedBrush as ImageBrush;

            if (background != null)
            {
                // A frozen WPF brush cannot be modified, so a frozen one is cloned before its
                // ImageSource is replaced, and the clone is stored back.
                if (background.IsFrozen)
                    background = background.Clone();

                // PathPicture must hold an absolute URI whenever the brush is an ImageBrush,
                // because the Uri constructor throws on null or relative text. The same holds for
                // each dynamic colour's PathPicture below.
                background.ImageSource = new BitmapImage(new Uri(Background.PathPicture));
                Background.SelectedBrush = background;
            }

            if (Background.IsDynamic && Background.DynamicColors != null)
            {
                foreach (DynamicColorColumns dynamicColor in Background.DynamicColors)
                {
                    ImageBrush colorBrush = dynamicColor.Color as ImageBrush;

                    if (colorBrush != null)
                        colorBrush.ImageSource = new BitmapImage(new Uri(dynamicColor.PathPicture));
                }
            }

            ImageBrush foreground = Foreground.SelectedBrush as ImageBrush;

            if (foreground != null)
            {
                if (foreground.IsFrozen)
                    foreground = foreground.Clone();

                foreground.ImageSource = new BitmapImage(new Uri(Foreground.PathPicture));
                Foreground.SelectedBrush = foreground;
            }

            if (Foreground.IsDynamic && Foreground.DynamicColors != null)
            {
                foreach (DynamicColorColumns dynamicColor in Foreground.DynamicColors)
                {
                    ImageBrush colorBrush = dynamicColor.Color as ImageBrush;

                    if (colorBrush != null)
                        colorBrush.ImageSource = new BitmapImage(new Uri(dynamicColor.PathPicture));
                }
            }

            Background.Expression.Container = container;
            Foreground.Expression.Container = container;
        }

        /// <summary>
        /// <para>PT: Limpa o container dos componentes que tem um container assinalado para o container que é passado por parâmetro</para>
        /// <para>EN: Clean the componentes container assigned to the passed container as a parameter</para>
        /// </summary>
        public void CleanContainer()
        {
            IsVisible.Container = null;
            Background.Expression.Container = null;
            Foreground.Expression.Container = null;

            if (_graphicObject != null)
            {
                _graphicObject.CleanContainer();
            }
        }

        /// <summary>
        /// Runs after DataContractSerializer has filled the fields. That serializer does not call
        /// constructors, so field initializers never run, and any member missing from an older
        /// saved layout arrives as null, false, 0 or Guid.Empty. Each step below restores what the
        /// parameterless constructor would have set, or moves older data into its newer member.
        /// </summary>
        [OnDeserialized]
        public void Deserialized(StreamingContext context)
        {
            if (_lastBackgroundColor == null)
                _lastBackgroundColor = System.Windows.Media.Brushes.White;

            if (_foreground == null)
            {
                _foreground = new Graphics.Objects.Properties.GPropBrush();
                _foreground.SelectedBrush = System.Windows.Media.Brushes.Black;
            }

            if (_foreground.DynamicColors == null)
                _foreground.DynamicColors = new PHIObservableCollectionWpf<DynamicColorColumns>();

            if (_background == null)
            {
                _background = new Graphics.Objects.Properties.GPropBrush();
                _background.SelectedBrush = System.Windows.Media.Brushes.Transparent;
            }

            if (_background.DynamicColors == null)
                _background.DynamicColors = new PHIObservableCollectionWpf<DynamicColorColumns>();

            // Migrates layouts that stored a single DynamicSource expression. Its text is copied
            // into BackgroundDynamicSource only when that member is missing or its expression is
            // empty. Outside runtime, the old member is then dropped, so it is not migrated again.
            // At runtime it is kept.
            if (_dynamicSource != null)
            {
                if (_backgroundDynamicSource == null || string.IsNullOrEmpty(_backgroundDynamicSource.Expression))
                {
                    _backgroundDynamicSource = new GItemExpr();
                    InitExpr(_backgroundDynamicSource);
                    _backgroundDynamicSource.Expression = _dynamicSource.Expression;

                    if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime == false)
                        _dynamicSource = null;
                }
            }

            if (_backgroundDynamicSource == null)
            {
                _backgroundDynamicSource = new GItemExpr();
                InitExpr(_backgroundDynamicSource);
            }

            if (_foregroundDynamicSource == null)
            {
                _foregroundDynamicSource = new GItemExpr();
                InitExpr(_foregroundDynamicSource);
            }

            // The (object) cast forces a reference comparison. Background.Expression is pointed at
            // the same GItemExpr instance, not a copy, and only when the background already has
            // dynamic colours. With no dynamic colours, the expression is left as loaded.
            if (!string.IsNullOrEmpty(_backgroundDynamicSource.Expression) && (object)_background.Expression != _backgroundDynamicSource)
            {
                if (_background.DynamicColors.Count > 0)
                {
                    // Caso esteja configurado para DynamicSource sobrescreve sempre os DynamicColors.
                    _background.Expression = _backgroundDynamicSource;
                }
            }

            // The foreground gets a new GExpr holding a copy of the text, not a shared instance.
            // Three conditions must all hold: its own expression is empty, the dynamic source text
            // is exactly "val", and at least one dynamic colour exists.
            if (!string.IsNullOrEmpty(_foregroundDynamicSource.Expression))
            {
                if (_foreground.Expression == null || string.IsNullOrEmpty(_foreground.Expression.Expression))
                {
                    if (_foregroundDynamicSource.Expression == "val" && _foreground.DynamicColors.Count > 0)
                    {
                        _foreground.Expression = new GExpr();
                        _foreground.Expression.Expression = _foregroundDynamicSource.Expression;
                    }
                }
            }

            if (_isVisible != null)
            {
                _isVisible.IsEnabled = true;
            }
            else
            {
                _isVisible = new GExpr();
                _isVisible.Expression = "true";
            }

            _isVisible.PropertyName = "Is Visible";

            // The GraphicObject setter dereferences _background and _foreground and sets IsDynamic
            // on both, so the brush repairs above must stay before this. A column stored without a
            // cell object becomes a text column flagged WasDefaulColumn. Component is read only
            // for its getter's side effect, and the value is discarded.
            if (GraphicObject == null)
            {
                GraphicObject = new GItemText();
                _ = GraphicObject.Component;
                ((GItemText)GraphicObject).WasDefaulColumn = true;
            }
            else if (GraphicObject is GItemText)
            {
                ((GItemText)GraphicObject).IsDynamic = Background.IsDynamic || Foreground.IsDynamic;
            }

            // The template column is rebuilt from the stored bytes only for non-image columns, or
            // for image columns whose images are dynamic. A null or zero-length array leaves
            // DataGridColumnObject null.
            if (_dataGridColumnObjectBytes != null && _dataGridColumnObjectBytes.Length != 0)
            {
                if (!(GraphicObject is GItemImage) || ((GItemImage)GraphicObject).DynamicImages.IsDynamic)
                    _dataGridColumnObject = WPFHelpers.WPFHelper.ConvertByteArrayToObject(_dataGridColumnObjectBytes) as DataGridTemplateColumn;
            }

            // Layouts saved before ItemID existed load with Guid.Empty, because the field
            // initializer does not run on deserialization. Each one gets a fresh id here. Equals
            // depends on this id.
            if (_itemID == System.Guid.Empty)
                _itemID = System.Guid.NewGuid();
        }

        /// <summary>
        /// <para>PT: Configura o sistema de assinatura de notificações de mudanças</para>
        /// <para>EN: Configure the notification change subscribe system</para>
        /// </summary>
        /// <param name="subscribed">Está assinado para receber mudanças</param>
        public void SetNotificationChanges(bool subscribed)
        {
            _isSubscribed = subscribed;

            if (_graphicObject == null)
                return;

            _graphicObject.SetNotificationChange();

            if (AcceptExpressionValueEventDelegate != null)
            {
                _graphicObject.SetItemsExprNotificationChanges(AcceptExpressionValueEventDelegate);
                _backgroundDynamicSource.RegisterOnAcceptExpressionValueEvent(AcceptExpressionValueEventDelegate);
                _foregroundDynamicSource.RegisterOnAcceptExpressionValueEvent(AcceptExpressionValueEventDelegate);
            }

            if (!_isSubscribed)
            {
                _graphicObject.RegisterOnPropertyChanging(PropertyChanging);
                Background.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                Foreground.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                _backgroundDynamicSource.RegisterOnPropertyChanging(PropertyChanging);
                _foregroundDynamicSource.RegisterOnPropertyChanging(PropertyChanging);
                IsVisible.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            }

            // As in the GraphicObject setter, PropertyChanged and PropertyChanging are handed on
            // as snapshots of the current handler lists. Changing handlers are wired to the
            // children only when subscribed is false. Changed handlers are wired every time.
            _graphicObject.RegisterOnPropertyChanged(PropertyChanged);
            Background.SetNotificationChanges(_isSubscribed);
            Background.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            Foreground.SetNotificationChanges(_isSubscribed);
            Foreground.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            _backgroundDynamicSource.RegisterOnPropertyChanged(PropertyChanged);
            _foregroundDynamicSource.RegisterOnPropertyChanged(PropertyChanged);
            IsVisible.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
        }

        #region INotifyPropertyChanging

        /// <summary>
        /// <para>PT: Evento que indica quando a propriedade deste objeto está para mudar</para>
        /// <para>EN: Event indicating when the object properties is changing</para>
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// <para>PT: Verifica se já existe registros modificados</para>
        /// <para>EN: Verify if already exist modified records</para>
        /// </summary>
        /// <param name="propertyName">O Nome da propriedade que mudou</param>
        protected void SetChanging(String propertyName)
        {
            // Does nothing when no handler is attached.
            if (PropertyChanging == null)
                return;

            this.PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
        }

        /// <summary>
        /// <para>PT: Processa a mudança dos objetos</para>
        /// <para>EN: Process the change of the objects</para>
        /// </summary>
        /// <param name="obj">O Objeto instanciador</param>
        /// <param name="e">Argumentos vindos do evento</param>
        protected void ProcessPropertyChanging(Object obj, PropertyChangingEventArgs e)
        {
            // A change inside a child object is reported as a change of the matching property on
            // this item.
            if (obj == Foreground)
            {
                SetChanging("Foreground");
            }

            else if (obj == Background)
            {
                SetChanging("Background");
            }

            else if (obj == IsVisible)
            {
                SetChanging("IsVisible");
            }
        }

        /// <summary>
        /// <para>PT: Registro de eventos para mudança de propriedade</para>
        /// <para>EN: Event binding for property change</para>
        /// </summary>
        /// <param name="handler">O delegate que será invocado</param>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;

            // Any handler with the same target method is removed first, so registering the same
            // handler twice leaves one subscription. While LogicalCompiler.ValidatingApplication
            // is set, nothing is registered.
            if (PropertyChanging != null)
            {
                this.UnregisterOnPropertyChanging(handler);
            }
            PropertyChanging += handler;
        }

        /// <summary>
        /// <para>PT: Desregistro de eventos para mudança de propriedade</para>
        /// <para>EN: Event undo for property change</para>
        /// </summary>

        /// <param name="handler">O delegate que será retirado da chamada</param>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            System.Delegate[] delegates;

            if (PropertyChanging != null)
                delegates = PropertyChanging.GetInvocationList();
            else
                return;

            // The loop walks the array taken before it starts, so removals inside the loop do not
            // change what is iterated.
            for (Int32 i = 0; i < delegates.Length; i++)
            {
                System.Delegate d = delegates[i];

                // Matching is by Method alone. A handler for the same method on another instance
                // is removed too.
                if (d.Method == handler.Method)
                    PropertyChanging -= (PropertyChangingEventHandler)d;
            }
        }

        #endregion INotifyPropertyChanging

        #region INotifyPropertyChanged

        /// <summary>
        /// <para>PT: Evento que indica quando a propriedade deste item mudou</para>
        /// <para>EN: Event that indicates when the property of this object has changed</para>
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// <para>PT: Método que invoca os delegates vinculados ao evento de mudança de propriedade</para>
        /// <para>EN: Method which invokes links to event of property change</para>
        /// </summary>
        /// <param name="propertyName">A propriedade que mudou</param>
        private void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// <para>PT: Processa mudança em alguma propriedade da objeto relacionado a este componente</para>
        /// <para>EN: Process change in some property of the related to this component</para>
        /// </summary>
        /// <param name="obj">O objeto que mudou</param>
        /// <param name="e">Argumentos da mudança</param>
        protected void ProcessPropertyChanged(Object obj, PropertyChangedEventArgs e)
        {
            if (obj == Background)
            {
                OnPropertyChanged("Background");
            }

            else if (obj == Foreground)
            {
                OnPropertyChanged("Foreground");
            }

            else if (obj == IsVisible)
            {
                // Requires IsVisible.Container to be a MultiTagViewer, as LoadComponentData sets
                // it. The column position comes from IndexOf, which matches through Equals, that
                // is, by Path and ItemID.
                MultiTagViewer mtv = (obj as GExpr).Container as MultiTagViewer;
                mtv.SetColumnVisibility(mtv.Config.ColumnsFields.IndexOf(this), IsVisible.ExpressionBool);
                OnPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// <para>PT: Registro de eventos para mudança de propriedade</para>
        /// <para>EN: Event binding for property change</para>
        /// </summary>
        /// <param name="handler">O delegate que será invocado</param>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;

            // Same rules as RegisterOnPropertyChanging: skipped while validating, and a handler
            // with an equal Method is replaced rather than added twice.
            if (PropertyChanged != null)
            {
                this.UnregisterOnPropertyChanged(handler);
            }
            
            PropertyChanged += handler;
        }

        /// <summary>
        /// <para>PT: Desregistro de eventos para mudança de propriedade</para>
        /// <para>EN: Event undo for property change</para>
        /// </summary>

        /// <param name="handler">O delegate que será retirado da chamada</param>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            System.Delegate[] delegates;

            if (PropertyChanged != null)
                delegates = PropertyChanged.GetInvocationList();
            else
                return;

            for (Int32 i = 0; i < delegates.Length; i++)
            {
                System.Delegate d = delegates[i];
                // Matching is by Method alone, as in UnregisterOnPropertyChanging.
                if (d.Method == handler.Method)
                    PropertyChanged -= (PropertyChangedEventHandler)d;
            }
        }

        #endregion INotifyPropertyChanged

        #region DataGridCell

        /// <summary>
        /// Indica se esta coluna possui cor de fundo
        /// </summary>
        public bool HasBackground
        {
            get
            {
                // Image and combobox columns have no background. Only image columns lack a
                // foreground.
                if (ColumnType == "Image")
                    return false;

                return ColumnType != "Combobox";
            }
        }

        public bool HasForeground
        {
            get
            {
                return ColumnType != "Image";
            }
        }

        public string ColumnType
        {
            get
            {
                // With no cell object, the column counts as "Text".
                if (GraphicObject == null)
                    return "Text";

                return GraphicObject.ObjectType;
            }
            set
            {
                if (value == null)
                    return;

                // A change of type raises a changing event under the name "MTVConfig" rather than
                // "ColumnType". During undo or redo a change of type is refused, because a fresh
                // cell object would lack its contents. Setting the current type again does nothing
                // while a cell object exists.
                if (ColumnType != value)
                {
                    //Se estiver em InUndoRedo não pode criar um novo objeto sem os conteúdos 
                    if (InUndoRedo)
                        return;

                    SetChanging("MTVConfig");
                }
                else if (GraphicObject != null)
                {
                    return;
                }

                IItemGraphicObject item = null;

                // Names are compared with the StringTable entries. Any unrecognised name produces
                // a text column.
                if (value == StringTable.ItemObject_Image)
                {
                    item = new GItemImage();
                }
                else if (value == StringTable.ItemObject_Text)
                {
                    item = new GItemText();
                }
                else if (value == StringTable.ItemObject_Button)
                {
                    item = new GItemButton();
                }
                else if (value == StringTable.ItemObject_CheckBox)
                {
                    item = new GItemCheckBox();
                }
                else if (value == StringTable.ItemObject_Combobox)
                {
                    item = new GItemComboBox();
                }
                else
                {
                    item = new GItemText();
                }

                // Read only for the getter's side effect, and the value is discarded.
                _ = item.Component;

                // The object created above supplies only its runtime type. The new GraphicObject
                // is a clone of the current one converted to that type.
                GraphicObject = GraphicObject.Clone(item.GetType()) as IItemGraphicObject;

                OnPropertyChanged("HasBackground");
                OnPropertyChanged("HasForeground");
            }
        }

        /// <summary>
        /// OBjeto que associa o path a uma classe que representa um controle
        /// </summary>
        public IItemGraphicObject GraphicObject
        {
            get
            {
                return _graphicObject;
            }
            // Any value that is not an AbstractItemGraphicObject is stored as null. Every
            // assignment clears IsDynamic on both brushes, including assignments from ColumnType,
            // Clone and the constructors. Callers that need dynamic colours must set them after
            // this.
            set
            {
                _graphicObject = value as AbstractItemGraphicObject;

                if (_graphicObject != null)
                {
                    _graphicObject.SetNotificationChange();

                    if (AcceptExpressionValueEventDelegate != null)
                    {
                        _graphicObject.SetItemsExprNotificationChanges(AcceptExpressionValueEventDelegate);
                        _backgroundDynamicSource.RegisterOnAcceptExpressionValueEvent(AcceptExpressionValueEventDelegate);
                        _foregroundDynamicSource.RegisterOnAcceptExpressionValueEvent(AcceptExpressionValueEventDelegate);
                    }

                    // Passing the PropertyChanged event passes the delegate list as it stands now.
                    // Delegates are immutable, so handlers added to this item afterwards are not
                    // forwarded to the cell object.
                    _graphicObject.RegisterOnPropertyChanged(PropertyChanged);

                    if (!_isSubscribed)
                        _graphicObject.RegisterOnPropertyChanging(PropertyChanging);
                }

                _background.IsDynamic = false;
                _foreground.IsDynamic = false;

                OnPropertyChanged("GraphicObject");
            }
        }

        public void GetLogics(IList<ILogicalUnit> units)
        {
            if (GraphicObject != null)
                ((IPropertyContainer)GraphicObject).GetLogics(units);
        }

        /// <summary>
        /// <para>PT: Pega o controle de referência pelo DataGridCell</para>
        /// <para>EN: Get the reference control by the DataGridCell</para>
        /// </summary>
        /// <param name="cell">A DataGridCell</param>
        /// <returns>O controle da DataGridCell</returns>
        public Control GetControl(DataGridCell cell)
        {
            Control control = null;

            // Image and text columns both look for a TextBox. Returns null when cell is null.
            if (cell != null)
            {
                if (GraphicObject is GItemButton)
                {
                    control = WPFHelpers.WPFHelper.FindVisualChild<Button>(cell);
                }
                else if (GraphicObject is GItemCheckBox)
                {
                    control = WPFHelpers.WPFHelper.FindVisualChild<CheckBox>(cell);
                }
                else if (GraphicObject is GItemComboBox)
                {
                    control = WPFHelpers.WPFHelper.FindVisualChild<ComboBox>(cell);
                }
                else
                {
                    control = WPFHelpers.WPFHelper.FindVisualChild<TextBox>(cell);
                }
            }
            return control;
        }

        #endregion DataGridCell

        /// <summary>
        /// <para>PT: Acessa / Adiciona o index do item na lista</para>
        /// <para>EN: Access / Add the index of the item in the list</para>
        /// </summary> 
        public int Index
        {
            get
            {
                return _index;
            }
            // Raises no change notification.
            set
            {
                _index = value;
            }
        }


        #region ICloneable

        /// <summary>
        /// Activator builds the same runtime type, so a subclass needs a parameterless constructor.
        /// The constructor gives the copy a new ItemID, so a clone can be IsEquals to its source
        /// but is never Equals to it. GraphicObject is assigned first because its setter clears
        /// IsDynamic on the brushes; the cloned brushes assigned afterwards keep their own flags.
        /// ItemID, DataSourceType, LastBackgroundColor, DataGridColumnObject and event handlers are
        /// not copied.
        /// </summary>
        public Object Clone()
        {
            Object item = Activator.CreateInstance(this.GetType());
            ((MultiTagViewerItem)item).GraphicObject = (GraphicObject != null ? ((AbstractItemGraphicObject)GraphicObject).Clone() as IItemGraphicObject : null);
            ((MultiTagViewerItem)item).Path = Path;
            ((MultiTagViewerItem)item).Header = Header;
            ((MultiTagViewerItem)item).InputEnabled = InputEnabled;
            ((MultiTagViewerItem)item).SelectTextOnFocus = SelectTextOnFocus;
            ((MultiTagViewerItem)item).Width = Width;
            ((MultiTagViewerItem)item).Background = Background.Clone() as GPropBrush;
            ((MultiTagViewerItem)item).Foreground = Foreground.Clone() as GPropBrush;
            ((MultiTagViewerItem)item).BackgroundDynamicSource = BackgroundDynamicSource.Clone() as GItemExpr;
            ((MultiTagViewerItem)item).ForegroundDynamicSource = ForegroundDynamicSource.Clone() as GItemExpr;
            ((MultiTagViewerItem)item).Index = Index;
            ((MultiTagViewerItem)item).HeaderAlignIndex = HeaderAlignIndex;
            ((MultiTagViewerItem)item).IsVisible = IsVisible.Clone() as GExpr;

            return item;
        }

        #endregion ICloneable

        #region IComparable

        /// <summary>
        /// Returns only 0 or 1. It reports content equality through IsEquals and gives no ordering.
        /// </summary>
        public Int32 CompareTo(Object obj)
        {
            MultiTagViewerItem item = obj as MultiTagViewerItem;
            if (item == null)
                return 1;
            else if (item.IsEquals(this))
                return 0;

            return 1;
        }

        public bool Validate(String text, ref List<Kernel.Messages.MessageData> errors, String propertyName = "", String objectName = "", String fileName = "")
        {
            // Non-short-circuit & evaluates every part, so all failures are appended to errors
            // even after an earlier part has failed.
            return (IsVisible.Validate(IsVisible.Expression, ref errors, "Column IsVisible", objectName, fileName) &
                    Background.Validate("", ref errors, "Column Background", objectName, fileName) &
                    Foreground.Validate("", ref errors, "Column Foreground", objectName, fileName) &
                    _backgroundDynamicSource.Validate(_backgroundDynamicSource.Expression, ref errors, "Column Background DynamicSource", objectName, fileName) &
                    _foregroundDynamicSource.Validate(_foregroundDynamicSource.Expression, ref errors, "Column Foreground DynamicSource", objectName, fileName) &
                    (_graphicObject == null || _graphicObject.Validate(ref errors, "Column GraphicObject", objectName, fileName)));
        }

        #endregion IComparable

        #region Dispose

        /// <summary>
        ///  <para>PT: Método que libera os recursos utilizados pelo objeto</para>
        ///  <para>EN: Method which releases the resources used by the object</para>
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// <para>PT: Método que libera os recursos utilizados pelo objeto</para>
        /// <para>EN: Method which releases the resources used by the object</para>
        /// </summary>
        /// <param name="disposing">Faz a liberação automática dos objetos</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls are ignored. After disposal, Background, Foreground and the dynamic
            // sources are null.
            if (_disposed) return;

            if (disposing)
            {
                if (_backgroundDynamicSource != null)
                {
                    if (AcceptExpressionValueEventDelegate != null)
                    {
                        _backgroundDynamicSource.UnregisterOnAcceptExpressionValueEvent(AcceptExpressionValueEventDelegate);
                    }
                    _backgroundDynamicSource.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    _backgroundDynamicSource.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    _backgroundDynamicSource.Dispose();
                    _backgroundDynamicSource = null;
                }

                if (_foregroundDynamicSource != null)
                {
                    if (AcceptExpressionValueEventDelegate != null)
                    {
                        _foregroundDynamicSource.UnregisterOnAcceptExpressionValueEvent(AcceptExpressionValueEventDelegate);
                    }
                    _foregroundDynamicSource.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    _foregroundDynamicSource.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    _foregroundDynamicSource.Dispose();
                    _foregroundDynamicSource = null;
                }

                if (_graphicObject != null)
                {
                    if (AcceptExpressionValueEventDelegate != null)
                    {
                        _graphicObject.UnsetItemsExprNotificationChanges(AcceptExpressionValueEventDelegate);
                    }
                    _graphicObject.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    _graphicObject.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    _graphicObject.Dispose();
                    _graphicObject = null;
                }

                if (_background != null)
                {
                    _background.Dispose();
                    _background = null;
                }

                if (_foreground != null)
                {
                    _foreground.Dispose();
                    _foreground = null;
                }

                _header = null;
                _path = null;
            }

            _disposed = true;
        }

        #endregion Dispose
    }
}
