/*
 * Holds one member of a driver data structure (name, type strings, array size, element length and
 * offset), and raises PropertyChanged each time a property really changes value. Setting PlcType
 * looks the type up in DriverHelper.PlcTypes and copies the found length into Length, so a Length
 * set afterwards overrides the looked-up value. Handlers attached through
 * RegisterOnPropertyChanged are kept to one copy per method and target.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Kernel.Helpers.Drivers

{
    public partial class DriverStructureItem : INotifyPropertyChanged
    {
        #region Properties
        private string _member;
        public string Member
        {
            get { return _member; }
            set { if (_member != value) { _member = value; SetChanged(nameof(Member)); } }
        }
        private string _type;
        public string Type
        {
            get { return _type; }
            set { if (_type != value) { _type = value; SetChanged(nameof(Type)); } }
        }
        private string _puc_type;
        public string PlcType
        {
            get { return _puc_type; }
            set
            {
                if (_puc_type != value)
                {
                    _puc_type = value;
                    int length;
                    // An unknown PLC type leaves Length at its previous value; a known one raises
                    // the Length notification before the PlcType notification.
                    if (DriverHelper.PlcTypes.TryGetValue(value, out length))
                    {
                        Length = length;
                    }
                    SetChanged(nameof(PlcType));
                }
            }
        }
        private int _arraySize = 1;
        public int ArraySize
        {
            get { return _arraySize; }
            set { if (_arraySize != value) { _arraySize = value; SetChanged(nameof(ArraySize)); } }
        }
        private int _length;
        public int Length
        {
            get { return _length; }
            set { if (_length != value) { _length = value; SetChanged(nameof(Length)); } }
        }
        private int _offset;
        public int Offset
        {
            get { return _offset; }
            set { if (_offset != value) { _offset = value; SetChanged(nameof(Offset)); } }
        }
        /// <summary>
        /// Total byte span of the member, e.g. ArraySize 4 and Length 2 give 8; a negative value in
        /// either gives 0.
        /// </summary>
        public int GetItemLength() => (Length < 0 || ArraySize < 0)
            ? 0
            : ArraySize * Length;
        public string GetLabelInfo() => $"{Member} - {PlcType} (array size: {ArraySize}, length: {Length}, offset: {Offset})";
        /// <summary>
        /// PlcType is assigned before Length so that the copied Length replaces whatever the
        /// PlcTypes lookup set. The clone starts with no subscribers.
        /// </summary>
        public DriverStructureItem Clone() => new DriverStructureItem()
            {
                Member = this.Member,
                Type = this.Type,
                PlcType = this.PlcType,
                ArraySize = this.ArraySize,
                Length = this.Length,
                Offset = this.Offset
            };
        #endregion

        #region Events realization

        public event PropertyChangedEventHandler
            PropertyChanged; // объект с типом PropertyChangedEventHandler будет хранить методы для обработки изменения свойств

        // чтобы каждый раз не вызывать этот метод, вызываем его
        // в блоках set свойств объекта, для которых изменяется значение
        protected void SetChanged(String prop)
        {
            // With no subscribers nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        //Registarion/unregisration events
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // Any earlier subscription of the same method on the same target is removed first, so a
            // handler is never attached twice.
            if (PropertyChanged == null)
            {
                PropertyChanged += handler;
            }
            else
            {
                // Removing existing copies of the handler first means repeated registration still
                // leaves only one.
                UnregisterOnPropertyChanged(handler);
                PropertyChanged += handler;
            }
        }
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null)
            {
                return;
            }
            // The invocation list is a snapshot, so removing entries inside the loop does not
            // disturb the iteration, and every matching copy is removed.
            var delegates = PropertyChanged.GetInvocationList();
            for (int i = 0; i < delegates.Length; i++)
            {
                Delegate m = delegates[i];
                // Matching is by method and target, so a handler of the same method on
                // another instance stays attached.
                if (m.Method == handler.Method && m.Target == handler.Target)
                {
                    PropertyChanged -= m as PropertyChangedEventHandler;
                }
            }
        }
        #endregion

        #region Disposing
        /// <summary>
        /// Subscribers are not detached here, and the disposed flag makes any later call do
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            // Call Dispose(true) to free managed resources
            Dispose(true);
            // Suppress finalization
            GC.SuppressFinalize(this);
        }
        private bool disposed = false;
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // Only an explicit Dispose clears the strings; a call with false just marks the
                // object disposed.
                if (disposing)
                {
                    // Set large fields to null
                    _member = null;
                    _type = null;
                    _puc_type = null;
                }

                // Mark as disposed
                disposed = true;
            }
        }
        #endregion
    }
}
