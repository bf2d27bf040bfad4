/*
 * Sets up a runtime view window from its document's settings and keeps it in step with tag
 * changes. On load it deserializes any pending window data once, installs Win32 message hooks,
 * optionally removes the system menu and then calls OnLoad. The hooks block caption dragging,
 * double-click maximizing or system commands depending on the document's Move flag and the
 * window's enabled state, and record user interaction time. Refreshing screen tag references is
 * followed by queuing a refresh of every web browser item.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.ComponentModel;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using Cursors = System.Windows.Input.Cursors;

namespace Graphics
{
    public partial class GRuntimeView : Window, IGWindow, IRuntimeView, INotifyPropertyChanged, IDisposable
    {
        private void Window_Loaded(object o, RoutedEventArgs e)
        {
            try
            {
                // windowData is set to null after replay, so a second Loaded event does not
                // deserialize the same containers again.
                if (windowData != null)
                {
                    lock (windowData)
                    {
                        foreach (var pair in windowData)
                            DeserializeWPFObjectContainer(pair.Key, pair.Value);
                    }
                    windowData = null;
                }

                windowProcHook = new HwndSourceHook(mdph);
                mainHwndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
                mainHwndSource.AddHook(windowProcHook);

                // Both sources come from the same window handle, so mdph2 runs on the same
                // messages as mdph.
                if (isSuppressed)
                {
                    secondHwndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
                    sysCommandHook = new HwndSourceHook(mdph2);
                    secondHwndSource.AddHook(sysCommandHook);
                }
                else
                {
                    nint handle = new WindowInteropHelper(this).Handle;
                    if ((Document as GDocument).ShowHeaderButtons == false)
                    {
                        // Index -16 is GWL_STYLE and bit 19 is WS_SYSMENU, so clearing it removes
                        // the system menu and caption buttons; DrawMenuBar then repaints the
                        // frame.
                        SetWindowLong(handle, -16, GetWindowLong(handle, -16) & ~(1 << 19));
                    }
                    DrawMenuBar(handle);
                }

                OnLoad();
            }
            catch { }
        }

        private void executeTemplatesAllOnTagChanged()
        {
            // Pending dispatcher work is pumped first, so templates run after queued UI updates.
            WPFHelpers.WPFHelper.DoEvents();
            if (gDocument != null)
                gDocument.ExecuteTemplatesAllOnTagChanged();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing proceeds only when the style is None or header buttons are shown, and the
            // document is not a Dialog; every other case cancels it.
            if ((Document as GDocument).WindowStyle == System.Windows.WindowStyle.None || (Document as GDocument).ShowHeaderButtons)
            {
                if ((Document as GDocument).Dialog)
                    e.Cancel = true;
            }
            else
                e.Cancel = true;
        }

        private static nint mdph2(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Never sets handled, so minimize, maximize and restore still take effect after the
            // timestamp is recorded.
            if (msg == WM_SYSCOMMAND && (wParam.ToInt32() == SC_MINIMIZE || wParam.ToInt32() == SC_RESTORE || wParam.ToInt32() == SC_MAXIMIZE))
                Kernel.Tag.ViewerTagManager.LastUserInteraction = DateTime.Now;

            return hwnd;
        }

        private nint mdph(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            nint final = IntPtr.Zero;

            try
            {
                // When the window can be moved and resized, messages pass through, except that a
                // disabled window swallows maximize, minimize and restore values in wParam. msg is
                // not checked here.
                if ((Document as GDocument).Move && this.ResizeMode != System.Windows.ResizeMode.NoResize)
                {
                    if (!this.IsEnabled && (wParam.ToInt32() == SC_MAXIMIZE || wParam.ToInt32() == SC_MINIMIZE || wParam.ToInt32() == SC_RESTORE))
                    {
                        handled = true;
                        return final;
                    }
                    return hwnd;
                }

                handled = false;

                // Marking the caption click as handled stops the window from being dragged when
                // Move is off.
                if (msg == 0xA1 && !(Document as GDocument).Move && wParam.ToInt32() == 2)//left button and hit the title bar
                    handled = true;
                // 0xA3 is the caption double-click, which would otherwise maximize or restore the
                // window.
                if (msg == 0xA3 && wParam.ToInt32() == 2)
                    handled = true;

                return final;
            }
            catch
            {
                /*keeping silent*/
            }

            return hwnd;
        }

        public void UpdateScreenTagReference()
        {
            updateScreenTagReference(ref gDocument);

            // We must launch the webbrowser refresh process
            updateWebBrowserActive();
        }

        private void updateScreenTagReference(ref GDocument doc)
        {
            foreach (string t in doc.ScreenTags.Dic.Keys)
            {
                if (doc.DocLogic != null)
                {
                    // getScreenTag is called twice per key, and keys with no matching screen tag
                    // are skipped.
                    if (doc.DocLogic.getScreenTag(t) != null)
                    {
                        doc.DocLogic.getScreenTag(t).UpdateInternalTagReference();
                    }
                }
            }
        }

        private void updateWebBrowserActive()
        {
            System.Collections.Generic.List<IGraphicObject> WebBrowserList = gDocument.Items.Cast<IGraphicObject>().Where(x => x is GWebBrowser).ToList();

            foreach (GWebBrowser go in WebBrowserList)
            {
                // Background priority defers each Refresh until higher-priority dispatcher work
                // has finished.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => go.Refresh()), System.Windows.Threading.DispatcherPriority.Background);
            }
        }
    }
}
