using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection.Emit;
using System.Windows;
using System.Xml.Serialization;
using System.Windows.Threading;
using System.Collections.Generic;

using Kernel.Tag;
using Kernel.Engine;
using Kernel.Logic;
using Kernel;

using Editors;
using Editors.Controls.Validation;

using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Graphics.Objects.Trend;
using ConfigSuite.Security;
using Graphics.Dialogs.Controls;
using ScreenTagItem = Graphics.Objects.Properties.ScreenTagItem;

namespace Graphics
{
    public partial class GDocument : Editors.AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        /// <summary>
        /// Returns null when there is no tag list, no match, or the lookup throws. With duplicate
        /// names, the first match wins.
        /// </summary>
        ScreenTagItem FindScreenTag(string name)
        {
            ScreenTagItem properTag = null;
            try
            {
                if (screenTags != null)
                {
                    properTag = screenTags.Items.FirstOrDefault(e => e.Name == name);
                }
            }
            catch { }
            return properTag;
        }

        /// <summary>
        /// Returns an empty string when there is no DocLogic, the value is null, or the lookup
        /// throws.
        /// </summary>
        string GetScreenTagText(string name)
        {
            string val = string.Empty;
            try
            {
                if (DocLogic != null)
                {
                    var tagValue = DocLogic.getScreenTagValue(name);
                    if(tagValue != null)
                    {
                        val = tagValue.ToString();
                    }
                }
            }
            catch { }
            return val;
        }

#if false // repeat of GDocumentPublic.cs
        public bool Title_AcceptExpressionValueEvent(GExpr property,
                                             string propertyName,
                                             string newValue,
                                             ref string m_sError,
                                             bool showMessageBox = true)
        {
            return TagsValidationRules.ValScript(newValue, true, true, true);
        }
#endif

        public void SubscribeObjects(IEngine eng, bool activate)
        {
            // Nothing is subscribed or unsubscribed while the document is disposing.
            if (this.isDisposing)
            {
                return;
            }

            if (activate)
            {
                // Only GTrend objects that are also GTrendScottPlot with TrendDefinitions add
                // their InitialPens count, so other trends add zero.
                List<IGraphicObject> mTrendList = graphicObjects.Where(g => g is GTrend).ToList();
                int gItemsCount = 0;
                foreach (var g in mTrendList)
                {
                    var t = g as GTrendScottPlot;

                    if ((t != null) && (t.TrendDefinitions != null))
                    {
                        gItemsCount += t.TrendDefinitions.InitialPens.Count;
                    }
                }

                // Buffer length depends on the total pen count. For example, 101 pens give 100000
                // values per buffer, while 100 pens give 1000000.
                if (gItemsCount > 100)
                {
                    ScottPlotValue.ValuesLength = 100000;
                }
                else
                {
                    ScottPlotValue.ValuesLength = 1000000;
                }

                foreach (var g in graphicObjects)
                {
                    if (g is GViewElement)
                    {
                        // A GViewElement is subscribed only when it is the only object on the
                        // screen. Otherwise it is skipped.
                        if (graphicObjects.Count == 1)
                        {
                            g.Subscribe(eng, activate);
                            FlushPendingActions();
                        }
                        continue;
                    }

                    if (IsUserObject)
                    {
                        AbstractGObject a = (g as AbstractGObject);
                        if (a != null)
                        {
                            // In a user object document, expressions are not run when subscribing.
                            a.ExecuteExprOnSubscribe = false;
                        }
                    }

                    // Each object is compiled against DocLogic before it subscribes, and pending
                    // actions are flushed after each one.
                    CompileObjects(g, DocLogic);

                    g.Subscribe(eng, activate);

                    FlushPendingActions();
                }
                return;
            }

            if (graphicObjects == null)
            {
                return;
            }

            // An exception ends the loop silently, so objects after the failing one stay
            // subscribed.
            try
            {
                foreach (var g in graphicObjects)
                {
                    if (g is GViewElement)
                        continue;

                    // Deactivation clears the compiled object only for these types. Other types
                    // keep theirs.
                    if (g is MultiTagViewer)
                    {
                        ((MultiTagViewer)g).CompiledObject = null;
                    }
                    else if (g is GTrend)
                    {
                        ((GTrend)g).CompiledObject = null;
                    }
                    else if (g is GComboBox)
                    {
                        ((GComboBox)g).CompiledObject = null;
                    }
                    else if (g is GListBox)
                    {
                        ((GListBox)g).CompiledObject = null;
                    }
                    else if (g is GAbstractGraph)
                    {
                        ((GAbstractGraph)g).CompiledObject = null;
                    }
                    else if (g is GMatrixGrid)
                    {
                        ((GMatrixGrid)g).CompiledObject = null;
                    }

                    // Objects without a Component are not unsubscribed.
                    if (g.Component != null)
                    {
                        g.Subscribe(eng, activate);
                    }
                }
            }
            catch
            {
            }
        }
    }
}
