/*
 * Handles runtime input for the window: it records the time of the last mouse or key activity,
 * switches the cursor to a hand over action objects that would respond, sends hot keys to the
 * graphic objects registered for them, and writes the window position back to bound tags. Three
 * pieces of shared state drive this. The hotKeyObjects map is filled and emptied by child
 * documents, hitActionObjects is refilled by the hit-test callback on each mouse move, and
 * pressedKeys tracks which keys are held so each key event can be classed as down, while or up.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Editors;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;

using Kernel;
using Kernel.Logic;
using ConfigSuite;
using ConfigSuite.ProjectSettings;
using Kernel.Tag;
using System.Timers;

namespace Graphics
{

    public partial class GRuntimeView : Window, IGWindow, IRuntimeView, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Subscription uses a compare-exchange loop rather than a lock: it combines the handler
        /// with a snapshot of the delegate and stores the result only if the field still holds that
        /// snapshot, otherwise it retries with the newer value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler2;
                var handler = propertyChanged;
                do
                {
                    handler2 = handler;
                    var newValue = (PropertyChangedEventHandler)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, newValue, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                PropertyChangedEventHandler handler2;
                var handler = propertyChanged;
                do
                {
                    handler2 = handler;
                    var newValue = (PropertyChangedEventHandler)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, newValue, handler2);
                }
                while (handler != handler2);
            }
        }

        protected void SetChanged(string name)
        {
            // Raises PropertyChanged with the given property name; with no subscribers nothing
            // happens.
            if (propertyChanged != null)
            {
                this.propertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }


        /// <summary>
        /// The child document adds its hot keys into the shared hotKeyObjects map that
        /// ExecuteHotKeys consults; a null child is ignored.
        /// </summary>
        public void AddChildDocumentHotKeys(GDocument child)
        {
            if (child != null)
            {
                child.GetRegisteredHotKeys(hotKeyObjects);
            }
        }

        /// <summary>
        /// Counterpart of AddChildDocumentHotKeys, letting the child take its hot keys back out of
        /// the shared map.
        /// </summary>
        public void RemoveChildDocumentHotKeys(GDocument child)
        {
            if (child != null)
            {
                child.RemoveRegisteredHotKeys(hotKeyObjects);
            }
        }


        private void OnViewerMouseDown(object pSender, MouseButtonEventArgs pE)
        {
            ViewerTagManager.LastUserInteraction = DateTime.Now;
        }

        private void OnMouseMoveHitTest(object pSender, System.Windows.Input.MouseEventArgs pE)
        {
            // Update user input
            ViewerTagManager.LastUserInteraction = DateTime.Now;


            // Break when objects are not hit tested
            if (!ProjectSettingsHandler.EventFallThroughObjects)
            {
                return;
            }
            // Must be emptied first because MyHitTestResult only appends, so entries from the
            // previous move would otherwise linger.
            hitActionObjects.Clear();


            // Assign new visual hit
            Point p = Mouse.GetPosition(this);
            // WPF calls MyHitTestResult for every visual under the pointer, which fills
            // hitActionObjects in hit-test order.
            VisualTreeHelper.HitTest(this, null, new HitTestResultCallback(MyHitTestResult), new PointHitTestParameters(p));


            // Objects & state updating
            if (hitActionObjects.Count > 0)
            {
                // Traverse overlaid code objects
                bool flag;
                // The first object that qualifies sets the hand cursor and ends the handler, so
                // later objects in the list are not examined.
                foreach (AbstractGObjectWithAction gauwa in hitActionObjects)
                {
                    // Rest flags
                    flag = false;

                    // Action
                    GButton gbutton = gauwa as GButton;
                    if (gbutton != null)
                    {
                        if (gbutton.VisibilityValue == Visibility.Visible)
                        {
                            // Hidden buttons never qualify; a button of type "Action" qualifies
                            // through its ButtonAction code, any other button type through its own
                            // code.
                            if (gbutton.ButtonAction.ButtonType.SelectedValue.Equals("Action"))
                            {
                                flag = gbutton.ButtonAction.hasCode();
                            }
                            else
                            {
                                flag = gauwa.hasCode();
                            }
                        }
                    }

                    // Update
                    else if (gauwa.hasCode())
                    {
                        flag = true;
                    }

                    // Primitive
                    else
                    {
                        GLabel glabel = gauwa as GLabel;
                        // Any other object without code qualifies only if it is a label with a
                        // non-empty URL expression.
                        flag = glabel != null && !string.IsNullOrEmpty(glabel.Url.Expression);
                    }

                    if (flag)
                    {
                        // OverrideCursor affects the whole application and stays set until a later
                        // move finds no qualifying object and resets it to Arrow.
                        pE.MouseDevice.OverrideCursor = System.Windows.Input.Cursors.Hand;
                        return;
                    }
                }
            }


            // Break on default 
            if (pE.MouseDevice.OverrideCursor == Cursors.Arrow)
            {
                return;
            }

            // Reset cursor
            pE.MouseDevice.OverrideCursor = Cursors.Arrow;
        }


        /// <summary>
        /// Keeps the Tag of any hit FrameworkElement that is an action object, and always returns
        /// Continue so visuals stacked beneath the top one are collected too.
        /// </summary>
        public HitTestResultBehavior MyHitTestResult(System.Windows.Media.HitTestResult pResult)
        {
            // Some visuals might not be FrameworkElements
            if (pResult.VisualHit is FrameworkElement && (pResult.VisualHit as FrameworkElement).Tag != null)
            {
                // Objects might not be what they are cast to
                if ((pResult.VisualHit as FrameworkElement).Tag is AbstractGObjectWithAction)
                {
                    hitActionObjects.Add((pResult.VisualHit as FrameworkElement).Tag as AbstractGObjectWithAction);
                }
            }
            
            // Continue
            return HitTestResultBehavior.Continue;
        }

        
        private void ExecuteHotKeys(System.Windows.Input.KeyEventArgs pKey)
        {
            // Store hotkey values
            GHotKeys key = new GHotKeys(pKey);
            if (!hotKeyObjects.ContainsKey(key))
            {
                return;
            }

            // Retrieve objects
            List<IGraphicObject> list = hotKeyObjects[key].ToList();
            if (list == null || list.Count == 0)
            {
                return;
            }

            // Determine execution type
            HotKeyExecuteAction hotKeyType;
            if (pKey.IsDown)
            {
                // For example, the first press of a key that is not yet in pressedKeys gives
                // KeyDown and the key is recorded. Auto-repeat down events while it is held give
                // KeyWhile. The release gives KeyUp and the key is removed.
                hotKeyType = pressedKeys.Contains(pKey.Key) ? HotKeyExecuteAction.KeyWhile : HotKeyExecuteAction.KeyDown;
            }
            else
            {
                hotKeyType = HotKeyExecuteAction.KeyUp;
            }

            if (hotKeyType == HotKeyExecuteAction.KeyDown)
            {
                if (!pressedKeys.Contains(pKey.Key))
                {
                    pressedKeys.Add(pKey.Key);
                }
            }

            else if (hotKeyType == HotKeyExecuteAction.KeyUp)
            {
                // Ignore releases of keys that were never registered as pressed
                if (!pressedKeys.Contains(pKey.Key))
                {
                    return;
                }
                pressedKeys.Remove(pKey.Key);
            }


            // Execute objects
            foreach (IGraphicObject obj in list)
            {
                // Allow TextBox editing
                if (!(Keyboard.PrimaryDevice.FocusedElement is TextBox))
                {
                    // Hot keys are skipped while a TextBox has keyboard focus so typing reaches
                    // the box. Handled is set only when an object actually receives the key.
                    obj.ExecuteHotKey(key, hotKeyType);
                    pKey.Handled = true;
                }
            }
        }


        private void OnKeyDownHandled(object sender, KeyEventArgs e)
        {
            // Update user input
            Kernel.Tag.ViewerTagManager.LastUserInteraction = DateTime.Now;

            // Only key-down events refresh the last-interaction time; key-up does not.
            this.ExecuteHotKeys(e);
        }


        private void OnKeyUpHandled(object sender, KeyEventArgs e)
        {
            // Releases go through the same routine, which classes them as KeyUp or drops them if
            // the press was never recorded.
            this.ExecuteHotKeys(e);
        }


        private void OnDeactivatedClearKeys(object sender, EventArgs e)
        {
            // Clear keys to prevent misplaced release events
            if (this.pressedKeys != null)
            {
                // A key released while the window is inactive never reaches this window. Clearing
                // the list makes its next press count as KeyDown again rather than KeyWhile, and a
                // stray later release is ignored. The list is created here if it does not exist
                // yet.
                this.pressedKeys.Clear();
            }
            else
            {
                this.pressedKeys = new List<Key>();
            }
        }


        private void SaveWindowLocation(object sender, EventArgs e)
        {
            GDocument doc = Document as GDocument;
            if (doc != null)
            {
                // The current Top and Left are written back only when that coordinate is bound to
                // a tag expression, so fixed positions are left as they are.
                if (doc.WindowLocation._TopTag.LogicalExpr != null && doc.WindowLocation._TopTag.LogicalExpr.HasTagExpression)
                {
                    doc.WindowLocation._TopTag.Expression = Top.ToString();
                }
                if (doc.WindowLocation._LeftTag.LogicalExpr != null && doc.WindowLocation._LeftTag.LogicalExpr.HasTagExpression)
                {
                    doc.WindowLocation._LeftTag.Expression = Left.ToString();
                }
            }
        }

        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
       
        #region IDisposable Members

        /// <summary>
        /// Calls Dispose(true) and suppresses finalization, since the cleanup has already run.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
