/*
 * Extends the rule editor view with change notification, disposal and undo snapshots. Subscribers
 * to PropertyChanged are stored in one shared delegate field, and SetChanged raises them. Dispose
 * unhooks from the document and its property object, disposes both, then disposes the child views.
 * The Save*State methods find the selected operator, flowchart rule or goal (or the current mode
 * view) and pass a memento to the shared undo history.
 */
using Editors;
using Kernel;
using Kernel.Collections;
using Memento;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using RuleBasedSystemEditor.Controls;
using RuleBasedSystemEditor.Mementos;
using RuleBasedSystemEditor.Objects.Properties;
using RuleBasedSystemEditor.Properties;
using ZentaDex.Libs;
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;

namespace RuleBasedSystemEditor
{
    /// <summary>
    /// Interaction logic for RBSView.xaml
    /// </summary>
    public partial class RBSView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Retry loop: read the current delegate, build a combined one, and store it only
                // if no other thread replaced the field in the meantime; otherwise try again.
                while (true)
                {
                    PropertyChangedEventHandler handler = propertyChangedHandler;
                    PropertyChangedEventHandler handler2 = (PropertyChangedEventHandler) Delegate.Combine(handler, value);
                    if (ReferenceEquals(Interlocked.CompareExchange(ref propertyChangedHandler, handler2, handler), handler))
                        break;
                }
            }
            remove
            {
                while (true)
                {
                    PropertyChangedEventHandler handler = propertyChangedHandler;
                    // If value is not subscribed, Delegate.Remove returns the same list, so the
                    // swap still succeeds on the first pass.
                    PropertyChangedEventHandler handler2 = (PropertyChangedEventHandler) Delegate.Remove(handler, value);
                    if (ReferenceEquals(Interlocked.CompareExchange(ref propertyChangedHandler, handler2, handler), handler))
                        break;
                }
            }
        }

        protected void SetChanged(string p)
        {
            // The field is null when nothing is subscribed, and then no event is raised.
            if (this.propertyChangedHandler != null)
                this.propertyChangedHandler(this, new PropertyChangedEventArgs(p));
        }

        private void ResizeChildViews(object sender, SizeChangedEventArgs e)
        {
            // Once the document is final, the child views keep their current widths.
            if (isDocumentFinal)
                return;

            // Both child views follow this grid's actual width.
            FactsView.Width = ActualWidth;
            AssertionsView.Width = ActualWidth;
        }

        public void Dispose()
        {
            Dispose(true);
            // Managed cleanup is already done, so the finalizer does not need to run.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first one.
            if (this.isDisposed)
                return;
            // Managed objects are released only on an explicit Dispose call, but isDisposed is set
            // either way.
            if (disposing)
            {
                if ((this.documentProperty != null) && (this.document.RulesConfig != null))
                {
                    // The handlers are unhooked before Dispose so that this view gets no more
                    // callbacks from the property object.
                    this.documentProperty.UnregisterOnPropertyChanging(this.OnModelPropertyChanging);
                    this.documentProperty.UnregisterOnPropertyChanged(this.OnDocumentPropertyChanged);

                    this.documentProperty.Dispose();
                    this.documentProperty = null;
                }
                if (this.document != null)
                {
                    // Change tracking is turned off first. The Saved handler is only unregistered
                    // for type 1 documents.
                    this.SetChangeTracking(false);
                    if (this.document.Type == 1)
                        this.document.UnregisterSaved(this.OnDocumentSaved);
                    this.document.Dispose();
                    this.document = null;
                }
                if (this.RulesView != null)
                    this.RulesView.Dispose();
                if (this.FactsView != null)
                    this.FactsView.Dispose();
            }
            this.isDisposed = true;
        }

        private void AddUndoEntry(IMemento<ArrayList> n)
        {
            // Nothing is recorded while the history is replaying an undo or redo, so restoring a
            // state does not add a new entry.
            if (!this.undoHistory.InUndoRedo)
                this.undoHistory.Do(n);
        }

        private void SaveLogicalOperatorState()
        {
            if (this.document != null)
            {
                if ((this.document.RulesConfig != null) && (this.document.RulesConfig.LogicalOperators != null))
                {
                    // Only the first selected operator is captured. If none is selected, no entry
                    // is added.
                    LogicalOperator o = this.document.RulesConfig.LogicalOperators.FirstOrDefault(t => t.IsSelected);
                    if (o != null)
                    {
                        int index = this.document.RulesConfig.LogicalOperators.IndexOf(o);
                        // The key is the document's position in documentList plus the operator's
                        // index. For example, with the document at position 2 and its first
                        // operator selected, the memento gets (2, 0, o.Clone()).
                        RbsLogicalOperatorMemento m = new RbsLogicalOperatorMemento(this.documentList.IndexOf(this.document), index, o.Clone());
                        AddUndoEntry(m);
                    }
                }
            }
        }

        private void SaveFlowchartRuleState()
        {
            if (this.document != null)
            {
                if ((this.document.RulesConfig != null) && (this.document.RulesConfig.FlowchartRules != null))
                {
                    // Same pattern as the operator snapshot, applied to the first selected
                    // flowchart rule.
                    FlowchartRule r = this.document.RulesConfig.FlowchartRules.FirstOrDefault(t => t.IsSelected);
                    if (r != null)
                    {
                        int index = this.document.RulesConfig.FlowchartRules.IndexOf(r);
                        RbsFlowchartRuleMemento m = new RbsFlowchartRuleMemento(this.documentList.IndexOf(this.document), index, r.Clone());
                        AddUndoEntry(m);
                    }
                }
            }
        }

        private void SaveGoalState()
        {
            if (this.document != null)
            {
                if ((this.document.RulesConfig != null) && (this.document.RulesConfig.Goals != null))
                {
                    // Same pattern again, applied to the first selected goal.
                    Goal r = this.document.RulesConfig.Goals.FirstOrDefault(t => t.IsSelected);
                    if (r != null)
                    {
                        int index = this.document.RulesConfig.Goals.IndexOf(r);
                        RbsGoalMemento m = new RbsGoalMemento(this.documentList.IndexOf(this.document), index, r.Clone());
                        AddUndoEntry(m);
                    }
                }
            }
        }

        private void SaveRuleModeViewState()
        {
            if ((this.document != null) && (this.document.RulesConfig != null))
            {
                // Unlike the other snapshots, this one does not depend on a selection. It records
                // the current ModeView whenever a RulesConfig exists.
                RbsRuleModeViewMemento mm = new RbsRuleModeViewMemento(this.documentList.IndexOf(this.document), this.document.RulesConfig.ModeView);
                AddUndoEntry(mm);
            }
        }
    }
}
