/*
 * Evaluates a logical condition expression for a condition event and remembers whether it
 * currently holds. CheckCondition compares each fresh result with the stored flag, and only when
 * it changes does it add this engine to EvEngine.ConditionTrue or remove it. That set therefore
 * follows transitions rather than every evaluation. Subscribe, AddLogics and RemoveLogics run the
 * base steps and then apply the same step to the expression when one exists.
 */
namespace ConditionEngines
{
    using ConfigSuite.Internationalization;
    using EventsEditor;
    using EventsEditor.EventKernel;
    using EventsEngine;
    using Kernel.Engine;
    using Kernel.Logic;
    using System;

    internal class ConditionEventEngine : AbstractEventEngine
    {
        /// <summary>
        /// Last evaluated result; the constructor sets it to false, and CheckCondition changes it
        /// only on a transition.
        /// </summary>
        public bool conditionMet;

        public ConditionEventEngine(EventCondition e, EventsDocument o, int s) : base(e, o, s)
        {
            this.SetConditionMet(false);
        }

        public ILogicalExpr ConditionExpression()
        {
            return ((EventCondition)_ev).ConditionTriggerExpression;
        }

        public bool IsConditionMet()
        {
            return this.conditionMet;
        }

        public void SetConditionMet(bool e)
        {
            this.conditionMet = e;
        }

        public EnumEventType EngineEventType()
        {
            return EnumEventType.tCondition;
        }

        public override bool CheckCondition()
        {
            // With no expression, the stored state is returned unchanged, so it stays false unless
            // SetConditionMet is called elsewhere.
            if (this.ConditionExpression() == null)
            {
                return this.IsConditionMet();
            }
            bool e = this.ConditionExpression().Execute<bool>(null);
            // No transition: ConditionTrue is left alone, so repeated true results never add this
            // engine twice.
            if (e == this.IsConditionMet())
            {
                return this.IsConditionMet();
            }
            // Example: the stored state is false and the expression now yields true, so this
            // engine joins ConditionTrue and the flag becomes true. A later false removes it
            // again.
            if (e)
            {
                EvEngine.ConditionTrue.Add(this);
            }
            else
            {
                EvEngine.ConditionTrue.Remove(this);
            }
            // The flag is updated after the set, so both agree when the method returns.
            this.SetConditionMet(e);
            return this.IsConditionMet();
        }

        public override void Subscribe(IEngine e, object o, int s, bool t)
        {
            base.Subscribe(e, o, s, t);
            if (this.ConditionExpression() != null)
            {
                this.ConditionExpression().Subscribe(e, o, s, t);
            }
        }

        public override void AddLogics()
        {
            base.AddLogics();
            if (this.ConditionExpression() != null)
            {
                EvEngine.Logics.Units.Add(this.ConditionExpression());
            }
        }

        public override void RemoveLogics()
        {
            base.RemoveLogics();
            if (this.ConditionExpression() != null)
            {
                EvEngine.Logics.Units.Remove(this.ConditionExpression());
            }
        }

        public override string ReasonExecuted
        {
            get
            {
                // The localized condition prefix followed by the expression's source text.
                return StringTable.Trigger_Reason_Condition + this.ConditionExpression().SourceCode;
            }
        }
    }
}
