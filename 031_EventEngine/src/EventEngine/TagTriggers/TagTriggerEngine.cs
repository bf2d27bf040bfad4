/*
 * Runs events fired by a tag expression, reading the ILogicalExpr stored on the EventTagTrigger.
 * On top of the base engine behaviour, it subscribes that expression, adds it to the engine's
 * logic units and removes it again. Each of these steps is skipped when no expression is set,
 * while the condition check always passes.
 */
using ConfigSuite.Internationalization;

using EventsEditor;
using EventsEditor.EventKernel;

using EventsEngine;

using Kernel.Engine;
using Kernel.Logic;

using System;

namespace EventEngine.TagTriggers
{
    internal class TagTriggerEngine : AbstractEventEngine
    {
        public TagTriggerEngine(EventTagTrigger e, EventsDocument o, int s) : base(e, o, s) { }
        public ILogicalExpr GetTriggerExpression() { return ((EventTagTrigger)_ev).TagTriggerExpression; }
        public EnumEventType GetEventType() { return EnumEventType.TagTriggerActivated; }
        public override bool CheckCondition() { return true; }

        public override void Subscribe(IEngine e, object o, int s, bool t)
        {
            base.Subscribe(e, o, s, t);
            if (GetTriggerExpression() != null) GetTriggerExpression().Subscribe(e, o, s, t);
        }
        public override void AddLogics()
        {
            base.AddLogics();
            if (GetTriggerExpression() != null) { EvEngine.Logics.Units.Add(GetTriggerExpression()); }
        }

        public override void RemoveLogics()
        {
            base.RemoveLogics();
            if (GetTriggerExpression() != null) { EvEngine.Logics.Units.Remove(GetTriggerExpression()); }
        }

        public override string ReasonExecuted
        {
            get
            {
                string e = GetTriggerExpression().SourceCode;
                // Strips every leading '@' before prefixing the localized reason text, so an
                // expression "@@Tag1" is reported as "Tag1".
                while (e.StartsWith("@")) { e = e.Substring(1); }
                return StringTable.Trigger_Reason_Trigger + e;
            }
        }

    }
}
