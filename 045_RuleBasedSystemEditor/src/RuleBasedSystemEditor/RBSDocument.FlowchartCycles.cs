/*
 * Builds and walks the connector graph of the rule configuration's flowchart.
 * PrepareFlowchartCycles maps each element id to its outgoing connectors and then fills the
 * flowchart item list. GetFlowchartCycle and InitFlowchartItems run that preparation lazily when
 * the state is missing. GetFlowchartCycle splits the items into levels: level 0 holds items
 * nothing connects to, and each later level holds the targets of the level before, cached in
 * flowchartCycles. GetConnectorsFrom and GetBlockConnectors look the other way, gathering for each
 * target the items that connect to it.
 */
using Editors;
using Kernel.Collections;
using Kernel.Helpers;
using Kernel.Tag;
using RuleBasedSystemEditor.Objects;
using RuleBasedSystemEditor.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RuleBasedSystemEditor
{
    public partial class RBSDocument : AbstractDocument, IReferencedObject
    {
        #region flowchart
        /// <summary>
        /// Maps every element id to its outgoing connector collection; without RulesConfig nothing
        /// is touched, so the flowchart fields keep their earlier values.
        /// </summary>
        public void PrepareFlowchartCycles()
        {
            if (RulesConfig != null)
            {
                // A new dictionary each call drops ids left over from a previous configuration.
                connectorsById = new Dictionary<Guid, PHIObservableCollection<SvConnectorInfo>>();
                if (RulesConfig.Rules != null)
                {
                    foreach (var rule in RulesConfig.Rules)
                    {
                        foreach (var expression in rule.Expressions)
                        {
                            if (!connectorsById.ContainsKey(expression.Id))
                            {
                                connectorsById.Add(expression.Id, expression.ConnectorsTo);
                            }
                            else
                            {
                                // For expressions, flowchart rules and goals a repeated id
                                // replaces the earlier entry, while actions and logical operators
                                // below keep the first one stored.
                                connectorsById[expression.Id] = expression.ConnectorsTo;
                            }
                        }
                    }
                }
                if (RulesConfig.Actions != null)
                {
                    foreach (var action in RulesConfig.Actions)
                    {
                        if (!connectorsById.ContainsKey(action.Id))
                        {
                            connectorsById.Add(action.Id, action.ConnectorsTo);
                        }
                    }
                }
                if (RulesConfig.LogicalOperators != null)
                {
                    foreach (var logicOper in RulesConfig.LogicalOperators)
                    {
                        if (!connectorsById.ContainsKey(logicOper.Id))
                        {
                            connectorsById.Add(logicOper.Id, logicOper.ConnectorsTo);
                        }
                    }
                }

                if (RulesConfig.FlowchartRules != null)
                {
                    foreach (var frule in RulesConfig.FlowchartRules)
                    {
                        if (!connectorsById.ContainsKey(frule.Id))
                        {
                            connectorsById.Add(frule.Id, frule.ConnectorsTo);
                        }
                        else
                        {
                            connectorsById[frule.Id] = frule.ConnectorsTo;
                        }
                    }
                }

                if (RulesConfig.Goals != null)
                {
                    foreach (var goal in RulesConfig.Goals)
                    {
                        if (!connectorsById.ContainsKey(goal.Id))
                        {
                            connectorsById.Add(goal.Id, goal.ConnectorsTo);
                        }
                        else
                        {
                            connectorsById[goal.Id] = goal.ConnectorsTo;
                        }
                    }
                }
                // Runs last, after every element id has been mapped.
                GetFlowchartDiagramItems();
            }
        }

        /// <summary>
        /// Returns the items at a given depth of the flowchart, or null when no items could be
        /// prepared. For A→B→C, cycle 0 is [A], 1 is [B], 2 is [C], and 3 returns an empty list
        /// because 3 equals the item count.
        /// </summary>
        public List<IDiagramItem> GetFlowchartCycle(int cycle)
        {
            List<IDiagramItem> ret = null;
            if (flowchartItems == null || connectorsById == null)
            {
                PrepareFlowchartCycles();
            }
            if (flowchartItems != null && connectorsById != null)
            {
                if (flowchartCycles == null)
                {
                    flowchartCycles = new Dictionary<int, List<IDiagramItem>>();
                }
                // Each level is built once and then served from the cache.
                if (!flowchartCycles.TryGetValue(cycle, out ret))
                {
                    ret = new List<IDiagramItem>();
                    if (cycle == 0)
                    {
                        foreach (var item in flowchartItems)
                        {
                            // An item joins level 0 only if no item's ConnectorsTo holds its id,
                            // that is, it has no incoming connector.
                            if (flowchartItems.FirstOrDefault(i => i.ConnectorsTo.Select(c => c.Id).Contains(item.Id)) == null)
                            {
                                ret.Add(item);
                            }
                        }
                    }
                    else
                    {
                        // A level number at or above the item count returns an empty list that is
                        // not cached.
                        if (cycle >= flowchartItems.Count)
                            return ret;
                        List<IDiagramItem> prevItems;
                        // Only the cached previous level is used, so levels must be requested in
                        // ascending order; skipping one caches an empty list for the requested
                        // level.
                        if (flowchartCycles.TryGetValue(cycle - 1, out prevItems))
                        {
                            foreach (var item in prevItems)
                            {
                                foreach (var conn in item.ConnectorsTo)
                                {
                                    var connItem = flowchartItems.FirstOrDefault(i => i.Id == conn.Id);
                                    // A target reached from several items of the previous level is
                                    // listed once.
                                    if (connItem != null && !ret.Contains(connItem))
                                    {
                                        ret.Add(connItem);
                                    }
                                }

                            }
                        }
                    }
                    flowchartCycles.Add(cycle, ret);
                }
            }
            return ret;
        }

        public void InitFlowchartItems()
        {
            if (flowchartItems == null)
            {
                PrepareFlowchartCycles();
            }
            // With no RulesConfig the items stay unprepared and there is nothing to reset.
            if (flowchartItems != null)
            {
                foreach (var item in flowchartItems)
                {
                    // Clears the per-run execution flag so every item can run again.
                    item.AlreadyExecuted = false;
                }
            }
        }
        #endregion


        #region bs connectors
        /// <summary>
        /// Returns the items whose connectors point at the given item, i.e. its predecessors; empty
        /// when the item is null or the items are not prepared.
        /// </summary>
        public List<IDiagramItem> GetConnectorsFrom(IDiagramItem item)
        {
            List<IDiagramItem> ret = new List<IDiagramItem>();
            if (flowchartItems != null && item != null)
            {
                ret = flowchartItems.FindAll(i => i.ConnectorsTo.Select(c => c.Id).Contains(item.Id)).ToList();
            }
            return ret;
        }

        /// <summary>
        /// Only for document Type 1 viewed in ModeView 1; otherwise it returns null rather than an
        /// empty list. Each entry is one target id together with the items connecting to it.
        /// </summary>
        public List<SvConnectorsTo> GetBlockConnectors()
        {
            List<SvConnectorsTo> ret = null;
            if (Type == 1 && RulesConfig != null && RulesConfig.ModeView == 1)
            {
                ret = new List<SvConnectorsTo>();
                foreach (var rule in RulesConfig.Rules)
                {
                    foreach (var expression in rule.Expressions)
                    {
                        CollectConnectors(ret, expression);
                    }
                }
                foreach (var action in RulesConfig.Actions)
                {
                    CollectConnectors(ret, action);

                    // Every action gets an entry, typed as a condition, even when nothing connects
                    // to it.
                    if (ret.FirstOrDefault(i => i.Id == action.Id) == null)
                    {
                        ret.Add(new SvConnectorsTo(action.Id, DiagramTypesEnum.BS_TYPE_CONDITION));
                    }
                }
                foreach (var logicOper in RulesConfig.LogicalOperators)
                {
                    CollectConnectors(ret, logicOper);
                }
                foreach (var frule in RulesConfig.FlowchartRules)
                {
                    CollectConnectors(ret, frule);
                }
                foreach (var goal in RulesConfig.Goals)
                {
                    CollectConnectors(ret, goal);
                }
            }
            return ret;
        }
        /// <summary>
        /// Adds the given item as a source to the entry of each target it connects to, creating the
        /// entry on first sight.
        /// </summary>
        private void CollectConnectors(List<SvConnectorsTo> ret, IDiagramItem item)
        {
            if (ret == null || item == null)
                return;
            foreach (var conn in item.ConnectorsTo)
            {
                SvConnectorsTo to = ret.FirstOrDefault(i => i.Id == conn.Id);
                if (to == null)
                {
                    // The entry's diagram type is looked up from the target id.
                    to = new SvConnectorsTo(conn.Id, GetDiagramType(conn.Id));
                    if (to.Type == DiagramTypesEnum.BS_TYPE_OPERATOR)
                    {
                        var logicOptor = RulesConfig?.LogicalOperators?.FirstOrDefault(l => l.Id == conn.Id);
                        if (logicOptor != null)
                        {
                            // Operator targets also carry the operator of the matching logical
                            // operator, when one with that id exists.
                            to.NextOperator = logicOptor.Operator;
                        }
                    }
                    ret.Add(to);
                }
                // Runs for new and existing entries alike, so an entry collects all of its
                // sources.
                to.ItemsConnecting.Add(item);
            }
        }
        #endregion
    }
}
