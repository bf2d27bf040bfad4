/*
 * Defines a condition-type event for the events editor. It stores the condition both as raw text
 * and as a separate logical-expression object, and both are serialized by data contract. The event
 * type and the display string are fixed. Disposal clears both condition members, disposing the
 * expression first, before handing off to the base class.
 */
using System;
using System.Runtime.Serialization;
using Kernel.Logic;
using ConfigSuite.Internationalization;


namespace EventsEditor.EventKernel
{
    [DataContract(Namespace = "EventsEditor.EventKernel", Name="EventCondition")]
    public class EventCondition : AbstractEvent , IEventConditionTrigger 
    {
        /// <summary>
        /// The constructor sets this text to "true", so a new condition event keeps that text until
        /// the editor assigns another.
        /// </summary>
        [DataMember(Name="ConditionTrigger")]
        string _condTrig;
        /// <summary>
        /// Nothing in this class derives this from _condTrig, so the text and the expression are
        /// set independently through their properties.
        /// </summary>
        [DataMember(Name = "ConditionTriggerExpression")]
        ILogicalExpr _condTrigLogic;

        public override EnumEventType Type
        {
            get
            {
                return EnumEventType.Condition;
            }
        }

        public override string StringType
        {
            get
            {
                return StringTable.ListEvent_ComboCondition;
            }
        }

        #region IEventConditionTrigger Members

        public string ConditionTrigger
        {
            get
            {
                return _condTrig;
            }
            set
            {
                _condTrig = value;
            }
        }
        public ILogicalExpr ConditionTriggerExpression
        {
            get
            {
                return _condTrigLogic;
            }
            set
            {
                _condTrigLogic = value;
            }
        }

        #endregion

        #region Editor Messages helper
        public override Kernel.Messages.EditorReference GetEditorReference()
        {
            // The reference pairs the event Id with the enum name of Type, which here is always
            // "Condition".
            return new Kernel.Messages.EventsEditorReference(this.Id, this.Type.ToString());
        }
        #endregion


        bool _disposed = false;
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            if (disposing)
            {
                _condTrig = null;
                // The expression is disposed only when present, and the field is then cleared so
                // later reads return null.
                if (_condTrigLogic!=null)
                    _condTrigLogic.Dispose();
                _condTrigLogic = null;
            }
            base.Dispose(disposing);
            // The flag is set after the base call, so a second Dispose returns at once without
            // disposing the expression or the base again.
            _disposed = true;
        }

        public EventCondition()
        {
            _condTrig = "true";
        }

    }


}
