using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Threading;
using Graphics;
using Graphics.Objects;
using Kernel.Engine;
using Kernel.Security;

namespace GraphicsEngine
{
    /// <summary>
    /// The members GEngine's pieces call and none declares, written from those calls, and the way the
    /// viewer runs it (EngType.graphics).
    /// </summary>
    public partial class GEngine
    {
        // The screens whose open logic has run, so a screen opened in a group screen runs it once.
        private static readonly ConditionalWeakTable<GDocument, object> initializedDocuments = new ConditionalWeakTable<GDocument, object>();

        private DispatcherTimer tasksTimer;

        private bool processingTasks;

        /// <summary>
        /// Opens a screen shown in a group screen: its OnWhile timer is made, and its view runs the
        /// screen's OnOpen logic and starts the timer (GTabRuntimeView.OnOpen), once.
        /// </summary>
        private void InitializeRuntimeInitFunc(GDocument document)
        {
            if (document == null || initializedDocuments.TryGetValue(document, out _))
                return;
            initializedDocuments.Add(document, null);

            (document.Items.FirstOrDefault(item => item is GViewElement) as GViewElement)?.InitOnWhile();
            if (document.Window is IRuntimeView view)
                view.OnOpen();
            else
                document.OnOpenGraphic();
        }

        /// <summary>
        /// A screen shown again from a group screen's cache: the OnWhile logic of the page each of its
        /// tabs shows starts again.
        /// </summary>
        private void GTab_InitOnWhile(GDocument document)
        {
            foreach (GTab tab in document.Items.OfType<GTab>())
            {
                GDocument page = (((tab.m_oTab?.SelectedItem as TabItem)?.Content as ScrollViewer)?.Content as GTabRuntimeView)?.Document;
                if (page?.Items.FirstOrDefault(item => item is GViewElement) is GViewElement element)
                {
                    element.InitOnWhile();
                    element.StartTimer();
                }
            }
        }

        /// <summary>
        /// Gives the first screen window the taskbar access of the user logged in.
        /// </summary>
        private void RefreshTaskbarAccess()
        {
            UpdateTaskbarAccess(SecurityHandler.CanAccessTaskbar);
        }

        /// <summary>
        /// EngType.graphics (the viewer's): the engine opens windows, so it runs on the thread that
        /// runs it (the UI thread): Starting there, then its events and tasks every 100 ms (the
        /// Threaded period) on that thread's dispatcher. Other kinds run as AbstractEngine runs them.
        /// </summary>
        public override bool Run(EngType type)
        {
            if (type != EngType.graphics)
                return base.Run(type);
            if (IsRunning)
                return true;

            _type = type;
            m_bIsRunning = true;
            m_bIsStarting = true;
            Starting();
            _started = true;

            tasksTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(100), DispatcherPriority.Background, OnTasksTimer, Dispatcher.CurrentDispatcher);
            tasksTimer.Start();
            return true;
        }

        private void OnTasksTimer(object sender, EventArgs e)
        {
            // A screen opened as a dialog runs a nested message loop: the queue is not entered again
            // from there.
            if (processingTasks)
                return;
            processingTasks = true;
            try
            {
                ProcessEvents();
                ProcessTasks();
            }
            finally
            {
                processingTasks = false;
            }
        }

        public override void Stop()
        {
            if (tasksTimer == null)
            {
                base.Stop();
                return;
            }

            tasksTimer.Stop();
            tasksTimer = null;
            _started = false;
            Stopping();
            m_bIsRunning = false;
        }
    }
}
