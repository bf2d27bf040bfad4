/*
 * Keeps the document's change tracking in step with its flowchart collections. When logical
 * operators or flowchart rules enter or leave a collection, the handlers attach or detach this
 * document's property and connector handlers on each item, then report the collection as changed
 * through SetChanged. The changing handlers run before an edit and pass SetChanging a tag ending
 * in "_Remove" or "_Add", chosen by the pending operation's name.
 */
using System.Collections.Specialized;
using System.ComponentModel;

using Editors;

namespace RuleBasedSystemEditor
{
   public partial class RBSDocument : AbstractDocument, Kernel.Tag.IReferencedObject
   {
      private void OnLogicalOperatorsChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         // Only Add and Remove are handled; Replace, Reset or Move attach and detach nothing but
         // still reach SetChanged below.
         if (e.Action == NotifyCollectionChangedAction.Add)
         {
            foreach (object item in e.NewItems)
            {
               // Items that are not a LogicalOperator are skipped without error.
               Properties.LogicalOperator logicalOperator = item as Properties.LogicalOperator;
               if (logicalOperator != null)
               {
                  logicalOperator.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnActionPropertyChanged));
                  logicalOperator.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnActionPropertyChanging));
                  // An operator's connector edits are reported through OnLogicalOperatorChanging,
                  // while connector collection changes go to OnConnectorsCollectionChanged.
                  logicalOperator.ConnectorsTo.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnLogicalOperatorChanging));
                  logicalOperator.ConnectorsTo.RegisterOnCollectionChanged(new NotifyCollectionChangedEventHandler(OnConnectorsCollectionChanged));
               }
            }
         }
         else if (e.Action == NotifyCollectionChangedAction.Remove)
         {
            foreach (object item in e.OldItems)
            {
               Properties.LogicalOperator logicalOperator = item as Properties.LogicalOperator;
               if (logicalOperator != null)
               {
                  // C# delegates compare equal when they wrap the same method on the same
                  // instance, so this fresh delegate matches the one added on Add.
                  logicalOperator.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnActionPropertyChanged));
                  logicalOperator.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnActionPropertyChanging));
                  logicalOperator.ConnectorsTo.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnLogicalOperatorChanging));
                  logicalOperator.ConnectorsTo.UnregisterOnCollectionChanged(new NotifyCollectionChangedEventHandler(OnConnectorsCollectionChanged));
               }
            }
         }
         // Runs after both branches, so every notification marks the collection changed, even one
         // with no matching items.
         SetChanged("LogicalOperators");
      }

      private void OnFlowchartRulesChanging(object sender, PropertyChangingEventArgs e)
      {
         // Any name other than "Remove" or "RemoveAt", including null or "Clear", is tagged as an
         // add; for example "Insert" yields "FlowchartRules_Add".
         if (e.PropertyName == "Remove" || e.PropertyName == "RemoveAt")
         {
            SetChanging("FlowchartRules_Remove");
         }
         else
         {
            SetChanging("FlowchartRules_Add");
         }
      }

      private void OnFlowchartRulesChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         if (e.Action == NotifyCollectionChangedAction.Add)
         {
            foreach (object item in e.NewItems)
            {
               Properties.FlowchartRule rule = item as Properties.FlowchartRule;
               if (rule != null)
               {
                  rule.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnActionPropertyChanged));
                  rule.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnActionPropertyChanging));
                  // A rule's connector edits go through OnFlowchartRulesChanging, so adding a
                  // connector to a rule is tagged "FlowchartRules_Add".
                  rule.ConnectorsTo.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnFlowchartRulesChanging));
                  rule.ConnectorsTo.RegisterOnCollectionChanged(new NotifyCollectionChangedEventHandler(OnConnectorsCollectionChanged));
               }
            }
         }
         else if (e.Action == NotifyCollectionChangedAction.Remove)
         {
            foreach (object item in e.OldItems)
            {
               Properties.FlowchartRule rule = item as Properties.FlowchartRule;
               if (rule != null)
               {
                  rule.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnActionPropertyChanged));
                  rule.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnActionPropertyChanging));
                  rule.ConnectorsTo.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnFlowchartRulesChanging));
                  rule.ConnectorsTo.UnregisterOnCollectionChanged(new NotifyCollectionChangedEventHandler(OnConnectorsCollectionChanged));
               }
            }
         }
         // Raised after the subscriptions are updated, so handlers see the new items already
         // wired.
         SetChanged("FlowchartRules");
      }

      private void OnGoalsChanging(object sender, PropertyChangingEventArgs e)
      {
         // Same mapping as for flowchart rules: only "Remove" or "RemoveAt" give "Goals_Remove".
         if (e.PropertyName == "Remove" || e.PropertyName == "RemoveAt")
         {
            SetChanging("Goals_Remove");
         }
         else
         {
            SetChanging("Goals_Add");
         }
      }
   }
}
