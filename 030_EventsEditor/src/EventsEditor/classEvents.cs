/*
 * Defines the shared, serializable settings of an editor event and a factory that builds concrete
 * events. AbstractEvent keeps its state in fields: those marked DataMember are written by a data
 * contract serializer, while the trigger value, trigger action and disposal flag stay in memory
 * only. Dispose(bool) clears most string fields and resets Id to Guid.Empty. EventFactory turns a
 * localized combo-box label into an EnumEventType by case-insensitive comparison and then creates
 * the matching EventKernel event. It also returns fresh lists of those labels and of the
 * action-type labels for the UI.
 */
using System;
using System.Diagnostics;
using System.Globalization;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using System.Runtime.Serialization;


using ConfigSuite.Internationalization;

using Kernel;
using Kernel.Logic;

namespace EventsEditor
{
    /// <summary>
    /// The contract name and namespace fix the serialized element names, so the stored form does
    /// not follow the class name; only fields marked DataMember are written.
    /// </summary>
    [DataContract(Name = "AbstractEvent", Namespace = "EventsEditor")]
    public abstract class AbstractEvent : IEvent, ITypeString, Kernel.Tag.IReferencedObject, IDisposable
    {
        #region Private members

        /// <summary>
        /// These two fields have no DataMember, so serialization skips them and they are null after
        /// deserialization until set again.
        /// </summary>
        string triggerValue;
        string triggerAction;

        [DataMember(Name = "ActionTypeIndex")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _actionTypeIndex = -1;

        [DataMember(Name = "ActionType")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _actionType;

        [DataMember(Name = "Enable")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _enable;

        [DataMember(Name = "Expression")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _expression;

        [DataMember(Name = "LogicalExpression")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ILogicalUnit _logicalExpression;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DataMember(Name = "ErrorMessageExpression")]
        private string _errorMessageExpression;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DataMember(Name = "HasErrorExpression")]
        private bool _hasErrorExpression;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DataMember(Name = "Service")]
        private string _service;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DataMember(Name = "Guid")]
        private Guid _guid;

        [DataMember(Name = "Alias")]
        private string _alias;
        [DataMember(Name = "DeadBand")]
        private double _deadBand;
        [DataMember(Name = "OldTriggerValue")]
        private double _oldTriggerValue;

        /// <summary>
        /// This flag is not serialized; it lets Dispose(bool) run its cleanup once and makes later
        /// calls do nothing.
        /// </summary>
        private bool _isDisposed = false;

        #endregion

        public string Alias
        {
            get
            {
                return _alias;
            }

            set
            {
                _alias = value;
            }
        }

        public string Enable
        {
            get { return _enable; }
            set
            {
                _enable = value;
            }
        }

        public int ActionTypeIndex
        {
            get { return _actionTypeIndex; }
            set
            {
                _actionTypeIndex = value;
            }
        }

        public string ActionType
        {
            get { return _actionType; }
            set
            {
                _actionType = value;
            }
        }

        public double DeadBand
        {
            get { return _deadBand; }
            set
            {
                _deadBand = value;
            }
        }

        public double OldTriggerValue
        {
            get { return _oldTriggerValue; }
            set
            {
                _oldTriggerValue = value;
            }
        }

        public string Expression
        {
            get { return _expression; }
            set
            {
                _expression = value;
            }
        }

        public ILogicalUnit LogicalExpression
        {
            get { return _logicalExpression; }
            set
            {
                _logicalExpression = value;
            }
        }

        public string ErrorMessageExpression
        {
            get { return _errorMessageExpression; }
            set
            {
                _errorMessageExpression = value;
            }
        }

        public bool HasErrorExpression
        {
            get { return _hasErrorExpression; }
            set
            {
                _hasErrorExpression = value;
            }
        }

        public abstract EnumEventType Type { get; }
        public abstract string StringType { get; }

        public string Service
        {
            get
            {
                return _service;
            }
            set
            {
                _service = value;
            }
        }

        public Guid Id
        {
            get
            {
                return _guid;
            }
            set
            {
                _guid = value;
            }
        }

        public string TriggerValue
        {
            get
            {
                // A null field is reported as an empty string, so callers can compare or
                // concatenate without a null check; for example, after TriggerValue = null the
                // getter returns "".
                return (triggerValue == null) ? "" : triggerValue;
            }
            set
            {
                triggerValue = value;
            }
        }

        public string TriggerAction
        {
            get
            {
                return triggerAction;
            }
            set
            {
                triggerAction = value;
            }
        }

        /// <summary>
        /// The base class has no editor reference and returns null; derived events may override
        /// this to supply one.
        /// </summary>
        public virtual Kernel.Messages.EditorReference GetEditorReference() { return null; }

        #region Implementation of IDispose

        public void Dispose()
        {
            // Managed cleanup runs first, and finalization is then suppressed; this class declares
            // no finalizer itself.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing true the fields are cleared; with false only the flag is set. In both
        /// cases a second call is skipped by the _isDisposed check.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._isDisposed)
            {
                if (disposing)
                {
                    triggerAction = null;
                    triggerValue = null;
                    _service = null;
                    _actionType = null;
                    _enable = null;
                    _expression = null;
                    _guid = Guid.Empty;
                    _errorMessageExpression = null;
                    _alias = null;
                }

                _isDisposed = true;
            }
        }

        #endregion
    }

    public class EventFactory
    {
        /// <summary>
        /// The comparisons ignore case and use the current culture, so a name that differs from
        /// ListEvent_ComboCondition only in letter case still returns Condition; null or any
        /// unmatched text returns None.
        /// </summary>
        private EnumEventType GetEventType(string name)
        {
            if (string.Compare(name, StringTable.ListEvent_ComboTrigger, true) == 0)
            {
                return EnumEventType.Trigger;
            }

            else if (string.Compare(name, StringTable.ListEvent_ComboCondition, true) == 0)
            {
                return EnumEventType.Condition;
            }

            else if (string.Compare(name, StringTable.ListEvent_ComboCalendar, true) == 0)
            {
                return EnumEventType.Calendar;
            }

            else if (string.Compare(name, StringTable.ListEvent_ComboInterval, true) == 0)
            {
                return EnumEventType.Interval;
            }

            return EnumEventType.None;
        }

        /// <summary>
        /// EnumEventType.None and any value not listed fall out of the switch and return null, so
        /// callers must check the result.
        /// </summary>
        public IEvent Create(EnumEventType type)
        {
            switch (type)
            {
                case EnumEventType.Trigger: return new EventKernel.EventTagTrigger();
                case EnumEventType.Condition: return new EventKernel.EventCondition();
                case EnumEventType.Calendar: return new EventKernel.EventCalendar();
                case EnumEventType.Interval: return new EventKernel.EventInterval();
            }

            return null;
        }

        public object Create(String type)
        {
            // An unknown label maps to None and therefore yields null; the result is typed as
            // object although it is always an IEvent or null.
            return Create(GetEventType(type));
        }

        /// <summary>
        /// Each call builds a new list, so a caller can change it without affecting others. Its
        /// order matches the checks in GetEventType, and each label maps back through
        /// Create(string).
        /// </summary>
        public static IList<string> EventTypes
        {
            get
            {
                List<string> items = new List<string>();
                items.Add(StringTable.ListEvent_ComboTrigger);
                items.Add(StringTable.ListEvent_ComboCondition);
                items.Add(StringTable.ListEvent_ComboCalendar);
                items.Add(StringTable.ListEvent_ComboInterval);
                return items;
            }
        }

        /// <summary>
        /// This also returns a new list on each call, holding two labels in a fixed order:
        /// expressions first, then services.
        /// </summary>
        public static IList<string> ActionTypes
        {
            get
            {
                List<string> items = new List<string>();
                items.Add(StringTable.ListEvent_ComboExpressions);
                items.Add(StringTable.ListEvent_ComboServices);
                return items;
            }
        }
    }
}
