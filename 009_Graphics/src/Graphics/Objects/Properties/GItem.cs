using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;

using Kernel.Logic;
using Kernel.Runtime;

using ConfigSuite;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Пункт последовательности
    /// </summary>
    [DataContract(Name = "GItem")]
    public class GItem : INotifyPropertyChanged, INotifyPropertyChanging, IIndexableItem, ICloneable, IComparable
    {
        /// <summary>
        /// Выражение для заголовка
        /// </summary>
        [DataMember(Name = "Header")]
        private String _header;

        /// <summary>
        /// Выражение для заголовка
        /// </summary>
        [DataMember(Name = "HeaderNew")]
        private GExpr _headerNew = new GExpr();

        /// <summary>
        /// Отображать ли текстовое поле
        /// </summary>
        [DataMember(Name = "ShowTextBox")]
        private Visibility _showTextBox = Visibility.Collapsed;
        /// <summary>
        /// Id пункта последовательности
        /// </summary>
        [DataMember(Name = "ItemID")]
        private Guid _itemID = Guid.NewGuid();

        /// <summary>
        /// Заголовок
        /// </summary>
        [DataMember(Name = "Text")]
        private String _text;

        [DataMember(Name = "LastValidItem")]
        private String _lastValidItem;

        /// <summary>
        /// Отображать ли изображение
        /// </summary>
        [DataMember(Name = "ShowImage")]
        private Visibility _showImage = Visibility.Collapsed;

        /// <summary>
        /// LastValidItem is loaded as an empty string when missing, and Clone copies it.
        /// </summary>
        public String LastValidItem
        {
            get { return _lastValidItem; }
            set { _lastValidItem = value; }
        }

        public Guid ItemID
        {
            get { return _itemID; }
        }

        /// <summary>
        /// Делегат получения информации об используемых метках экрана
        /// </summary>
        public delegate Dictionary<string, string> ScreenTags();

        private ScreenTags _screenTagHandlers;

        private Dictionary<string, string> _screenTag;

        public event ScreenTags getScreenTag
        {
            add { _screenTagHandlers += value; }
            remove { _screenTagHandlers -= value; }
        }

        public Dictionary<string, string> ScreenTagDic
        {
            get
            {
                // Each read calls the handlers again. A multicast delegate returns only the last
                // handler's dictionary. With no handlers, the previous result is returned, or null
                // if none was ever fetched.
                if (_screenTagHandlers != null)
                    _screenTag = _screenTagHandlers();

                return _screenTag;
            }
        }

        /// <summary>
        /// Подписка на запрос информации об используемых метках экрана
        /// </summary>
        public void RegisterGetScreenTag(ScreenTags handler)
        {
            if (_screenTagHandlers == null)
                getScreenTag += handler;
            else
            {
                // Removing first keeps one method from being attached twice.
                UnregisterGetScreenTag(handler);
                getScreenTag += handler;
            }
        }

        /// <summary>
        /// Отписка от запроса информации об используемых метках экрана
        /// </summary>
        public void UnregisterGetScreenTag(ScreenTags handler)
        {
            if (_screenTagHandlers == null)
                return;

            foreach (var @delegate in _screenTagHandlers.GetInvocationList())
            {
                // Matching is by method only, so every handler with the same method is removed,
                // whatever its target instance.
                if (@delegate.Method == handler.Method)
                    getScreenTag -= (ScreenTags)@delegate;
            }
        }

        public GItem()
        {
            _showTextBox = Visibility.Collapsed;
            _itemID = Guid.NewGuid();

            _showImage = Visibility.Collapsed;

            _index = -1;
            // These match the flags set again after loading, so new and loaded items start with
            // the same header settings.
            _headerNew.AddressesITag = false;
            /// Фиксим проблему отсутствия Language
            this._headerNew.HasLanguage = true;
            this._headerNew.DisabledLanguageAlwaysExpression = true;
        }

        /// <summary>
        /// Выражение для заголовка
        /// </summary>
        public GExpr Header
        {
            get { return this._headerNew; }
            set
            {
                if (this._headerNew != value)
                {
                    SetChanging("Header");
                    this._headerNew = value;
                    SetChanged("Header");
                }
            }
        }

        /// <summary>
        /// Выражение для заголовка
        /// </summary>
        public String HeaderOld
        {
            get { return this._header; }
            set
            {
                if (this._header != value)
                {
                    // This raises "Header", the same name as the expression property, so listeners
                    // cannot tell which of the two changed.
                    SetChanging("Header");
                    this._header = value;
                    SetChanged("Header");
                }
            }
        }

        /// <summary>
        /// Отображать ли текстовое поле
        /// </summary>
        public Visibility ShowTextBox
        {
            get { return this._showTextBox; }
            set
            {
                // These visibility setters always raise PropertyChanged, even for an unchanged
                // value, and never raise PropertyChanging.
                this._showTextBox = value;
                SetChanged("ShowTextBox");
            }
        }

        /// <summary>
        /// Текст
        /// </summary>
        public String Text
        {
            get
            {
                return this._text;
            }
            set
            {
                if (this._text != value)
                {
                    SetChanging("Text");
                    this._text = value;
                    SetChanged("Text");
                }
            }
        }
        
        /// <summary>
        /// Отображать ли изображение
        /// </summary>
        public Visibility ShowImage
        {
            get { return this._showImage; }
            set
            {
                this._showImage = value;
                SetChanged("ShowImage");
            }
        }

        /// <summary>
        /// Сравнение объектов
        /// </summary>
        public Boolean IsEquals(GItem item)
        {
            // ItemID and LastValidItem are left out, so items with different IDs can compare
            // equal.
            return Header.CompareTo(item.Header) == 0
                && ShowTextBox == item.ShowTextBox
                && ShowImage == item.ShowImage
                && Text == item.Text
                && Index == item.Index;
        }

        /// <summary>
        /// реализация интерфейса INotifyPropertyChanged. Событие изменения свойств объекта.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Метод-помощник. Посылает сигнал с именем измененного свойства.
        /// </summary>
        /// <param name="name">Имя измененного свойства.</param>
        protected void SetChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Регистрация события изменения свойств объекта.
        /// </summary>
        /// <param name="handler">Обработчик события изменения свойств объекта.</param>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // While the application is being validated, no handler is attached, so this item
            // raises no notifications to that caller.
            if (LogicalCompiler.ValidatingApplication)
                return;

            if (PropertyChanged != null)
            {
                // Исключать повторную регистрацию
                UnregisterOnPropertyChanged(handler);
            }
            PropertyChanged += handler;
        }

        /// <summary>
        /// Отмена регистрации события изменения свойств объекта.
        /// </summary>
        /// <param name="handler">Обработчик события изменения свойств объекта.</param>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null)
                return;

            var invocationList = PropertyChanged.GetInvocationList();

            for (var i = 0; i < invocationList.Length; i++)
            {
                var @delegate = invocationList[i];
                // Like the screen tag list, this compares only the method, so handlers of the same
                // method on other instances are removed too.
                if (@delegate.Method == handler.Method)
                    PropertyChanged -= (PropertyChangedEventHandler)@delegate;
            }
        }

        /// <summary>
        /// Метод-помощник. Посылает сигнал с именем изменяемого свойства.
        /// </summary>
        /// <param name="name">Имя изменяемого свойства.</param>
        protected void SetChanging(string name)
        {
            if (PropertyChanging == null)
                return;

            PropertyChanging(this, new PropertyChangingEventArgs(name));
        }

        /// <summary>
        /// реализация интерфейса INotifyPropertyChanging. Событие изменения свойств объекта.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// Регистрация события изменения свойств объекта.
        /// </summary>
        /// <param name="handler">Обработчик события изменения свойств объекта.</param>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;

            if (PropertyChanging != null)
            {
                // Исключать повторную регистрацию
                UnregisterOnPropertyChanging(handler);
            }
            PropertyChanging += handler;
        }

        /// <summary>
        /// Отмена регистрации события изменения свойств объекта.
        /// </summary>
        /// <param name="handler">Обработчик события изменения свойств объекта.</param>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging == null)
                return;

            var invocationList = PropertyChanging.GetInvocationList();

            for (var i = 0; i < invocationList.Length; i++)
            {
                var @delegate = invocationList[i];
                if (@delegate.Method == handler.Method)
                    PropertyChanging -= (PropertyChangingEventHandler)@delegate;
            }
        }

        /// <summary>
        /// Индекс
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                // Index changes raise no notifications. It is not a data member, so it is not
                // stored with the item.
                if (_index != value)
                {
                    _index = value;
                }
            }
        }

        /// <summary>
        /// Индекс
        /// </summary>
        private int _index = -1;

        /// <summary>
        /// Клонирование объекта.
        /// </summary>
        /// <returns>Клонированный объект <see cref="GItem"/>.</returns>
        public Object Clone()
        {
            // Creating via GetType keeps a subclass clone as the subclass; that type needs a
            // parameterless constructor.
            var item = (GItem)Activator.CreateInstance(GetType());
            // The clone gets its own ItemID from the constructor, and it has no handlers attached,
            // so these setters notify no one.
            item.Header = Header.Clone() as GExpr;
            item.Text = Text;
            item.Index = Index;
            item.ShowTextBox = ShowTextBox;
            item.LastValidItem = LastValidItem;
            return item;
        }

        /// <summary>
        /// Сравнение двух пунктов последовательности.
        /// </summary>
        /// <param name="obj">Пункт, с которым следует сравнивать данный пункт.</param>
        /// <returns>0, если пункты равны, иначе 1.</returns>
        public Int32 CompareTo(Object obj)
        {
            // Only 0 or 1 is returned, never a negative value, so this marks equality but gives no
            // sort order.
            var item = obj as GItem;
            if (item == null)
                return 1;

            if (item.IsEquals(this))
                return 0;

            return 1;
        }

        /// <summary>
        /// Метод, вызываемый после загрузки из хранилища
        /// </summary>
        [OnDeserialized()]
        private void OnDeserializedMethod(StreamingContext context)
        {
            // DataContractSerializer does not run constructors or field initializers, so a loaded
            // item starts with default fields. An empty ID gets a fresh Guid here, and a missing
            // header expression is recreated before anything below reads it.
            if (_itemID == Guid.Empty)
                _itemID = Guid.NewGuid();

            if (_headerNew == null)
                _headerNew = new GExpr();

            this._headerNew.DisabledLanguageAlwaysExpression = true;

            // Screens saved with only the plain string header have it moved into the expression.
            // It is then cleared, so saving again stores only the new form.
            if (_header != null)
            {
                // Для конвертации выражений в новое представление
                _headerNew.Expression = _header;
                _header = null;
            }

            this._headerNew.AddressesITag = false;

            // The language flags are set only when not running as the runtime. The constructor
            // sets HasLanguage in every mode.
            if (!RuntimeConfiguration.Program.IsRuntime)
            {
                /// Фиксим проблему отсутствия Language
                this._headerNew.HasLanguage = true;

                /// Фиксим проблему в логическом выражении
                if (_headerNew.LogicalExpr != null)
                {
                    this._headerNew.LogicalExpr.HasLanguage = true;
                }
            }

            // After loading, Text always equals the header expression, including when the
            // expression is null.
            if (_text == null || _text != _headerNew.Expression)
                _text = _headerNew.Expression;

            if (_lastValidItem == null)
                _lastValidItem = "";

            // A loaded item never starts with its image shown. This goes through the setter, which
            // raises PropertyChanged only if a handler is already attached.
            if (ShowImage == Visibility.Visible)
            {
                ShowImage = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Освобождение объекта
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private Boolean _disposed;

        protected virtual void Dispose(Boolean disposing)
        {
            // Repeated calls do nothing. After the first call, Header returns null.
            if (_disposed)
                return;

            if (disposing)
            {
                // Освобождение управляемых ресурсов
                _headerNew = null;
            }

            _disposed = true;
        }
    }
}
