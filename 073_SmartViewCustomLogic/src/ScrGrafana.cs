/*
 * Screen logic that binds named graphic objects from the hosting document to typed fields, fills
 * them when the screen opens and reacts to button and service events. The Document setter must run
 * first, because the window wrappers, the control properties, OnOpen and Button1_MouseUp all read
 * the fields it fills. The screen-tag events keep at most one subscription per method and target
 * pair, and getScreenTagValue turns a screen-tag expression into a runtime call path. Dispose
 * releases the bound controls and drops the window, after which the wrappers no longer have a
 * target.
 */
using Graphics;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using Kernel.Logic;
using System;
using System.Drawing.Printing;
using System.Linq;
using Kernel.Tag;
using Kernel.Runtime;
using Kernel.AppClient;

namespace SmartView.CustomLogic
{
    public class ScrGrafana : IDocumentLogic, IDisposable
    {
        public IGDocumentWrapper Document
        {
            set
            {
                // Each object is looked up by its name in the document and cast to the expected
                // interface; a wrong type throws InvalidCastException here, while a null lookup
                // result is stored as null and only fails later when the control is used.
                m_oWindow = value.getWindow();
                m_Image2 = (IBitmap)value.getScriptGraphicObjectByName("Image2");
                m_Image1 = (IBitmap)value.getScriptGraphicObjectByName("Image1");
                m_CheckBox1 = (ICheckBox)value.getScriptGraphicObjectByName("CheckBox1");
                m_TextBox1 = (ITextBox)value.getScriptGraphicObjectByName("TextBox1");
                m_WebBrowser1 = (IBrowser)value.getScriptGraphicObjectByName("WebBrowser1");
                m_TextBox2 = (ITextBox)value.getScriptGraphicObjectByName("TextBox2");
                m_Button1 = (IButton)value.getScriptGraphicObjectByName("Button1");
                m_Template1 = (IUserObject)value.getScriptGraphicObjectByName("Template1");
            }
        }

        #region IGWindow

        /// <summary>
        /// Per instance, so each screen keeps its own window and Dispose clears only this one.
        /// </summary>
        IGWindow m_oWindow;

        static bool IsRunningWeb;

        IGWindow Window
        {
            get { return m_oWindow; }
        }

        /// <summary>
        /// Each window member forwards directly to m_oWindow, so it throws NullReferenceException
        /// if Document was never set or Dispose has already run.
        /// </summary>
        double Width
        {
            get { return m_oWindow.Width; }
            set { m_oWindow.Width = value; }
        }

        double Height
        {
            get { return m_oWindow.Height; }
            set { m_oWindow.Height = value; }
        }

        double Left
        {
            get { return m_oWindow.Left; }
            set { m_oWindow.Left = value; }
        }

        double Top
        {
            get { return m_oWindow.Top; }
            set { m_oWindow.Top = value; }
        }

        string Title
        {
            get { return m_oWindow.Title; }
            set { m_oWindow.Title = value; }
        }

        /// <summary>
        /// These calls act on the window captured by the Document setter, not on a window looked up
        /// at call time.
        /// </summary>
        void Maximize() { m_oWindow.Maximize(); }
        void Minimize() { m_oWindow.Minimize(); }
        void Restore() { m_oWindow.Restore(); }
        void Close() { m_oWindow.Close(); }
        void Print(string title) { m_oWindow.Print(title); }
        void PrintTo(string printerName) { m_oWindow.PrintTo(printerName); }

        #endregion

        #region Global Variable_Image2
        IBitmap m_Image2;

        IBitmap Image2
        {
            get { return m_Image2; }
        }
        #endregion

        #region Global Variable_Image1
        IBitmap m_Image1;

        IBitmap Image1
        {
            get { return m_Image1; }
        }
        #endregion

        #region Global Variable_CheckBox1
        ICheckBox m_CheckBox1;

        ICheckBox CheckBox1
        {
            get { return m_CheckBox1; }
        }
        #endregion

        #region Global Variable_TextBox1
        ITextBox m_TextBox1;

        ITextBox TextBox1
        {
            get { return m_TextBox1; }
        }
        #endregion

        #region Global Variable_WebBrowser1
        IBrowser m_WebBrowser1;

        IBrowser WebBrowser1
        {
            get { return m_WebBrowser1; }
        }
        #endregion

        #region Global Variable_TextBox2
        ITextBox m_TextBox2;

        ITextBox TextBox2
        {
            get { return m_TextBox2; }
        }
        #endregion

        #region Global Variable_Button1
        IButton m_Button1;

        IButton Button1
        {
            get { return m_Button1; }
        }
        #endregion

        #region Global Variable_Template1
        IUserObject m_Template1;

        IUserObject Template1
        {
            get { return m_Template1; }
        }
        #endregion

        public void setScreenTag(string varName, ScriptTagWrapper tag)
        {
        }
        public ScriptTagWrapper getScreenTag(string varName)
        {
            return null;
        }

        /// <summary>
        /// Example: "#Tag.Field" splits into ["#Tag", "Field"] and "#" is stripped to give "Tag".
        /// If that tag's name is "A/B/Tag", only "Tag" is kept after the last '/', and the loop
        /// appends the rest to give "Tag.Field". That path is then handed to NormalizeRuntimeCall.
        /// </summary>
        public object getScreenTagValue(string screenTagExpr)
        {
            try
            {
                var parts = new[] { screenTagExpr };
                // Without a dot, parts stays a one-element array, so the loop below is skipped and
                // only the tag's own last path segment is used.
                if (screenTagExpr.Contains('.'))
                    parts = screenTagExpr.Split('.');

                var screenTagPath = getScreenTag(parts[0].Replace('#'.ToString(), ""))._Name;
                // An empty or null resolved name stops here with null rather than building a path
                // such as ".Field".
                if (string.IsNullOrEmpty(screenTagPath))
                    return null;

                screenTagPath = screenTagPath.Split('/').Last();
                if (parts.Length > 1)
                {
                    for (var i = 1; i < parts.Length; i++)
                    {
                        screenTagPath = screenTagPath + "." + parts[i];
                    }
                }

                var value = ScreenTagItem.NormalizeRuntimeCall(screenTagPath);
                return value;
            }
            catch { }

            return null;
        }

        public event ScreenTagChangingHandler ScreenTagChanging;
        /// <summary>
        /// A handler that is already subscribed is first removed and then added again, so repeated
        /// registration leaves exactly one copy rather than stacking calls.
        /// </summary>
        public void RegisterOnScreenTagChanging(ScreenTagChangingHandler handler)
        {
            if (ScreenTagChanging == null)
                ScreenTagChanging += handler;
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
                // GetInvocationList returns a separate array, so removing delegates inside the
                // loop does not disturb the iteration.
                foreach (var d in ScreenTagChanging.GetInvocationList())
                {
                    // Matching on Method and Target means a newly created delegate for the same
                    // method on the same object counts as the same handler.
                    if (d.Method == handler.Method && d.Target == handler.Target)
                    {
#pragma warning disable CS8603 // Possible null reference return.
                        ScreenTagChanging -= (ScreenTagChangingHandler)d;
#pragma warning restore CS8603 // Possible null reference return.
                    }
                }
            }
        }

        /// <summary>
        /// Subscribers run in subscription order with the tag name; when there are none, nothing
        /// happens.
        /// </summary>
        void OnScreenTagChanging(string screenTag)
        {
            if (ScreenTagChanging != null)
                ScreenTagChanging(screenTag);
        }
        public event ScreenTagChangedHandler ScreenTagChanged;
        /// <summary>
        /// Same single-subscription rule as RegisterOnScreenTagChanging, applied to the changed
        /// event.
        /// </summary>
        public void RegisterOnScreenTagChanged(ScreenTagChangedHandler handler)
        {
            if (ScreenTagChanged == null)
                ScreenTagChanged += handler;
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
                foreach (var d in ScreenTagChanged.GetInvocationList())
                {
                    // Removes each delegate whose method and target match, including duplicates
                    // added directly through the event.
                    if (d.Method == handler.Method && d.Target == handler.Target)
                    {
#pragma warning disable CS8603 // Possible null reference return.
                        ScreenTagChanged -= (ScreenTagChangedHandler)d;
#pragma warning restore CS8603 // Possible null reference return.
                    }
                }
            }
        }

        void OnScreenTagChanged(string screenTag)
        {
            if (ScreenTagChanged != null)
                ScreenTagChanged(screenTag);
        }

        /// <summary>
        /// Each field is nulled after disposal, so a second Dispose call skips the objects it has
        /// already released.
        /// </summary>
        public void Dispose()
        {
            if (m_Image2 != null)
            {
                m_Image2.Dispose();
                m_Image2 = null;
            }
            if (m_Image1 != null)
            {
                m_Image1.Dispose();
                m_Image1 = null;
            }
            if (m_CheckBox1 != null)
            {
                m_CheckBox1.Dispose();
                m_CheckBox1 = null;
            }
            if (m_TextBox1 != null)
            {
                m_TextBox1.Dispose();
                m_TextBox1 = null;
            }
            if (m_WebBrowser1 != null)
            {
                m_WebBrowser1.Dispose();
                m_WebBrowser1 = null;
            }
            if (m_TextBox2 != null)
            {
                m_TextBox2.Dispose();
                m_TextBox2 = null;
            }
            if (m_Button1 != null)
            {
                m_Button1.Dispose();
                m_Button1 = null;
            }
            if (m_Template1 != null)
            {
                m_Template1.Dispose();
                m_Template1 = null;
            }
            if (m_oWindow != null)
            {
                // The window is only dropped, not disposed, because this class got it from the
                // document rather than creating it.
                m_oWindow = null;
            }
        }

        /// <summary>
        /// Relies on Document having been set; the tag value is cast to string, so a non-string
        /// value throws InvalidCastException.
        /// </summary>
        public void OnOpen(ILogicalUnit sender)
        {
            CheckBox1.IsChecked = true;
            TextBox1.Text = (string)ViewerTagManager.GetTagProperty(@"RUNTIMEACTIVETIME;0", true).ValueScript;
            // The browser starts on a fixed dashboard address, which Button1_MouseUp can later
            // replace.
            WebBrowser1.Url = "http://dashboard.example:3000/d/dashboard-id/sample-dashboard?orgId=1&from=now-240m&to=now-170m&refresh=5s&kiosk";
            
        }
        /// <summary>
        /// Lists the same tag that OnOpen reads. If GetTagProperty throws, the exception is
        /// swallowed and the one-element array comes back with a null entry instead of failing.
        /// </summary>
        public ITagProperty[] GetTags07ad7de9_e10a_4c62_aaff_6927b239d97b()
        {
            ITagProperty[] LVs_SmartView_CustomLogic_ScrGrafana_GetTags07ad7de9_e10a_4c62_aaff_6927b239d97b = new ITagProperty[1];
            try
            {
#pragma warning disable CS0162 // Unreachable code detected
                LVs_SmartView_CustomLogic_ScrGrafana_GetTags07ad7de9_e10a_4c62_aaff_6927b239d97b[0] = ViewerTagManager.GetTagProperty(@"RUNTIMEACTIVETIME;0", true);
#pragma warning restore CS0162 // Unreachable code detected
            }
            catch (System.Exception)
            {
#pragma warning disable CS0162 // Unreachable code detected
            } return LVs_SmartView_CustomLogic_ScrGrafana_GetTags07ad7de9_e10a_4c62_aaff_6927b239d97b;
#pragma warning restore CS0162 // Unreachable code detected
        }
        /// <summary>
        /// This screen declares no screen tags, so an empty array is returned rather than null.
        /// </summary>
        public ITagProperty[] GetScreenTags07ad7de9_e10a_4c62_aaff_6927b239d97b()
        {
            return
                new ITagProperty[] {
                };
        }
        /// <summary>
        /// Left empty, so the cyclic callback does no work on this screen.
        /// </summary>
        public void OnWhile(ILogicalUnit sender) { }
        /// <summary>
        /// The second pair of getters returns empty arrays, declaring no tags or screen tags for
        /// their logic unit.
        /// </summary>
        public ITagProperty[] GetTags053aec8c_0c14_46b5_b938_7f4dfd02a4cd()
        {
            return
                new ITagProperty[] {
                };
        }
        public ITagProperty[] GetScreenTags053aec8c_0c14_46b5_b938_7f4dfd02a4cd()
        {
            return
                new ITagProperty[] {
                };
        }

        /// <summary>
        /// The browser navigates to whatever text is currently in TextBox2, with no check on its
        /// contents.
        /// </summary>
        public void Button1_MouseUp(ILogicalUnit sender)
        {
            WebBrowser1.Url = TextBox2.Text;
        }

        /// <summary>
        /// Starts the service client registered under the fixed name "Services1" each time this
        /// handler fires.
        /// </summary>
        public void Services1(ILogicalUnit sender)
        {
            RunServiceClientHelper.RunServiceClient(@"Services1");
        }

        /// <summary>
        /// Works like Services1 but passes the name "Startup".
        /// </summary>
        public void Startup(ILogicalUnit sender)
        {
            RunServiceClientHelper.RunServiceClient(@"Startup");
        }
    }
}
