/*
 * Describes an event raised by a tag trigger. It keeps a raw tag name and a logical expression,
 * and both are saved through data contract serialization. The TagTrigger getter returns the stored
 * name with a leading '@', while TagTriggerInput returns it exactly as stored. Dispose releases
 * the expression before handing off to the base class and ignores repeated calls.
 */
using System;
using System.Runtime.Serialization;

using ConfigSuite.Internationalization;

using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;

namespace EventsEditor.EventKernel
{
    [DataContract(Name = "EventTagTrigger", Namespace = "EventsEditor.EventKernel")]
    public class EventTagTrigger : AbstractEvent, IEventTagTrigger
    {
        [DataMember(Name = "TagTrigger")]
        private string _tagTrigger = null;

        [DataMember(Name = "TagTriggerExpression")]
        private ILogicalExpr _tagTriggerExpression = null;

        #region Init

        private bool _disposed = false;

        /// <summary>
        /// Initializes a new instance of the EventTagTrigger class
        /// </summary>
        public EventTagTrigger()
        {
            InitLocal();
            // Each new instance gets a fresh Guid, and GetEditorReference passes that Guid to the
            // editor to identify this event.
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Invoked by constructor
        /// </summary>
        protected void InitLocal()
        {
        }

        #endregion

        #region Properties
        public override EnumEventType Type
        {
            get
            {
                return EnumEventType.Trigger;
            }
        }

        public override string StringType
        {
            get { return StringTable.ListEvent_ComboTrigger; }
        }

        public string TagTriggerInput
        {
            get
            {
                return _tagTrigger;
            }
        }

        public string TagTrigger
        {
            get
            {
                // The '@' prefix is applied only on read: "Tank1" gives "@Tank1", "@Tank1" comes
                // back unchanged, and null gives an empty string.
                string tag = _tagTrigger;
                if (tag == null)
                {
                    return "";
                }
                else if (tag.StartsWith('@'))
                {
                    return tag;
                }
                else
                {
                    return "@" + tag;
                }

            }
            set
            {
                // The value is stored as given, so TagTriggerInput can still show whether it
                // originally carried the '@'.
                _tagTrigger = value;
            }
        }

        public ILogicalExpr TagTriggerExpression
        {
            get { return _tagTriggerExpression; }
            set
            {
                // Comparing through the interface type is a reference check, so an equal but
                // separate expression object still replaces the current one.
                if (value == _tagTriggerExpression) return;

                _tagTriggerExpression = value;
            }
        }

        #endregion

        /// <summary>
        /// Gets an object which describes the event in a way which the event editor is able
        /// to parse. Overriden for the particular event type.
        /// </summary>
        /// <returns>An object of EventsEditorReference</returns>
        public override EditorReference GetEditorReference()
        {
            // The type is passed as the enum member name, which for this class is "Trigger".
            return new EventsEditorReference(Id, Type.ToString());
        }

        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _tagTrigger = null;
                    if (_tagTriggerExpression != null)
                        _tagTriggerExpression.Dispose();
                    _tagTriggerExpression = null;
                }
                // The base class is disposed only on the first call, because the _disposed flag
                // stops any later passes.
                base.Dispose(disposing);
                _disposed = true;
            }
        }
    }
}
