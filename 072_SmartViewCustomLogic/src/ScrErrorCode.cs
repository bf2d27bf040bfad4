/*
 * Binds the logic of one screen to its window and to named graphic objects, and reacts to their
 * events. The Document setter must run first: it stores the window and the labels, alarm viewers,
 * buttons and slider that the other members reach through private getters. Two button handlers
 * acknowledge alarms in Alarm1, a generated method trio supplies and reads the value of one tag,
 * and two handlers start service clients by name. Screen tag change events keep each handler
 * registered once, and Dispose releases the bound objects and drops the window reference.
 */
using Graphics;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using Kernel.AppClient;
using Kernel.Logic;
using Kernel.Tag;
using System;
using SmartView.CustomLogic;
using System.Linq;


namespace SmartView.CustomLogic
{
    public class ScrErrorCode : Graphics.IDocumentLogic, System.IDisposable
    {
        /// <summary>
        /// Per instance, so each screen keeps its own window and Dispose clears only this one.
        /// </summary>
        private IGWindow m_oWindow;
        private ILabel m_Label2;
        private IGAlarmViewer m_Alarm1;
        private IButton m_Button1;
        private IButton m_Button2;
        private IGAlarmViewer m_Alarm3;
        private ILabel m_Label3;
        private ILabel m_Label4;
        private ISlider m_Slider1;
        private IGAlarmViewer m_AlarmEvent1;
        private static bool IsRunningWeb;
        /// <summary>
        /// Setting this looks up each object by its name on the screen and casts it to the expected
        /// interface. An object of another type makes the cast throw InvalidCastException, while a
        /// lookup that returns null is stored as null.
        /// </summary>
        public IGDocumentWrapper Document
        {
            set
            {
                m_oWindow = value.getWindow();
                m_Label2 = (ILabel)value.getScriptGraphicObjectByName("Label2");
                m_Alarm1 = (IGAlarmViewer)value.getScriptGraphicObjectByName("Alarm1");
                m_Button1 = (IButton)value.getScriptGraphicObjectByName("Button1");
                m_Button2 = (IButton)value.getScriptGraphicObjectByName("Button2");
                m_Alarm3 = (IGAlarmViewer)value.getScriptGraphicObjectByName("Alarm3");
                m_Label3 = (ILabel)value.getScriptGraphicObjectByName("Label3");
                m_Label4 = (ILabel)value.getScriptGraphicObjectByName("Label4");
                m_Slider1 = (ISlider)value.getScriptGraphicObjectByName("Slider1");
                m_AlarmEvent1 = (IGAlarmViewer)value.getScriptGraphicObjectByName("AlarmEvent1");
            }
        }
        private IGWindow Window
        {
            get
            {
                return m_oWindow;
            }
        }
        /// <summary>
        /// Width, Height, Left, Top and Title pass straight through to the window. They need
        /// Document to have been set and Dispose not yet run, or m_oWindow is null and any access
        /// throws NullReferenceException.
        /// </summary>
        private double Width
        {
            get
            {
                return m_oWindow.Width;
            }
            set
            {
                m_oWindow.Width = value;
            }
        }
        private double Height
        {
            get
            {
                return m_oWindow.Height;
            }
            set
            {
                m_oWindow.Height = value;
            }
        }
        private double Left
        {
            get
            {
                return m_oWindow.Left;
            }
            set
            {
                m_oWindow.Left = value;
            }
        }
        private double Top
        {
            get
            {
                return m_oWindow.Top;
            }
            set
            {
                m_oWindow.Top = value;
            }
        }
        private string Title
        {
            get
            {
                return m_oWindow.Title;
            }
            set
            {
                m_oWindow.Title = value;
            }
        }
        /// <summary>
        /// These window actions forward to m_oWindow with the same precondition as the size and
        /// position properties.
        /// </summary>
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
        private void PrintTo(string printerName)
        {
            m_oWindow.PrintTo(printerName);
        }
        /// <summary>
        /// The control getters return the stored references, which become null after Dispose.
        /// </summary>
        private ILabel Label2
        {
            get
            {
                return m_Label2;
            }
        }
        private IGAlarmViewer Alarm1
        {
            get
            {
                return m_Alarm1;
            }
        }
        private IButton Button1
        {
            get
            {
                return m_Button1;
            }
        }
        private IButton Button2
        {
            get
            {
                return m_Button2;
            }
        }
        private IGAlarmViewer Alarm3
        {
            get
            {
                return m_Alarm3;
            }
        }
        private ILabel Label3
        {
            get
            {
                return m_Label3;
            }
        }
        private ILabel Label4
        {
            get
            {
                return m_Label4;
            }
        }
        private ISlider Slider1
        {
            get
            {
                return m_Slider1;
            }
        }
        private IGAlarmViewer AlarmEvent1
        {
            get
            {
                return m_AlarmEvent1;
            }
        }
        /// <summary>
        /// Screen tags are not stored here: the setter ignores its arguments.
        /// </summary>
        public void setScreenTag(string varName, ScriptTagWrapper tag)
        {
        }
        public ScriptTagWrapper getScreenTag(string varName)
        {
            return null;
        }
        /// <summary>
        /// Turns an expression such as "#Motor.Speed" into a runtime call. The part before the
        /// first dot, without '#', names a screen tag, and the last '/'-separated segment of that
        /// tag's name replaces it; the remaining dot parts are then appended. With a tag name
        /// "Area/Motor" the result is NormalizeRuntimeCall("Motor.Speed").
        /// </summary>
        public object getScreenTagValue(string screenTagExpr)
        {
            try
            {
                string[] array = new string[]
        {
            screenTagExpr
        };
                // Without a dot the single-element array is kept, so the tag name is used alone.
                if (screenTagExpr.Contains('.'))
                {
                    array = screenTagExpr.Split(new char[]
            {
                '.'
            }, StringSplitOptions.None);
                }
                // Every '#' in the first part is removed, not only a leading one.
                string text = this.getScreenTag(array[0].Replace('#'.ToString(), "")).@_Name;
                // A null or empty tag name yields null rather than a call.
                if (string.IsNullOrEmpty(text))
                {
                    return null;
                }
                text = Enumerable.Last<string>(text.Split(new char[]
        {
            '/'
        }, StringSplitOptions.None));
                if (array.Length > 1)
                {
                    // Parts are rejoined in order with dots, and empty parts stay: "#a..b" with
                    // tag name "x" becomes "x..b".
                    for (int i = 1; i < array.Length; i++)
                    {
                        string text2 = text;
                        text = string.Concat(new string[]
                {
                    text2,
                    ".",
                    array[i]
                });
                    }
                }
                return ScreenTagItem.NormalizeRuntimeCall(text);
            }
            catch
            {

            }
            // Any exception during lookup or parsing is swallowed, so the caller gets null, the
            // same as for an empty tag name.
            return null;
        }
        public event ScreenTagChangingHandler ScreenTagChanging;
        /// <summary>
        /// Keeps each handler registered once. If the event already has handlers, any entry with
        /// the same method and target is removed before this one is added, so repeated calls do not
        /// make it fire several times.
        /// </summary>
        public void RegisterOnScreenTagChanging(ScreenTagChangingHandler handler)
        {
            if (this.ScreenTagChanging == null)
            {
                this.ScreenTagChanging += handler;
                return;
            }
            this.UnregisterOnScreenTagChanging(handler);
            this.ScreenTagChanging += handler;
        }
        /// <summary>
        /// Matches by method and target rather than delegate identity, so a new delegate built from
        /// the same method on the same object still removes the earlier entry; every matching entry
        /// is removed.
        /// </summary>
        public void UnregisterOnScreenTagChanging(ScreenTagChangingHandler handler)
        {
            if (this.ScreenTagChanging != null)
            {
                // GetInvocationList returns an array copy, so removing entries inside the loop
                // does not disturb the iteration.
                foreach (Delegate item in this.ScreenTagChanging.GetInvocationList())
                {
                    if (item.Method == handler.Method && item.Target == handler.Target)
                    {
                        this.ScreenTagChanging -= (ScreenTagChangingHandler)item;
                    }
                }
            }
        }
        /// <summary>
        /// Raises the event only when handlers are attached, since invoking a null delegate would
        /// throw.
        /// </summary>
        private void OnScreenTagChanging(string screenTag)
        {
            if (this.ScreenTagChanging != null)
            {
                this.ScreenTagChanging(screenTag);
            }
        }
        public event ScreenTagChangedHandler ScreenTagChanged;
        /// <summary>
        /// Applies the same once-only rule as RegisterOnScreenTagChanging, to the changed event.
        /// </summary>
        public void RegisterOnScreenTagChanged(ScreenTagChangedHandler handler)
        {
            if (this.ScreenTagChanged == null)
            {
                this.ScreenTagChanged += handler;
                return;
            }
            this.UnregisterOnScreenTagChanged(handler);
            this.ScreenTagChanged += handler;
        }
        public void UnregisterOnScreenTagChanged(ScreenTagChangedHandler handler)
        {
            if (this.ScreenTagChanged != null)
            {
                foreach (Delegate item in this.ScreenTagChanged.GetInvocationList())
                {
                    if (item.Method == handler.Method && item.Target == handler.Target)
                    {
                        this.ScreenTagChanged -= (ScreenTagChangedHandler)item;
                    }
                }
            }
        }
        private void OnScreenTagChanged(string screenTag)
        {
            if (this.ScreenTagChanged != null)
            {
                this.ScreenTagChanged(screenTag);
            }
        }
        /// <summary>
        /// Each bound object is disposed and its field set to null, so a second call finds nothing
        /// left and does nothing. The window reference is only cleared, not disposed.
        /// </summary>
        public void Dispose()
        {
            if (m_Label2 != null)
            {
                m_Label2.Dispose();
                m_Label2 = null;
            }
            if (m_Alarm1 != null)
            {
                m_Alarm1.Dispose();
                m_Alarm1 = null;
            }
            if (m_Button1 != null)
            {
                m_Button1.Dispose();
                m_Button1 = null;
            }
            if (m_Button2 != null)
            {
                m_Button2.Dispose();
                m_Button2 = null;
            }
            if (m_Alarm3 != null)
            {
                m_Alarm3.Dispose();
                m_Alarm3 = null;
            }
            if (m_Label3 != null)
            {
                m_Label3.Dispose();
                m_Label3 = null;
            }
            if (m_Label4 != null)
            {
                m_Label4.Dispose();
                m_Label4 = null;
            }
            if (m_Slider1 != null)
            {
                m_Slider1.Dispose();
                m_Slider1 = null;
            }
            if (m_AlarmEvent1 != null)
            {
                m_AlarmEvent1.Dispose();
                m_AlarmEvent1 = null;
            }
            if (m_oWindow != null)
            {
                m_oWindow = null;
            }
        }
        /// <summary>
        /// Both buttons act on Alarm1, not on Alarm3 or AlarmEvent1, and the sender is ignored.
        /// </summary>
        public void Button1_MouseUp(ILogicalUnit sender)
        {
            Alarm1.Acknowledge();
        }
        /// <summary>
        /// AckAll goes to the same viewer as Button1 uses, whatever the sender.
        /// </summary>
        public void Button2_MouseUp(ILogicalUnit sender)
        {
            Alarm1.AckAll();
        }
        /// <summary>
        /// Returns the script value of the first tag property only, and an empty array throws
        /// IndexOutOfRangeException. It shares its suffix with the two getters below, the first of
        /// which supplies the single ERRORCODE tag.
        /// </summary>
        public object Func____389e7108_c204_4479_bc4f_9a4ee2e57a9c(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }
        /// <summary>
        /// Lists one tag, ERRORCODE;0, fetched from ViewerTagManager on each call.
        /// </summary>
        public ITagProperty[] GetTags389e7108_c204_4479_bc4f_9a4ee2e57a9c()
        {
            return new ITagProperty[]
            {
                ViewerTagManager.GetTagProperty("ERRORCODE;0", true)
            };
        }
        /// <summary>
        /// Returns a new empty array on each call.
        /// </summary>
        public ITagProperty[] GetScreenTags389e7108_c204_4479_bc4f_9a4ee2e57a9c()
        {
            return new ITagProperty[0];
        }
        /// <summary>
        /// Passes its own name as the service client key; the sender is not used.
        /// </summary>
        public void Services1(ILogicalUnit sender)
        {
            RunServiceClientHelper.RunServiceClient("Services1");
        }
        /// <summary>
        /// Startup does the same with the key "Startup".
        /// </summary>
        public void Startup(ILogicalUnit sender)
        {
            RunServiceClientHelper.RunServiceClient("Startup");
        }
    }
}
