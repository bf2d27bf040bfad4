/*
 * Closes graphic views and tears down the manager's resources. CloseGraphic compares each loaded
 * view's document path with a requested graphic path, ignoring case and slash direction, then
 * closes and logs every match. OnViewClosed does no cleanup itself: it queues a DispatchState on
 * the current dispatcher at application-idle priority. Dispose detaches this manager's handlers
 * from every view while holding a lock on the view list, disposes the views and the active view,
 * and drops the engine reference. The nested classes hold type-test predicates over graphic
 * objects and a class-wide preview mouse-down registration.
 */
namespace GraphicsEngine
{
    using Graphics;
    using Graphics.Objects;
    using Kernel.Messages;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows;

    public partial class GraphicsManager
    {
        #region Methods

        /// <summary>
        /// Closes every loaded view whose document path, shortened by GetParcialPath, equals
        /// sGraphic once backslashes are turned into forward slashes, compared case-insensitively
        /// in the current culture. For example, a view at Screens\Main.gr matches sGraphic
        /// screens/main.gr. A null or empty sGraphic does nothing.
        /// </summary>
        public void CloseGraphic(string sGraphic)
        {
            if (!string.IsNullOrEmpty(sGraphic))
            {
                // Matches are gathered first and closed in a second loop, so closing a view never
                // happens while LoadedViews is being enumerated.
                List<GRuntimeView> toRemove = new List<GRuntimeView>();
                foreach (GRuntimeView window in this.LoadedViews)
                {
                    string runtimeGraphicRelativePath = Kernel.Helpers.Paths.GetParcialPath(window.Document.FullName);
                    // A view whose partial path comes back null or empty is skipped and can never
                    // match.
                    if (!string.IsNullOrEmpty(runtimeGraphicRelativePath))
                    {
                        // Both sides are normalized to forward slashes, so a path written with
                        // either separator compares equal.
                        runtimeGraphicRelativePath = runtimeGraphicRelativePath.Replace(@"\", @"/");
                        if (runtimeGraphicRelativePath.Equals(sGraphic.Replace(@"\", @"/"), StringComparison.CurrentCultureIgnoreCase))
                        {
                            toRemove.Add(window);
                        }
                    }
                }
                foreach (GRuntimeView window in toRemove)
                {
                    window.Close();
                    // One Debug entry is logged per closed view, so two views showing the same
                    // graphic produce two entries. The message uses sGraphic as the caller passed
                    // it, together with the local machine name, IP address and remote port.
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Debug, RuntimeSource.Output, string.Format(ConfigSuite.Internationalization.StringTable.GraphicsManager_ScreenClosed, sGraphic, Kernel.Helpers.NetworkHelper.LocalMachineName, Kernel.Helpers.NetworkHelper.LocalIPAddress, ConfigSuite.RuntimeConfiguration.Program.RemotePort));
                }
            }
        }

        /// <summary>
        /// Packs this manager and the closing view into a DispatchState and queues its CloseView on
        /// the current thread's dispatcher at ApplicationIdle priority. The cleanup therefore runs
        /// after the Closed event has returned and after higher-priority dispatcher work.
        /// </summary>
        private void OnViewClosed(object sender, EventArgs e)
        {
            DispatchState state = new DispatchState();
            state.Manager = this;
            state.ClosingView = sender;
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new System.Action(state.CloseView), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Tears down in a fixed order: the views, then the active view, then the engine reference.
        /// Any exception is caught and discarded, and the steps after the one that threw do not
        /// run.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (this.views != null)
                {
                    List<GRuntimeView> windows = this.views;
                    bool _locked = false;
                    try
                    {
                        // Monitor.Enter with the ref flag sets _locked only once the lock is held,
                        // so the finally block releases the monitor only if it was taken.
                        System.Threading.Monitor.Enter(windows, ref _locked);
                        foreach (GRuntimeView runWindow in this.views)
                        {
                            // Handlers are removed before each view is disposed, so disposing a
                            // view can no longer call OnViewClosed, OnRuntimeViewClosing or
                            // OnViewLoaded on this manager.
                            runWindow.Closed -= new EventHandler(OnViewClosed);
                            runWindow.Closing -= new System.ComponentModel.CancelEventHandler(OnRuntimeViewClosing);
                            runWindow.Loaded -= new RoutedEventHandler(OnViewLoaded);
                            runWindow.Dispose();
                        }
                    }
                    finally
                    {
                        if (_locked)
                        {
                            System.Threading.Monitor.Exit(windows);
                        }
                    }
                    // Clearing the list and nulling it happen after the lock is released. With
                    // views set to null, a second Dispose call skips this whole block.
                    this.views.Clear();
                    this.views = null;
                }
                if (this.activeView != null)
                {
                    this.activeView.Dispose();
                    // Nulling the field keeps a repeated Dispose from touching this view again.
                    this.activeView = null;
                }
                if (engine != null)
                {
                    // Only the reference is dropped; the engine is not disposed here.
                    engine = null;
                }
            }
            catch
            {
            }
        }
        #endregion

        /// <summary>
        /// Holds type-test predicates over graphic objects and static delegate slots typed to match
        /// them, along with an input-language-to-culture-name selector. Many methods repeat the
        /// same test under different names: MultiTagViewer, GTab and GUserObject checks each appear
        /// several times.
        /// </summary>
        [Serializable]
        private sealed class DelegateCache
        {
            /// <summary>
            /// The predicates are instance methods, so any delegate built from them is bound to
            /// this single shared object.
            /// </summary>
            public static readonly DelegateCache Instance = new DelegateCache();
            /// <summary>
            /// These static slots start out null, and no method in this class assigns them.
            /// </summary>
            public static Func<IGraphicObject, bool> ItemFilter01;
            public static Func<IGraphicObject, bool> ItemFilter02;
            public static Func<System.Windows.Forms.InputLanguage, string> CultureNameSelector;
            public static Func<IGraphicObject, bool> ItemFilter03;
            public static Func<IGraphicObject, bool> ItemFilter04;
            public static Func<IGraphicObject, bool> ItemFilter05;
            public static Func<IGraphicObject, bool> ItemFilter06;
            public static Func<IGraphicObject, bool> ItemFilter07;
            public static Func<IGraphicObject, bool> ItemFilter08;
            public static Func<IGraphicObject, bool> ItemFilter09;
            public static Func<IGraphicObject, bool> ItemFilter10;
            public static Func<IGraphicObject, bool> ItemFilter11;
            public static Func<IGraphicObject, bool> ItemFilter12;
            public static Func<IGraphicObject, bool> ItemFilter13;
            public static Func<IGraphicObject, bool> ItemFilter14;
            public static Func<IGraphicObject, bool> ItemFilter15;
            public static Func<IGraphicObject, bool> ItemFilter16;
            public static Func<IGraphicObject, bool> ItemFilter17;
            public static Func<IGraphicObject, bool> ItemFilter18;
            public static Func<IGraphicObject, bool> ItemFilter19;
            public static Func<IGraphicObject, bool> ItemFilter20;
            public static Func<IGraphicObject, bool> ItemFilter21;
            public static Func<IGraphicObject, bool> ItemFilter22;
            public static Func<IGraphicObject, bool> ItemFilter23;
            public static Func<IGraphicObject, bool> ItemFilter24;
            public static Func<IGraphicObject, bool> ItemFilter25;
            public static Func<IGraphicObject, bool> ItemFilter26;
            public static Func<IGraphicObject, bool> ItemFilter27;
            public static Func<IGraphicObject, bool> ItemFilter28;
            public static Func<IGraphicObject, bool> ItemFilter29;

            internal bool IsTagViewer(IGraphicObject oGObject)
            {
                // An is test returns false for null and true for MultiTagViewer or any subclass.
                return oGObject is MultiTagViewer;
            }

            internal bool IsTagViewerCheck(IGraphicObject oGObject)
            {
                return oGObject is MultiTagViewer;
            }

            internal string GetCultureName(System.Windows.Forms.InputLanguage c)
            {
                // A null argument throws. An English (United States) input language yields en-US.
                return c.Culture.Name;
            }

            internal bool MatchesExactTypeA(IGraphicObject item)
            {
                // This is an exact type test, so subclasses of GViewElement do not match. The "is"
                // filters in this class also accept subclasses.
                return item.GetType().Equals(typeof(global::Graphics.GViewElement));
            }

            internal bool IsTagViewerItem(IGraphicObject oGObject)
            {
                return oGObject is MultiTagViewer;
            }

            internal bool MatchesExactTypeB(IGraphicObject item)
            {
                // This calls GetType on item, so a null item throws NullReferenceException instead
                // of returning false as the is tests do.
                return item.GetType().Equals(typeof(global::Graphics.GViewElement));
            }

            internal bool MatchesExactTypeC(IGraphicObject item)
            {
                return item.GetType().Equals(typeof(global::Graphics.GViewElement));
            }

            internal bool IsTabObject(IGraphicObject oObject)
            {
                // True for GTab or any subclass, and false for null.
                return oObject is GTab;
            }

            internal bool IsUserObject(IGraphicObject oItem)
            {
                // True for GUserObject or any subclass, and false for null.
                return oItem is GUserObject;
            }

            internal bool IsTabItem(IGraphicObject oItem)
            {
                return oItem is GTab;
            }

            internal bool IsTagViewerElement(IGraphicObject oGObject)
            {
                return oGObject is MultiTagViewer;
            }

            internal bool IsVideoPlayer(IGraphicObject oItem)
            {
                // True for GVideoPlayer or any subclass, and false for null.
                return oItem is GVideoPlayer;
            }

            internal bool IsTabElement(IGraphicObject oItem)
            {
                return oItem is GTab;
            }

            internal bool IsUserObjectItem(IGraphicObject oItem)
            {
                return oItem is GUserObject;
            }

            internal bool IsTabOne(IGraphicObject oItem)
            {
                return oItem is GTab;
            }

            internal bool IsTabTwo(IGraphicObject oObject)
            {
                return oObject is GTab;
            }

            internal bool MatchesExactTypeD(IGraphicObject item)
            {
                return item.GetType().Equals(typeof(global::Graphics.GViewElement));
            }

            internal bool IsTagViewerTwo(IGraphicObject oGObject)
            {
                return oGObject is MultiTagViewer;
            }

            internal bool IsGroupScreen(IGraphicObject oObject)
            {
                // True for GGroupScreen or any subclass, and false for null.
                return oObject is GGroupScreen;
            }

            internal bool IsTagViewerThree(IGraphicObject oGObject)
            {
                return oGObject is MultiTagViewer;
            }

            internal bool IsTabThree(IGraphicObject oItem)
            {
                return oItem is GTab;
            }

            internal bool IsUserObjectTwo(IGraphicObject oItem)
            {
                return oItem is GUserObject;
            }

            internal bool IsTabFour(IGraphicObject oItem)
            {
                return oItem is GTab;
            }

            internal bool IsTagViewerFour(IGraphicObject oGObject)
            {
                return oGObject is MultiTagViewer;
            }

            internal bool IsViewElement(IGraphicObject obj)
            {
                // This accepts GViewElement and its subclasses, while the MatchesExactType methods
                // reject subclasses.
                return obj is Graphics.GViewElement;
            }

            internal bool IsTabFive(IGraphicObject oItem)
            {
                return oItem is GTab;
            }

            internal bool IsUserObjectThree(IGraphicObject oItem)
            {
                return oItem is GUserObject;
            }

            internal bool IsTabSix(IGraphicObject oItem)
            {
                return oItem is GTab;
            }

            internal bool IsTagViewerFive(IGraphicObject oGObject)
            {
                return oGObject is MultiTagViewer;
            }

            internal bool MatchesExactTypeE(IGraphicObject item)
            {
                return item.GetType().Equals(typeof(global::Graphics.GViewElement));
            }
        }

        private sealed partial class InputCaptureHost
        {
            /// <summary>
            /// ElementType must be set before RegisterPreviewMouseDown runs; it names the class
            /// whose instances all receive the handler.
            /// </summary>
            public Type ElementType;
            public GraphicsManager owner;
            public RoutedEventHandler previewMouseDownHandler;

            /// <summary>
            /// Registers a class handler, so PreviewMouseDown on every instance of ElementType
            /// reaches this host, not just one element. The delegate is created once and cached, so
            /// repeated calls pass the same delegate. WPF provides no way to unregister a class
            /// handler.
            /// </summary>
            internal void RegisterPreviewMouseDown()
            {
                RoutedEventHandler handler = this.previewMouseDownHandler;
                if (handler == null)
                {
                    handler = new RoutedEventHandler(this.OnPreviewMouseDown);
                    this.previewMouseDownHandler = handler;
                }

                EventManager.RegisterClassHandler(this.ElementType, UIElement.PreviewMouseDownEvent, handler);
            }

            /// <summary>
            /// Starts the asynchronous capture work through an AsyncVoidMethodBuilder. The state
            /// machine receives this host and the sender, with State set to -1, and Start runs it
            /// on this thread until its first incomplete await. Because the builder is for a void
            /// method, the event handler returns without a task to await or observe.
            /// </summary>
            internal void OnPreviewMouseDown(object o, RoutedEventArgs e)
            {
                CaptureMouseStateMachine stateMachine = default(CaptureMouseStateMachine);
                stateMachine.Builder = AsyncVoidMethodBuilder.Create();
                stateMachine.Host = this;
                stateMachine.Control = o;
                stateMachine.State = -1;
                stateMachine.Builder.Start<CaptureMouseStateMachine>(ref stateMachine);
            }

            [StructLayout(LayoutKind.Auto)]
            private partial struct CaptureMouseStateMachine : IAsyncStateMachine
            {
                /// <summary>
                /// Set to -1 by OnPreviewMouseDown before the builder starts the machine.
                /// </summary>
                public int State;
                public AsyncVoidMethodBuilder Builder;
                /// <summary>
                /// Control holds the element that raised PreviewMouseDown, and Host holds the
                /// InputCaptureHost, both typed as object.
                /// </summary>
                public object Control;
                public object Host;
            }
        }
    }
}
