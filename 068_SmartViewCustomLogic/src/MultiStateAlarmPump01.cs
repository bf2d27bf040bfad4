/*
 * Adapts a pump screen's logic to the runtime. It binds six named screen tags and raises changing
 * and changed events around each rebinding. It resolves dotted tag expressions to runtime names
 * and looks up five drawing objects from the document. Its script entry points either turn Image1
 * while On_Off is true or return a single tag value, each paired with methods listing the tags it
 * subscribes to. Document must be set before the window or drawing-object members are used, and
 * Dispose clears those references again.
 */
using System;
using System.Linq;
using Graphics;
using Graphics.Objects.ScriptObjects;
using Kernel.Logic;
using Kernel.Tag;
using Kernel.AppClient;

namespace SmartView.CustomLogic
{
    public class MultiStateAlarmPump01 : IDocumentLogic, IDisposable
    {
        #region Screen Tags Bindings

        /// <summary>
        /// Each binding starts as the Default wrapper rather than null, so the first setter call
        /// can read the current _Name without a null check.
        /// </summary>
        private ScriptTagWrapper m_Man_Auto = Kernel.Tag.ScriptTagWrapper.Default;
        private ScriptTagWrapper m_Pump_State1 = Kernel.Tag.ScriptTagWrapper.Default;
        private ScriptTagWrapper m_Pump_State2 = Kernel.Tag.ScriptTagWrapper.Default;
        private ScriptTagWrapper m_Pump_State3 = Kernel.Tag.ScriptTagWrapper.Default;
        private ScriptTagWrapper m_On_Off = Kernel.Tag.ScriptTagWrapper.Default;
        private ScriptTagWrapper m_Tplt_Trigger = Kernel.Tag.ScriptTagWrapper.Default;

        public void setScreenTag(string varName, ScriptTagWrapper tag)
        {
            // The name is upper-cased, so "man_auto" and "Man_Auto" both match; an unknown name is
            // ignored without error.
            switch (varName.ToUpper())
            {
            // Assigning through the private properties rather than the fields makes the changing
            // and changed events fire.
            case "MAN_AUTO":
                Man_Auto = tag;
                break;
            case "PUMP_STATE1":
                Pump_State1 = tag;
                break;
            case "PUMP_STATE2":
                Pump_State2 = tag;
                break;
            case "PUMP_STATE3":
                Pump_State3 = tag;
                break;
            case "ON_OFF":
                On_Off = tag;
                break;
            case "TPLT_TRIGGER":
                Tplt_Trigger = tag;
                break;
            }
        }

        public ScriptTagWrapper getScreenTag(string varName)
        {
            // Lookup is case-insensitive as in setScreenTag; an unknown name falls through to
            // null.
            switch (varName.ToUpper())
            {
            case "MAN_AUTO":
                return Man_Auto;
            case "PUMP_STATE1":
                return Pump_State1;
            case "PUMP_STATE2":
                return Pump_State2;
            case "PUMP_STATE3":
                return Pump_State3;
            case "ON_OFF":
                return On_Off;
            case "TPLT_TRIGGER":
                return Tplt_Trigger;
            }
            return null;
        }

        private ScriptTagWrapper Man_Auto
        {
            get { return m_Man_Auto; }
            set {
                // Wrappers are compared by _Name, not by reference, so a new wrapper carrying the
                // same name is not stored and raises no events. The same rule holds for the five
                // setters below.
                if (m_Man_Auto._Name != value._Name)
                {
                    // The changing event fires before the field is replaced and the changed event
                    // after, so handlers see the old binding first and then the new one.
                    OnScreenTagChanging("Man_Auto");
                    m_Man_Auto = value;
                    OnScreenTagChanged("Man_Auto");
                }

            }
        }

        private ScriptTagWrapper Pump_State1
        {
            get { return m_Pump_State1; }
            set {
                if (m_Pump_State1._Name != value._Name)
                {
                    OnScreenTagChanging("Pump_State1");
                    m_Pump_State1 = value;
                    OnScreenTagChanged("Pump_State1");
                }

            }
        }

        private ScriptTagWrapper Pump_State2
        {
            get { return m_Pump_State2; }
            set {
                if (m_Pump_State2._Name != value._Name)
                {
                    OnScreenTagChanging("Pump_State2");
                    m_Pump_State2 = value;
                    OnScreenTagChanged("Pump_State2");
                }

            }
        }

        private ScriptTagWrapper Pump_State3
        {
            get { return m_Pump_State3; }
            set {
                if (m_Pump_State3._Name != value._Name)
                {
                    OnScreenTagChanging("Pump_State3");
                    m_Pump_State3 = value;
                    OnScreenTagChanged("Pump_State3");
                }

            }
        }

        private ScriptTagWrapper On_Off
        {
            get { return m_On_Off; }
            set {
                if (m_On_Off._Name != value._Name)
                {
                    OnScreenTagChanging("On_Off");
                    m_On_Off = value;
                    OnScreenTagChanged("On_Off");
                }

            }
        }

        private ScriptTagWrapper Tplt_Trigger
        {
            get { return m_Tplt_Trigger; }
            set {
                if (m_Tplt_Trigger._Name != value._Name)
                {
                    OnScreenTagChanging("Tplt_Trigger");
                    m_Tplt_Trigger = value;
                    OnScreenTagChanged("Tplt_Trigger");
                }

            }
        }
        #endregion
        #region Navigation related code

        /// <summary>
        /// Example: "#Pump_State1.Status" splits into "#Pump_State1" and "Status". The first part
        /// loses its '#' and resolves to the bound tag. If that tag's _Name is "Group/Pump1", its
        /// last '/' segment "Pump1" is kept, and ".Status" is appended to give "Pump1.Status".
        /// </summary>
        public object getScreenTagValue(string screenTagExpr)
        {
            try
            {
                string[] screenTagParts = new string[] { screenTagExpr };
                if (screenTagExpr.Contains('.'))
                    screenTagParts = screenTagExpr.Split('.');
                // Replace removes every '#' in the first part, not only a leading one. An unknown
                // screen tag makes getScreenTag return null, so reading _Name throws and the catch
                // below returns null.
                string tagName = getScreenTag(screenTagParts[0].Replace(('#').ToString(), ""))._Name.Split('/').Last();
                if (screenTagParts.Length > 1)
                {
                    // Every part after the first is re-joined with dots, so deeper paths such as
                    // "A.B.C" keep all their segments.
                    for (int i = 1; i < screenTagParts.Length; i++)
                    {
                        tagName = tagName + "." + screenTagParts[i];
                    }
                }

                return ScreenTagItem.NormalizeRuntimeCall(tagName);
            }
            catch { }
            return null;
        }
        #endregion
        #region Event Registration

        public event ScreenTagChangingHandler ScreenTagChanging;
        /// <summary>
        /// A handler already attached for the same method and target is removed first, so
        /// registering twice leaves one subscription instead of two invocations.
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
                // GetInvocationList returns an array snapshot, so removing entries inside this
                // loop does not disturb the iteration.
                foreach (Delegate d in ScreenTagChanging.GetInvocationList())
                {
                    // Matching on Method and Target lets a separately created delegate for the
                    // same method on the same object count as the registered one.
                    if (d.Method == handler.Method && d.Target == handler.Target)
                    {
                        ScreenTagChanging -= (ScreenTagChangingHandler)d;
                    }
                }
            }
        }

        private void OnScreenTagChanging(string screenTag)
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot leave a null to invoke.
            ScreenTagChangingHandler handler = ScreenTagChanging;
            if (handler != null)
            {
                handler(screenTag);
            }
        }

        public event ScreenTagChangedHandler ScreenTagChanged;
        /// <summary>
        /// Works like RegisterOnScreenTagChanging: any existing subscription for the same method
        /// and target is dropped before adding.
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
            ScreenTagChangedHandler handler = ScreenTagChanged;
            if (handler != null)
            {
                handler(screenTag);
            }
        }

        #endregion
        private static bool IsRunningWeb = false;
        #region Script related

        #region Handling Symbol References

        /// <summary>
        /// Per instance: the window helpers act on this screen's own window.
        /// </summary>
        IGWindow m_oWindow;

        /// <summary>
        /// The property is write-only. It takes this screen's window and resolves each drawing
        /// object by its name in the document. A lookup that returns null leaves the field null,
        /// because casting null succeeds. An object of another type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public IGDocumentWrapper Document
        {
            set
            {
                m_oWindow = value.getWindow();

                m_Symbol1 = (ISymbol)value.getScriptGraphicObjectByName("Symbol1");
                m_Ellipse1 = (IEllipse)value.getScriptGraphicObjectByName("Ellipse1");
                m_Ellipse2 = (IEllipse)value.getScriptGraphicObjectByName("Ellipse2");
                m_Image1 = (IBitmap)value.getScriptGraphicObjectByName("Image1");
                m_Label1 = (ILabel)value.getScriptGraphicObjectByName("Label1");
            }
        }

        private ISymbol m_Symbol1;

        private IEllipse m_Ellipse1;

        private IEllipse m_Ellipse2;

        private IBitmap m_Image1;

        private ILabel m_Label1;

        #endregion
        #region Window Property Accessors

        /// <summary>
        /// These accessors dereference m_oWindow directly, so they throw NullReferenceException
        /// before Document is set or after Dispose.
        /// </summary>
        IGWindow Window
        {
            get { return m_oWindow; }
        }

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
        
        #endregion
        #region Window Method Wrappers

        /// <summary>
        /// Each wrapper forwards to the window and shares the same requirement that Document has
        /// been set.
        /// </summary>
        void Maximize()
        {
            m_oWindow.Maximize();
        }

        void Minimize()
        {
            m_oWindow.Minimize();
        }

        void Restore()
        {
            m_oWindow.Restore();
        }

        void Close()
        {
            m_oWindow.Close();
        }

        void Print(string title)
        {
            m_oWindow.Print(title);
        }

        #endregion
        #region Symbol Property Accessors

        /// <summary>
        /// These return the references stored by the Document setter; after Dispose they are null.
        /// </summary>
        ISymbol Symbol1
        {
            get { return m_Symbol1; }
        }

        IEllipse Ellipse1 
        {
            get { return m_Ellipse1; }
        }

        IEllipse Ellipse2 
        {
            get { return m_Ellipse2; }
        }

        IBitmap Image1 
        {
            get { return m_Image1; }
        }

        ILabel Label1 
        {
            get { return m_Label1; }
        }

        #endregion

        #region Proper IDispose Implementation

        /// <summary>
        /// Each drawing object is disposed once and its field cleared, so a second Dispose call
        /// does nothing. The window is only dereferenced, not disposed, for this instance only.
        /// </summary>
        public void Dispose()
        {
            if (m_Symbol1 != null)
            {
                m_Symbol1.Dispose();
                m_Symbol1 = null;
            }
            if (m_Ellipse1 != null)
            {
                m_Ellipse1.Dispose();
                m_Ellipse1 = null;
            }
            if (m_Ellipse2 != null)
            {
                m_Ellipse2.Dispose();
                m_Ellipse2 = null;
            }
            if (m_Image1 != null)
            {
                m_Image1.Dispose();
                m_Image1 = null;
            }
            if (m_Label1 != null)
            {
                m_Label1.Dispose();
                m_Label1 = null;
            }
            // The window reference is released only after the drawing objects have been disposed.
            if (m_oWindow != null)
            {
                m_oWindow = null;
            }
        }
        #endregion

        /// <summary>
        /// Each call adds 25 to the current angle while On_Off is true. Starting from 0, three
        /// calls give 75. Nothing here wraps the value at 360, so fifteen calls reach 375. When
        /// On_Off is not true, nothing changes.
        /// </summary>
        public void Func____d4bd3284_3d55_436b_8c07_3ddefc6a19bc(ILogicalUnit sender)
        {
            if (On_Off.Value == true)
            {
                Image1.Angle = Image1.Angle + 25;
            }
        }

        /// <summary>
        /// Returns an empty array because the action above reads no tags directly, only the On_Off
        /// screen tag.
        /// </summary>
        public ITagProperty[] GetTagsd4bd3284_3d55_436b_8c07_3ddefc6a19bc()
        {
            return new ITagProperty[0];
        }

        public ITagProperty[] GetScreenTagsd4bd3284_3d55_436b_8c07_3ddefc6a19bc()
        {
            // The array is created before the try. If GetSubscribedProperty throws, its single
            // slot stays null and the array is still returned.
            ITagProperty[] GetScreenTag = new ITagProperty[1];
            try
            {
                GetScreenTag[0] = On_Off.GetSubscribedProperty();
            }
            catch(Exception e_)
            {
            }
            return GetScreenTag;
        }

        /// <summary>
        /// The argument is not read; the result is the current value of the Pump_State1 binding at
        /// call time. The value functions below follow the same pattern with their own tag.
        /// </summary>
        public object Func____2591fe7a_bd92_41e2_9f4c_a1edb8f944ed(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            return Pump_State1.Value;
        }

        public ITagProperty[] GetTags2591fe7a_bd92_41e2_9f4c_a1edb8f944ed()
        {
            return new ITagProperty[0];
        }

        /// <summary>
        /// Lists the one screen tag the function above reads. Unlike the version for the rotate
        /// action, any exception from GetSubscribedProperty passes to the caller.
        /// </summary>
        public ITagProperty[] GetScreenTags2591fe7a_bd92_41e2_9f4c_a1edb8f944ed()
        {
            return new ITagProperty[1] { Pump_State1.GetSubscribedProperty() };
        }

        /// <summary>
        /// Returns the same Pump_State3 value as the function that follows; each has its own
        /// tag-list pair.
        /// </summary>
        public object Func____96e70b13_65b7_47fd_8cd9_f282b595c6e3(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            return Pump_State3.Value;
        }

        public ITagProperty[] GetTags96e70b13_65b7_47fd_8cd9_f282b595c6e3()
        {
            return new ITagProperty[0];
        }

        public ITagProperty[] GetScreenTags96e70b13_65b7_47fd_8cd9_f282b595c6e3()
        {
            return new ITagProperty[1] { Pump_State3.GetSubscribedProperty() };
        }

        public object Func____e2bfd361_47a2_4f39_8502_4e0259d9cafe(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            return Pump_State3.Value;
        }

        public ITagProperty[] GetTagse2bfd361_47a2_4f39_8502_4e0259d9cafe()
        {
            return new ITagProperty[0];
        }

        public ITagProperty[] GetScreenTagse2bfd361_47a2_4f39_8502_4e0259d9cafe()
        {
            return new ITagProperty[1] { Pump_State3.GetSubscribedProperty() };
        }

        public object Func____fb66925e_8139_4bea_80eb_803727d7b5df(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            return Pump_State2.Value;
        }

        public ITagProperty[] GetTagsfb66925e_8139_4bea_80eb_803727d7b5df()
        {
            return new ITagProperty[0];
        }

        public ITagProperty[] GetScreenTagsfb66925e_8139_4bea_80eb_803727d7b5df()
        {
            return new ITagProperty[1] { Pump_State2.GetSubscribedProperty() };
        }

        /// <summary>
        /// Returns the Man_Auto binding's current value whatever is passed in.
        /// </summary>
        public object Func____a3e32d33_a9c8_48f4_9b3a_0f20d004c0a1(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            return Man_Auto.Value;
        }

        public ITagProperty[] GetTagsa3e32d33_a9c8_48f4_9b3a_0f20d004c0a1()
        {
            return new ITagProperty[0];
        }

        public ITagProperty[] GetScreenTagsa3e32d33_a9c8_48f4_9b3a_0f20d004c0a1()
        {
            return new ITagProperty[1] { Man_Auto.GetSubscribedProperty() };
        }

        /// <summary>
        /// The sender is not used; the fixed service name "Services1" is passed to
        /// RunServiceClientHelper.RunServiceClient.
        /// </summary>
        public void Services1(ILogicalUnit sender)
        {
            RunServiceClientHelper.RunServiceClient("Services1");
        }

        /// <summary>
        /// Like Services1, but it passes the name "Startup" and ignores the sender.
        /// </summary>
        public void Startup(ILogicalUnit sender)
        {
            RunServiceClientHelper.RunServiceClient("Startup");
        }
        #endregion
    }
}
