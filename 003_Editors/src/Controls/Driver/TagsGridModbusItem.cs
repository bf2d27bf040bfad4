/*
 * Holds one Modbus tag row for an editing grid. The constructor parses a communication URI into
 * item, address, IO index, type index and length, and the properties let the grid edit those
 * values. DisplayAddress and DisplayLength take whatever the user enters and validate it, and they
 * copy it into Address or Length only when it is valid; the error text is served through
 * IDataErrorInfo. The Tag, Address, IOIndex, TypeIndex and Length setters raise PropertyChanging
 * before a change unless _inUndoRedo is set, and PropertyChanged after it. hasChangeConfig
 * compares the stored values against a tag's own URI.
 */
using System.Windows.Controls;
using Kernel;
using Kernel.Helpers.Drivers;
using Kernel.Logic;
using Kernel.Tag;
using WPFHelpers.Validation;
using Kernel.Alarm;
using Kernel.Helpers;
using System.ComponentModel;
using System;

namespace Editors.Controls.Driver
{
    public class TagsGridModbusItem : IDriverItem, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IDisposable, IDataErrorInfo
    {
        #region Fields

        private string _tag = "";
        private string _oldTag;
        private string _item;
        private string _address;
        private int _ioIndex;
        private int _typeIndex;
        private int _length;
        /// <summary>
        /// Error text for DisplayLength; an empty string means the current DisplayLength passed
        /// validation.
        /// </summary>
        private string _vDisplayLength = "";
        /// <summary>
        /// Error text for DisplayAddress; an empty string means the current DisplayAddress passed
        /// validation.
        /// </summary>
        private string _mDataError = "";
        private int _displayLength;
        /// <summary>
        /// Can hold text that failed validation, so it may differ from _address, which keeps the
        /// last valid value.
        /// </summary>
        private string _displayAddress;
        private bool _mIsDisposed;

        #endregion Fields

        #region Constructors

        public TagsGridModbusItem()
        {
        }

        public TagsGridModbusItem(string commURI, string tagName)
        {
            // The display fields start equal to the parsed values and both error strings start
            // empty, so a freshly loaded row shows no error.
            IDriverModbusURI _curi = new DriverModbusURI(commURI);
            _tag = tagName;
            _item = _curi.Item;
            _typeIndex = _curi.TypeIndex;
            _ioIndex = _curi.IOIndex;
            _displayAddress = _address = _curi.Address;
            _length = _curi.Length;
            _displayLength = _curi.Length;
        }
        #endregion Constructors

        public string Tag
        {
            get { return _tag; }
            set
            {
                if (_tag != value)
                {
                    // While _inUndoRedo is set, no PropertyChanging is raised and OldTag is not
                    // captured; PropertyChanged still fires.
                    if (!_inUndoRedo)
                    {
                        SetChanging("Tag");
                        // OldTag is captured only on the first rename. Renaming A to B and then to
                        // C leaves OldTag as A until something clears it.
                        if (string.IsNullOrEmpty(_oldTag))
                            OldTag = _tag;
                    }
                    _tag = value;
                    SetChanged("Tag");
                }
            }
        }

        /// <summary>
        /// Armazena o nome antigo da TAG para permitir renomear todas as TAGS contidas no projeto
        /// </summary>
        public string OldTag { 
            get {return _oldTag; }
            // Raises no events, so listeners are not told when OldTag changes.
            set { if(_oldTag != value) _oldTag = value; }
        }

        public string Item 
        {
            get { return _item; }
            set { if (_item != value) { _item = value; SetChanged("Item"); } }
        }

        public string DisplayAddress
        {
            get { return _displayAddress; }
            set
            {
                if (_displayAddress != value)
                {
                    DriverModbusAddressValidationRules ipBitValidate = new DriverModbusAddressValidationRules();

                    // AcceptBit is turned on only for the combination IOIndex 3 and TypeIndex 0.
                    // Every other combination validates with the rule's default.
                    if (IOIndex == 3 && TypeIndex == 0)
                        ipBitValidate.AcceptBit = true;

                    ValidationResult result = ipBitValidate.Validate(value, System.Threading.Thread.CurrentThread.CurrentCulture);

                    // The text is stored even when it fails validation, so the grid keeps showing
                    // what was typed next to the error. Address keeps its last valid value.
                    _displayAddress = value;

                    if (result.IsValid)
                    {
                        _mDataError = "";
                        // The Address setter calls back into DisplayAddress. Because
                        // _displayAddress already equals value here, that callback returns at its
                        // equality check and does not recurse.
                        if (Address != value)
                            Address = value;
                    }
                    else
                    {
                        _mDataError = result.ErrorContent.ToString();
                    }
                    SetChanged("DisplayAddress");
                }
            }
        }

        public string Address
        {
            get { return _address; }
            set {
                if (_address != value)
                {
                    if (!_inUndoRedo)
                        SetChanging("Address");
                    _address = value;
                    // When Address is set from code, this re-runs validation through
                    // DisplayAddress. DisplayAddress then sees that Address already equals value
                    // and stops.
                    if (DisplayAddress != value)
                        DisplayAddress = value;
                    SetChanged("Address");
                }
                // Runs even when the value is unchanged. Assigning the current address therefore
                // clears any pending DisplayAddress error, even though _displayAddress may still
                // hold the rejected text.
                _mDataError = "";
            }
        }

        public int IOIndex
        {
            get { return _ioIndex; }
            set {
                if (_ioIndex == value)
                {
                    return;
                }

                if (!_inUndoRedo)
                    SetChanging("IOIndex");

                _ioIndex = value;

                // Nulling the field makes the next assignment differ from it, which forces the
                // DisplayAddress setter to revalidate the address under the rules for the new
                // IOIndex.
                _displayAddress = null;
                DisplayAddress = Address;

                if (IOIndex == 0 || IOIndex == 1)
                {
                    // For IOIndex 0 or 1, an address such as "100.3" is shown as "100". If that
                    // text validates, Address becomes "100" as well.
                    if (Address.Contains("."))
                        DisplayAddress = Address.Split(new[] { '.' })[0];

                    // This writes the fields directly, so no PropertyChanging is raised for
                    // TypeIndex or Length: the undo step of the IOIndex change holds the whole row.
                    // DisplayLength is reset with Length, so the two match.
                    if (_typeIndex != 0)
                    {
                        _typeIndex = 0;
                        _length = 1;
                        _displayLength = 1;
                        _vDisplayLength = "";
                        SetChanged("TypeIndex");
                        SetChanged("DisplayLength");
                    }
                }

                // TypeIsEnabled is computed from IOIndex, so it is announced on every IOIndex
                // change.
                SetChanged("TypeIsEnabled");
                SetChanged("IOIndex");
            }
        }

        public int TypeIndex
        {
            get { return _typeIndex; }
            set
            {
                if (_typeIndex == value)
                {
                    return;
                }

                if (!_inUndoRedo)
                    SetChanging("TypeIndex");

                _typeIndex = value;

                SetChanged("TypeIndex");
            }
        }

        /// <summary>
        /// Returns false for IOIndex 0 and 1, which are the same cases in which the IOIndex setter
        /// forces TypeIndex back to 0.
        /// </summary>
        public bool TypeIsEnabled {
            get
            {
                if (IOIndex == 0)
                    return false;
                else if (IOIndex == 1)
                    return false;
                else
                    return true;
            }
        }

        public int Length
        {
            get { return _length; }
            set
            {
                if (_length != value)
                {
                    if (!_inUndoRedo)
                        SetChanging("Length");
                    _length = value;
                    if (DisplayLength != value)
                        DisplayLength = value;
                    SetChanged("Length");
                }
                // Clears the length error even when the value is unchanged, as the Address setter
                // does for its own error.
                _vDisplayLength = "";
            }
        }

        public int DisplayLength
        {
            get { return _displayLength; }
            set
            {
                if (_displayLength == value)
                    return;

                // With Min = 1, entering 0 stores 0 in _displayLength and sets the error text,
                // while Length keeps its last valid value, for example 4.
                ValidationRule displayLength = new IntegerValidationRules() {Min = 1 };

                ValidationResult result = displayLength.Validate(value, System.Threading.Thread.CurrentThread.CurrentCulture);

                _displayLength = value;

                if (result.IsValid)
                {
                    _vDisplayLength = "";
                    if (Length != value)
                    {
                        Length = value;
                    }
                }
                else
                {
                    _vDisplayLength = result.ErrorContent.ToString();
                }
                SetChanged("DisplayLength");
            }
        }

        #region Canfigure algorithm

        /// <summary>
        /// Determines whether has change config the specified tag.
        /// </summary>
        /// <returns><c>true</c> if has change config the specified tag; otherwise, <c>false</c>.</returns>
        /// <param name="tag">Tag.</param>
        public bool hasChangeConfig(ITag tag)
        {
            // Parses the tag's Comm string with the same URI class the constructor uses. It
            // returns true at the first field that differs, checking address, length, type and IO
            // in that order. Item and Tag are not compared.
            IDriverModbusURI thisUri = new DriverModbusURI(tag.Comm.ValueString);
            Object tempValue;

            tempValue = thisUri.Address;
            if (!tempValue.Equals(this.Address))
                return true;

            // The int is boxed into tempValue, and boxed int Equals compares by value against the
            // int argument, so 4 against 4 counts as equal.
            tempValue = thisUri.Length;
            if (!tempValue.Equals(this.Length))
                return true;

            tempValue = thisUri.TypeIndex;
            if (!tempValue.Equals(this.TypeIndex))
                return true;

            tempValue = thisUri.IOIndex;
            if (!tempValue.Equals(this.IOIndex))
                return true;

            return false;
        }
        #endregion Configure algorithm

        public object Clone()
        {
            // The copy goes through the setters, so DisplayAddress and DisplayLength follow from
            // Address and Length. TypeIndex is assigned after IOIndex, so the copied type replaces
            // any reset the IOIndex setter made. The Tag setter sets OldTag on the copy to the
            // empty default, and the final OldTag assignment then overwrites it.
            return new TagsGridModbusItem
            {
                Tag = Tag,
                Address = Address,
                IOIndex = IOIndex,
                TypeIndex = TypeIndex,
                Length = Length,
                Item = Item,
                OldTag=OldTag
            };
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_mIsDisposed)
                return;

            // The flag is set before the disposing check, so any second call returns at once. Only
            // string references are dropped; event subscribers stay attached.
            _mIsDisposed = true;
            if (!disposing)
                return;

            _address = null;
            _mDataError = null;
            _vDisplayLength = null;
            _item = null;
            _oldTag = null;
            _tag = null;
        }

        #region IEditableObject members
        /// <summary>
        /// field: puts NonSerialized on the compiler-generated backing field, so subscribers are
        /// left out when the object is serialized.
        /// </summary>
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void SetChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // While LogicalCompiler.ValidatingApplication is true, no handler is attached at all.
            if (LogicalCompiler.ValidatingApplication)
                return;
            // Any existing delegate with the same method is removed first, so registering the same
            // handler twice leaves a single subscription.
            if(PropertyChanged != null)
                UnregisterOnPropertyChanged(handler);
            PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged != null)
            {
                Delegate[] delegates = PropertyChanged.GetInvocationList();

                for (int i = 0; i < delegates.Length; i++)
                {
                    Delegate d = delegates[i];
                    // Matches on Method only, not on Target. A delegate that runs the same method
                    // on a different instance is removed too.
                    if (d.Method == handler.Method)
                    {
                        PropertyChanged -= (System.ComponentModel.PropertyChangedEventHandler)d;
                        continue;
                    }
                }
            }
        }

        [field: NonSerialized()]
        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// The setters test this field directly. Writing InUndoRedo or this field has the same
        /// effect.
        /// </summary>
        public bool _inUndoRedo;
        public bool InUndoRedo
        {
            get { return _inUndoRedo; }
            set
            {
                if (_inUndoRedo == value)
                    return;
                _inUndoRedo = value;
            }
        }

        protected void SetChanging(string prop)
        {
            // Does nothing when there are no subscribers, for example on a freshly constructed
            // copy from Clone.
            if (PropertyChanging == null)
                return;
            PropertyChanging(this, new PropertyChangingEventArgs(prop));
        }

        /// <summary>
        /// Registers the on property changing.
        /// </summary>
        /// <param name="handler">Handler.</param>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;
            if (PropertyChanging != null)
                UnregisterOnPropertyChanging(handler);
            PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging != null)
            {
                Delegate[] delegates = PropertyChanging.GetInvocationList();

                for (int i = 0; i < delegates.Length; i++)
                {
                    Delegate d = delegates[i];

                    if (d.Method == handler.Method)
                    {
                        PropertyChanging -= (System.ComponentModel.PropertyChangingEventHandler)d;
                        continue;
                    }
                }
            }
        }
        #endregion IEditableObject members

        #region IDataErrorInfo members

        public string Error
        {
            // There is no row-level error; errors are reported per column through the indexer
            // below.
            get { return null; }
        }

        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                // Only DisplayAddress and DisplayLength carry errors; every other column returns
                // "", which means valid. After Dispose, both error fields are null, so these two
                // columns return null.
                if (columnName == "DisplayAddress")
                    return _mDataError;
                else if (columnName == "DisplayLength")
                    return _vDisplayLength;
                else
                    return ("");
            }
        }
        #endregion IDataErrorInfo members
    }
}
