using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls;
using Kernel.Logic;
using Kernel.Messages;
using WPFHelpers.Collections;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// The configuration of a multi-tag viewer (MultiTagViewer.Config): its data source (a vector or
    /// structure tag, or a screen tag naming one), its columns (one MultiTagViewerItem a member shown),
    /// the first row shown and, when UseCount is set, how many rows. Both pieces of the class hold only its
    /// Validate; the rest is written here from its callers (MultiTagViewer, the viewer's property grid and
    /// undo, GTabConfig as the sibling with the same property interfaces).
    /// </summary>
    [DataContract(Name = "GMultiTagViewer", Namespace = "Graphics.Objects.Properties")]
    public partial class GMultiTagViewer
    {
        [DataMember(Name = "DataSource")]
        private string _dataSource = "";

        [DataMember(Name = "ColumnsFields")]
        private PHIObservableCollectionWpf<MultiTagViewerItem> _columnsFields = new PHIObservableCollectionWpf<MultiTagViewerItem>();

        [DataMember(Name = "StartIndex")]
        private int startIndex;

        [DataMember(Name = "Count")]
        private int count;

        [DataMember(Name = "UseCount")]
        private bool useCount;

        [DataMember(Name = "HasError")]
        private bool m_bHasError;

        // The screen tags (name, tag) of the screen the viewer stands on, for resolving a "#" source.
        private Dictionary<string, string> m_sScreenTagDic;
        // Messages found while the columns were checked, logged by the viewer ({ severity, text }).
        private List<object> _toLog = new List<object>();
        // The data source's members as the column editor lists them (outside the runtime only).
        private TreeView treeView1;
        private string fileName;
        private bool subscribedEvents;
        private bool inUndoRedo;
        private bool isCommonPropertyEqual = true;
        private bool isMoving;
        private bool disposed;
        private PropertyChangedEventHandler propertyChanged;
        private PropertyChangingEventHandler propertyChanging;

        public string DataSource
        {
            get { return _dataSource; }
            set
            {
                if (_dataSource == value)
                    return;
                if (!inUndoRedo)
                    SetChanging("DataSource");
                _dataSource = value ?? "";
                m_sScreenTagDic = null;
                SetChanged("DataSource");
            }
        }

        public PHIObservableCollectionWpf<MultiTagViewerItem> ColumnsFields
        {
            get { return _columnsFields; }
            set
            {
                SetChanging("ColumnsFields");
                _columnsFields = value ?? new PHIObservableCollectionWpf<MultiTagViewerItem>();
                SetNotificationChanges(subscribedEvents);
                SetChanged("ColumnsFields");
            }
        }

        /// <summary>
        /// The index of the data source's first element shown in the first row.
        /// </summary>
        public int StartIndex
        {
            get { return startIndex; }
            set
            {
                if (startIndex == value) return;
                SetChanging("StartIndex");
                startIndex = value;
                SetChanged("StartIndex");
            }
        }

        /// <summary>
        /// The number of rows shown when UseCount is set.
        /// </summary>
        public int Count
        {
            get { return count; }
            set
            {
                if (count == value) return;
                SetChanging("Count");
                count = value;
                SetChanged("Count");
            }
        }

        public bool UseCount
        {
            get { return useCount; }
            set
            {
                if (useCount == value) return;
                SetChanging("UseCount");
                useCount = value;
                SetChanged("UseCount");
            }
        }

        [Browsable(false)]
        public List<object> ToLog
        {
            get { return _toLog ??= new List<object>(); }
        }

        /// <summary>
        /// The screen (its name in the project) the viewer stands on.
        /// </summary>
        [Browsable(false)]
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        [Browsable(false)]
        public Dictionary<string, string> ScreenTagDic
        {
            get { return m_sScreenTagDic ?? getScreenTags?.Invoke(); }
            set { m_sScreenTagDic = value; }
        }

        [Browsable(false)]
        public bool InUndoRedo
        {
            get { return inUndoRedo; }
            set { inUndoRedo = value; }
        }

        [Browsable(false)]
        public bool HasError
        {
            get { return m_bHasError || (_columnsFields != null && _columnsFields.Any(column => column.GraphicObject != null && column.GraphicObject.HasError)); }
        }

        /// <summary>
        /// Checks the data source again (and the screen tags it may name) and then the columns.
        /// </summary>
        public void UpdateFromDataSource()
        {
            List<MessageData> errors = new List<MessageData>();
            Validate(_dataSource, ref errors, "DataSource", "", fileName ?? "");
        }

        /// <summary>
        /// Checks every column against the viewer's data source; what fails goes to ToLog for the viewer to
        /// log. The compiled logic of the screen resolves the screen tags the columns name.
        /// </summary>
        public void ValidateColumnsFields(IDocumentLogic compiledObject)
        {
            if (_columnsFields == null)
                return;
            // A source naming a screen tag ("#name") is resolved through the screen's logic.
            if (compiledObject != null && m_sScreenTagDic == null && !string.IsNullOrEmpty(_dataSource) && _dataSource.StartsWith("#"))
            {
                string screenTag = _dataSource.Substring(1);
                m_sScreenTagDic = new Dictionary<string, string> { { screenTag, compiledObject.getScreenTag(screenTag)?._Name } };
            }

            List<MessageData> errors = new List<MessageData>();
            foreach (MultiTagViewerItem column in _columnsFields)
                column.Validate("", ref errors, "DataSource", "", fileName ?? "");
            foreach (MessageData error in errors)
                ToLog.Add(new object[] { ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, error.ToString() });
        }

        public void GetLogics(IList<ILogicalUnit> units)
        {
            if (_columnsFields == null)
                return;
            foreach (MultiTagViewerItem column in _columnsFields)
                column.GetLogics(units);
        }

        public void SetNotificationChanges(bool subscribed)
        {
            subscribedEvents = subscribed;
            if (_columnsFields == null)
                return;
            foreach (MultiTagViewerItem column in _columnsFields)
            {
                column.UnregisterOnPropertyChanged(OnColumnChanged);
                column.UnregisterOnPropertyChanging(OnColumnChanging);
                if (subscribed)
                {
                    column.RegisterOnPropertyChanged(OnColumnChanged);
                    column.RegisterOnPropertyChanging(OnColumnChanging);
                }
                column.SetNotificationChanges(subscribed);
            }
            _columnsFields.UnregisterOnCollectionChanged(OnColumnsCollectionChanged);
            if (subscribed)
                _columnsFields.RegisterOnCollectionChanged(OnColumnsCollectionChanged);
        }

        // A change inside a column is recorded as a change of the columns, so undo takes the list whole.
        private void OnColumnChanging(object sender, PropertyChangingEventArgs e)
        {
            if (!inUndoRedo)
                SetChanging("ColumnsFields");
        }

        private void OnColumnChanged(object sender, PropertyChangedEventArgs e)
        {
            SetChanged("ColumnsFields");
        }

        private void OnColumnsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && subscribedEvents)
            {
                foreach (MultiTagViewerItem column in e.NewItems)
                {
                    column.SetNotificationChanges(true);
                    column.RegisterOnPropertyChanged(OnColumnChanged);
                    column.RegisterOnPropertyChanging(OnColumnChanging);
                }
            }
            if (!isMoving)
                SetChanged("ColumnsFields");
        }

        #region Property change notices

        protected void SetChanged(string name)
        {
            propertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        protected void SetChanging(string name)
        {
            propertyChanging?.Invoke(this, new PropertyChangingEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChanged += value; }
            remove { propertyChanged -= value; }
        }

        public event PropertyChangingEventHandler PropertyChanging
        {
            add { propertyChanging += value; }
            remove { propertyChanging -= value; }
        }

        // A method registered again replaces its earlier registration (GTabConfig's rule).
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            UnregisterOnPropertyChanged(handler);
            propertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (propertyChanged == null)
                return;
            foreach (Delegate registered in propertyChanged.GetInvocationList())
                if (registered.Method == handler.Method)
                    propertyChanged -= (PropertyChangedEventHandler)registered;
        }

        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            UnregisterOnPropertyChanging(handler);
            propertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (propertyChanging == null)
                return;
            foreach (Delegate registered in propertyChanging.GetInvocationList())
                if (registered.Method == handler.Method)
                    propertyChanging -= (PropertyChangingEventHandler)registered;
        }

        #endregion

        #region ICloneable, IComparable, ICommonProperty

        public object Clone()
        {
            GMultiTagViewer clone = new GMultiTagViewer();
            clone._dataSource = _dataSource;
            clone._columnsFields = _columnsFields != null
                ? (PHIObservableCollectionWpf<MultiTagViewerItem>)_columnsFields.Clone()
                : new PHIObservableCollectionWpf<MultiTagViewerItem>();
            clone.startIndex = startIndex;
            clone.count = count;
            clone.useCount = useCount;
            clone.m_bHasError = m_bHasError;
            clone.fileName = fileName;
            return clone;
        }

        /// <summary>
        /// 0 when both show the same source, rows and columns.
        /// </summary>
        public int CompareTo(object obj)
        {
            GMultiTagViewer other = obj as GMultiTagViewer;
            if (other == null)
                return 1;
            bool same = other._dataSource == _dataSource && other.startIndex == startIndex && other.count == count && other.useCount == useCount
                && other._columnsFields.Count == _columnsFields.Count
                && other._columnsFields.Zip(_columnsFields, (a, b) => a.CompareTo(b) == 0).All(equal => equal);
            return same ? 0 : 1;
        }

        public void SetValue(object newValue, string propertyName)
        {
            GMultiTagViewer other = newValue as GMultiTagViewer;
            if (other == null)
                return;
            _dataSource = other._dataSource;
            startIndex = other.startIndex;
            count = other.count;
            useCount = other.useCount;
            ColumnsFields = other._columnsFields;
        }

        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return isCommonPropertyEqual; }
            set
            {
                if (isCommonPropertyEqual == value) return;
                isCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        #endregion

        #region IDragDropProperty (a column dragged to another place)

        [Browsable(false)]
        public bool IsMoving
        {
            get { return isMoving; }
            set { isMoving = value; }
        }

        public event ItemMovingHandler ItemMoving;

        public event ItemMovingHandler ItemMoved;

        public void OnItemMoving()
        {
            ItemMoving?.Invoke(this);
        }

        public void OnItemMoved()
        {
            ItemMoved?.Invoke(this);
        }

        #endregion

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            SetNotificationChanges(false);
            propertyChanged = null;
            propertyChanging = null;
            treeView1 = null;
            GC.SuppressFinalize(this);
        }
    }
}
