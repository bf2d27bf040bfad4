/*
 * Supplies the mouse-down logic accessor and the mouse-up handling for graphic objects that carry
 * actions. On release, the handler brings the hosting window forward and checks edit-action
 * permission. It then acts by object kind: a label opens its link through the shell, and a button
 * with a non-zero button type may ask for an e-signature, toggle a tag value, open a target
 * graphic and close its runtime view. Afterwards it stops pending timers and runs any mouse-up
 * logic. When pass-through is enabled in project settings, it replays the same event on the object
 * beneath the pointer.
 */
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Security;
using Graphics.Helpers;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Security;
using Kernel.Tag;
using System;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers.MockHelper;
using Kernel.Logic;
using ServiceCommonTypes;

namespace Graphics.Objects
{
    public abstract partial class AbstractGObjectWithAction : AbstractGObject
    {
        /// <summary>
        /// Logic run on mouse down, looked up by a key built from the object name. With no Name,
        /// the getter yields null and RetrieveLogic is not called.
        /// </summary>
        [AttributeCategory("Category_Script")]
        [OrderCategory((short)12)]
        [AttributeDescription("Description_MouseDown")]
        [AttributeDisplayName("DisplayName_MouseDown")]
        [AttributeTooltip("PropertyGrid_Script_MouseDown")]
        public GLogic MouseDown
        {
            get
            {
                if (Name == null)
                    return null;
                // For an object named Pump1 the key is Pump1_MouseDown. The field is passed by
                // reference, so RetrieveLogic may assign MouseDownLogic itself.
                return RetrieveLogic(ref MouseDownLogic, string.Format("{0}_{1}", Name.Text, "MouseDown"));
            }
            set
            {
                MouseDownLogic = value;
            }
        }

        /// <summary>
        /// Runs when the mouse button is released over the object. It is also called, with the same
        /// event arguments, on an object lying below another one when pass-through is on.
        /// </summary>
        protected void MouseUpHandler(object sender, MouseEventArgs e)
        {
            if (ParentDocument.Window != null)
            {
                // Only a WPF Window is activated; other window hosts are left as they are.
                if (ParentDocument.Window is Window && !((Window)ParentDocument.Window).IsActive)
                {
                    ((Window)ParentDocument.Window).Activate();
                }
            }

            // Without permission the handler leaves at once with e.Handled unchanged, so no link,
            // button action, logic or pass-through runs.
            if (!Kernel.Security.PermissionHandler.CanEditDoAction(this))
            {
                return;
            }

            if (this is GLabel)
            {
                // An empty link marks the click handled and opens nothing; timers, mouse-up logic
                // and pass-through still run below.
                if (string.IsNullOrEmpty(((GLabel)this).Url.Expression))
                {
                    e.Handled = true;
                }
                else
                {
                string url = ((GLabel)this).Url.Expression.Trim();
                // Links already beginning with http, https included, are handed to the shell as
                // given.
                if (url.StartsWith("http"))
                {
                    try
                    {
                        Process.Start(new ProcessStartInfo
                        {
                            FileName = url,
                            CreateNoWindow = true,
                            UseShellExecute = true,
                            WindowStyle = ProcessWindowStyle.Hidden
                        });
                    }
                    catch { }
                }
                else
                {
                    string www = "";
                    if (!url.StartsWith("www."))
                    {
                        www = "www.";
                    }

                    bool opened = false;
                    try
                    {
                        Process.Start(new ProcessStartInfo
                        {
                            FileName = "http://" + www + url,
                            CreateNoWindow = true,
                            UseShellExecute = true,
                            WindowStyle = ProcessWindowStyle.Hidden
                        });
                        opened = true;
                    }
                    catch { }

                    // The https form is tried only if starting the http form threw; every failure
                    // is swallowed without notice.
                    if (!opened)
                    {
                        try
                        {
                            Process.Start(new ProcessStartInfo
                            {
                                FileName = "https://" + www + url,
                                CreateNoWindow = true,
                                UseShellExecute = true,
                                WindowStyle = ProcessWindowStyle.Hidden
                            });
                        }
                        catch { }
                    }
                }
                }
            }

            // Button actions apply only when the button type index is not 0; in every other case
            // the else branch below stops the press and hold timers instead.
            if (this is GButton && ((GButton)this).ButtonAction.ButtonType.SelectedIndex != 0)
            {
                GButton button = (GButton)this;

                if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.AuditEnabled && button.HasEsign())
                {
                    // When ShowEsignWindow returns false, the handler ends before any tag,
                    // navigation or close step, without marking the event handled.
                    if (!EsignHelper.ShowEsignWindow(button, ""))
                    {
                        return;
                    }
                }

                if (button.ButtonAction.ToogleTag.IsEnabledChecked && !string.IsNullOrEmpty(button.ButtonAction.ToogleTag.Expr))
                {
                    GPropEditTag tag = button.ButtonAction.ToogleTag;
                    string dataType = ViewerTagManager.GetTagType(tag.Expr);
                    ViewerTagManager.GetTagProperty(button.ButtonAction.ToogleTag.Expr, 0, true);
                    // Tags of type DateTime, or with no known type, are not toggled.
                    if (dataType != null && dataType != "DateTime")
                    {
                        int n = button.NumberOfDecimals.Value;
                        string myF = $"F{n}";
                        double p = 0;
                        // s is zero written with the button's decimal places in the current
                        // culture: with 2 decimals it is 0.00, or 0,00 where the comma is the
                        // separator. A stored value in that form therefore counts as zero.
                        string s = p.ToString(myF);
                        // Null becomes 0; false, 0 or the formatted zero become 1; any other text,
                        // such as 1 or true, becomes 0.
                        if (tag.Expression == null)
                            tag.Expression = "0";
                        else if (tag.Expression.ToLower().Trim().Equals("false"))
                            tag.Expression = "1";
                        else if (tag.Expression.ToLower().Trim().Equals("0"))
                            tag.Expression = "1";
                        else if (tag.Expression.ToLower().Trim().Equals(s))
                            tag.Expression = "1";
                        else
                            tag.Expression = "0";
                    }
                }

                if (button.ButtonAction.ActionTarget.IsEnabledChecked && button.ButtonAction.ActionTarget.SelectedValue != null)
                {
                    // The path cache is reset before the target graphic opens. The event is marked
                    // handled here only when the view will not close, since the close branch marks
                    // it itself.
                    Paths.ResetCache();
                    button.executeOpenGraphicAction();
                    if (!button.ButtonAction.SelfClose.Value)
                    {
                        e.Handled = true;
                    }
                }

                // Self-closing returns early, so the release timer, mouse-up logic and
                // pass-through below are skipped for such buttons.
                if (button.ButtonAction.SelfClose.Value)
                {
                    if (ParentDocument.Window is GRuntimeView)
                    {
                        ParentDocument.Window.Close();
                    }
                    else
                    {
                        // When the document's window is not itself a runtime view, the nearest
                        // GRuntimeView ancestor in the visual tree is closed, if one exists.
                        GRuntimeView view = Mock.GetVisualParent<GRuntimeView>(ParentDocument.Window as Visual);
                        if (view != null)
                        {
                            view.Close();
                        }
                    }

                    e.Handled = true;
                    return;
                }
            }
            else
            {
                // Press and hold timers are stopped for every object other than a button with a
                // non-zero type.
                if (pressTimer != null)
                {
                    pressTimer.Dispose();
                    pressTimer = null;
                }

                if (holdTimer != null)
                {
                    holdTimer.Dispose();
                    holdTimer = null;
                }
            }

            if (releaseTimer != null)
            {
                releaseTimer.Dispose();
                releaseTimer = null;
            }

            // Mouse-up logic is subscribed to the engine on first use, except in unit-test runs,
            // and then executed.
            if (MouseUpLogic != null && MouseUpLogic.LogicalUnit != null)
            {
                if (!ConfigSuite.ProjectSettings.ProjectSettingsHandler.IsUnitTest && !MouseUpLogic.LogicalUnit.IsSubscribed)
                {
                    MouseUpLogic.LogicalUnit.Subscribe(_engine, this, GetLogicID(MouseUpLogic.LogicalUnit), true);
                }

                MouseUpLogic.LogicalUnit.Execute(MouseUpLogic.LogicalUnit);
            }

            // Pass-through hit-tests the pointer position on the parent canvas and replays the
            // same event on the object found there. Any exception in this step is swallowed.
            if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.EventFallThroughObjects)
            {
                try
                {
                    if (Component.Parent is Canvas panel)
                    {
                        // MouseUpHitTestResult is given as the hit-test callback; the outcome is
                        // then read from the hitResult field.
                        VisualTreeHelper.HitTest(panel, null, MouseUpHitTestResult, new PointHitTestParameters(e.MouseDevice.GetPosition(panel)));
                        if (hitResult != null)
                        {
                            // The hit visual's Tag is cast to the graphic object, and a Tag of
                            // another type throws into the catch. When the Tag is empty,
                            // GetObjectBelow supplies the object instead.
                            AbstractGObjectWithAction goBelow = (AbstractGObjectWithAction)((FrameworkElement)hitResult.VisualHit).Tag;
                            if (goBelow == null)
                            {
                                goBelow = GetObjectBelow();
                            }

                            if (goBelow != null && goBelow.IsEnabled.ExpressionBool)
                            {
                                // Only enabled objects receive the forwarded event, and that call
                                // may forward it again to the next object down.
                                goBelow.MouseUpHandler(hitResult.VisualHit, e);
                            }

                            // Clearing the field keeps a later release from reusing this result.
                            hitResult = null;
                        }
                    }
                }
                catch
                { }
            }

            // Every path that reaches this point marks the event handled, whatever ran above.
            e.Handled = true;
        }
    }
}
