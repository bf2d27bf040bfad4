/*
 * Connects the document's graphic objects to an engine or disconnects them from it. On activation
 * it first sizes the shared ScottPlot value buffer from the total pen count. It then attaches
 * DocLogic as the CompiledObject of each object and its nested children through SubscribeItem,
 * subscribes each object to the engine and flushes the engine's pending actions. On deactivation
 * it clears CompiledObject on selected control types and unsubscribes objects that have a
 * Component. While a cleanup is pending, both paths do nothing.
 */
using ConfigSuite.Security;
using Editors;
using Graphics.Dialogs.Controls;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Logic;
using Graphics.Objects.PanelSmartMessages;
using Graphics.Objects.Properties;
using Kernel.Engine;
using Kernel.Logic;
using Kernel.Tag;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using Scripting.Project;
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
using WPFHelpers;
using WPFHelpers.Utils;
using Path = System.IO.Path;
using Point = System.Windows.Point;

namespace Graphics
{
    partial class GDocument
    {
        public void SubscribeObjects(IEngine eng, bool activate)
        {
            if (isCleanupPending)
                return;

            if (activate)
            {
                // Pens from every ScottPlot trend are summed. Two trends of 60 pens give 120,
                // which is above 100, so ValuesLength becomes 100000; exactly 100 pens keep
                // 1000000.
                var trends = graphicObjects.Where(item => item is GTrendScottPlot).ToList();
                int penCount = 0;
                foreach (var item in trends)
                {
                    var trend = item as GTrendScottPlot;
                    if (trend != null)
                        penCount += trend.TrendDefinitions.InitialPens.Count;
                }
                if (penCount > 100)
                    Objects.Trend.ScottPlotValue.ValuesLength = 100000;
                else
                    Objects.Trend.ScottPlotValue.ValuesLength = 1000000;
            }
            else
            {
                if (graphicObjects == null)
                    return;
                // Any exception ends the loop silently, so objects after the failing one stay
                // subscribed.
                try
                {
                    foreach (var item in graphicObjects)
                    {
                        if (item is GViewElement)
                            continue;
                        if (item is MultiTagViewer)
                            (item as MultiTagViewer).CompiledObject = null;
                        else if (item is GTrend)
                            (item as GTrend).CompiledObject = null;
                        else if (item is GComboBox)
                            (item as GComboBox).CompiledObject = null;
                        else if (item is GListBox)
                            (item as GListBox).CompiledObject = null;
                        else if (item is GAbstractGraph)
                            (item as GAbstractGraph).CompiledObject = null;
                        else if (item is GMatrixGrid)
                            (item as GMatrixGrid).CompiledObject = null;

                        if (item.Component != null)
                            (item as IPropertyContainer).Subscribe(eng, activate);
                    }
                }
                catch
                {
                }
                return;
            }

            // Reached only on activation, since the deactivation branch returns.
            foreach (var item in graphicObjects)
            {
                if (item is GViewElement)
                {
                    // A document holding nothing but a view element would otherwise never reach
                    // the flush at the end of the loop.
                    if (graphicObjects.Count == 1)
                        FlushPendingActions();
                    continue;
                }
                // Objects inside a user object do not evaluate their expressions when subscribed.
                if (IsUserObject)
                {
                    var v = item as AbstractGObject;
                    if (v != null)
                        v.ExecuteExprOnSubscribe = false;
                }
                if (activate)
                    SubscribeItem(item, DocLogic);
                else
                    SubscribeItem(item, null);
                (item as IPropertyContainer).Subscribe(eng, activate);
                FlushPendingActions();
            }
        }
        /// <summary>
        /// Recursively sets CompiledObject on the object and, for user objects and groupings, on
        /// every nested child, so passing null detaches a whole subtree.
        /// </summary>
        void SubscribeItem(IGraphicObject childObj, IDocumentLogic subscriber)
        {
            if (childObj == null)
                return;
            childObj.CompiledObject = subscriber;

            if (childObj is GUserObject)
            {
                var uobj = childObj as GUserObject;
                { foreach (var childItem in uobj.Children) SubscribeItem(childItem, subscriber); }
            }
            else if (childObj is Objects.GGrouping)
            {
                var grp = childObj as Objects.GGrouping;
                { foreach (var childItem in grp.Children) SubscribeItem(childItem, subscriber); }
            }
        }

        /// <summary>
        /// Runs the engine's pending actions on the first call only; setting actionsPending makes
        /// later calls do nothing while the flag stays true.
        /// </summary>
        void FlushPendingActions()
        {
            if (!actionsPending)
            {
                WPFHelpers.Utils.GEngineHelper.ExecutePendingActions();
                actionsPending = true;
            }
        }
    }
}
