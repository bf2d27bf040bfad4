/*
 * Runtime window that displays a graphics document and filters its Win32 messages. When loaded, it
 * replays cached window data into its WPF containers, hooks the window procedure and, depending on
 * the document, hides the header buttons before starting asynchronous initialisation. The hooks
 * block title-bar dragging, double-click maximising and minimise/maximise/restore according to the
 * document's Move flag, the ResizeMode and IsEnabled. The background tag methods first rebind
 * every screen tag to its internal tag. They then queue, at background priority, a value-changed
 * script call for each scriptable item whose script has not yet run.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Reflection;
using WPFHelpers;

using Editors;

using System.Timers;
using Kernel.Tag;

namespace Graphics
{
    public partial class GRuntimeView : Window, Objects.ScriptObjects.IGWindow, IRuntimeView, INotifyPropertyChanged, IDisposable
    {
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // windowData is set to null after the replay, so the cached containers are
                // deserialised only on the first load.
                if (windowData != null)
                {
                    // Cache
                    var TC = windowData;
                    // The lock keeps other code that locks the same dictionary from changing it
                    // while it is enumerated.
                    lock (TC)
                        foreach (var cache in TC)
                            DeserializeWPFObjectContainer(cache.Key, cache.Value);
                    windowData = null;
                }

                windowProcHook = new HwndSourceHook(HandleWindowMessage);
                mainHwndSource = HwndSource.FromHwnd(new System.Windows.Interop.WindowInteropHelper(this).Handle);
                mainHwndSource.AddHook(windowProcHook);

                // In suppressed mode a second hook only records user interaction; the header
                // buttons are left as they are.
                if (isSuppressed)
                {
                    secondHwndSource = HwndSource.FromHwnd(new System.Windows.Interop.WindowInteropHelper(this).Handle);
                    sysCommandHook = new HwndSourceHook(HandleSysCommand);
                    secondHwndSource.AddHook(sysCommandHook);
                }
                else
                {
                    var mainWindowHandle = new System.Windows.Interop.WindowInteropHelper(this).Handle;

                    if (!((GDocument)Document).ShowHeaderButtons)
                    {
                        // Index -16 reads the window style; clearing bit 0x00080000 (WS_SYSMENU)
                        // removes the system menu and its caption buttons.
                        int windowStyle = GetWindowLong(mainWindowHandle, -16);
                        SetWindowLong(mainWindowHandle, -16, windowStyle & ~0x00080000);
                    }

                    DrawMenuBar(mainWindowHandle);
                }

                // Any exception during loading is swallowed, so a failure here leaves the window
                // open but possibly not fully initialised.
                InitializeAsync();
            }
            catch { }
        }

        void ExecuteTemplatesWhenDocumentReady()
        {
            // Pending dispatcher work is processed first so templates run against a rendered
            // document.
            WPFHelper.DoEvents();
            if (gDocument != null)
                gDocument.ExecuteTemplatesAllOnTagChanged();
        }

        void HandleClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var window = (Document as GDocument).Dialog;
            // The && binds before ||, so closing is cancelled for any dialog, or for a styled
            // window with hidden header buttons; a None-style window without a dialog always
            // closes.
            if (((GDocument)Document).WindowStyle != Objects.Properties.GraphicsDocProperty.GraphicWindowStyle.None && !((GDocument)Document).ShowHeaderButtons || window)
                e.Cancel = true;
        }

        static IntPtr HandleSysCommand(IntPtr hwnd, int msg,
                                        IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // handled is never set, so minimise, maximise and restore still proceed after the
            // interaction time is stamped.
            if (msg == WM_SYSCOMMAND)
            {
                // Handle presses of the Minimize button.
                if (wParam.ToInt32() == SC_MINIMIZE)
                    ViewerTagManager.LastUserInteraction = DateTime.Now;
                if (wParam.ToInt32() == SC_MAXIMIZE)
                    ViewerTagManager.LastUserInteraction = DateTime.Now;
                if (wParam.ToInt32() == SC_RESTORE)
                    ViewerTagManager.LastUserInteraction = DateTime.Now;
            }
            return hwnd;
        }

        IntPtr HandleWindowMessage(IntPtr hwnd, int msg,
                                       IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                // When moving is off, caption clicks and double clicks on the title bar are
                // swallowed, so the window can be neither dragged nor maximised by
                // double-clicking.
                if (!((GDocument)Document).Move)
                {
                    handled = false;
                    // Caption clicks (0xa1) and caption double clicks (0xa3) on the title bar (2)
                    if ((msg == 0xa1 || msg == 0xa3) && wParam.ToInt32() == 2)
                        handled = true;
                    return IntPtr.Zero;
                }
                else if (ResizeMode == System.Windows.ResizeMode.NoResize)
                {
                    handled = false;
                    // With NoResize only the double click is blocked, so dragging still works but
                    // double-click maximising does not.
                    if (msg == 0xa3 && wParam.ToInt32() == 2)
                        handled = true;
                    return IntPtr.Zero;
                }
                else if (!IsEnabled)
                {
                    // When the window is disabled, messages whose wParam is a minimise, maximise
                    // or restore command are marked handled.
                    switch (wParam.ToInt32())
                    {
                        case SC_MINIMIZE:
                        case SC_MAXIMIZE:
                        case SC_RESTORE:
                            handled = true;
                            return IntPtr.Zero;
                    }
                }
            }
            catch { }
            return hwnd;
        }

        #region BackgroundTagUpdateTasks

        /// <summary>
        /// Updates the references of the screen tags and refreshes the scriptable graphic objects.
        /// </summary>
        public void UpdateScreenTagReference()
        {
            // Tag references are refreshed before objects are queued, so the queued scripts read
            // the updated tags.
            UpdateScreenTags(ref gDocument);
            RefreshGraphicObjects();
        }


        /// <summary>
        /// Updates the internal tag reference of every screen tag of the document.
        /// </summary>
        /// <param name="currentDoc"></param>
        void UpdateScreenTags(ref GDocument currentDoc)
        {
            foreach (var key in currentDoc.ScreenTags.Dic.Keys)
            {
                if (currentDoc.DocLogic != null)
                {
                    // Items whose key has no screen tag in DocLogic are skipped, and nothing is
                    // updated while DocLogic is null.
                    if (currentDoc.DocLogic.getScreenTag(key) != null)
                    {
                        currentDoc.DocLogic.getScreenTag(key).UpdateInternalTagReference();
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches an update for every scriptable item whose script has not been executed yet.
        /// </summary>
        void RefreshGraphicObjects()
        {
            // An item qualifies only if its type implements IScriptable and its executed flag is
            // the string "0"; any other value skips it.
            var actualObjects = gDocument.Items.Cast<Objects.IGraphicObject>().Where(o => o.GetType().GetInterfaces().Contains(typeof(Objects.IScriptable)) && (o as Objects.IScriptable).getVarI(Objects.ScriptObjects.ScriptManager.CSIsScriptExecuted) == "0").ToList();

            foreach (var o in actualObjects)
            {
                QueueObjectUpdate(o);
            }
        }

        /// <summary>
        /// Queues the value changed function of the item on the dispatcher.
        /// </summary>
        void QueueObjectUpdate(Objects.IGraphicObject item)
        {
            // CurrentDispatcher belongs to the calling thread, so the call runs on that thread's
            // queue after higher-priority work such as input and rendering.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                // The flag is checked again at dispatch time, because the script may have run
                // between queueing and execution, so it is not called twice.
                if ((item as Objects.IScriptable).getVarI(Objects.ScriptObjects.ScriptManager.CSIsScriptExecuted) == "0")
                    (item as Objects.IScriptable).callFunctionI(Objects.ScriptObjects.ScriptManager.CFonValueChanged);
            }), System.Windows.Threading.DispatcherPriority.Background);

        }
        #endregion
    }
}
