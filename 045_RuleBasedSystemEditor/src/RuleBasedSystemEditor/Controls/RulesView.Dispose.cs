/*
 * Tears down the rules view by walking the visual trees under spRules and wpAllActions to detach
 * the handlers this view hooked onto rule expressions, their config controls, labels and images.
 * It then disposes the cached facts, closes the operator dialog and disposes blockView. The isBusy
 * flag makes the body run at most once, since later calls return at the first check.
 */
using System.Windows.Controls;
using System.Windows;
using System.Linq;
using System;

using ConfigSuite.Internationalization;
using ConfigSuite.Log;

using WPFHelpers;

using RuleBasedSystemEditor.Dialogs;
using RuleBasedSystemEditor.Properties;

using System.Windows.Markup;
using System.CodeDom.Compiler;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Collections.Generic;
using Memento;

using Kernel.Helpers;

namespace RuleBasedSystemEditor.Controls
{
    public partial class RulesView : UserControl
    {
        #region IDisposable members

        protected virtual void Dispose(bool disposing)
        {
            if (isBusy)
                return;

            if (disposing)
            {
                // Only grids whose Tag is a RuleExpression are processed; other grids are skipped.
                foreach (Grid g in WPFHelper.FindAllVisualChild<Grid>(this.spRules))
                {
                    RuleExpression re = g.Tag as RuleExpression;
                    if (re != null)
                    {
                        // Each config control inside the grid drops its three subscriptions before
                        // the owning expression is unsubscribed and disposed.
                        foreach (RuleExpressionConfig rec in WPFHelper.FindAllVisualChild<RuleExpressionConfig>(g))
                        {
                            rec.UnregisterCompoundDo(RaiseCompoundDo);
                            rec.UnregisterExpressionChanged(OnExpressionChanged);
                            rec.UnregisterDeleteExpression(SyncExpressionPanels);
                        }
                        re.UnregisterGetRuleFacts(Expression_GetRuleFactsEvent);
                        re.UnregisterGetDocName(Expression_GetDocNameEvent);
                        re.Dispose(disposing);
                    }
                }

                foreach (Label l in WPFHelper.FindAllVisualChild<Label>(this.spRules))
                {
                    // The label's Tag type shows which click handler it received. Separately, a
                    // label whose text equals the localized add caption also loses
                    // OnRuleLabelMouseDown, whatever its Tag.
                    if (l.Tag is RuleExpression)
                        l.PreviewMouseDown -= OnOperatorLabelClick;
                    else if (l.Tag is Rule)
                    {
                        l.PreviewMouseDown -= Btn_Modifier_Click;
                    }
                    if ((l.Content != null) && (l.Content.ToString() == StringTable.Rbs_Rules_PlusAdd))
                    {
                        l.PreviewMouseDown -= OnRuleLabelMouseDown;
                    }
                }

                foreach (Image im in WPFHelper.FindAllVisualChild<Image>(this.wpAllActions))
                {
                    if (im.Source != null)
                    {
                        // Images are told apart by their source text, and "Delete" is tested
                        // first. A source containing both words loses only Image_PreviewMouseDown.
                        if (im.Source.ToString().Contains("Delete"))
                            im.PreviewMouseDown -= Image_PreviewMouseDown;
                        else if (im.Source.ToString().Contains("Edit"))
                            im.PreviewMouseDown -= Image_Edit_PreviewMouseDown;
                    }
                }

                if (factCache != null)
                {
                    // Null entries in the cache are skipped. The cache is then cleared and nulled,
                    // so a second pass could not reach these facts.
                    foreach (KeyValuePair<string, IFact> kv in factCache)
                    {
                        IFact f = kv.Value;
                        if (f != null)
                            f.Dispose(disposing);
                    }
                    factCache.Clear();
                    factCache = null;
                }

                if (editOperatorDialog != null)
                {
                    editOperatorDialog.Close();
                    editOperatorDialog = null;
                }
                if (visibilityConverter != null)
                    visibilityConverter = null;
                if (blockView != null)
                {
                    blockView.Dispose();
                }
            }

            // Set even when disposing is false, so a finalizer-style call also blocks any later
            // cleanup.
            isBusy = true;

        }

        #endregion
    }
}
