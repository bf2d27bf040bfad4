/*
 * Shuts down the graphics engine and filters incoming events. Dispose disposes the manager and
 * views, resets queued session states, clears handler delegates and unhooks static registrations.
 * OnEvent drops events whose object or pen belongs to a cached window, then passes the rest to the
 * base engine and the info's property container. QueueCommand adds command entries to the
 * loaded-items list, and the two Dispatch helpers wrap one value in a dictionary for OpenScreen.
 */
using System.Collections.Generic;
using Sessions;
using Editors;
using Graphics;
using Graphics.Helpers;
using Graphics.Objects;
using Graphics.Objects.Trend;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using ConfigSuite;
using ConfigSuite.Internationalization;

namespace GraphicsEngine
{
    public partial class GEngine : AbstractEngine, IGraphicsEngine
    {
        public void Dispose()
        {
            if (graphicsManager != null) { graphicsManager.Dispose(); graphicsManager = null; }
            // Each queued SessionState is Reset before the list is cleared and nulled; because
            // QueueCommand returns when the list is null, commands queued after Dispose are
            // dropped.
            if (loadedItems != null) { foreach (SessionState serial in loadedItems) { serial.Reset(); } loadedItems.Clear(); loadedItems = null; }
            // Each view's property collection is cleared and the view disposed inside the loop;
            // the dictionary itself is only cleared after enumeration ends.
            if (viewProperties != null) { foreach (GRuntimeView view in viewProperties.Keys) { viewProperties[view].Clear(); view.Dispose(); } viewProperties.Clear(); viewProperties = null; }
            if (actualView != null) { actualView.Dispose(); actualView = null; }
            if (_receivedEvents != null) { _receivedEvents.Clear(); _receivedEvents = null; }
            GGroupScreen.DisposeStaticProperties();
            openGraphicHandler = null;
            configUpdateHandler = null;
            cacheGraphicHandler = null;
            cacheCheckHandler = null;
            eventCallback = null;
            docState = null;
            openInScreenWithTagsHandler = null;
            groupScreenCloseHandler = null;
            WPFHelpers.Controls.GraphicsHelper.UnregisterGetScreen(GetScreenWindow);
            AbstractEngine.RestartEngine -= RestartEngineHandler;
            // Setting the static event to null after unsubscribing also removes every other
            // subscriber to RestartEngine.
            AbstractEngine.RestartEngine = null;
            return;
        }

        protected override void Stopping()
        {
            // Both log lines carry the local machine name, IP address and remote port, bracketing
            // the base stop.
            RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Detailed, RuntimeSource.PrivateLayout, string.Format(StringTable.StoppingGraphicsEngine, NetworkHelper.LocalMachineName, NetworkHelper.LocalIPAddress, RuntimeConfiguration.Program.RemotePort));
            base.Stopping();
            RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Detailed, RuntimeSource.PrivateLayout, string.Format(StringTable.StoppedGraphicsEngine, NetworkHelper.LocalMachineName, NetworkHelper.LocalIPAddress, RuntimeConfiguration.Program.RemotePort));
        }

        protected override string WatchedDirectory
        {
            get
            {
                return "Graphics";
            }
        }

        public override void OnEvent(Kernel.Tag.IEvent ev)
        {
            // An event tied to a cached window, through either Info or Handler, is ignored
            // entirely: neither the base engine nor the property container sees it.
            if (IsObjectCached(ev.Info as AbstractGObject)) return;
            if (IsObjectCached(ev.Handler as AbstractGObject)) return;

            Pena pena = ev.Handler as Pena;
            if (pena != null)
            {
                if (pena.IsCached) return;
            }

            base.OnEvent(ev);

            // The container's handler runs only after base processing and receives the event Id.
            IPropertyContainer pc = ev.Info as IPropertyContainer;
            if (pc != null)
            {
                pc.Handler(ev.Id);
            }
        }

        private bool IsObjectCached(AbstractGObject c)
        {
            if (c == null) return false;
            GDocument document = c.ParentDocument;
            if (document == null) return false;

            // With document caching disabled the object counts as uncached, except for a
            // GTabRuntimeView window, which still falls through to its own IsCached flag.
            if (!document.Cache.IsEnable.Value && !(document.Window is GTabRuntimeView))
            {
                return false;
            }

            if (document.Window != null)
            {
                return document.Window.IsCached;
            }

            // A document without a window is looked up as cached by its name.
            return CacheWindowsHelper.IsWindowCached(((AbstractDocument)document).Name);
        }

        private void QueueCommand(string cmd, Dictionary<string, string> d, bool upd)
        {
            if (loadedItems == null) return;
            List<SessionState> l = loadedItems;
            SessionState serial = new SessionState();

            serial.Handler = CacheTaskStep.Command;
            serial.Name = cmd;
            serial.Properties = d;
            // The update flag is stored as IsActive, and View captures whichever view is current
            // when the command is queued.
            serial.IsActive = upd;
            serial.View = actualView;
            l.Add(serial);
        }

        private void DispatchScreenValue(GGroupScreen screen, string task, string value)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            // A lone value is passed under the "_default_" key.
            values.Add("_default_", value);
            OpenScreen(screen, task, values);
        }

        private void DispatchScreenPair(GGroupScreen screen, string task, string key, string value)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add(key, value);
            OpenScreen(screen, task, values);
        }
    }
}
