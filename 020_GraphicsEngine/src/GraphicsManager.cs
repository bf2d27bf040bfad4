/*
 * Manages the runtime graphic views opened against a shared engine, which is held in a static
 * field so each constructor call replaces it for every instance. Views are opened or built through
 * OpenGraphicView and kept in a list that Close and Reload walk. Reload detaches and then
 * reattaches each view's document, objects and multi-tag viewers in a fixed order. Helper methods
 * start the on-screen keyboard for a configured language, queue the main runtime or kiosk window
 * on the dispatcher, and walk nested graphic objects to apply tab and group-screen updates.
 */
using ConfigSuite.ProjectSettings;
using Editors;
using Graphics;
using Graphics.Objects;
using Kernel.Engine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;

namespace GraphicsEngine
{
    public partial class GraphicsManager
    {
        static IEngine engine;
        List<GRuntimeView> views;
        GRuntimeView activeView;
        internal static GraphicsManager Instance;

        public IEngine GetEngine
        {
            get { return engine; }
        }


        public GraphicsManager(IEngine eng)
        {
            engine = eng;
            this.views = new List<GRuntimeView>();
        }

        public List<GRuntimeView> LoadedViews
        {
            get
            {
                return this.views;
            }
        }

        public void Close()
        {
            foreach (var view in this.LoadedViews)
            {
                view.Close();
            }
        }

        /// <summary>
        /// Each view's document must be a GDocument and the engine a GEngine, or the casts throw.
        /// Teardown runs first: object subscriptions, multi-tag viewer hooks, then the document
        /// subscription. Setup then runs in reverse: document, OnOpenGraphic, viewer hooks,
        /// objects.
        /// </summary>
        public void Reload()
        {
            foreach (Editors.IView view in LoadedViews)
            {
                //unhook
                ((GDocument)view.Document).SubscribeObjects(engine, false);

                var tagViewers = ((GDocument)view.Document).Items.Where(x => x is MultiTagViewer).ToList();
                foreach (var item in tagViewers)
                {
                    ((GEngine)GraphicsManager.engine).UnhookUpdateMTVDynamic(item as MultiTagViewer);
                }

                view.Document.Subscribe(engine, false);

                //activate
                view.Document.Subscribe(engine, true);
                ((GDocument)view.Document).OnOpenGraphic();

                // The viewer list is queried again so that hooks match the items present after
                // OnOpenGraphic.
                tagViewers = ((GDocument)view.Document).Items.Where(x => x is MultiTagViewer).ToList();
                foreach (var item in tagViewers)
                {
                    ((GEngine)GraphicsManager.engine).HookUpdateMTVDynamic(item as MultiTagViewer);
                }

                ((GDocument)view.Document).SubscribeObjects(engine, true);
            }
        }

        public void OpenGraphic(string sGraphic)
        {
            OpenGraphicView(sGraphic, false, true, null, false, false, null);
        }

        public void OpenGraphic(string sGraphic, Dictionary<string, string> tags, bool isOpenedSystemTray, GRuntimeView owner = null)
        {
            OpenGraphicView(sGraphic, false, true, tags, isOpenedSystemTray, false, owner);
        }

        /// <summary>
        /// Unlike OpenGraphic, this passes false as the third argument, passes the caller's caching
        /// flag, and returns the resulting view.
        /// </summary>
        public GRuntimeView GetGraphic(string sGraphic, Dictionary<string, string> tags, bool caching)
        {
            return OpenGraphicView(sGraphic, false, false, tags, false, caching, null);
        }

        private void StartOnScreenKeyboard()
        {
            // Returns at once if an "osk" process is already running, so a second keyboard is
            // never launched.
            if (Process.GetProcessesByName("osk").Count() != 0)
            {
                return;
            }

            var installedLanguages = InputLanguage.InstalledInputLanguages.Cast<InputLanguage>().Select(t => t.Culture.ToString()).ToList();

            CultureInfo culture = null;

            // Only these four names set a culture. Any other value leaves culture null when it is
            // passed to KeyboardLayout.Load.
            switch (ProjectSettingsHandler.KioskLanguage)
            {
                case "Português":
                    culture = new CultureInfo("pt-BR");
                    break;
                case "Deutsch":
                    culture = new CultureInfo("de-DE");
                    break;
                case "English":
                    culture = new CultureInfo("en-US");
                    break;
                case "Français":
                    culture = new CultureInfo("fr-FR");
                    break;
            }

            KeyboardLayout.Load(culture);

            Process p = new Process();
            p.StartInfo = new ProcessStartInfo(@"osk.exe");
            p.StartInfo.UseShellExecute = true;
            p.StartInfo.CreateNoWindow = true;
            p.Start();

            int count = 0;

            // Polls the process list in a tight loop until osk appears. It gives up after 100000
            // checks without sleeping, so the method may return before the keyboard is running.
            while (Process.GetProcessesByName("osk").Count() == 0)
            {
                if (count >= 100000)
                {
                    break;
                }

                count++;
            }
        }

        /// <summary>
        /// The work is queued on the current thread's dispatcher rather than run inline. The type
        /// must have a constructor taking this GraphicsManager and must be a MainRuntime, or the
        /// cast fails when the queued call runs.
        /// </summary>
        private void RunOnUiThread(Type c)
        {
            Dispatcher.CurrentDispatcher.BeginInvoke(new ThreadStart(() =>
            {
                var runtime = (MainRuntime)Activator.CreateInstance(c, this);
                runtime.Show();
            }));
        }
        private void RegisterKioskViews()
        {
            if (!ProjectSettingsHandler.KioskMode)
            {
                RunOnUiThread(typeof(MainRuntime));
            }
            else
            {
                RunOnUiThread(typeof(MainKiosk));
            }
        }
        /// <summary>
        /// The object e must be both an AbstractDocument and a GDocument. Type checks run in order,
        /// and the first match handles o. User objects and groupings recurse into their children,
        /// so nested tabs and group screens are reached at any depth.
        /// </summary>
        private static void ApplyToGraphicObjects(object o, object e)
        {
            if (o == null) return;
            if (e == null) return;

            var GTabObj = o as GTab;

            if (GTabObj != null)
            {
                UpdateGTabItems(GTabObj, engine, true, ((AbstractDocument)e).FullNameDocument, ((GDocument)e).IsCaching);
                return;
            }

            var GroupScreenObj = o as GGroupScreen;

            if (GroupScreenObj != null)
            {
                ApplyGroupScreen(GroupScreenObj, e);
                return;
            }

            var GroupObj = o as GUserObject;

            if (GroupObj != null)
            {
                foreach (var item in GroupObj.Children)
                {
                    ApplyToGraphicObjects(item, e);
                }
                return;
            }

            var GroupingObj = o as GGrouping;

            if (GroupingObj != null)
            {
                foreach (var item in GroupingObj.Children)
                {
                    ApplyToGraphicObjects(item, e);
                }
            }
        }
    }
}
