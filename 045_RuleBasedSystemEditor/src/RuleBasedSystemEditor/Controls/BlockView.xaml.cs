/*
 * Sets up and fills a flowchart editing surface held in the diagram field, and owns that surface
 * until the view is disposed. InitDiagram runs its body at most once per view: it picks palettes,
 * column layout and tips from the document's rule set kind, then adds the stencils left to right.
 * LoadBlocks clears the surface, adds each non-null item, and collects every item's outgoing
 * connectors by item id. Connections are drawn only after all items are loaded. The other public
 * methods pass palette edits, keys, commands and drop positions on to the diagram.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Kernel.Collections;
using Kernel.Helpers;
using RuleBasedSystemEditor.Helpers;
using RuleBasedSystemEditor.Properties;
using ConfigSuite.Internationalization;
using Action = RuleBasedSystemEditor.Properties.Action;

namespace RuleBasedSystemEditor.Controls
{
    /// <summary>
    /// Interaction logic for BlockView.xaml
    /// </summary>
    public partial class BlockView : IDisposable
    {
        /// <summary>
        /// Set on the first InitDiagram call even when diagram is null, and nothing in this class
        /// clears it, so the view's layout is built at most once.
        /// </summary>
        private bool _isInitialDrawDone;
        #region Constructor

        public BlockView()
        {
            // Loads the markup paired with this partial class; the diagram is only used after this
            // has run.
            InitializeComponent();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Makes Dispose idempotent, so a second call neither disposes the diagram again nor
        /// touches the null field.
        /// </summary>
        private bool _disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// When disposing is true, the diagram is disposed and set to null, after which the
        /// null-checked methods below do nothing. When it is false, only the flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (diagram != null)
                    {
                        diagram.Dispose();
                        diagram = null;
                    }
                }

                _disposed = true;
            }
        }

        #endregion

        #region Public Methods

        public void InitDiagram(string description, RBSDocument doc)
        {
            // The flag is set before the null check, so a call made while diagram is null still
            // uses up the one-time setup.
            if (_isInitialDrawDone) return;
            _isInitialDrawDone = true;

            if (diagram != null)
            {
                // The diagram gets the document before any columns or stencils are created.
                diagram.UpdateDocument(doc);

                //Conditional Stencil
                var conditionalStencils = new List<string>
                {
                    "Default Condition",
                    "DateTime After",
                    "DateTime Before",
                    "DateTime Equal",
                    "DateTime Between",
                    "String Length",
                    "Numeric Between",
                    "Tag Quality",
                    "Tag Alarmed",
                    "Aggregate Functions"
                };

                var logicalOperatorsStencils = new List<string>
                {
                    "AND",
                    "OR"
                };

                //Actions Stencil
                var actionsStencil = new List<string>
                {
                    "None",
                    "Tag",
                    "Script",
                    "Email",
                    "Event"
                };

                // Fallback width that is kept only if a branch below does not recompute it; both
                // branches do.
                double blockWidth = 375;
                List<string> tipsList;
                if (doc.IsAdvancedRuleSet)
                {
                    // Fact-based advanced rule sets get an Assertion entry in both the condition
                    // and action palettes.
                    if (doc.RuleSetDataType == RuleSetDataTypeEnum.Facts)
                    {
                        conditionalStencils.Add("Assertion");
                        actionsStencil.Add("Assertion");
                    }

                    tipsList = new List<string>
                    {
                        StringTable.Rbs_Rule_Flowchart_Tips_ModifyFact,
                        StringTable.Rbs_Rule_Flowchart_Tips_MultipleRules,
                        StringTable.Rbs_Rule_Flowchart_Tips_LogicalOperators,
                        StringTable.Rbs_Rule_Flowchart_Tips_Actions,
                        StringTable.Rbs_Rule_Flowchart_Tips_Scripts,
                        StringTable.Rbs_Rule_Flowchart_Tips_RuntimeLog,
                        StringTable.Rbs_Rule_Flowchart_Tips_ManyGolas,
                        StringTable.Rbs_Rule_Flowchart_Tips_Goal,
                        StringTable.Rbs_Rule_Flowchart_Tips_Debug
                    };

                    //RulesPack Stencil
                    var docsStencil = new List<string>();
                    // Default width of the rules pack column; it shrinks below when few rule files
                    // are found.
                    double rulesWidth = 375;
                    var editor = doc.Editor as RBSEditor;
                    if (editor != null)
                    {
                        // Every .rbs file in the document's folder is opened through the editor
                        // just to build the palette labels, so the cost grows with the folder
                        // size.
                        var itemsFound = Directory.GetFiles(doc.Folder, "*.rbs");
                        for (var index = 0; index < itemsFound.Length; index++)
                        {
                            var itemFound = itemsFound[index];
                            var rDoc = editor.CreateDocument(itemFound) as RBSDocument;
                            if (rDoc == null) continue;
                            // Only plain rule sets are offered; advanced rule sets and other
                            // document types are skipped.
                            if (rDoc.Type != RbsDocumentTypeEnum.RuleSet || rDoc.IsAdvancedRuleSet) continue;
                            var desc = rDoc.RulesConfig != null ? rDoc.RulesConfig.Description : "";
                            // An empty description gives a label that is just the name; otherwise
                            // the name and description are joined with a colon, e.g. "Pump" and
                            // "Check" give "Pump:Check".
                            var docDesc = string.IsNullOrEmpty(desc) ? desc : ":" + desc;
                            docsStencil.Add(rDoc.Name + docDesc);
                        }
                        // With fewer than four entries the column is sized to fit them: 0 gives
                        // 105, 1 gives 115, 2 gives 230 and 3 gives 345. Four or more keep 375.
                        if (docsStencil.Count < 4)
                            rulesWidth = Math.Max(105, docsStencil.Count * 115);
                    }

                    // 280 is the sum of the fixed columns (5+135+5+135). Each of the three
                    // flexible columns gets a third of the rest, e.g. 1480 gives 400.
                    blockWidth = diagram.UserControlWidth.HasValue
                        ? (diagram.UserControlWidth.Value - 280) / 3
                        : 400;
                    // A narrow rules column gives its unused share to the two block columns: with
                    // 400 each and rules at 230, blockWidth becomes (1200-230)/2 = 485. A rules
                    // column wider than a third is clamped to the third.
                    if (rulesWidth > blockWidth)
                        rulesWidth = blockWidth;
                    else
                        blockWidth = (blockWidth * 3 - rulesWidth) / 2;

                    // The seven columns are, in order: rules pack, conditions, gap, logical
                    // operators, gap, actions, goal. The stencil calls below follow the same
                    // order.
                    diagram.CreateColumnsDefinition(new GridLength(rulesWidth));
                    diagram.CreateColumnsDefinition(new GridLength(blockWidth));
                    diagram.CreateColumnsDefinition(new GridLength(5));
                    diagram.CreateColumnsDefinition(new GridLength(135));
                    diagram.CreateColumnsDefinition(new GridLength(5));
                    diagram.CreateColumnsDefinition(new GridLength(blockWidth));
                    diagram.CreateColumnsDefinition(new GridLength(135));

                    // Stencils are drawn 50 narrower than their column, as with the block
                    // palettes.
                    diagram.CreateFlowChartStencils("Rules", docsStencil, DiagramTypesEnum.RulesPack,
                        rulesWidth - 50, false);
                }
                else
                {
                    // A basic rule set gets Assertion only if it uses facts and RbsHelper does not
                    // report its path as a basic rule.
                    if (doc.RuleSetDataType == RuleSetDataTypeEnum.Facts && !RbsHelper.IsBasicRule(doc.Path))
                    {
                        conditionalStencils.Add("Assertion");
                        actionsStencil.Add("Assertion");
                    }

                    tipsList = new List<string>
                    {
                        StringTable.Rbs_Rule_Blocks_Tips_DragAndDrop,
                        StringTable.Rbs_Rule_Blocks_Tips_DefaultCondition,
                        StringTable.Rbs_Rule_Blocks_Tips_IfThen,
                        StringTable.Rbs_Rule_Blocks_Tips_OneConclusion,
                        StringTable.Rbs_Rule_Blocks_Tips_Actions,
                        StringTable.Rbs_Rule_Blocks_Tips_Scripts,
                        StringTable.Rbs_Rule_Blocks_Tips_RuntimeLog
                    };

                    // 145 is the sum of the fixed middle columns (5+135+5), and the two block
                    // columns split the rest, e.g. 945 gives 400.
                    blockWidth = diagram.UserControlWidth.HasValue
                        ? (diagram.UserControlWidth.Value - 145) / 2
                        : 400;

                    diagram.CreateColumnsDefinition(new GridLength(blockWidth));
                    diagram.CreateColumnsDefinition(new GridLength(5));
                    diagram.CreateColumnsDefinition(new GridLength(135));
                    diagram.CreateColumnsDefinition(new GridLength(5));
                    diagram.CreateColumnsDefinition(new GridLength(blockWidth));
                }

                // This and the next four calls fill the columns defined above in order, with empty
                // space for the two 5-wide gaps.
                diagram.CreateFlowChartStencils("Conditional", conditionalStencils,
                    DiagramTypesEnum.Conditional, blockWidth - 50, false);

                diagram.CreateGridEmptySpace();

                diagram.CreateFlowChartStencils("Logical Operators",
                    logicalOperatorsStencils, DiagramTypesEnum.LogicalOperator, 125, true);

                diagram.CreateGridEmptySpace();

                diagram.CreateFlowChartStencils("Actions", actionsStencil,
                    DiagramTypesEnum.Action, blockWidth - 50, false);

                // The goal palette only exists for advanced rule sets, matching their seventh
                // 135-wide column.
                if (doc.IsAdvancedRuleSet)
                {
                    //Goals Stencil
                    var goalsStencil = new List<string> {"Goal"};
                    diagram.CreateFlowChartStencils("Goal", goalsStencil, DiagramTypesEnum.Goal, 130,
                        false);
                }

                diagram.UpdateRuleDescription(description);

                diagram.InitTips(tipsList);
            }
        }

        /// <summary>
        /// Unlike InitDiagram, this can be called any number of times to refresh the text.
        /// </summary>
        public void UpdateRuleDescription(string description)
        {
            if (diagram != null)
            {
                diagram.UpdateRuleDescription(description);
            }
        }

        public void LoadBlocks(PHIObservableCollection<Rule> rules, PHIObservableCollection<Action> actions,
            PHIObservableCollection<LogicalOperator> logicalOperators, PHIObservableCollection<FlowchartRule> flowchartRules,
            PHIObservableCollection<Goal> goals)
        {
            if (diagram != null)
            {
                // The diagram is cleared first, so reloading never stacks copies of the same
                // items.
                diagram.ClearDiagram();
                // Keyed by the id of the item the connectors leave from; connections are created
                // only after every item is on the diagram.
                var connectors = new Dictionary<Guid, PHIObservableCollection<SvConnectorInfo>>();
                if (rules != null)
                {
                    foreach (var rule in rules)
                    {
                        if (rule == null) continue;
                        foreach (var exp in rule.Expressions)
                        {
                            if (exp == null) continue;
                            if (exp.ConnectorsTo?.Count > 0)
                            {
                                // For expressions and, below, flowchart rules, a repeated id
                                // replaces the earlier connector list. Actions, logical operators
                                // and goals use Add, which throws ArgumentException if the id is
                                // already present.
                                if (connectors.ContainsKey(exp.Id)) connectors[exp.Id] = exp.ConnectorsTo;
                                else connectors.Add(exp.Id, exp.ConnectorsTo);
                            }
                            diagram.LoadItem(exp);
                        }
                    }
                }
                if (actions != null)
                {
                    foreach (var action in actions)
                    {
                        if (action == null) continue;
                        if (action.ConnectorsTo?.Count > 0) connectors.Add(action.Id, action.ConnectorsTo);
                        diagram.LoadItem(action);
                    }
                }
                if (logicalOperators != null)
                {
                    foreach (var logicalOperator in logicalOperators)
                    {
                        if (logicalOperator == null) continue;
                        if (logicalOperator.ConnectorsTo?.Count > 0) connectors.Add(logicalOperator.Id,
                            logicalOperator.ConnectorsTo);
                        diagram.LoadItem(logicalOperator);
                    }
                }
                if (flowchartRules != null)
                {
                    foreach (var flowchartRule in flowchartRules)
                    {
                        if (flowchartRule == null) continue;
                        if (flowchartRule.ConnectorsTo?.Count > 0)
                        {
                            if (connectors.ContainsKey(flowchartRule.Id)) connectors[flowchartRule.Id] =
                                flowchartRule.ConnectorsTo;
                            else connectors.Add(flowchartRule.Id, flowchartRule.ConnectorsTo);
                        }
                        diagram.LoadItem(flowchartRule);
                    }
                }
                if (goals != null)
                {
                    foreach (var goal in goals)
                    {
                        if (goal == null) continue;
                        if (goal.ConnectorsTo?.Count > 0) connectors.Add(goal.Id, goal.ConnectorsTo);
                        diagram.LoadItem(goal);
                    }
                }
                // Runs after all five loops, so every source and target item has been loaded when
                // a connection is made.
                foreach (var itemsTo in connectors)
                {
                    foreach (var itemTo in itemsTo.Value)
                    {
                        // Each connector gives the target id, the source and sink connector names,
                        // and a value. The dictionary key supplies the source item.
                        diagram.CreateConnection(itemTo.Id, itemsTo.Key, itemTo.Id, itemTo.SourceName,
                            itemTo.SinkName, itemTo.ConnectorValue);
                    }
                }
            }
        }

        /// <summary>
        /// This and the next two methods keep the rules pack palette in step with rule files added,
        /// deleted or renamed elsewhere, and do nothing after disposal.
        /// </summary>
        public void AddFlowchartRule(string name)
        {
            if (diagram == null) return;
            diagram.AddStencils(name, DiagramTypesEnum.RulesPack);
        }

        public void DeleteFlowchartRule(string name)
        {
            if (diagram == null) return;
            diagram.DeleteStencils(name, DiagramTypesEnum.RulesPack);
        }

        public void RenameFlowchartRule(string oldName, string newName)
        {
            if (diagram == null) return;
            diagram.RenameStencils(oldName, newName, DiagramTypesEnum.RulesPack);
        }

        /// <summary>
        /// Unlike the other forwarding methods, this reads diagram without a null check, so it
        /// needs a live diagram.
        /// </summary>
        public Point GetPosition(DragEventArgs e)
        {
            return diagram.GetPosition(e);
        }

        /// <summary>
        /// Key handling goes to the diagram, and nothing happens once it has been disposed.
        /// </summary>
        public void ExecuteKeyDown(KeyEventArgs e)
        {
            diagram?.ExecuteKeyDown(e);
        }

        /// <summary>
        /// Command names are passed through unchanged, and nothing happens once the diagram has
        /// been disposed.
        /// </summary>
        public void ExecuteCommand(string command)
        {
            diagram?.ExecuteCommand(command);
        }
        #endregion
    }
}
