/*
 * Handles mouse release on an actionable graphic object and exposes its mouse-down logic. The
 * handler first brings the hosting WPF window to the front and stops early if the permission check
 * fails. Labels with a URL launch it through the shell and then carry on. Buttons with a non-zero
 * action type toggle a tag, open a target graphic and may close their runtime view, and that
 * branch always returns. Every other path disposes pending timers, runs the mouse-up logic unit
 * and, when fall-through is enabled, forwards the event to the enabled object under the pointer.
 */
using System;
using System.Windows.Media;
using System.Windows.Input;
using Graphics.Helpers;
using Graphics.Logic;
using Kernel;
using Kernel.Logic.Expressions;
using Kernel.Security;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.AttributeHelper;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    #region AbstractGObjectWithAction
    public abstract partial class AbstractGObjectWithAction : AbstractGObject
    {
        #region Event Handlers
        protected void MouseUpHandler(object sender, MouseEventArgs e)
        {
            // The window is activated only when it is a WPF Window that is not already active, and
            // this happens before the permission check.
            if (ParentDocument != null && ParentDocument.Window != null)
            {
                if (ParentDocument.Window is System.Windows.Window)
                {
                    if (!((Window)ParentDocument.Window).IsActive)
                    {
                        ((Window)ParentDocument.Window).Activate();
                    }
                }
            }

            // On denied permission the handler returns without setting e.Handled.
            if (!PermissionHandler.CanEditDoAction((ConfigSuite.Security.IObjectSecurity)this))
                return;

            // There is no return after the label branch, so a label also goes on to the timer,
            // logic and fall-through steps below.
            if (this is GLabel && !string.IsNullOrEmpty(((GLabel)this).Url.Expression))
            {
                bool started = false;
                String expr = "", url = "";
                url = ((GLabel)this).Url.Expression.Trim();
                // Any URL starting with "http", including "https", is launched as written, and
                // launch exceptions are swallowed.
                if (url.StartsWith(@"http"))
                {
                    try
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo()
                        {
                            WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                            UseShellExecute = true,
                            CreateNoWindow = true,
                            FileName = url,
                        });
                    }
                    catch
                    { }
                }
                else
                {
                    if (url.StartsWith(@"www."))
                        expr = "";
                    else
                        expr = @"www.";

                    try
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo()
                        {
                            WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                            UseShellExecute = true,
                            CreateNoWindow = true,
                            FileName = @"http://" + expr + url,
                        });
                        started = true;
                    }
                    catch
                    { }

                    // The https form is tried only when the http launch threw an exception.
                    if (!started)
                    {
                        try
                        {
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo()
                            {
                                WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                                UseShellExecute = true,
                                CreateNoWindow = true,
                                FileName = @"https://" + expr + url,
                            });
                        }
                        catch
                        { }
                    }
                }
            }

            // Every path through this button branch returns, so such buttons never reach the
            // timers, the mouse-up logic or fall-through.
            if (this is GButton && ((GButton)this).ButtonAction.ButtonType.SelectedIndex != 0)
            {
                GButton button = (GButton)this;

                // The e-signature window is shown only when auditing is on and the button requires
                // it, and a false result aborts the whole action.
                if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.AuditEnabled && button.HasEsign())
                {
                    if (!EsignHelper.ShowEsignWindow((ConfigSuite.Security.IObjectSecurity)button, ""))
                        return;
                }

                if (button.ButtonAction.ToogleTag.IsEnabledChecked && !string.IsNullOrEmpty(button.ButtonAction.ToogleTag.Expr))
                {
                    GPropEditTag prop = button.ButtonAction.ToogleTag;
                    string parameter = Kernel.Tag.ViewerTagManager.GetTagType(prop.Expr);

                    Kernel.Tag.ViewerTagManager.GetTagProperty(button.ButtonAction.ToogleTag.Expr, 0, true);

                    // Tags with a null type or the "DateTime" type are left unchanged.
                    if (parameter != null && parameter != "DateTime")
                    {
                        int number = 0;
                        // Val is zero formatted with the button's decimal count, so with 2
                        // decimals it is "0.00" in the current culture and that text also counts
                        // as off.
                        string Val = number.ToString("F" + button.NumberOfDecimals.Value);

                        // A null expression becomes "0". "false", "0" or Val (compared after
                        // lower-casing and trimming) becomes "1", and any other value becomes "0".
                        if (prop.Expression == null)
                        {
                            prop.Expression = "0";
                        }
                        else
                        {
                            string current = prop.Expression.ToLower().Trim();
                            if (current.Equals("false") || current.Equals("0") || current.Equals(Val))
                            {
                                prop.Expression = "1";
                            }
                            else
                            {
                                prop.Expression = "0";
                            }
                        }
                    }
                }

                // The path cache is reset before the target graphic opens. Without self-close, the
                // event is marked handled and nothing more runs.
                if (button.ButtonAction.ActionTarget.IsEnabledChecked && button.ButtonAction.ActionTarget.SelectedValue != null)
                {
                    Kernel.Helpers.Paths.ResetCache();
                    button.executeOpenGraphicAction();
                    if (!button.ButtonAction.SelfClose.Value)
                    {
                        e.Handled = true;
                        return;
                    }
                }

                // When self-close is off and no target action ran, the handler returns here
                // without setting e.Handled.
                if (!button.ButtonAction.SelfClose.Value)
                    return;

                // The runtime view is closed directly when it is the window itself, and otherwise
                // it is looked up as a visual ancestor of the window.
                if (ParentDocument.Window is GRuntimeView)
                {
                    ParentDocument.Window.Close();
                }
                else
                {
                    GRuntimeView runtimeView = WPFHelpers.MockHelper.Mock.GetVisualParent<GRuntimeView>(ParentDocument.Window as System.Windows.Media.Visual);
                    if (runtimeView != null)
                    {
                        runtimeView.Close();
                    }
                }
                e.Handled = true;
                return;
            }

            // All three pending timers are disposed and set to null, so a later release finds none
            // of them.
            if (openTimer != null)
            {
                openTimer.Dispose();
                openTimer = null;
            }
            if (delayTimer != null)
            {
                delayTimer.Dispose();
                delayTimer = null;
            }
            if (releaseTimer != null)
            {
                releaseTimer.Dispose();
                releaseTimer = null;
            }

            if (mouseUpLogic != null && mouseUpLogic.LogicalUnit != null)
            {
                // Subscription is skipped in unit tests and done only once. Execute then receives
                // the logical unit itself as its single argument.
                if (!ConfigSuite.ProjectSettings.ProjectSettingsHandler.IsUnitTest && !mouseUpLogic.LogicalUnit.IsSubscribed)
                {
                    mouseUpLogic.LogicalUnit.Subscribe(_engine, this, GetLogicID(mouseUpLogic.LogicalUnit), true);
                }
                mouseUpLogic.LogicalUnit.Execute(new object[] { mouseUpLogic.LogicalUnit });
            }

            if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.EventFallThroughObjects)
            {
                try
                {
                    if (Component.Parent is Canvas)
                    {
                        // The hit test runs on the parent canvas at the pointer position, and
                        // hitTestResult is read afterwards.
                        VisualTreeHelper.HitTest((Canvas)Component.Parent, null,
                            new HitTestResultCallback(MouseUpHitTestResult),
                            new PointHitTestParameters(e.MouseDevice.GetPosition((Canvas)Component.Parent)));
                        if (hitTestResult != null)
                        {
                            // The hit visual's Tag gives the target object, and
                            // GetFallThroughObject is used when the Tag is null. The event is
                            // forwarded only if that object is enabled, and the result is then
                            // cleared so a later event cannot reuse it.
                            AbstractGObjectWithAction hitObject = (AbstractGObjectWithAction)((FrameworkElement)hitTestResult.VisualHit).Tag;
                            if (hitObject == null)
                                hitObject = GetFallThroughObject();
                            if (hitObject != null && hitObject.IsEnabled.ExpressionBool)
                                hitObject.MouseUpHandler(hitTestResult.VisualHit, e);
                            hitTestResult = null;
                        }
                    }
                }
                catch
                { }
            }
            // Every path that reaches the end marks the event handled, whether or not any logic
            // ran.
            e.Handled = true;
        }
        #endregion

        #region Properties
        [AttributeDescription("Description_MouseDown")]
        [AttributeDisplayName("DisplayName_MouseDown")]
        [OrderCategory(12)]
        [AttributeTooltip("PropertyGrid_Script_MouseDown")]
        [AttributeCategory("Category_Script")]
        public GLogic MouseDown
        {
            get
            {
                // Returns null while Name is unset. Otherwise the backing field is passed by
                // reference with the key "<Name.Text>_MouseDown", so a name "Pump1" gives
                // "Pump1_MouseDown".
                return (Name == null) ? null : RetrieveLogic(ref mouseDownLogic,
                   string.Format("{0}_{1}", Name.Text, ("MouseDown")));
            }
            set
            {
                // The setter stores the value directly with no Name check, and the getter still
                // returns null while Name is null.
                mouseDownLogic = value;
            }
        }
        #endregion
    }
    #endregion
}
