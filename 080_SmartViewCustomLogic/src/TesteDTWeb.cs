/*
 * Binds a window and a button from the hosting document, then passes window size, position, title
 * and state calls straight through to that window. Screen tag lookup returns nothing here, so
 * value resolution falls back to null. Changing and changed callbacks can be registered, each
 * handler at most once. The button handler computes elapsed time since 1970-01-01 several ways and
 * writes each result out for comparison.
 */
using System;
using Kernel.Alarm;
using Graphics;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;
using Kernel.Logic;
using static ZentaDex.Libs.SVApplications;
using static ZentaDex.Libs.PHIFunctionLibraryTemplate;
using System.Linq;
using Kernel.AppClient;

namespace SmartView.CustomLogic
{
    public class TesteDTWeb : IDocumentLogic, IDisposable
    {
        private IGWindow m_oWindow = null;

        /// <summary>
        /// Must be set before any window member is used, since they all dereference m_oWindow; a
        /// null wrapper throws here.
        /// </summary>
        public IGDocumentWrapper Document
        {
            set
            {
                // Each instance keeps its own window.
                m_oWindow = value.getWindow();
                // A missing object casts to null, which Dispose tolerates; an object of another
                // type throws InvalidCastException.
                m_Button1 = (IButton)value.getScriptGraphicObjectByName("Button1");
            }
        }

        #region Window
        /// <summary>
        /// These members only forward to the bound window and fail with NullReferenceException
        /// after Dispose clears it.
        /// </summary>
        private IGWindow Window { get { return m_oWindow; } }
        private double Width
        {
            get { return m_oWindow.Width; }
            set { m_oWindow.Width = value; }
        }
        private double Height
        {
            get { return m_oWindow.Height; }
            set { m_oWindow.Height = value; }
        }
        private double Left
        {
            get { return m_oWindow.Left; }
            set { m_oWindow.Left = value; }
        }
        private double Top
        {
            get { return m_oWindow.Top; }
            set { m_oWindow.Top = value; }
        }
        private string Title
        {
            get { return m_oWindow.Title; }
            set { m_oWindow.Title = value; }
        }
        private void Maximize()
        {
            m_oWindow.Maximize();
        }
        private void Minimize()
        {
            m_oWindow.Minimize();
        }
        private void Restore()
        {
            m_oWindow.Restore();
        }
        private void Close()
        {
            m_oWindow.Close();
        }
        private void Print(string title)
        {
            m_oWindow.Print(title);
        }
        #endregion Window

        #region ScreenTag
        public void setScreenTag(string varName, ScriptTagWrapper tag)
        {

        }
        public ScriptTagWrapper getScreenTag(string varName)
        {
            return null;
        }
        /// <summary>
        /// Example: "#Tag.Field.Sub" splits into ["#Tag","Field","Sub"]; every '#' is stripped from
        /// the first part, which is looked up; a tag name "Area/Tag" is cut to "Tag"; the remaining
        /// parts are appended, giving "Tag.Field.Sub".
        /// </summary>
        public object getScreenTagValue(string screenTagExpr)
        {
            try
            {
                string[] subItems = new[] { screenTagExpr };
                if (screenTagExpr.Contains('.'))
                {
                    subItems = screenTagExpr.Split('.');
                }
                // Any failure in the lookup, including a null tag, lands in the empty catch and
                // yields null.
                string name = getScreenTag(subItems[0].Replace('#' + "", ""))._Name.Split('/').Last();
                if (subItems.Length > 1)
                {
                    for (int i = 1; i < subItems.Length; i++)
                    {
                        name += '.' + subItems[i];
                    }
                }

                return ScreenTagItem.NormalizeRuntimeCall(name);
            }
            catch { }
            return null;
        }
        public event ScreenTagChangingHandler ScreenTagChanging = null;
        /// <summary>
        /// Register a callback procedure to be called when screen tag is changing
        /// </summary>
        /// <param name="handler">Function that receives the screen tag that is being changed</param>
        public void RegisterOnScreenTagChanging(ScreenTagChangingHandler handler)
        {
            if (ScreenTagChanging == null)
            {
                ScreenTagChanging += handler;
                return;
            }
            // Drops earlier registrations with the same method and target first, so registering
            // twice leaves one subscription.
            UnregisterOnScreenTagChanging(handler);
            ScreenTagChanging += handler;
        }

        /// <summary>
        /// Remove callback procedure registration
        /// </summary>
        /// <param name="handler">Registered callback procedure</param>
        public void UnregisterOnScreenTagChanging(ScreenTagChangingHandler handler)
        {
            // GetInvocationList returns a separate array, so removing entries while looping over
            // it is allowed; matching by Method and Target removes every copy.
            if (ScreenTagChanging != null)
                foreach (ScreenTagChangingHandler method in ScreenTagChanging.GetInvocationList())
                    if (method.Method == handler.Method && method.Target == handler.Target)
                        ScreenTagChanging -= method;
        }
        /// <summary>
        /// The null check prevents a NullReferenceException when no handler is subscribed.
        /// </summary>
        void OnScreenTagChanging(string screenTag)
        {
            if (ScreenTagChanging != null)
                ScreenTagChanging(screenTag);
        }

        public event ScreenTagChangedHandler ScreenTagChanged = null;
        /// <summary>
        /// Register a callback procedure to be called when screen tag is changed
        /// </summary>
        /// <param name="handler">Function that receives the screen tag that has changed</param>
        public void RegisterOnScreenTagChanged(ScreenTagChangedHandler handler)
        {
            if (ScreenTagChanged == null)
            {
                ScreenTagChanged += handler;
                return;
            }
            // Same de-duplication as the changing event: a handler is removed before being added
            // again.
            UnregisterOnScreenTagChanged(handler);
            ScreenTagChanged += handler;
        }

        /// <summary>
        /// Remove callback procedure registration
        /// </summary>
        /// <param name="handler">Registered callback procedure</param>
        public void UnregisterOnScreenTagChanged(ScreenTagChangedHandler handler)
        {
            if (ScreenTagChanged != null)
                foreach (ScreenTagChangedHandler method in ScreenTagChanged.GetInvocationList())
                    if (method.Method == handler.Method && method.Target == handler.Target)
                        ScreenTagChanged -= method;
        }
        void OnScreenTagChanged(string screenTag)
        {
            if (ScreenTagChanged != null)
                ScreenTagChanged(screenTag);
        }
        #endregion ScreenTag

        private static bool IsRunningWeb = false;

        private IButton m_Button1;

        /// <summary>
        /// The button is released first, while its reference is still held, then the window
        /// reference is dropped.
        /// </summary>
        public void Dispose()
        {
            if (Button1 != null)
                Button1.Dispose();
            // The window is cleared for this instance only.
            m_oWindow = null;
        }

        private IButton Button1 { get { return m_Button1; } }
        public void Button1_MouseUp(ILogicalUnit sender)
        {
            // DateTime subtraction ignores Kind, so the local-time value from Now is measured
            // against this unspecified-kind origin without conversion.
            DateTime origin = new DateTime(1970, 01, 01);
            DateTime now = DateTime.Now;
            TimeSpan test = now - origin;
            Output(test.ToString());

            // Elapsed milliseconds since the origin, fractional part kept.
            double totalMilliseconds = (now - origin).TotalMilliseconds;
            long initialTicks = 621355968000000000L;
            // 10000 ticks make one millisecond, so 1.5 ms becomes add = 15000.
            long multiplierFactor = 10000;
            // Convert.ToInt64 rounds to the nearest integer, halves to even, rather than
            // truncating.
            long add = Convert.ToInt64(totalMilliseconds * multiplierFactor);
            long finalIni = initialTicks + add;
            // The button shows the hand-built tick count, while SVConvert's result below is
            // written only to output for comparison.
            Button1.Text = finalIni.ToString();

            long ticks = SVConvert.ToTicks(now);
            // Output order is elapsed TimeSpan, SVConvert ticks, milliseconds, hand-built ticks,
            // then the added tick offset.
            Output(ticks.ToString());

            Output(totalMilliseconds.ToString());
            Output(finalIni.ToString());
            Output(add.ToString());
        }
        public void Startup(ILogicalUnit sender)
        {
            // Passes the literal "Startup" to the helper.
            RunServiceClientHelper.RunServiceClient("Startup");
        }
    }
}
