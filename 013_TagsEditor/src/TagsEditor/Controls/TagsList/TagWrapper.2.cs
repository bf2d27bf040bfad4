/*
 * Wraps one tag object for a row of the tag-list grid and exposes its name, type, dimension, sizes
 * and dynamic flag as bindable properties. setMembers classifies the wrapped object into a vector,
 * a plain tag or a tag manager, and the getters read those three fields in that order of
 * precedence. Each setter validates the input and asks for confirmation where data may be lost. It
 * then pushes an undo memento on the view and marks the document dirty before ReAllocTag builds
 * the new object through the shared allocator and hands it back to setMembers. The wrapped object
 * is copied lazily, on the first read of TagObject or the first valid rename, and clone
 * subscribers receive the object it replaced.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using Kernel.Tag;
using WPFHelpers.Controls;
using WPFHelpers.DataVirtualization;
using System.ComponentModel;
using WPFHelpers.Dialogs;
using Kernel.Helpers.RegularExpressions;
using System.Windows.Controls;

#endregion

namespace TagsEditor.Controls.TagsList
{
    /// <summary>
    /// Signature of the clone notification. CloneTag passes the wrapper as the sender and, as the
    /// second argument, the object that was in place before the copy was made, not the copy itself.
    /// </summary>
    public delegate void CloneTagDelegate(object objSender, object objClonedTag);

    public partial class TagWrapper : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Definitions

        /// <summary>
        /// Event raised when a tag is cloned.
        /// </summary>
        private CloneTagDelegate m_onCloneTag;

        /// <summary>
        /// Indicates if the tag has been already cloned.
        /// </summary>
        private bool m_bIsCloned = false;

        /// <summary>
        /// Set true by the Dimension setter once a different dimension is accepted, even when there
        /// is no view and nothing is reallocated.
        /// </summary>
        private bool m_bDimensionChange = false;
        /// <summary>
        /// Size1c, Size2c and Size3c are set true by the matching Size setter once a new size
        /// passes the cap and the confirmation checks, just before the reallocation.
        /// </summary>
        private bool m_bSize1c = false;
        private bool m_bSize2c = false;
        private bool m_bSize3c = false;
        /// <summary>
        /// When false, lowering Dimension or a Size goes ahead without the confirmation box. Each
        /// Size setter that lowers a value sets it back to true, and so does every
        /// GetTagFromTagObject call.
        /// </summary>
        public bool m_sMessageEnabled = true;

        /// <summary>
        /// Selected index of the dimension combo box (grid column 2), captured just before the
        /// lower-dimension prompt is shown.
        /// </summary>
        private int m_cmbDimLastSelectedValue;

        /// <summary>
        /// The name in force before the current rename sequence. The Name setter fills it on the
        /// first valid rename and on any rejected one, and clears it when a rename returns to it.
        /// CheckInvalidTagName compares against it.
        /// </summary>
        private string fOriginalName;

        /// <summary>
        /// Internal tag object.
        /// </summary>
        private object m_vtObject;

        /// <summary>
        /// The object that wraps this object.
        /// </summary>
        private object m_vtWrapObject;

        /// <summary>
        /// These three fields hold the classified wrapped object as set by setMembers. m_Vector
        /// holds any vector, and m_Tag or m_TagManager holds either the object itself or the
        /// vector's sample element. Getters try m_Vector first, then m_Tag, then m_TagManager.
        /// </summary>
        private AbstractVector m_Vector;
        private ITag m_Tag;
        private Kernel.Tag.TagManager m_TagManager;

        /// <summary>
        /// One allocator is shared by every wrapper and exposed through Allocator; all
        /// reallocations in this class go through it.
        /// </summary>
        private static TagItemAllocator m_allocator = new TagItemAllocator();

        /// <summary>
        /// Backing field of IsCloning. It is true while CloneTag runs and while
        /// NotifyDimensionReverted raises its notification.
        /// </summary>
        private bool isBeingCloned;

        /// <summary>
        /// Used to implement INotifyPropertyChanged interface
        /// </summary>
        private PropertyChangedEventHandler m_propChanged;
        /// <summary>
        /// Row position set by the owner, and -1 from the constructors until then. It is the
        /// fallback for ItemIndex and the row used to find grid cells.
        /// </summary>
        private int _itemIndex;
        private bool _newItem;

        /// <summary>
        /// Holds the rejected name; null when the name is valid.
        /// </summary>
        private string _errors;
        /// <summary>
        /// Optional callback that supplies the live row index; ItemIndex prefers its result over
        /// _itemIndex.
        /// </summary>
        private GetItemIndexHandler _getItemIndex;

        /// <summary>
        /// Owning view, null when the view-less constructor was used. In that case every view step
        /// is skipped: mementos, the dirty flag, selection and cell lookup.
        /// </summary>
        private TView _lview;
        /// <summary>
        /// Confirmation texts for the Dynamic setter, built once per instance from the string table
        /// with the lost-configuration warning appended on a new line.
        /// </summary>
        private readonly string _changeDynamicTagToFixedConfirmText;
        private readonly string _changeDynamicTagToDynamicConfirmText;

        #endregion Definitions

        #region events

        /// <summary>
        /// Subscribe for events from  
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void RegisterOnCloneTag(CloneTagDelegate handler)
        {
            // Registration first strips any existing entry for the same handler, so registering
            // one handler twice leaves a single subscription rather than two.
            if (m_onCloneTag != null) UnregisterOnCloneTag(handler);
            OnCloneTag += handler;
        }

        public event CloneTagDelegate OnCloneTag
        {
            // Lock-free add: the current list is read, combined with the new handler and stored
            // only if the field still holds what was read. If another thread changed it meanwhile,
            // the loop retries with the fresh value.
            add
            {
                CloneTagDelegate oldHandler, newHandler;
                do
                {
                    oldHandler = m_onCloneTag;
                    newHandler = (CloneTagDelegate)System.Delegate.Combine(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref m_onCloneTag, newHandler, oldHandler) != oldHandler);
            }
            // Same compare-and-swap retry as add, using Delegate.Remove; removing a handler that
            // is not present leaves the list unchanged.
            remove
            {
                CloneTagDelegate oldHandler, newHandler;
                do
                {
                    oldHandler = m_onCloneTag;
                    newHandler = (CloneTagDelegate)System.Delegate.Remove(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref m_onCloneTag, newHandler, oldHandler) != oldHandler);
            }
        }

        public void UnregisterOnCloneTag(CloneTagDelegate handler)
        {
            if (m_onCloneTag != null)
            {
                // Each entry whose method matches the handler's method triggers a removal of
                // handler itself. Delegate.Remove drops only the last entry equal to handler,
                // meaning the same target and the same method.
                Delegate[] delegates = m_onCloneTag.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    if (delegates[i].Method == handler.Method)
                    {
                        OnCloneTag -= handler;
                    }
                }
            }
        }
        #endregion

        #region Public properties

        public static event SelectTagTypeDelegate SelectTagType
        {
            add
            {
            }
            remove
            {
            }
        }

        /// <summary>
        /// True only when the view, its document and the document name all exist and the name is
        /// exactly "SystemTags", compared case-sensitively.
        /// </summary>
        public bool IsSystemTags
        {
            get
            {
                return View != null && View.Document != null && View.Document.Name != null && View.Document.Name.Equals("SystemTags");
            }
        }

        /// <summary>
        /// Provides access to name of object. We do not want it to change often.
        /// </summary>
        public string OriginalName
        {
            get { return fOriginalName; }
            set
            {
                if (fOriginalName != value)
                {
                    fOriginalName = value;
                }
            }
        }

        /// <summary>
        /// Provides access to the name of the new object.
        /// </summary>
        public string Name
        {
            get
            {
                // A rejected name is stored in _errors and returned instead of the tag's real
                // name, so the grid cell keeps what the user typed for as long as HasErrors is
                // true.
                if (_errors != null)
                {
                    return _errors;
                }
                ITypeString objCurrent = m_Vector != null ? (ITypeString)m_Vector : (m_Tag != null ? (ITypeString)m_Tag : m_TagManager);
                string sName = objCurrent.AtomicName;
                // An index suffix is stripped: for "Motor[3]" the bracket is at 5, so "Motor" is
                // returned. A name with no bracket, or with '[' at position 0, is returned whole,
                // and a null or empty name gives -1 and is returned as it is.
                int nIndex = string.IsNullOrEmpty(sName) ? -1 : sName.IndexOf('[');
                if (nIndex > 0)
                {
                    sName = sName.Substring(0, nIndex);
                }
                return sName;
            }
            set
            {
                // The comparison uses the getter, which returns the pending rejected name if there
                // is one. Re-entering the same invalid text therefore does nothing, while
                // re-entering the real name during an error goes on to validation.
                if (value == Name)
                {
                    return;
                }
                // Clearing the error first makes every later read of Name in this setter return
                // the tag's real current name rather than the rejected text.
                _errors = null;

                // A name is accepted only when three checks pass: the tag manager's name rule, the
                // ValidTagSintax pattern and, when there is a view, its IsNameIncluded check for
                // the old and new name.
                if (Kernel.Tag.TagManager.IsValidTagName(value, false) && ValidTagSintax.IsMatch(value)
                    && ((View == null) || View.IsNameIncluded(Name, value)))
                {
                    // The wrapped object is copied before it is renamed, so the rename lands on
                    // this wrapper's copy; CloneTag also notifies clone subscribers with the
                    // previous object.
                    if (!IsCloned)
                    {
                        CloneTag(m_vtObject);
                    }
                    if (View != null)
                    {
                        // The row is selected and its memento pushed before SetName runs, so the
                        // memento is taken while the tag still carries its old name.
                        View.SetSelectedItem(this, false);
                        View.PushTagNameMemento((DataWrapper<TagWrapper>)View.TagList.SelectedItem);
                        View.Document.IsDirty = true;
                        View.CheckTagErrorsName(Name);
                    }
                    // The first valid rename records the name in force before it, and renaming
                    // back to that recorded name clears the record. Example: "A" to "B" stores
                    // "A"; a later "B" to "A" finds value equal to "A" and resets the record to
                    // null.
                    if (fOriginalName == null)
                    {
                        fOriginalName = Name;
                    }
                    else if (fOriginalName == value)
                    {
                        fOriginalName = null;
                    }

                    // The new name goes to the same object the getter reads from and is set
                    // relative to that object's own parent.
                    ITypeString objCurrent = m_Vector != null ? (ITypeString)m_Vector : (m_Tag != null ? (ITypeString)m_Tag : m_TagManager);
                    if (objCurrent != null)
                    {
                        objCurrent.SetName(objCurrent.GetParent(), value);
                    }
                    _errors = null;
                    // Error and HasErrors are raised along with Name so that bindings recheck the
                    // IDataErrorInfo state once the error is cleared.
                    SetChanged("Error");
                    SetChanged("HasErrors");
                    SetChanged("Name");
                    if (View != null)
                    {
                        View.SetSelectedProperty(this, true);
                    }
                    return;
                }

                // A rejected name still pushes a name memento and marks the document dirty, so the
                // view records the attempt as an edit.
                if (View != null)
                {
                    View.SetSelectedItem(this, false);
                    View.PushTagNameMemento((DataWrapper<TagWrapper>)View.TagList.SelectedItem);
                    View.Document.IsDirty = true;
                }
                // Name is still the real name here because _errors was cleared above. It is saved
                // before the rejected text is stored, so after a rejection fOriginalName holds the
                // last valid name.
                fOriginalName = Name;
                _errors = value;
                SetChanged("Error");
                SetChanged("HasErrors");
                SetChanged("Name");
            }
        }

        /// <summary>
        /// Gets dimension of the tag.
        /// </summary>
        public int Dimension
        {
            // Rank of the vector, or 0 for a scalar tag or a tag manager.
            get
            {
                if (m_Vector != null)
                {
                    return m_Vector.Rank;
                }
                return 0;
            }
            set
            {
                // Only a decrease asks for confirmation, and only while m_sMessageEnabled is true;
                // on No nothing changes.
                if ((value < Dimension) && m_sMessageEnabled)
                {
                    System.Windows.Controls.ComboBox cmbBox = this.FindColumnContentControl<System.Windows.Controls.ComboBox>(2);
                    if (cmbBox != null)
                    {
                        m_cmbDimLastSelectedValue = cmbBox.SelectedIndex;
                    }
                    if (CustomMessageBox.Show(System.Windows.Application.Current.MainWindow,
                        StringTable.Lower_Dimension_Confirm_Text + "\n" +
                        StringTable.Config_Can_Be_Lost, StringTable.Dimension_Confirm_Caption, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
                    {
                        // The revert notification is queued on the dispatcher rather than raised
                        // inline. It therefore runs after this setter returns and lets the bound
                        // combo box read the unchanged Dimension again.
                        if (Dispatcher.CurrentDispatcher != null)
                        {
                            Dispatcher.CurrentDispatcher.BeginInvoke(new System.Threading.ThreadStart(NotifyDimensionReverted), new object[0]);
                        }
                        return;
                    }
                }
                // An unchanged value returns here, so DimensionChange is set only for a real
                // change.
                if (value == Dimension)
                {
                    return;
                }
                DimensionChange = true;
                // Without a view the change is flagged in DimensionChange but the tag is not
                // reallocated, so Dimension keeps its old value.
                if (View == null)
                {
                    return;
                }
                // The row is selected, its memento pushed and the document dirtied before
                // ReAllocTagDimension replaces the wrapped object; SetSelectedProperty then runs
                // with the new object in place.
                View.SetSelectedItem(this, false);
                View.PushTagDimensionMemento((DataWrapper<TagWrapper>)View.TagList.SelectedItem);
                View.Document.IsDirty = true;
                ReAllocTagDimension(value);
                View.SetSelectedProperty(this, true);
            }
        }

        public bool DimensionChange
        {
            get { return m_bDimensionChange; }
            set
            {
                if (m_bDimensionChange == value)
                {
                    return;
                }
                m_bDimensionChange = value;
            }
        }

        public bool Size1c
        {
            get { return m_bSize1c; }
            set
            {
                if (m_bSize1c == value)
                {
                    return;
                }
                m_bSize1c = value;
            }
        }
        public bool Size2c
        {
            get { return m_bSize2c; }
            set
            {
                if (m_bSize2c == value)
                {
                    return;
                }
                m_bSize2c = value;
            }
        }
        public bool Size3c
        {
            get { return m_bSize3c; }
            set
            {
                if (m_bSize3c == value)
                {
                    return;
                }
                m_bSize3c = value;
            }
        }

        public bool Dynamic
        {
            // True only when the wrapped object is a DynamicVector; a scalar tag or a static
            // vector reads false.
            get { return m_Vector is DynamicVector; }
            set
            {
                // Nothing happens unless the value differs and the user answers Yes. The prompt
                // text depends on the direction of the change, to dynamic or to fixed.
                if ((value == Dynamic) || (CustomMessageBox.Show(System.Windows.Application.Current.MainWindow, value ? _changeDynamicTagToDynamicConfirmText : _changeDynamicTagToFixedConfirmText, StringTable.ChangeDynamicTag_Title, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes))
                {
                    return;
                }
                if (View != null)
                {
                    View.SetSelectedItem(this, false);
                    // The dimension memento also serves for this change.
                    View.PushTagDimensionMemento((DataWrapper<TagWrapper>)View.TagList.SelectedItem);
                    View.Document.IsDirty = true;
                }
                // Both helpers reallocate only when Dimension is 1; for any other rank the wrapped
                // object is left as it is.
                if (value)
                {
                    MakeDynamicVector();
                }
                else
                {
                    MakeStaticVector();
                }
                if (View != null)
                {
                    View.SetSelectedProperty(this, true);
                }
            }
        }

        /// <summary>
        /// Gets type of the Tag including dimensions.
        /// </summary>
        public string Type
        {
            get
            {
                // The type string comes from the plain tag first, then from the tag manager, and
                // is empty when neither is set. For a vector it is the type of its sample element.
                if (m_Tag != null)
                    return ((ITypeString)m_Tag).StringType;

                return m_TagManager != null ? ((AbstractTypeString)m_TagManager).StringType : string.Empty;
            }
            set
            {
                if (value != Type)
                {
                    // The cross-reference check runs only in a document whose IsDTE is set. It
                    // tests that document's full name, built from its path and editor settings,
                    // against the requested type.
                    bool bCrossReference = false;
                    TView selectedView;
                    TDocument document;
                    Kernel.Tag.TagManager tag;

                    selectedView = View;

                    if (selectedView != null)
                    {
                        document = selectedView.Document as TDocument;

                        if (document != null && document.IsDTE)
                        {
                            bCrossReference = Kernel.Tag.TagManager.VerifyUDTCrossReference(Paths.GetDocumentFullNameFromPath(View.Document.Path, View.Document.Editor.Path, View.Document.Editor.Extention), value);
                        }
                    }

                    // On a cross-reference the message is shown and the type combo box (grid
                    // column 1) is reset to the entry matching its current text, or to -1 when
                    // TagTypes is null. Its Text is then synced to the selected item, and nothing
                    // else changes.
                    if (bCrossReference)
                    {
                        CustomMessageBox.Show(System.Windows.Application.Current.MainWindow, "You can´t have a reference to a DataType that references this DataType.");

                        System.Windows.Controls.ComboBox cmbType = this.FindColumnContentControl<System.Windows.Controls.ComboBox>(1);
                        if (cmbType != null)
                        {
                            cmbType.SelectedIndex = TagTypes != null ? TagTypes.IndexOf(cmbType.Text) : -1;
                            cmbType.Text = cmbType.SelectedItem != null ? cmbType.SelectedItem.ToString() : string.Empty;
                        }
                        if (View != null)
                        {
                            View.SetSelectedProperty(this, true);
                        }
                        return;
                    }

                    // TagFactory builds a sample of the requested type. Only a tag-manager result
                    // is checked against the budget; for any other type the cast gives null and
                    // the check is skipped.
                    tag = TagFactory.CreateTag(value) as Kernel.Tag.TagManager;
                    // This is the element budget for the new type. The one extra element is
                    // counted on top of FlatTags.Count times the product of the three sizes. For
                    // example, a type with 50 flat tags at sizes 10x20x1 gives 1 + 50*200 = 10001,
                    // which is over 10000 and is rejected, whether or not a combo box is found.
                    if (tag != null && 1 + tag.FlatTags.Count * this.Size1 * this.Size2 * this.Size3 > 10000)
                    {
                        // The message is formatted with the tag's name. The combo box is reset as
                        // in the cross-reference path, but SetSelectedProperty is not called here.
                        CustomMessageBox.Show(System.Windows.Application.Current.MainWindow, string.Format(StringTable.TagView_LimitSizeExceded, Name));

                        System.Windows.Controls.ComboBox cmbType = this.FindColumnContentControl<System.Windows.Controls.ComboBox>(1);
                        if (cmbType != null)
                        {
                            cmbType.SelectedIndex = TagTypes != null ? TagTypes.IndexOf(cmbType.Text) : -1;
                            cmbType.Text = cmbType.SelectedItem != null ? cmbType.SelectedItem.ToString() : string.Empty;
                        }
                        return;
                    }

                    if (selectedView != null)
                    {
                        // A composed memento is opened here unless cells are being pasted.
                        // ReAllocTag closes it when the view reports it is compounding and no
                        // paste runs, which groups the mementos below with any comm memento pushed
                        // during reallocation.
                        if (!selectedView.IsPastingCells)
                        {
                            selectedView.BeginComposedMemento();
                        }
                        selectedView.SetSelectedItem(this, false);

                        // For numeric tags the initial, minimum and maximum values are saved
                        // before the type changes. ReAllocTag may clamp the limits for Integer or
                        // Float, and these mementos let those values be restored together with the
                        // type.
                        if (TagObject is TagNumeric)
                        {
                            selectedView.PushTagInitialValueMemento(selectedView.TagList.SelectedIndex, (ITag)TagObject);
                            selectedView.PushTagMinValueMemento(selectedView.TagList.SelectedIndex, (TagNumeric)TagObject);
                            selectedView.PushTagMaxValueMemento(selectedView.TagList.SelectedIndex, (TagNumeric)TagObject);
                        }

                        // The type memento is pushed only when Index lies inside the grid's item
                        // list and that row is a DataWrapper of TagWrapper.
                        if (Index >= 0 && selectedView.TagList.Items.Count > Index)
                        {
                            DataWrapper<TagWrapper> row = selectedView.TagList.Items[Index] as DataWrapper<TagWrapper>;

                            if (row != null)
                            {
                                selectedView.PushTagTypeMemento(row);
                            }
                        }
                        selectedView.Document.IsDirty = true;
                    }

                    // Reallocation runs even without a view. Type is then raised explicitly, and
                    // the view is read into a local before the final selection call.
                    ReAllocTagType(value);
                    SetChanged("Type");

                    var ddd = View;

                    if (ddd != null)
                    {
                        ddd.SetSelectedProperty(this, true);
                    }
                }
            }
        }

        public int Size1
        {
            get
            {
                // Returns 1 for a scalar (no vector, or rank 0), otherwise the length of the first
                // dimension. That length can be 0, a case the dimension reallocation treats
                // specially for dynamic vectors.
                if ((m_Vector == null) || (m_Vector.Rank < 1))
                {
                    return 1;
                }
                return m_Vector.GetLength(0);
            }
            set
            {
                if (value == Size1)
                {
                    return;
                }
                // The Size1 cell is grid column 3; its text box is told to keep its old text
                // whenever the value is refused.
                PhiTextBox textBox = this.FindColumnContentControl<PhiTextBox>(3);
                // Caps the element count over all three sizes at 10000, checked before any prompt.
                // Example: with Size2 = 100 and Size3 = 1, a value of 101 gives 10100 and is
                // refused, while 100 gives 10000 and passes.
                if (value * Size2 * Size3 > 10000)
                {
                    string str;
                    // The message names "array" when Dimension is 1 and uses "matriz" otherwise;
                    // Size2 and Size3 always pass "matriz".
                    if (Dimension == 1)
                    {
                        str = "array";
                    }
                    else
                    {
                        str = "matriz";
                    }

                    CustomMessageBox.Show(System.Windows.Application.Current.MainWindow, string.Format(StringTable.ExpressionArraySizeInvalid,
                        str, "10000"),
                       StringTable.Dimension_Confirm_Caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    if (textBox != null)
                    {
                        textBox.KeepOldName = true;
                    }
                    return;
                }
                // A decrease asks whether to continue, and on No the old text is kept. After Yes,
                // or when messages are disabled, m_sMessageEnabled is set back to true for later
                // edits.
                if (value < Size1)
                {
                    if (m_sMessageEnabled && (CustomMessageBox.Show(System.Windows.Application.Current.MainWindow, StringTable.Lower_Size_Confirm_Text +
                        "\n" + StringTable.Config_Can_Be_Lost, StringTable.Dimension_Confirm_Caption, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No))
                    {
                        if (textBox != null)
                        {
                            textBox.KeepOldName = true;
                        }
                        return;
                    }
                    m_sMessageEnabled = true;
                }
                // A zero or negative size is dropped here without any change or message. Because
                // it is usually smaller than the current size, it reaches the decrease prompt
                // first.
                if (value <= 0)
                {
                    return;
                }
                // Size1c is set, then the memento, the dirty flag and the reallocation follow in
                // the same order as in the other setters.
                Size1c = true;
                if (View != null)
                {
                    View.SetSelectedItem(this, false);
                    View.PushTagSize1Memento((DataWrapper<TagWrapper>)View.TagList.SelectedItem);
                    View.Document.IsDirty = true;
                }
                ReAllocTagSize1(value);
                if (View != null)
                {
                    View.SetSelectedProperty(this, true);
                }
            }
        }

        public int Size2
        {
            get
            {
                // Returns 1 unless the vector has at least two dimensions.
                if (m_Vector != null && m_Vector.Rank >= 2)
                {
                    return m_Vector.GetLength(1);
                }
                return 1;
            }
            set
            {
                if (value == Size2)
                {
                    return;
                }
                // The Size2 cell is grid column 4. The steps match Size1: the cap, the prompt on a
                // decrease, the drop of non-positive values, then the memento and ReAllocTagSize2.
                PhiTextBox textBox = FindColumnContentControl<PhiTextBox>(4);
                if (Size1 * value * Size3 > 10000)
                {
                    CustomMessageBox.Show(System.Windows.Application.Current.MainWindow, string.Format(StringTable.ExpressionArraySizeInvalid,
                      "matriz", "10000"), StringTable.Dimension_Confirm_Caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    if (textBox != null)
                    {
                        textBox.KeepOldName = true;
                    }
                    return;
                }
                if (value < Size2)
                {
                    if (m_sMessageEnabled && (CustomMessageBox.Show(System.Windows.Application.Current.MainWindow, StringTable.Lower_Size_Confirm_Text + "\n" +
                        StringTable.Config_Can_Be_Lost, StringTable.Dimension_Confirm_Caption, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No))
                    {
                        if (textBox != null)
                        {
                            textBox.KeepOldName = true;
                        }
                        return;
                    }
                    m_sMessageEnabled = true;
                }
                if (value <= 0)
                {
                    return;
                }
                Size2c = true;
                if (View != null)
                {
                    View.SetSelectedItem(this, false);
                    View.PushTagSize2Memento((DataWrapper<TagWrapper>)View.TagList.SelectedItem);
                    View.Document.IsDirty = true;
                }
                ReAllocTagSize2(value);
                if (View != null)
                {
                    View.SetSelectedProperty(this, true);
                }
            }
        }

        public int Size3
        {
            get
            {
                if (m_Vector != null && m_Vector.Rank >= 3)
                {
                    return m_Vector.GetLength(2);
                }
                return 1;
            }
            set
            {
                if (value == Size3)
                {
                    return;
                }
                // The Size3 cell is grid column 5. The steps are the same, ending in
                // ReAllocTagSize3.
                PhiTextBox textBox = this.FindColumnContentControl<PhiTextBox>(5);
                if (Size1 * Size2 * value > 10000)
                {
                    CustomMessageBox.Show(System.Windows.Application.Current.MainWindow, string.Format(StringTable.ExpressionArraySizeInvalid,
                      "matriz", "10000"), StringTable.Dimension_Confirm_Caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    if (textBox != null)
                    {
                        textBox.KeepOldName = true;
                    }
                    return;
                }
                if (value < Size3)
                {
                    if (m_sMessageEnabled && (CustomMessageBox.Show(System.Windows.Application.Current.MainWindow, StringTable.Lower_Size_Confirm_Text + "\n" +
                        StringTable.Config_Can_Be_Lost, StringTable.Dimension_Confirm_Caption, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No))
                    {
                        if (textBox != null)
                        {
                            textBox.KeepOldName = true;
                        }
                        return;
                    }
                    m_sMessageEnabled = true;
                }
                if (value <= 0)
                {
                    return;
                }
                Size3c = true;
                if (View != null)
                {
                    View.SetSelectedItem(this, false);
                    View.PushTagSize3Memento((DataWrapper<TagWrapper>)View.TagList.SelectedItem);
                    View.Document.IsDirty = true;
                }
                ReAllocTagSize3(value);
                if (View != null)
                {
                    View.SetSelectedProperty(this, true);
                }
            }
        }

        /// <summary>
        /// Gets the tag, cloning it first when it has not been cloned yet.
        /// </summary>
        public object TagObject
        {
            get
            {
                // Reading TagObject has side effects: the first read copies the wrapped object
                // through CloneTag and notifies clone subscribers. GetRawTagObject returns the
                // field without copying.
                if (!IsCloned)
                {
                    CloneTag(m_vtObject);
                }
                return m_vtObject;
            }
        }

        public object TagWrapperObject
        {
            // After setMembers this is always the wrapper itself.
            get { return m_vtWrapObject; }
        }

        public bool IsNew
        {
            get { return _newItem; }
            set
            {
                if (_newItem == value)
                {
                    return;
                }
                _newItem = value;
            }
        }

        public System.Collections.Generic.IList<string> TagTypes
        {
            get
            {
                // Starts from TagFactory's list of types. In IsDTE documents it removes the
                // current document's own full name, matched case-insensitively and only at the
                // first match, so a data type is not offered as a member of itself. RemoveAt acts
                // on the list TagFactory returned.
                System.Collections.Generic.IList<string> result = TagFactory.TagTypes;

                if (View?.Document != null)
                {
                    if (((TDocument)View.Document).IsDTE)
                    {
                        string doc;

                        doc = Paths.GetDocumentFullNameFromPath(View.Document.Path, View.Document.Editor.Path, View.Document.Editor.Extention);

                        for (int i = 0; i < result.Count; i++)
                        {
                            if (string.Compare(result[i], doc, true) == 0)
                            {
                                result.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }

                return result;
            }
        }

        public bool IsCloned
        {
            get { return m_bIsCloned; }
            set
            {
                if (m_bIsCloned == value)
                {
                    return;
                }
                m_bIsCloned = value;
            }
        }

        public bool IsCloning
        {
            get
            {
                return isBeingCloned;
            }
            private set { isBeingCloned = value; }
        }

        public int Index
        {
            // Setting Index raises only TagNameEditableAutomationId; the other automation ids are
            // read through ItemIndex without a notification here.
            get { return _itemIndex; }
            set
            {
                _itemIndex = value;
                SetChanged("TagNameEditableAutomationId");
            }
        }

        public bool HasErrors
        {
            // True exactly while a rejected name is stored.
            get { return _errors != null; }
        }

        #endregion Public properties

        #region INotifyPropertyChanged members

        /// <summary>
        /// Standard event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Uses the same compare-and-swap add and remove as OnCloneTag, here over
            // m_propChanged.
            add
            {
                PropertyChangedEventHandler oldHandler, newHandler;
                do
                {
                    oldHandler = m_propChanged;
                    newHandler = (PropertyChangedEventHandler)System.Delegate.Combine(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref m_propChanged, newHandler, oldHandler) != oldHandler);
            }
            remove
            {
                PropertyChangedEventHandler oldHandler, newHandler;
                do
                {
                    oldHandler = m_propChanged;
                    newHandler = (PropertyChangedEventHandler)System.Delegate.Remove(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref m_propChanged, newHandler, oldHandler) != oldHandler);
            }
        }

        /// <summary>
        /// Removes an entry with the same method first, so repeated registration of one handler
        /// does not stack.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (m_propChanged != null)
            {
                UnregisterOnPropertyChanged(handler);
            }
            PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (m_propChanged != null)
            {
                Delegate[] delegates = m_propChanged.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    if (delegates[i].Method == handler.Method)
                    {
                        PropertyChanged -= handler;
                    }
                }
            }
        }

        /// <summary>
        /// Function that notifies the change in a property's value.
        /// </summary>
        /// <param name="sProp"></param>
        /// <returns></returns>
        public bool SetChanged(string sProp)
        {
            // Handlers run synchronously on the caller's thread, and with no subscribers nothing
            // happens; the result is always true.
            if (m_propChanged != null)
                m_propChanged(this, new PropertyChangedEventArgs(sProp));
            return true;
        }

        public void TryUnsubscribeEvent(PropertyChangedEventHandler handler)
        {
            if (m_propChanged != null)
            {
                // Unlike UnregisterOnPropertyChanged, this removes handler directly without
                // matching methods; a handler that is absent leaves the list unchanged.
                PropertyChanged -= handler;
            }
        }

        /// <summary>
        /// Resolves a list of name segments to the tag it names, consuming the list as it goes. The
        /// first segment names the object passed in. A tag manager drops that segment and looks up
        /// the base name of the next one, while a vector reads the index from the current segment
        /// and passes its element on with the same list.
        /// </summary>
        public Kernel.Tag.ITypeString GetTagFromTagObject(object oTagObject, List<string> tagName)
        {
            string strName;
            int[] nDimension;
            string[] strIndex;

            // Every lookup also re-enables the confirmation prompts.
            m_sMessageEnabled = true;

            if (oTagObject is ITag)
            {
                return oTagObject as ITypeString;
            }
            else if (oTagObject is Kernel.Tag.TagManager)
            {
                // Example: for segments ["Pump", "Valves[2]", "Open"] on a tag manager, "Pump" is
                // removed and "Valves" looked up. The vector reads [2], and its element, if a tag
                // manager, removes "Valves[2]" and looks up "Open", which is returned as an ITag.
                // The caller's list loses each segment used.
                tagName.RemoveAt(0);
                if (tagName.Count > 0)
                {
                    strName = tagName[0].Substring(0, tagName[0].Contains('[') ? tagName[0].IndexOf('[') : tagName[0].Length);

                    return GetTagFromTagObject(((Kernel.Tag.TagManager)oTagObject).Get(strName), tagName);
                }
                return oTagObject as ITypeString;
            }
            else
            {
                // The text between the first '[' and the first ']' is split on commas; a segment
                // with no '[' yields no indices, and all three default to 0. For "M[1, 2]" the
                // parts "1" and " 2" are trimmed and parsed in base 10, giving {1, 2, 0}.
                // Non-numeric text makes Convert.ToInt32 throw FormatException.
                strIndex = tagName[0].IndexOf('[') < 0 ? new string[0] : tagName[0].Substring(tagName[0].IndexOf('[') + 1, tagName[0].IndexOf(']') - tagName[0].IndexOf('[') - 1).Split(',');

                nDimension = new int[3] {
                    strIndex.Length!= 0 ? Convert.ToInt32(strIndex[0].Trim(),10) : 0,
                    strIndex.Length > 1 ? Convert.ToInt32(strIndex[1].Trim(),10) : 0,
                    strIndex.Length > 2 ? Convert.ToInt32(strIndex[2].Trim(),10) : 0};

                // A DynamicVector is indexed through its one-dimensional form, using the first
                // index only.
                if (oTagObject is DynamicVector)
                {
                    return GetTagFromTagObject(((Vector1Dim)oTagObject)[nDimension[0]], tagName);
                }
                else if (oTagObject is Vector1Dim)
                {
                    return GetTagFromTagObject(((Vector1Dim)oTagObject)[nDimension[0]], tagName);
                }
                else if (oTagObject is Vector2Dim)
                {
                    return GetTagFromTagObject(((Vector2Dim)oTagObject)[nDimension[0], nDimension[1]], tagName);
                }
                else if (oTagObject is Vector3Dim)
                {
                    return GetTagFromTagObject(((Vector3Dim)oTagObject)[nDimension[0], nDimension[1], nDimension[2]], tagName);
                }
            }
            // Reached only for an object of none of the handled kinds, including null. Since ITag
            // was handled first, the result here is null.
            return oTagObject as ITag;
        }

        public bool UpdateTagWrapperObject(Dictionary<string, string> dChangedTypes, Dictionary<string, string> changedTags = null)
        {
            // Backslashes in the type become slashes before the lookup, so "Types\Pump" matches a
            // key "Types/Pump". Only wrappers whose type is a key in dChangedTypes are rebuilt,
            // and the method returns true either way.
            if (dChangedTypes.Keys.Contains(Type.Replace("\\", "/")))
            {
                object newTag = null;
                if (changedTags != null)
                {
                    // Reading TagObject here can copy the object first. The reallocator then
                    // builds the replacement from that object, the mapped value and, when given,
                    // the changedTags map.
                    newTag = Reallocator.reallocDataTypeObject(TagObject, dChangedTypes[Type.Replace("\\", "/")], changedTags);
                }
                else
                {
                    newTag = Reallocator.reallocDataTypeObject(TagObject, dChangedTypes[Type.Replace("\\", "/")], null);
                }

                // IsCloned is set before setMembers so that the rebuilt object is not copied again
                // on the next TagObject read.
                if (newTag != null)
                {
                    IsCloned = true;
                    setMembers(newTag);
                }
            }

            return true;
        }


        #region IDataErrorInfo Members

        /// <summary>
        /// Not implemented at this time.
        /// </summary>
        public string Error
        {
            // Always null; errors are reported per column through the indexer below.
            get { return null; }
        }

        /// <summary>
        /// Returns the appropriate error string 
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {
                string result = null;

                // Only the "Name" column can report an error, and only while a rejected name is
                // pending. If loading the localized text throws, the exception's own message is
                // returned instead.
                switch (columnName)
                {
                    case "Name":
                        if (HasErrors)
                        {
                            try
                            {
                                result = StringTable.ListTagItem_Error;
                            }
                            catch (Exception exc)
                            {
                                result = exc.Message;
                            }
                        }
                        break;
                }

                return result;
            }
        }

        #endregion // IDataErrorInfo Members

        /// <summary>
        /// Uses the same compare-and-swap add and remove as the other events, over _getItemIndex.
        /// </summary>
        public event GetItemIndexHandler GetItemIndex
        {
            add
            {
                GetItemIndexHandler handler, newHandler;
                do
                {
                    handler = _getItemIndex;
                    newHandler = (GetItemIndexHandler)System.Delegate.Combine(handler, value);
                } while (System.Threading.Interlocked.CompareExchange(ref _getItemIndex, newHandler, handler) != handler);
            }
            remove
            {
                GetItemIndexHandler prevHandler;
                GetItemIndexHandler newValue;

                do
                {
                    prevHandler = _getItemIndex;
                    newValue = (GetItemIndexHandler)System.Delegate.Remove(prevHandler, value);

                } while (System.Threading.Interlocked.CompareExchange(ref _getItemIndex, newValue, prevHandler) != prevHandler);
            }
        }

        public void RegisterGetItemIndex(GetItemIndexHandler handler)
        {
            if (_getItemIndex != null)
            {
                UnregisterGetItemIndex(handler);
            }
            GetItemIndex += handler;
        }

        /// <summary>
        /// Unlike the other two unregister methods, this removes the matching entry itself, so
        /// every entry with the handler's method is dropped whatever its target.
        /// </summary>
        public void UnregisterGetItemIndex(GetItemIndexHandler handler)
        {
            if (_getItemIndex != null)
            {
                Delegate[] list = _getItemIndex.GetInvocationList();
                for (int i = 0; i < list.Length; i++)
                {
                    GetItemIndexHandler getItemIndex = (GetItemIndexHandler)list[i];
                    if (getItemIndex.Method.Equals(handler.Method))
                    {
                        GetItemIndex -= getItemIndex;
                    }
                }
            }
        }

        public int ItemIndex
        {
            get
            {
                int index;
                index = _itemIndex;
                // When a callback is registered its result wins. If several are registered, the
                // value from the last one invoked is used, as with any multicast delegate that
                // returns a value.
                if (_getItemIndex != null)
                {
                    index = _getItemIndex(this);
                }
                return index;
            }
        }

        public string TagNameEditableAutomationId
        {
            get
            {
                int index;
                index = ItemIndex;
                // Example: an ItemIndex of 4 gives "4TagNameEditable", and an unplaced wrapper at
                // -1 gives "-1TagNameEditable". The other automation ids follow the same
                // number-then-suffix pattern.
                return string.Concat(index.ToString(), "TagNameEditable");
            }
        }

        public string CmbTypeAutomationId
        {
            get
            {
                int index;
                index = ItemIndex;
                return string.Concat(index.ToString(), "CmbType");
            }
        }

        public string CmbDimAutomationId
        {
            get
            {
                int index;
                index = ItemIndex;
                return string.Concat(index.ToString(), "CmbDim");
            }
        }

        public string TxtSize1AutomationId
        {
            get
            {
                int index;
                index = ItemIndex;
                return string.Concat(index.ToString(), "TxtSize1");
            }
        }
        
        public string TxtSize2AutomationId
        {
            get
            {
                int index;
                index = ItemIndex;
                return string.Concat(index.ToString(), "TxtSize2");
            }
        }

        public string TxtSize3AutomationId
        {
            get
            {
                int index;
                index = ItemIndex;
                return string.Concat(index.ToString(), "TxtSize3");
            }
        }

        public string ChkDynamicAutomationId
        {
            get
            {
                int index;
                index = ItemIndex;
                return string.Concat(index.ToString(), "ChkDynamic");
            }
        }
        #endregion INotifyPropertyChanged members

        #region Private methods

        private T FindColumnContentControl<T>(int column) where T : System.Windows.Media.Visual
        {
            // Without a view there is no cell, so null is returned. The cell is switched into edit
            // mode so its template, and with it the wanted control, exists to be found.
            if (View == null)
            {
                return null;
            }
            // The row is Index and the column is the grid column. Callers use 1 for the type combo
            // box, 2 for the dimension combo box, and 3 to 5 for the size text boxes.
            System.Windows.Controls.DataGridCell cell = Editors.Controls.DataGridHelper.GetCell((System.Windows.Controls.DataGrid)View.TagList.dgTags, Index, column);
            if (cell != null)
            {
                cell.IsEditing = true;
                ContentPresenter cp = cell.Content as ContentPresenter;
                if (cp != null)
                {
                    // ApplyTemplate and UpdateLayout build the cell's visual tree right away so
                    // that the search can find the control; the cell is left in edit mode
                    // afterwards.
                    cp.ApplyTemplate();
                    cp.UpdateLayout();
                    return WPFHelpers.DataGridHelper.GetVisualChild<T>(cp);
                }
            }
            return null;
        }

        /// <summary>
        /// Raised with IsCloning set, the same flag CloneTag holds during a copy, so the Dimension
        /// notification after a refused decrease carries that flag.
        /// </summary>
        private void NotifyDimensionReverted()
        {
            IsCloning = true;
            SetChanged("Dimension");
            IsCloning = false;
        }

        /// <summary>
        /// Applies a name without the Name setter's memento, dirty flag, cloning or original-name
        /// handling. It returns silently unless there is a view and the name passes both syntax
        /// checks and IsNameIncluded against fOriginalName; then it clears the pending error and
        /// writes the name.
        /// </summary>
        public void CheckInvalidTagName(string newName)
        {
            if (!Kernel.Tag.TagManager.IsValidTagName(newName, false) || !ValidTagSintax.IsMatch(newName))
            {
                return;
            }
            if ((View == null) || !View.IsNameIncluded(fOriginalName, newName))
            {
                return;
            }
            _errors = null;

            ITypeString objCurrent = m_Vector != null ? (ITypeString)m_Vector : (m_Tag != null ? (ITypeString)m_Tag : m_TagManager);
            if (objCurrent != null)
            {
                objCurrent.SetName(objCurrent.GetParent(), newName);
            }
            SetChanged("Error");
            SetChanged("HasErrors");
            SetChanged("Name");
        }

        /// <summary>
        /// Clones a tag and notifies the clone subscribers.
        /// </summary>
        /// <param name="anObject"></param>
        protected void CloneTag(object anObject)
        {
            // Objects that are not ICloneable are left alone and IsCloned stays false, so every
            // later TagObject read tries again.
            if (anObject is System.ICloneable)
            {
                IsCloning = true;
                object prevValue = anObject;
                object clone = ((ICloneable)anObject).Clone();

                // If Clone returns null, the wrapper keeps the original and IsCloned stays false,
                // yet subscribers are still told. Either way they receive the original object, not
                // the copy.
                if (clone != null)
                {
                    IsCloned = true;
                    setMembers(clone);
                }

                if (m_onCloneTag != null)
                {
                    // Handlers run synchronously before IsCloning drops back to false, so they see
                    // it set.
                    m_onCloneTag(this, prevValue);
                }
                IsCloning = false;
            }
        }

        #endregion Private methods

        #region Properties

        /// <summary>
        /// Set object members.
        /// </summary>
        /// <param name="tag"></param>
        protected void setMembers(object tag)
        {
            object o;

            // All three references are cleared first so that a previous classification never
            // survives a change of kind.
            this.m_vtObject = tag;
            this.m_Vector = null;
            this.m_Tag = null;
            this.m_TagManager = null;

            if (tag is AbstractVector)
            {
                this.m_Vector = (AbstractVector)tag;
                // A vector is classified by its sample element. A vector of plain tags sets m_Tag,
                // and a vector of tag managers sets m_TagManager, alongside m_Vector.
                o = this.m_Vector != null ? this.m_Vector.getSample() : null;
            }
            else
            {
                o = tag;
            }

            if (o is Kernel.Tag.ITag)
            {
                this.m_Tag = (Kernel.Tag.ITag)o;
            }
            else if (o is Kernel.Tag.TagManager)
            {
                this.m_TagManager = (Kernel.Tag.TagManager)o;
            }

            // The wrapper is its own wrap object and listens to its own PropertyChanged, turning a
            // "Tag" notification into "TagObject"; the handler is added on each call.
            this.m_vtWrapObject = this;

            if (m_vtWrapObject != null)
            {
                INotifyPropertyChanged iWrap;
                iWrap = m_vtWrapObject as INotifyPropertyChanged;
                if (iWrap != null)
                {
                    iWrap.PropertyChanged += m_eChanged;
                }
            }

            // Every property the row displays is raised after a new object is set, so the grid
            // rereads all columns.
            SetChanged("Dimension");
            SetChanged("Name");
            SetChanged("Size1");
            SetChanged("Size2");
            SetChanged("Size3");
            SetChanged("Type");
            SetChanged("Dynamic");
            SetChanged("TagWrapperObject");
        }

        private void m_eChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Tag")
            {
                SetChanged("TagObject");
            }
        }

        /// <summary>
        /// Change the tag dimensions.
        /// </summary>
        /// <param name="nDimension"></param>
        protected void ReAllocTagDimension(int nDimension)
        {
            // A dynamic vector of length 0 is given size 1 in the first dimension. Example: an
            // empty dynamic vector moved to 2 dimensions is reallocated as 1 x Size2, and Size2
            // reads 1 for a one-dimensional vector, so the result is 1 x 1.
            ReAllocTag(nDimension, this.Type, (this.Dynamic && this.Size1 == 0) ? 1 : this.Size1, this.Size2, this.Size3);
        }

        /// <summary>
        /// Change the tag type.
        /// </summary>
        /// <param name="sType"></param>
        protected void ReAllocTagType(string sType)
        {
            // Each ReAllocTag wrapper passes the current values for all other parameters, so only
            // the named one changes.
            this.ReAllocTag(this.Dimension, sType, this.Size1, this.Size2, this.Size3);
        }

        /// <summary>
        /// Change the tag size1.
        /// </summary>
        /// <param name="nSize1"></param>
        protected void ReAllocTagSize1(int nSize1)
        {
            ReAllocTag(Dimension, Type, nSize1, Size2, Size3);
        }

        /// <summary>
        /// Change the tag size2.
        /// </summary>
        /// <param name="nSize2"></param>
        protected void ReAllocTagSize2(int nSize2)
        {
            this.ReAllocTag(this.Dimension, this.Type, this.Size1, nSize2, this.Size3);
        }

        /// <summary>
        /// Change the tag size3.
        /// </summary>
        /// <param name="nSize3"></param>
        protected void ReAllocTagSize3(int nSize3)
        {
            ReAllocTag(this.Dimension, this.Type, this.Size1, this.Size2, nSize3);
        }

        /// <summary>
        /// General reallocation algorithm maaaan.
        /// </summary>
        /// <param name="nDimension"></param>
        /// <param name="sType"></param>
        /// <param name="nSize1"></param>
        /// <param name="nSize2"></param>
        /// <param name="nSize3"></param>
        protected void ReAllocTag(int nDimension, string sType, int nSize1, int nSize2, int nSize3)
        {
            object oVect;

                // Chooses the allocator overload by rank. 0 keeps a scalar of the new type; 1 uses
                // the dynamic overload when the current object is dynamic and the sized one
                // otherwise; 2 and 3 pass the sizes. Any other rank yields null and the wrapped
                // object is kept.
                switch (nDimension)
                {
                    case 0:
                        oVect = m_allocator.realloc(this.TagObject, sType);
                        break;
                    case 1:
                        if (this.Dynamic)
                        {
                            // Dynamic reads the current object, so a dynamic vector stays dynamic
                            // through a type or size change. Each branch reads TagObject, which
                            // copies the source first if needed.
                            oVect = m_allocator.realloc(this.TagObject, sType, this.Dynamic);
                        }
                        else
                        {
                            oVect = m_allocator.realloc(this.TagObject, sType, nSize1);
                        }
                        break;
                    case 2:
                        oVect = m_allocator.realloc(this.TagObject, sType, nSize1, nSize2);
                        break;
                    case 3:
                        oVect = m_allocator.realloc(this.TagObject, sType, nSize1, nSize2, nSize3);
                        break;
                    default:
                        oVect = null;
                        break;
                }

            // For Integer the numeric limits are clamped to the Int32 range, either on the scalar
            // or on each element of a vector result; Float does the same with the float range.
            if (sType == "Integer")
            {
                if (oVect is Kernel.Tag.ITagNumeric)
                {
                    LimitToInteger((Kernel.Tag.ITagNumeric)oVect);
                }
                else if (oVect is AbstractVector)
                {
                    ((AbstractVector)oVect).Reset();
                    // Reset moves the enumerator before the first element so that every element is
                    // visited.
                    while (((AbstractVector)oVect).MoveNext())
                    {
                        Kernel.Tag.ITag oVectrice;
                        oVectrice = ((AbstractVector)oVect).Current as Kernel.Tag.ITag;

                        if (oVectrice is Kernel.Tag.ITagNumeric)
                        {
                            LimitToInteger((Kernel.Tag.ITagNumeric)oVectrice);
                        }
                    }
                }
            }
            else if (sType == "Float")
            {
                if (oVect is Kernel.Tag.ITagNumeric)
                {
                    LimitToFloat((Kernel.Tag.ITagNumeric)oVect);
                }
                else if (oVect is AbstractVector)
                {
                    ((AbstractVector)oVect).Reset();
                    while (((AbstractVector)oVect).MoveNext())
                    {
                        Kernel.Tag.ITag oVectrice;
                        oVectrice = ((AbstractVector)oVect).Current as Kernel.Tag.ITag;

                        if (oVectrice is Kernel.Tag.ITagNumeric)
                        {
                            LimitToFloat((Kernel.Tag.ITagNumeric)oVectrice);
                        }
                    }
                }
            }
            else if (oVect is Kernel.Tag.ITag && ((Kernel.Tag.ITag)oVect).CommUri.Server == ServerType.Exceldde.ToString())
            {
                // A non-numeric tag linked to the Exceldde server gets its communication address
                // cleared. The old one is saved as a comm memento when a view exists, then
                // replaced by the Uri of an empty CommURI, which is disposed afterwards.
                if (View != null)
                {
                    View.PushTagCommMemento(oVect as Kernel.Tag.ITag, View.TagList.SelectedIndex);
                }
                ICommURI commUri = new CommURI("");
                ((Kernel.Tag.ITag)oVect).Comm.Value = commUri.Uri;
                ((IDisposable)commUri).Dispose();
            }

            // Closes the composed memento opened by the Type setter; it is left open while cells
            // are being pasted.
            if (View != null && View.IsCompoundindDo)
            {
                if (!View.IsPastingCells)
                {
                    View.EndComposedMemento();
                }
            }
            // A null result leaves the wrapper unchanged; the type checks above all skip a null.
            if (oVect == null)
            {
                return;
            }
            // IsCloned is set so that the new object is not copied again on the next TagObject
            // read.
            IsCloned = true;
            setMembers(oVect);
        }

        private static void LimitToInteger(Kernel.Tag.ITagNumeric numeric)
        {
            // Example: a maximum of 1e10 becomes 2147483647 and a minimum of -1e10 becomes
            // -2147483648, while values inside the range are kept.
            if (numeric.MaxValue.ValueReal > Int32.MaxValue)
            {
                numeric.MaxValue.Value = Int32.MaxValue;
            }
            if (numeric.MinValue.ValueReal < Int32.MinValue)
            {
                numeric.MinValue.Value = Int32.MinValue;
            }
        }

        private static void LimitToFloat(Kernel.Tag.ITagNumeric numeric)
        {
            // A limit beyond the float range becomes infinite when cast and so compares greater
            // than float.MaxValue. A limit equal to an Int32 extreme, as left by LimitToInteger,
            // is also widened, so after a switch from Integer a maximum of 2147483647 becomes
            // float.MaxValue.
            if ((float)numeric.MaxValue.ValueReal > float.MaxValue || numeric.MaxValue.ValueReal == Int32.MaxValue)
            {
                numeric.MaxValue.Value = float.MaxValue;
            }
            if ((float)numeric.MinValue.ValueReal < float.MinValue || numeric.MinValue.ValueReal == Int32.MinValue)
            {
                numeric.MinValue.Value = float.MinValue;
            }
        }

        /// <summary>
        /// Converts static types to dynamic ones and vice versa.
        /// </summary>
        protected void MakeDynamicVector()
        {
            this.ChangeStaticToDynamic(true);
        }

        protected void MakeStaticVector()
        {
            this.ChangeStaticToDynamic(false);
        }

        protected void ChangeStaticToDynamic(bool bDynamic)
        {
            // Only one-dimensional vectors change kind. The allocator rebuilds the current object
            // with the bool overload, and a null result leaves everything as it was.
            if (this.Dimension == 1)
            {
                var oVect = m_allocator.realloc(this.TagObject, this.Type, bDynamic);

                if (oVect == null)
                {
                    return;
                }
                IsCloned = true;
                this.setMembers(oVect);
            }
        }

        /// <summary>
        /// Returns the stored object without the copy that TagObject makes on first read.
        /// </summary>
        internal object GetRawTagObject()
        {
            return this.m_vtObject;
        }

        public void SetSelectedItem()
        {
            DataWrapper<TagWrapper> row;
            // The selection is set by index, and the view scrolls to a DataWrapper built for that
            // same index.
            row = new WPFHelpers.DataVirtualization.DataWrapper<TagWrapper>(_itemIndex);
            if (this.View != null)
            {
                this.View.TagList.SelectedIndex = _itemIndex;
                this.View.TagList.ScrollIntoView(row);
            }
        }

        public static TagItemAllocator Allocator
        {
            get { return TagWrapper.m_allocator; }
        }

        internal TView View
        {
            get { return _lview; }
        }

        #endregion Properties

        public TagWrapper(TView view, object tag)
        {
            // Both texts are built before the argument check; a null view or tag then throws
            // ArgumentException with no message.
            this._changeDynamicTagToFixedConfirmText = string.Concat(StringTable.ChangeDynamicTag_toFixed_ConfirmText, "\n", StringTable.Config_Can_Be_Lost);
            this._changeDynamicTagToDynamicConfirmText = string.Concat(StringTable.ChangeDynamicTag_toDynamic_ConfirmText, "\n", StringTable.Config_Can_Be_Lost);
            if (view == null || tag == null)
            {
                throw new System.ArgumentException();
            }
            this._lview = view;
            // Index starts at -1, meaning no row yet, and setMembers classifies the tag and raises
            // all row notifications.
            this.Index = -1;
            this.setMembers(tag);
        }

        /// <summary>
        /// With no view, View stays null. Every setter then skips mementos, the dirty flag and cell
        /// lookups, and a Dimension change is flagged but not applied.
        /// </summary>
        public TagWrapper(object tag)
        {
            this._changeDynamicTagToFixedConfirmText = string.Concat(StringTable.ChangeDynamicTag_toFixed_ConfirmText, "\n", StringTable.Config_Can_Be_Lost);
            this._changeDynamicTagToDynamicConfirmText = string.Concat(StringTable.ChangeDynamicTag_toDynamic_ConfirmText, "\n", StringTable.Config_Can_Be_Lost);
            if (tag == null)
            {
                throw new System.ArgumentException();
            }
            this.Index = -1;
            this.setMembers(tag);
        }

        public TagWrapper(
            TView view,
            object tag,
            bool bCloned) 
            : this(view, tag)
        {
            // Set after setMembers; passing true makes the wrapper use the given object directly,
            // with no copy on the first TagObject read or rename.
            this.IsCloned = bCloned;
        }
    }
}
