/*
 * Screen logic that binds to a document's window and its "DataGrid1" and "Button1" objects,
 * forwards window properties and commands, and manages two screen-tag events. The Document setter
 * must run before any wrapper is used, since it fills the fields they read and Dispose releases.
 * getScreenTagValue turns a screen-tag expression into a runtime-call string through getScreenTag.
 * The event register and unregister methods keep each handler in an event's list at most once.
 */
namespace SmartView.CustomLogic
{
    using System;
    using System.Linq;
    using Graphics;
    using Graphics.Objects.ScriptObjects;
    using Kernel;
    using Kernel.Tag;
    using Kernel.Logic;
	using Kernel.AppClient;
    public class QueryTest : IDocumentLogic, IDisposable
    {
        /// <summary>
        /// Per instance, so each screen keeps its own window and Dispose clears only this one.
        /// </summary>
        private IGWindow m_oWindow;
        private static bool IsRunningWeb;
        private IGDataGrid m_DataGrid1;
        private IButton m_Button1;

        /// <summary>
        /// Write-only: it caches the window and looks up both controls by name, and an explicit
        /// cast throws if a found object has another type.
        /// </summary>
        public IGDocumentWrapper Document
        {
            set
            {
                m_oWindow = value.getWindow();
                this.m_DataGrid1 = (IGDataGrid)value.getScriptGraphicObjectByName("DataGrid1");
                this.m_Button1 = (IButton)value.getScriptGraphicObjectByName("Button1");
            }
        }
        private IGWindow Window => m_oWindow;
        private double Width { get => m_oWindow.Width; set => m_oWindow.Width = value; }
        private double Height { get => m_oWindow.Height; set => m_oWindow.Height = value; }
        private double Left { get => m_oWindow.Left; set => m_oWindow.Left = value; }
        private double Top { get => m_oWindow.Top; set => m_oWindow.Top = value; }
        private string Title { get => m_oWindow.Title; set => m_oWindow.Title = value; }

        private void Maximize() => m_oWindow.Maximize();
        private void Minimize() => m_oWindow.Minimize();
        private void Restore() => m_oWindow.Restore();
        private void Close() => m_oWindow.Close();
        private void Print(string title) => m_oWindow.Print(title);
        private void PrintTo(string printerName) => m_oWindow.PrintTo(printerName);

        private IGDataGrid DataGrid1 => this.m_DataGrid1;
        private IButton Button1 => this.m_Button1;

        public void setScreenTag(string varName, ScriptTagWrapper tag)
        {
        }

        public ScriptTagWrapper getScreenTag(string varName)
        {
            return null;
        }

        /// <summary>
        /// For example, "#Tag1.Value" splits into "#Tag1" and "Value"; if the tag's name is
        /// "Area/Tag1", the last path part "Tag1" is joined back with "Value", and "Tag1.Value"
        /// goes to NormalizeRuntimeCall.
        /// </summary>
        public object getScreenTagValue(string screenTagExpr)
        {
            try
            {
                var splits = new[] { screenTagExpr };
                if (screenTagExpr.Contains('.'))
                    splits = screenTagExpr.Split('.');

                // Replace strips every '#', not only a leading one, before the first part is
                // looked up.
                var tagName = getScreenTag(splits[0].Replace('#'.ToString(), ""))._Name;
                if (string.IsNullOrEmpty(tagName))
                    return null;

                // Only the text after the last '/' is kept; a name without '/' stays whole.
                tagName = tagName.Split('/').Last();
                if (splits.Length > 1)
                {
                    for (var i = 1; i < splits.Length; i++)
                    {
                        tagName += "." + splits[i];
                    }
                }
                return ScreenTagItem.NormalizeRuntimeCall(tagName);
            }
            catch { }
            return null;
        }

        public event ScreenTagChangingHandler ScreenTagChanging;

        /// <summary>
        /// Removing any matching copies before adding means that registering the same handler twice
        /// still leaves it in the list only once.
        /// </summary>
        public void RegisterOnScreenTagChanging(ScreenTagChangingHandler handler)
        {
            if (ScreenTagChanging == null)
            {
                ScreenTagChanging += handler;
            }
            else
            {
                UnregisterOnScreenTagChanging(handler);
                ScreenTagChanging += handler;
            }
        }

        public void UnregisterOnScreenTagChanging(ScreenTagChangingHandler handler)
        {
            if (ScreenTagChanging != null)
            {
                // GetInvocationList returns a snapshot array, so removing delegates inside the
                // loop does not disturb the iteration.
                foreach (Delegate d in ScreenTagChanging.GetInvocationList())
                {
                    // Matching on method and target, not on delegate identity, also catches a
                    // separate delegate instance that wraps the same method on the same object.
                    if (d.Method == handler.Method && d.Target == handler.Target)
                    {
                        ScreenTagChanging -= (ScreenTagChangingHandler)d;
                    }
                }
            }
        }

        private void OnScreenTagChanging(string screenTag)
        {
            ScreenTagChanging?.Invoke(screenTag);
        }

        public event ScreenTagChangedHandler ScreenTagChanged;

        /// <summary>
        /// Same once-only rule as RegisterOnScreenTagChanging, applied to the changed event.
        /// </summary>
        public void RegisterOnScreenTagChanged(ScreenTagChangedHandler handler)
        {
            if (ScreenTagChanged == null)
            {
                ScreenTagChanged += handler;
            }
            else
            {
                UnregisterOnScreenTagChanged(handler);
                ScreenTagChanged += handler;
            }
        }

        public void UnregisterOnScreenTagChanged(ScreenTagChangedHandler handler)
        {
            if (ScreenTagChanged != null)
            {
                // Each matching entry is removed in turn, so duplicates already in the list are
                // all cleared.
                foreach (Delegate d in ScreenTagChanged.GetInvocationList())
                {
                    if (d.Method == handler.Method && d.Target == handler.Target)
                    {
                        ScreenTagChanged -= (ScreenTagChangedHandler)d;
                    }
                }
            }
        }

        private void OnScreenTagChanged(string screenTag)
        {
            ScreenTagChanged?.Invoke(screenTag);
        }

        #region IDisposable Members

        /// <summary>
        /// Fields are nulled after disposal, so a second call does nothing; the window is only
        /// released, not closed.
        /// </summary>
        public void Dispose()
        {
            if (this.m_DataGrid1 != null)
            {
                this.m_DataGrid1.Dispose();
                this.m_DataGrid1 = null;
            }
            if (this.m_Button1 != null)
            {
                this.m_Button1.Dispose();
                this.m_Button1 = null;
            }
            if (m_oWindow != null)
                m_oWindow = null;
        }

        #endregion

        /// <summary>
        /// nameof passes the handler's own name, so a rename keeps the string in step.
        /// </summary>
        public void Services1(ILogicalUnit sender)
        {
            RunServiceClientHelper.RunServiceClient(nameof(Services1));
        }

        public void Startup(ILogicalUnit sender)
        {
            RunServiceClientHelper.RunServiceClient(nameof(Startup));
        }
    }
}
