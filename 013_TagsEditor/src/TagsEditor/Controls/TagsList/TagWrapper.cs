/*
 * Presents one tag object as an editable row of the tags grid, where that object is a single ITag,
 * a composite TagManager or an AbstractVector of either. setMembers sorts the wrapped object into
 * vector, tagItem and tagManager. Name, Type, Dimension, Size1 to Size3 and Dynamic read those
 * fields. Their setters validate the input, ask for confirmation, push undo mementos to the TView,
 * mark the document dirty and then rebuild the object through the shared static TagItemAllocator
 * in ReAllocTag, whose result goes back through setMembers. Before the first change, CloneTag
 * swaps the wrapped object for a clone and passes the pre-clone object to OnCloneTag subscribers.
 * Changes are announced through SetChanged, and a rejected name is kept in invalidName and
 * reported through IDataErrorInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections;
using System.Threading;
using Kernel;
using Kernel.Tag;
using Kernel.Helpers;
using WPFHelpers.Dialogs;
using ConfigSuite.Internationalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using WPFHelpers.DataVirtualization;


namespace TagsEditor.Controls.TagsList
{

    /// <summary>
    /// Clase que gestiona la interface gráfica de un tag. Comunica esta con el tag real.
    /// </summary>
    public partial class TagWrapper : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Signature of the GetItemIndex event; ItemIndex calls it so an outside owner can supply
        /// the row position current at that moment.
        /// </summary>
        public delegate int GetItemIndexHandler(TagWrapper item);

        /// <summary>
        /// Raised by CloneTag after the wrapped object has been replaced; the second argument is
        /// the object as it was before cloning.
        /// </summary>
        public event CloneTagDelegate OnCloneTag;

        /// <summary>
        /// Before adding, any subscription with the same method is removed, so registering the same
        /// delegate repeatedly leaves a single subscription.
        /// </summary>
        public void RegisterOnCloneTag(CloneTagDelegate handler)
        {
            if (OnCloneTag == null)
            { OnCloneTag += handler; return; }
            UnregisterOnCloneTag(handler);
            OnCloneTag += handler;
        }
        /// <summary>
        /// Scans the invocation list and, for every entry whose method matches, removes the given
        /// delegate; the removal uses the passed delegate, so only subscriptions equal to it in
        /// both target and method are taken off.
        /// </summary>
        public void UnregisterOnCloneTag(CloneTagDelegate handler)
        {
            Delegate[] invocationList;
            int i;
            if ((OnCloneTag != null))
            {
                // GetInvocationList returns a snapshot array, so removing from the event inside
                // the loop does not disturb the iteration.
                invocationList = OnCloneTag.GetInvocationList();
                for (i = 0; i < invocationList.Length; i++)
                {
                    if ((invocationList[i].Method == handler.Method))
                    { OnCloneTag -= handler; }
                }
            }
        }

        public static event SelectTagTypeDelegate SelectTagType
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Propiedad que indica si el Tag wrapper corresponde a una Tag de sistema
        /// </summary>
        public bool IsSystemTags
        {
            get
            {
                // True only when the view, its document and the document name all exist and the
                // name equals "SystemTags" exactly; Equals is a case-sensitive ordinal comparison.
                return ((null != View) && (null != View.Document) && (null != View.Document.Name) && View.Document.Name.Equals(
                    "SystemTags"));
            }
        }

        /// <summary>
        /// Name before the first accepted rename. The Name setter clears it to null when the tag is
        /// renamed back to that same text, so a non-null value means the current name differs from
        /// it.
        /// </summary>
        public string OriginalName
        {
            get         { return originalName; }
            set         { if ((originalName != value)) originalName = value; }
        }
        private string originalName;

        /// <summary>
        /// When false, the Dimension and Size setters skip the confirmation asked before shrinking.
        /// The Size setters and GetTagFromTagObject set it back to true, so a suppression covers
        /// only the next such change.
        /// </summary>
        public bool            m_sMessageEnabled = true;

        /// <summary>
        /// Combo index read from the dimension cell before the shrink confirmation is shown; it is
        /// only written within this class.
        /// </summary>
        private int selectedDimensionIndex;
        /// <summary>
        /// Change flags read through DimensionChange and Size1c to Size3c; the setters here only
        /// ever set them to true, and clearing them is left to callers of those public properties.
        /// </summary>
        private bool dimensionChange;
        private bool size1Changed;
        private bool size2Changed;
        private bool size3Changed;
        /// <summary>
        /// Confirmation texts for switching between fixed and dynamic vectors, each built once per
        /// instance as the message, a line break and the data-loss warning.
        /// </summary>
        private readonly string toFixedConfirmText = string.Concat(StringTable.ChangeDynamicTag_toFixed_ConfirmText, "\n", StringTable.Config_Can_Be_Lost);
        private readonly string toDynamicConfirmText = string.Concat(StringTable.ChangeDynamicTag_toDynamic_ConfirmText, "\n", StringTable.Config_Can_Be_Lost);
        /// <summary>
        /// Row position given at construction, -1 when unknown; ItemIndex prefers the GetItemIndex
        /// handler over this value.
        /// </summary>
        private int index;
        /// <summary>
        /// Object being edited; until CloneTag runs it is the object passed in, afterwards it is
        /// the clone or a reallocated object.
        /// </summary>
        private object tagObject;
        private object tagWrapperObject;
        /// <summary>
        /// vector is set when the wrapped object is an AbstractVector. tagItem or tagManager then
        /// describes that vector's sample element, otherwise the object itself; at most one of
        /// those two is non-null.
        /// </summary>
        private AbstractVector vector;
        private ITag tagItem;
        private TagManager tagManager;
        private bool isNew;

        /// <summary>
        /// Propiedad que indica/establece el nombre del tag
        /// </summary>
        public string Name
        {
            get 
            {
                string s;
                int n;
                
                // A rejected name takes precedence, so the grid keeps showing what the user typed
                // while HasErrors is true.
                if (null != invalidName)
                    return invalidName;
                // The vector is asked first so a vector reports its own name rather than that of
                // its sample element.
                if (null != vector)
                    s = ((ITypeString)vector).AtomicName;
                else if (null != tagItem)
                    s = tagItem.AtomicName;
                else
                    s = ((ITypeString)tagManager).AtomicName;
                // Null or empty names get n = -1 so the Substring step is skipped.
                if ((string.IsNullOrEmpty(s)))
                    n = -1;
                else
                    n = s.IndexOf('[');
                // Drops any index suffix, e.g. "Motor[3]" gives "Motor"; a '[' at position 0
                // yields n = 0 and the text is kept whole.
                if ((0 < n))
                    s = s.Substring(0, n);
                return s; 
            }
            set
            {
                ITypeString oTagName;
                
                // Compared with the getter's value, which includes invalidName, so re-entering the
                // same rejected text does nothing.
                if ((value != Name))
                {
                    invalidName = null;
                    // A name is accepted only when it matches both syntax expressions and, when a
                    // view exists, the view's MatchesTrackedValue accepts the change from the
                    // current name to the new one.
                    if (TagManager.ValidSintax.IsMatch(value) &&
                        Kernel.Helpers.RegularExpressions.ValidTagSintax.IsMatch(value) &&
                        ((null == view) || view.MatchesTrackedValue(Name, value)))
                    {
                        // The rename must act on a copy: the first edit clones the object, and
                        // OnCloneTag subscribers receive the original.
                        if (!IsCloned)
                        {
                            CloneTag(tagObject);
                        }
                        // The row is selected first because the memento is pushed for the list's
                        // selected item, cast to DataWrapper<TagWrapper>. CheckTagErrorsName still
                        // receives the old name, since SetName runs further down.
                        if ((null != view))
                        {
                            view.SetSelectedItem(this, false);
                            view.PushTagNameMemento((DataWrapper<TagWrapper>)view.TagList.SelectedItem);
                            view.Document.IsDirty = true;
                            view.CheckTagErrorsName(Name);
                        }
                        // Example: original "A", rename to "B" stores "A"; a later rename back to
                        // "A" matches it and resets it to null.
                        if (null != originalName)
                        {
                            if (originalName == value)
                                originalName = null;
                        }
                        else
                            originalName = Name;

                        // Same precedence as the getter: the vector is renamed as a whole rather
                        // than its sample element.
                        if (null != vector)
                            oTagName = vector;
                        else if (null != tagItem)
                            oTagName = tagItem;
                        else
                            oTagName = tagManager;
                        if (null != oTagName)
                            oTagName.SetName(oTagName.GetParent(), value);

                        // Error, HasErrors and Name are raised so the binding re-reads the indexer
                        // and drops the error mark.
                        invalidName = null;
                        SetChanged("Error");
                        SetChanged("HasErrors");
                        SetChanged("Name");
                        if ((null != view))
                            view.SetSelectedProperty(this, true);
                    }
                    else
                    {
                        // A rejected name still records an undo step and marks the document dirty.
                        // The tag object keeps its old name; only invalidName holds the typed
                        // text.
                        if ((null != view))
                        {
                            view.SetSelectedItem(this, false);
                            view.PushTagNameMemento((DataWrapper<TagWrapper>)view.TagList.SelectedItem);
                            view.Document.IsDirty = true;
                        }
                        // The current, still valid name becomes originalName, which
                        // CheckInvalidTagName later compares against.
                        originalName = Name;
                        invalidName = value;
                        SetChanged("Error");
                        SetChanged("HasErrors");
                        SetChanged("Name");
                    }
                }
             }
        }
        protected void ReAllocTagDimension(int nDimension)
        {
            // A dynamic vector with no elements reports Size1 = 0, so 1 is passed instead; e.g. an
            // empty dynamic vector changed to dimension 2 is reallocated as 1 x Size2.
            ReAllocTag(nDimension, Type, Dynamic && (0 == Size1) ? 1 : Size1, Size2, Size3);
        }
        /// <summary>
        /// Keeps the current dimension and sizes and changes only the element type.
        /// </summary>
        protected void ReAllocTagType(string sType)    // NOTE: a very DataType dependent method
        {
            ReAllocTag(Dimension, sType, Size1, Size2, Size3);
        }
        /// <summary>
        /// Each of these three helpers replaces one size argument and keeps the others as they are
        /// read now.
        /// </summary>
        protected void ReAllocTagSize1(int nSize1)
        {
            ReAllocTag(Dimension, Type, nSize1, Size2, Size3);
        }
        protected void ReAllocTagSize2(int nSize2)
        {
            ReAllocTag(Dimension, Type, Size1, nSize2, Size3);
        }
        protected void ReAllocTagSize3(int nSize3)
        {
            ReAllocTag(Dimension, Type, Size1, Size2, nSize3);
        }
        /// <summary>
        /// Cambia el tipo de dato que contiene tagObject.
        /// </summary>
        /// <param name="nDimension">nueva dimensión</param>
        /// <param name="sType">nuevo tipo</param>
        /// <param name="nSize1">tamaño en componente 0</param>
        /// <param name="nSize2">tamaño en componente 1</param>
        /// <param name="nSize3">tamaño en componente 2</param>
        protected void ReAllocTag(int nDimension, string sType, int nSize1, int nSize2, int nSize3)
        {
            // Builds a new object from TagObject with the requested shape and type, applies the
            // numeric limits of Integer or Float, or resets the comm address of OPCHDA tags,
            // closes the composed undo step and installs the result through setMembers.
            object oNewObj = null;
            ITagNumeric numeric;
            AbstractVector newVector;
            ITag item;
            ICommURI commUri;
        
            // A dimension outside 0 to 3 leaves oNewObj null, so the wrapper keeps its current
            // object.
            switch (nDimension)
            {
                case 0:
                    // Reading TagObject clones the original first when that has not happened yet,
                    // so reallocation never starts from the uncloned object.
                    oNewObj = allocator.realloc(TagObject, sType);
                    break;
                case 1:
                    // For one dimension the current Dynamic state decides the overload; a dynamic
                    // vector is reallocated without nSize1.
                    if (Dynamic)
                    {
                        oNewObj = allocator.realloc(TagObject, sType, Dynamic);
                    }
                    else
                    {
                        oNewObj = allocator.realloc(TagObject, sType, nSize1);
                    }
                    break;
                case 2:
                    oNewObj = allocator.realloc(TagObject, sType, nSize1, nSize2);
                    break;
                case 3:
                    oNewObj = allocator.realloc(TagObject, sType, nSize1, nSize2, nSize3);
                    break;
            }

            // Integer limits are clamped to the int range, e.g. a MaxValue of 1e10 becomes
            // 2147483647; MinValue is treated the same way.
            if (sType == "Integer")
            {
                if (oNewObj is ITagNumeric)
                {
                    numeric = (ITagNumeric)oNewObj;
                    if (numeric.MaxValue.ValueReal > int.MaxValue)
                        numeric.MaxValue.Value = int.MaxValue;
                    if (numeric.MinValue.ValueReal < int.MinValue)
                        numeric.MinValue.Value = int.MinValue;
                }
                else if (oNewObj is AbstractVector)
                {
                    newVector = (AbstractVector)oNewObj;
                    newVector.Reset();
                    while (newVector.MoveNext())
                    {
                        item = newVector.Current as ITag;
                        if (item is ITagNumeric)
                        {
                            numeric = (ITagNumeric)item;
                            if (numeric.MaxValue.ValueReal > int.MaxValue)
                                numeric.MaxValue.Value = int.MaxValue;
                            if (numeric.MinValue.ValueReal < int.MinValue)
                                numeric.MinValue.Value = int.MinValue;
                        }
                    }
                }
            }
            else if (sType == "Float")
            {
                if (oNewObj is ITagNumeric)
                {
                    numeric = (ITagNumeric)oNewObj;
                    if ((float)numeric.MaxValue.ValueReal > float.MaxValue || numeric.MaxValue.ValueReal == int.MaxValue)
                        numeric.MaxValue.Value = float.MaxValue;
                    if ((float)numeric.MinValue.ValueReal < float.MinValue || numeric.MinValue.ValueReal == int.MinValue)
                        numeric.MinValue.Value = float.MinValue;
                }
                else if (oNewObj is AbstractVector)
                {
                    newVector = (AbstractVector)oNewObj;
                    newVector.Reset();
                    while (newVector.MoveNext())
                    {
                        item = newVector.Current as ITag;
                        if (item is ITagNumeric)
                        {
                            numeric = (ITagNumeric)item;
                            if ((float)numeric.MaxValue.ValueReal > float.MaxValue || numeric.MaxValue.ValueReal == int.MaxValue)
                                numeric.MaxValue.Value = float.MaxValue;
                            if ((float)numeric.MinValue.ValueReal < float.MinValue || numeric.MinValue.ValueReal == int.MinValue)
                                numeric.MinValue.Value = float.MinValue;
                        }
                    }
                }
            }
            else if (oNewObj is ITag && ((ITag)oNewObj).CommUri.Server == ServerType.OPCHDA.ToString())
            {
                if (null != view)
                    view.PushTagCommMemento((ITag)oNewObj, view.TagList.SelectedIndex);
                commUri = new CommURI("");
                ((ITag)oNewObj).Comm.Value = commUri.Uri;
                commUri.Dispose();
            }

            // Closes the composed undo step that the Type setter opens with BeginComposedMemento,
            // so type, limit and comm mementos undo together.
            if ((null != view) && view.IsCompoundindDo && !view.IsPastingCells)
                view.EndComposedMemento();

            // A null result keeps the previous object; only a real replacement marks the wrapper
            // as cloned.
            if (null != oNewObj)
            {
                IsCloned = true;
                setMembers(oNewObj);
            }
        }
        protected void MakeDynamicVector()
        {
            ChangeStaticToDynamic(true);
        }
        protected void MakeStaticVector()
        {
            ChangeStaticToDynamic(false);
        }
        /// <summary>
        /// Only rank-1 vectors can switch between fixed and dynamic; for other dimensions the call
        /// leaves the object unchanged.
        /// </summary>
        protected void ChangeStaticToDynamic(bool bDynamic)
        {
            object oNewObj;
            if (Dimension == 1)
            {
                oNewObj = allocator.realloc(TagObject, Type, bDynamic);
                if ((oNewObj != null))
                {
                    IsCloned = true;
                    setMembers(oNewObj);
                }
            }
        }
        protected void CloneTag(object tag)
        {
            object handle, toCopy;
            // Objects that are not ICloneable are kept and IsCloned stays false, so TagObject
            // tries to clone again on each read.
            if (tag is ICloneable)
            {
                // IsCloning is true while the swap happens and subscribers run, and false again
                // afterwards.
                IsCloning = true;
                handle = tag;
                toCopy = ((ICloneable)tag).Clone();
                if ((toCopy != null))
                {
                    IsCloned = true;
                    setMembers(toCopy);
                }
                // Subscribers are notified even when Clone returned null, in which case the
                // wrapper still holds the original.
                if (OnCloneTag != null)
                {
                    OnCloneTag(this, handle);
                }
                IsCloning = false;
            }
        }
        /// <summary>
        /// Returns the wrapped object without the clone-on-read that TagObject performs.
        /// </summary>
        internal object GetTagObjectRaw()
        {
            return tagObject;
        }
        public int Dimension
        {
            // Rank of the vector; a scalar tag or composite reports 0.
            get         { if ((vector != null)) return vector.Rank;
                           return 0; }
            set
            {
                ComboBox comboBox;

                // Only a decrease asks for confirmation, and only while m_sMessageEnabled is true;
                // reading the combo switches its cell into edit mode.
                if ((value < Dimension) && m_sMessageEnabled)
                {
                    comboBox = GetCellControl<ComboBox>(2);   // dimension
                    if (null != comboBox)
                        selectedDimensionIndex = comboBox.SelectedIndex;
                    if (MessageBoxResult.No ==
                            CustomMessageBox.Show(Application.Current.MainWindow,
                                StringTable.Lower_Dimension_Confirm_Text + "\n" + StringTable.Config_Can_Be_Lost,
                                StringTable.Dimension_Confirm_Caption, MessageBoxButton.YesNo,
                                MessageBoxImage.Warning))
                    {
                        // On refusal the object stays as it is; Dimension is raised again through
                        // a queued dispatcher call, after the current edit has finished, so the
                        // combo reads back the real rank.
                        if (null != Dispatcher.CurrentDispatcher)
                            Dispatcher.CurrentDispatcher.BeginInvoke(new ThreadStart(RefreshDimension));
                        return;
                    }
                }

                // The reallocation runs inside the view block, so a wrapper without a view sets
                // DimensionChange but keeps its object.
                if ((value != Dimension))
                {
                    DimensionChange = true;
                    if ((null != view))
                    {
                        view.SetSelectedItem(this, false);
                        view.PushTagDimensionMemento((DataWrapper<TagWrapper>)view.TagList.SelectedItem);
                        view.Document.IsDirty = true;
                        ReAllocTagDimension(value);
                        view.SetSelectedProperty(this, true);
                    }
                }
            }
        }
        public bool DimensionChange
        {
            get         { return dimensionChange; }
            set         { dimensionChange = value; }
        }
        public bool Size1c
        {
            get         { return size1Changed; }
            set         { size1Changed = value; }
        }
        public bool Size2c
        {
            get         { return size2Changed; }
            set         { size2Changed = value; }
        }
        public bool Size3c
        {
            get         { return size3Changed; }
            set         { size3Changed = value; }
        }
        public bool Dynamic
        {
            // True only when the vector is a DynamicVector; scalars and fixed vectors report
            // false.
            get         { return (vector is DynamicVector); }
            set
            {
                if ((value != Dynamic))
                {
                    // Unlike the Size setters, this confirmation does not depend on
                    // m_sMessageEnabled. Declining leaves everything as it was.
                    if (CustomMessageBox.Show(Application.Current.MainWindow,
                            value ? toDynamicConfirmText : toFixedConfirmText, StringTable.ChangeDynamicTag_Title,
                            MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    {
                        if ((null != view))
                        {
                            view.SetSelectedItem(this, false);
                            view.PushTagDimensionMemento((DataWrapper<TagWrapper>)view.TagList.SelectedItem);
                            view.Document.IsDirty = true;
                        }
                        // The object changes even without a view; only the undo step and selection
                        // need one.
                        if ((value))
                            MakeDynamicVector();
                        else
                            MakeStaticVector();
                        if ((null != view))
                            view.SetSelectedProperty(this, true);
                    }
                }
            }
        }
        public string Type
        {
            get
            {
                // A vector's type is taken from its sample element; an empty string comes back
                // when neither an item nor a manager is known.
                if (null != tagItem)
                    return tagItem.StringType;
                if (null != tagManager)
                    return ((ITypeString)tagManager).StringType;
                return "";
            }
            set
            {
                TDocument doc;
                ComboBox cbox;
                TagManager manager;
                int i;
                bool bUDTCrossRef;

                if ((value != Type))
                {
                    bUDTCrossRef = false;
                    if (View != null)
                    {
                        doc = View.Document as TDocument;
                        // In a DTE document the new type is checked for a circular data type
                        // reference against this document's full name.
                        if ((doc != null) && doc.IsDTE)
                            bUDTCrossRef = TagManager.VerifyUDTCrossReference(Paths.GetDocumentFullNameFromPath(View.Document.Path, View.Document.Editor.Path, View.Document.Editor.Extention), value);
                    }

                    if (bUDTCrossRef)
                    {
                        CustomMessageBox.Show(Application.Current.MainWindow, "You can´t have a reference to a DataType that references this DataType.");
                        // The type combo in column 1 is put back to the index of its own text in
                        // TagTypes, and its text is then reset from the selected item.
                        cbox = GetCellControl<ComboBox>(1);
                        if (cbox != null)
                        {
                            cbox.SelectedIndex = (TagTypes != null) ? TagTypes.IndexOf(cbox.Text) : -1;
                            cbox.Text = (cbox.SelectedItem != null) ? cbox.SelectedItem.ToString() : "";
                        }
                        if (null != view)
                            view.SetSelectedProperty(this, true);
                        return;
                    }

                    // Only composite types are size-checked. Example: a type with 50 flat tags and
                    // Size1 = 200 gives 1 + 50 * 200 = 10001, which exceeds 10000 and is refused.
                    manager = TagFactory.CreateTag(value) as TagManager;
                    if ((manager != null) && (1 + manager.FlatTags.Count * Size1 * Size2 * Size3 > 10000))
                    {
                        CustomMessageBox.Show(Application.Current.MainWindow, String.Format(StringTable.TagView_LimitSizeExceded, this.Name));
                        cbox = GetCellControl<ComboBox>(1);
                        if (cbox != null)
                        {
                            cbox.SelectedIndex = (TagTypes != null) ? TagTypes.IndexOf(cbox.Text) : -1;
                            cbox.Text = (cbox.SelectedItem != null) ? cbox.SelectedItem.ToString() : "";
                        }
                        return;
                    }

                    // Undo recording happens only when TView.allowUndoRedo is set and a view
                    // exists; the document is marked dirty only in that case too.
                    if (TView.allowUndoRedo && (null != view))
                    {
                        if (!view.IsPastingCells)
                            view.BeginComposedMemento();
                        view.SetSelectedItem(this, false);
                        // Initial, minimum and maximum values are pushed for numeric tags because
                        // the Integer and Float clamping in ReAllocTag can alter them; reading
                        // TagObject here may clone first.
                        if (TagObject is TagNumeric)
                        {
                            view.PushTagInitialValueMemento(view.TagList.SelectedIndex, (ITag)TagObject);
                            view.PushTagMinValueMemento(view.TagList.SelectedIndex, (TagNumeric)TagObject);
                            view.PushTagMaxValueMemento(view.TagList.SelectedIndex, (TagNumeric)TagObject);
                        }
                        // The type memento is pushed only when ItemIndex falls inside the list's
                        // item range.
                        i = ItemIndex;
                        if ((i >= 0) && (i < view.TagList.Items.Count))
                        {
                            DataWrapper<TagWrapper> dataWrapper = (view.TagList.Items[i] as DataWrapper<TagWrapper>);
                            if (dataWrapper != null)
                            {
                                view.PushTagTypeMemento(dataWrapper);
                            }
                        }
                        view.Document.IsDirty = true;
                    }

                    // ReAllocTag also closes the composed memento begun above, unless cells are
                    // being pasted.
                    ReAllocTagType(value);
                    SetChanged("Type");
                    if (null != view)
                        view.SetSelectedProperty(this, true);
                }
            }
        }
        public int Size1
        {
            // Length of the first dimension, or 1 when there is no vector or its rank is 0.
            get         { return (vector != null) && (0 < vector.Rank) ? vector.GetLength(0) : 1; }
            set
            {
                WPFHelpers.Controls.PhiTextBox textBox;
                string sWarningText;

                if ((value != Size1))
                {
                    textBox = GetCellControl<WPFHelpers.Controls.PhiTextBox>(3);  // size 1
                    // The element count across all three sizes is capped at 10000; e.g. Size2 =
                    // 50, Size3 = 1 and value 201 gives 10050, so the change is refused.
                    if ((value * Size2 * Size3 > 10000))
                    {
                        if (Dimension == 1)
                            sWarningText = "array";
                        else
                            sWarningText = "matriz";

                        CustomMessageBox.Show(Application.Current.MainWindow, String.Format(StringTable.ExpressionArraySizeInvalid, sWarningText, "10000"), StringTable.Dimension_Confirm_Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                        // KeepOldName is set on the size text box in column 3 after a refusal.
                        if (null != textBox)
                            textBox.KeepOldName = true;
                        return;
                    }
                    // A decrease asks for confirmation unless suppressed; once past it, the
                    // suppression flag is restored.
                    if ((value < Size1))
                    {
                        if (m_sMessageEnabled &&
                            MessageBoxResult.No ==
                            CustomMessageBox.Show(Application.Current.MainWindow, StringTable.Lower_Size_Confirm_Text + "\n" + StringTable.Config_Can_Be_Lost, StringTable.Dimension_Confirm_Caption, MessageBoxButton.YesNo, MessageBoxImage.Warning))
                        {
                            if (null != textBox)
                                textBox.KeepOldName = true;
                            return;
                        }
                        m_sMessageEnabled = true;
                    }
                    // Zero or negative sizes are dropped without a message; the reallocation
                    // itself also runs without a view.
                    if ((value > 0))
                    {
                        Size1c = true;
                        if (null != view)
                        {
                            view.SetSelectedItem(this, false);
                            view.PushTagSize1Memento((DataWrapper<TagWrapper>)view.TagList.SelectedItem);
                            view.Document.IsDirty = true;
                        }
                        ReAllocTagSize1(value);   // size1
                        if (null != view)
                            view.SetSelectedProperty(this, true);
                    }
                }
            }
        }
        public int Size2
        {
            // Length of the second dimension, or 1 when the rank is below 2.
            get         { return (vector != null) && (1 < vector.Rank) ? vector.GetLength(1) : 1; }
            set
            {
                WPFHelpers.Controls.PhiTextBox textBox;

                if ((value != Size2))
                {
                    // Same flow as Size1 on the text box in column 4; the limit message always
                    // names a matrix.
                    textBox = GetCellControl<WPFHelpers.Controls.PhiTextBox>(4);  // size 2
                    if ((Size1 * value * Size3 > 10000))
                    {
                        CustomMessageBox.Show(Application.Current.MainWindow, String.Format(StringTable.ExpressionArraySizeInvalid, "matriz", "10000"), StringTable.Dimension_Confirm_Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                        if (null != textBox)
                            textBox.KeepOldName = true;
                        return;
                    }
                    if ((value < Size2))
                    {
                        if (m_sMessageEnabled &&
                            MessageBoxResult.No ==
                            CustomMessageBox.Show(Application.Current.MainWindow, StringTable.Lower_Size_Confirm_Text + "\n" + StringTable.Config_Can_Be_Lost, StringTable.Dimension_Confirm_Caption, MessageBoxButton.YesNo, MessageBoxImage.Warning))
                        {
                            if (null != textBox)
                                textBox.KeepOldName = true;
                            return;
                        }
                        m_sMessageEnabled = true;
                    }
                    if ((value > 0))
                    {
                        Size2c = true;
                        if (null != view)
                        {
                            view.SetSelectedItem(this, false);
                            view.PushTagSize2Memento((DataWrapper<TagWrapper>)view.TagList.SelectedItem);
                            view.Document.IsDirty = true;
                        }
                        ReAllocTagSize2(value);   // size2
                        if (null != view)
                            view.SetSelectedProperty(this, true);
                    }
                }
            }
        }
        public int Size3
        {
            // Length of the third dimension, or 1 when the rank is below 3.
            get         { return (vector != null) && (2 < vector.Rank) ? vector.GetLength(2) : 1; }
            set
            {
                WPFHelpers.Controls.PhiTextBox textBox;

                if ((value != Size3))
                {
                    // Same flow as Size1 on the text box in column 5.
                    textBox = GetCellControl<WPFHelpers.Controls.PhiTextBox>(5);  // Size3
                    if ((Size1 * Size2 * value > 10000))
                    {
                        CustomMessageBox.Show(Application.Current.MainWindow, String.Format(StringTable.ExpressionArraySizeInvalid, "matriz", "10000"), StringTable.Dimension_Confirm_Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                        if (null != textBox)
                            textBox.KeepOldName = true;
                        return;
                    }
                    if ((value < Size3))
                    {
                        if (m_sMessageEnabled &&
                            MessageBoxResult.No ==
                            CustomMessageBox.Show(Application.Current.MainWindow, StringTable.Lower_Size_Confirm_Text + "\n" + StringTable.Config_Can_Be_Lost, StringTable.Dimension_Confirm_Caption, MessageBoxButton.YesNo, MessageBoxImage.Warning))
                        {
                            if (null != textBox)
                                textBox.KeepOldName = true;
                            return;
                        }
                        m_sMessageEnabled = true;
                    }
                    if ((value > 0))
                    {
                        Size3c = true;
                        if (null != view)
                        {
                            view.SetSelectedItem(this, false);
                            view.PushTagSize3Memento((DataWrapper<TagWrapper>)view.TagList.SelectedItem);
                            view.Document.IsDirty = true;
                        }
                        ReAllocTagSize3(value);   // size3
                        if (null != view)
                            view.SetSelectedProperty(this, true);
                    }
                }
            }
        }
        /// <summary>
        /// One allocator is shared by every wrapper through the static field.
        /// </summary>
        public static TagItemAllocator Allocator
        {
            get         { return allocator; }
        }
        /// <summary>
        /// The cell is switched into edit mode and its template applied so that the editing control
        /// exists to be found. The cell is left in edit mode. Returns null when there is no view or
        /// when the row or cell is not realised.
        /// </summary>
        private T GetCellControl<T>(int column) where T : Visual
        {
            DataGridCell cell;
            ContentPresenter contentPresenter;

            if (null == view)
                return default(T);
            // The row is located by Index, the position stored at construction or set later, not
            // by ItemIndex.
            cell = WPFHelpers.DataGridHelper.GetCell(view.TagList.dgTags, Index, column);

            if (cell != null)
            {
                cell.IsEditing = true;
                contentPresenter = cell.Content as ContentPresenter;
                if (contentPresenter != null)
                {
                    // Applying the template and updating layout builds the editing control's
                    // visual tree, so GetVisualChild can find it.
                    contentPresenter.ApplyTemplate();
                    contentPresenter.UpdateLayout();

                    return WPFHelpers.DataGridHelper.GetVisualChild<T>(contentPresenter);
                }
            }
            return default(T);
        }
        internal TView View
        {
            get         { return view; }
        }

        /// <summary>
        /// Null for wrappers built with the single-argument constructor; all selection, memento and
        /// dirty-flag steps are then skipped.
        /// </summary>
        private TView view;

        /// <summary>
        /// Constructora del Wrapper - Caso habitual
        /// </summary>
        /// <param name="view">TViewController</param>
        /// <param name="tag">Tag a configurar</param>
        /// <param name="index">Indice del tag una vez ha sido añadido</param>
        public TagWrapper(TView view, object tag, int index = -1)
        {
            // Both arguments are required; a null either way throws ArgumentException before any
            // field is set.
            if ((view == null) || (tag == null))
                throw new ArgumentException();
            this.view = view;
            Index = index;
            setMembers(tag);
        }

        /// <summary>
        /// Constructor de TagWrapper
        /// </summary>
        /// <param name="tag">Objeto Tag</param>
        public TagWrapper(object tag)
        {
            // A wrapper made here has no view and index -1.
            if ((tag == null))
                throw new ArgumentException();
            Index = -1;
            setMembers(tag);
        }

        /// <summary>
        /// Constructora - Usado para crear tags auxiliares
        /// </summary>
        /// <param name="view">TViewController</param>
        /// <param name="tag">tag auxiliar</param>
        /// <param name="bCloned">Inidica si el tag es un clon de un tag original</param>
        public TagWrapper(TView view, object tag, bool bCloned)
            : this(view, tag, -1)
        {
            // Runs after the chained constructor has already called setMembers; passing true makes
            // TagObject return the given object without cloning it.
            IsCloned = bCloned;
        }

        #region Tag Internal Atributes Changes

        /// <summary>
        /// Propiedad que retorna el Tag ASOCIADO al tag wrapper 
        /// (TagManager o ITag-ITagNumeric-DynamicVector <<=>> cada tag seleccionado en un documento)
        /// </summary>
        public object TagObject
        {
            get
            {
                // Reading this property has a side effect: the first read clones the original
                // object and raises OnCloneTag.
                if (!IsCloned)
                    CloneTag(tagObject);
                return tagObject;
            }
        }

        public object TagWrapperObject
        {
            // setMembers always sets this to the wrapper itself.
            get { return tagWrapperObject; }
        }
        /// <summary>
        /// Propiedad que indica si se ha de crear el objeto Tag ya que normalmente se utiliza un wraper auxiliar
        /// </summary>
        public bool IsNew
        {
            // Stored only; nothing in this class reads it.
            get         { return isNew; }
            set         { isNew = value; }
        }

        /// <summary>
        /// Tipos de tag admitidos
        /// </summary>
        public IList<string> TagTypes
        {
            get
            {
                // Starts from the factory's list of types; in a DTE document the entry equal,
                // ignoring case, to this document's own full name is removed, so a data type
                // cannot contain itself.
                IList<string> cosa = TagFactory.TagTypes;
                if ((null != View) && (null != View.Document) && ((TDocument)View.Document).IsDTE)
                {
                    for (int i = 0; i < cosa.Count; i++)
                    {
                        if (0 == string.Compare(cosa[i], Paths.GetDocumentFullNameFromPath(View.Document.Path, View.Document.Editor.Path, View.Document.Editor.Extention), true))
                        {
                            cosa.RemoveAt(i);
                            // Only the first matching entry is removed.
                            break;
                        }
                    }
                }
                return cosa;
            }
       }

        /// <summary>
        /// Indica si es un wrapper correspondiente a un objeto Tag clonado
        /// </summary>
        public bool IsCloned
        {
            // When false, the next read of TagObject or Name edit clones the wrapped object.
            get         { return isCloned; }
            set         { isCloned = value; }
        }
        /// <summary>
        /// Indica si se está realizando la operación de clonado
        /// </summary>
        public bool IsCloning
        {
            // True only while CloneTag or RefreshDimension is running; it can only be set within
            // this class.
            get         { return isCloning; }
            private set         { isCloning = value; }
        }
        /// <summary>
        /// Indice del tag en la lista. No en la TViewController
        /// </summary>
        public int Index
        {
            get         { return index; }
            set
            {
                // Raises only the name cell's automation id; the other automation ids are not
                // re-announced here.
                index = value;
                SetChanged("TagNameEditableAutomationId");
            }
        }
        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// Propiedad que indica si los datos del tag son correctos
        /// </summary>
        public bool HasErrors
        {
            // True exactly while invalidName holds rejected text.
            get         { return invalidName != null; }
        }
        /// <summary>
        /// Método para comprobar un nombre en el momento de la inserción
        /// </summary>
        /// <param name="newName">Nuevo nombre</param>
        public void CheckInvalidTagName(string newName)
        {
            ITypeString oTagName;

            // Unlike the Name setter, this check requires a view and compares the new name with
            // originalName instead of the current name. It neither clones, pushes a memento nor
            // touches originalName.
            if (TagManager.ValidSintax.IsMatch(newName) &&
                Kernel.Helpers.RegularExpressions.ValidTagSintax.IsMatch(newName) &&
                (view != null))
            {
                // When the check fails, invalidName keeps its earlier value, so a previous error
                // stays visible.
                if (view.MatchesTrackedValue(originalName, newName))
                {
                    invalidName = null;
                    if (null != vector)
                        oTagName = vector;
                    else if (null != tagItem)
                        oTagName = tagItem;
                    else
                        oTagName = tagManager;
                    if (null != oTagName)
                        oTagName.SetName(oTagName.GetParent(), newName);
                    SetChanged("Error");
                    SetChanged("HasErrors");
                    SetChanged("Name");
                }
            }
        }

        #endregion      

        #region Undo/Redo managing methods
        /// <summary>
        /// Método explícito de asignación para las componentes internas
        /// </summary>
        /// <param name="tag">Objeto (tag) a establecer como componentes miembro</param>
        protected void setMembers(object tag)
        {
            object o;
            INotifyPropertyChanged notify;

            // All three views are reset first so no field keeps pointing into the previous object.
            tagObject = tag;
            vector = null;
            tagItem = null;
            tagManager = null;
            if (tag is AbstractVector)
            {
                vector = (AbstractVector)tag;
                // A vector is described by its sample element, which sets tagItem or tagManager
                // for type lookups.
                o = vector.getSample();
            }
            else
                o = tag;
            if (o is ITag)
                tagItem = (ITag)o;
            else if (o is TagManager)
                tagManager = (TagManager)o;

            // tagWrapperObject is this wrapper, so OnTagObjectPropertyChanged ends up attached to
            // the wrapper's own PropertyChanged.
            tagWrapperObject = this;
            notify = tagWrapperObject as INotifyPropertyChanged;
            if ((notify != null))
            {
                notify.PropertyChanged += OnTagObjectPropertyChanged;
            }
            // Every property derived from the three fields is raised, because each of them now
            // reads from the new object.
            SetChanged("Dimension");
            SetChanged("Name");
            SetChanged("Size1");
            SetChanged("Size2");
            SetChanged("Size3");
            SetChanged("Type");
            SetChanged("Dynamic");
            SetChanged("TagWrapperObject");
        }
        private void OnTagObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A "Tag" change is forwarded to binding as a change of TagObject.
            if ((e.PropertyName == "Tag"))
            {
                SetChanged("TagObject");
            }
        }

        #endregion

        private void RefreshDimension()
        {
            // Dimension is raised while IsCloning is true, the same flag CloneTag sets during a
            // swap.
            IsCloning = true;
            SetChanged("Dimension");
            IsCloning = false;
        }

        /// <summary>
        /// Shared by every instance and exposed through the Allocator property.
        /// </summary>
        private static TagItemAllocator allocator = new TagItemAllocator();
        public void SetSelectedItem()
        {
            // Selects the row at index and scrolls to it, passing ScrollIntoView a fresh
            // DataWrapper built from that index.
            var wrapper = new DataWrapper<TagWrapper>(index);
            if (view != null)
            {
                view.TagList.SelectedIndex = index;
                view.TagList.ScrollIntoView(wrapper);
            }
        }

        /// <summary>
        /// Text refused by the Name setter; null while the name is valid.
        /// </summary>
        private string invalidName;
        private bool isCloned;
        private bool isCloning;
        
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Same pattern as RegisterOnCloneTag: the same delegate registered twice ends up
        /// subscribed once.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if ((PropertyChanged == null))
            { PropertyChanged += handler; return; }
            UnregisterOnPropertyChanged(handler);
            PropertyChanged += handler;
        }
        /// <summary>
        /// Removes the given delegate once for each invocation-list entry with the same method;
        /// only entries equal to it in target and method are affected.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            Delegate[] invocationList;
            int i;
            if ((PropertyChanged != null))
            {
                invocationList = PropertyChanged.GetInvocationList();
                for (i = 0; i < invocationList.Length; i++)
                {
                    if ((invocationList[i].Method == handler.Method))
                    {
                        PropertyChanged -= handler;
                    }
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged when anyone is subscribed; the result is always true.
        /// </summary>
        public bool SetChanged(string sProp)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sProp));
            }
            return true;
        }
        /// <summary>
        /// Removes the handler when the event has any subscriber; a handler that is not subscribed
        /// leaves the list unchanged.
        /// </summary>
        public void TryUnsubscribeEvent(PropertyChangedEventHandler handler)
        {
            if ((PropertyChanged != null))
            { PropertyChanged -= handler; }
        }
        /// <summary>
        /// Retrieves which tag represents this object
        /// </summary>
        /// <param name="oTagObject"></param>
        /// <param name="tagName"></param>
        /// <returns></returns>
        public ITypeString GetTagFromTagObject(object oTagObject, List<string> tagName)
        {
            // Walks a name path down to one tag; each recursion consumes segments of tagName, so
            // the caller's list is shortened.
            m_sMessageEnabled = true;

            if (oTagObject is ITag)
                return (ITag)oTagObject;
            if (oTagObject is TagManager)
            {
                TagManager manager = (TagManager)oTagObject;
                // For a composite the current segment is dropped and the child is looked up by the
                // next segment without its index part. Example: ["Motor","Speed[2]"] looks up
                // "Speed" and recurses with ["Speed[2]"].
                tagName.RemoveAt(0);
                if (tagName.Count > 0)
                {
                    string strName = tagName[0].Substring(0, tagName[0].Contains('[') ? tagName[0].IndexOf('[') : tagName[0].Length);
                    return GetTagFromTagObject(manager.Get(strName), tagName);
                }
                // When the path ends at a composite, the composite itself is returned.
                return oTagObject as ITypeString;
            }

            // Indexes come from the brackets of the current segment; "Grid[1, 2]" gives [1, 2, 0],
            // and a segment without '[' gives [0, 0, 0].
            string[] strIndexes = (tagName[0].IndexOf('[') < 0 ? new string[] { } : tagName[0].Substring(tagName[0].IndexOf('[') + 1, tagName[0].IndexOf(']') - (tagName[0].IndexOf('[') + 1)).Split(','));
            int[] intIndexes = new int[]{
                        (0 == strIndexes.Length ? 0 : Convert.ToInt32(strIndexes[0].Trim(), 10)),
                        (1 < strIndexes.Length ? Convert.ToInt32(strIndexes[1].Trim(), 10) : 0),
                        (2 < strIndexes.Length ? Convert.ToInt32(strIndexes[2].Trim(), 10) : 0)
                    };

            // A DynamicVector is checked before Vector1Dim and indexed as a one-dimensional vector
            // with the first index.
            if (oTagObject is DynamicVector)
            {
                DynamicVector dyVector = (DynamicVector)oTagObject;
                return GetTagFromTagObject(((Vector1Dim)dyVector)[intIndexes[0]], tagName);
            }
            // Vectors do not consume a segment: the element is searched with the same list, so a
            // composite element then drops the indexed segment.
            if (oTagObject is Vector1Dim)
            {
                Vector1Dim vDim = (Vector1Dim)oTagObject;
                return GetTagFromTagObject(vDim[intIndexes[0]], tagName);
            }
            if (oTagObject is Vector2Dim)
            {
                Vector2Dim vDim = (Vector2Dim)oTagObject;
                return GetTagFromTagObject(vDim[intIndexes[0], intIndexes[1]], tagName);
            }
            if (oTagObject is Vector3Dim)
            {
                Vector3Dim vDim = (Vector3Dim)oTagObject;
                return GetTagFromTagObject(vDim[intIndexes[0], intIndexes[1], intIndexes[2]], tagName);
            }

            // Anything else is returned as an ITag, or null when it is not one.
            return oTagObject as ITag;
        }

        public bool UpdateTagWrapperObject(Dictionary<string, string> dChangedTypes, Dictionary<string, string> changedTags = null)
        {
            // Type keys use forward slashes; e.g. a type "Types\Motor" is looked up as
            // "Types/Motor". Types missing from the dictionary are left as they are.
            if (dChangedTypes.Keys.Contains(Type.Replace("\\", "/")))
            {
                object newObject = null;
                // Reading TagObject clones first, so the reallocation starts from the copy.
                if (changedTags != null)
                    newObject = Reallocator.reallocDataTypeObject(TagObject, dChangedTypes[Type.Replace("\\", "/")], changedTags);
                else
                    newObject = Reallocator.reallocDataTypeObject(TagObject, dChangedTypes[Type.Replace("\\", "/")], null);
                // A null result keeps the current object; the method returns true in every case.
                if (newObject != null)
                {
                    IsCloned = true;
                    setMembers(newObject);
                }
            }
            return true;
        }   

        #region IDataErrorInfo Members

        public string Error
        {
            // No whole-object error is reported; errors surface per column through the indexer.
            get         { return null; }
        }

        public string this[string columnName]
        {
            get
            {
                string result = null;
                // Only the Name column reports an error, and only while a rejected name is held.
                if ((columnName == "Name") && HasErrors)
                {
                    try
                    {
                        result = StringTable.ListTagItem_Error;
                    }
                    catch (Exception ex)
                    {
                        result = ex.Message;
                    }
                }
                return result;
            }
        }

        #endregion
   
        public event GetItemIndexHandler GetItemIndex;

        /// <summary>
        /// Same pattern as the other register methods, built on UnregisterGetItemIndex below.
        /// </summary>
        public void RegisterGetItemIndex(GetItemIndexHandler handler)
        {
            if (GetItemIndex == null)
            {
                GetItemIndex += handler; return;
            }
            UnregisterGetItemIndex(handler);
            GetItemIndex += handler;
        }

        /// <summary>
        /// Unlike the other two unregister methods, this one removes the invocation-list entry
        /// itself, so every subscriber with the same method is removed whatever its target.
        /// </summary>
        public void UnregisterGetItemIndex(GetItemIndexHandler handler)
        {
            Delegate[] invocationList;
            int i;

            if (null != GetItemIndex)
            {
                invocationList = GetItemIndex.GetInvocationList();
                for (i = 0; i < invocationList.Length; i++)
                {
                    Delegate d = invocationList[i];
                    if (d.Method == handler.Method)
                    {
                        GetItemIndex -= (GetItemIndexHandler)d;
                    }
                }
            }
        }
        public int ItemIndex
        {
            get
            {
                // Without handlers the stored index is returned; with several, the value of the
                // last handler invoked is used, as multicast delegates return the last result.
                int retValue = index;
                if (null != GetItemIndex)
                {
                    retValue = GetItemIndex(this);
                }
                return retValue;
            }
        }

        #region Table Controls Id
        /// <summary>
        /// Automation ids are computed on each read as ItemIndex followed by a fixed suffix, e.g.
        /// row 4 gives "4TagNameEditable", so they follow the row position.
        /// </summary>
        public string TagNameEditableAutomationId
        {
            get
            {
                const string suffix = "TagNameEditable";
                return ItemIndex + suffix;
            }
        }
        public string CmbTypeAutomationId
        {
            get
            {
                return ItemIndex + "CmbType";
            }
        }
        public string CmbDimAutomationId
        {
            get
            {
                return ItemIndex + "CmbDim";
            }
        }
        public string TxtSize1AutomationId
        {
            get
            {
                const string suffix = "TxtSize1";
                return ItemIndex + suffix;
            }
        }
        public string TxtSize2AutomationId
        {
            get
            {
                const string suffix = "TxtSize2";
                return ItemIndex + suffix;
            }
        }
        public string TxtSize3AutomationId
        {
            get
            {               
                return ItemIndex + "TxtSize3";
            }
        }
        public string ChkDynamicAutomationId
        {
            get
            {
                const string suffix = "ChkDynamic";
                return ItemIndex + suffix;
            }
        }
        #endregion      
    }
}
