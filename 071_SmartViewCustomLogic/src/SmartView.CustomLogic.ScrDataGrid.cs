/*
 * Drives a screen that filters data grids by a time range. The Document setter binds the named
 * screen objects, and OnOpen fills hour and minute combo boxes and presets them and two date
 * pickers from the current DATE, HOUR24 and MINUTE tags. The mouse-up handlers build start and end
 * times from those controls, store them and their tick values in report tags, and either turn them
 * into range filters for DataGrid1 and DataGrid2 or show the ticks in text boxes. Other buttons
 * copy free-text filters into the grids or refresh them, and OnWhile mirrors both filters into
 * labels. The Document setter must run before any handler, and Dispose releases every bound
 * control.
 */
using Graphics;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;
using ZentaDex.Libs;
using SmartView.CustomLogic.UserFunction;
using System;
using System.Linq;
using static ZentaDex.Libs.SVApplications;

namespace SmartView.CustomLogic
{
    /// <summary>
    /// Screen logic object whose public handlers and tag-list methods are invoked by name from the
    /// hosting runtime; it holds no data of its own beyond the bound controls and the two event
    /// lists.
    /// </summary>
    public class ScrDataGrid : IDocumentLogic, IDisposable
    {
        /// <summary>
        /// Per instance: Width, Height, Title and the other window helpers act on this screen's window.
        /// </summary>
        private IGWindow m_oWindow;

        private static bool IsRunningWeb = false;

        /// <summary>
        /// Each of these fields stays null until the Document setter assigns it, and Dispose sets
        /// it back to null; the same-named private properties below only read them.
        /// </summary>
        private IRectangle m_Rectangle1;
        private ILabel m_Label2;
        private ILabel m_Label3;
        private ILabel m_Label4;
        private IGDataGrid m_DataGrid1;
        private IGDataGrid m_DataGrid2;
        private INetControl1 m_NetControl1;
        private IComboBox m_ComboBox1;
        private IComboBox m_ComboBox2;
        private ILabel m_Label5;
        private INetControl2 m_NetControl2;
        private IComboBox m_ComboBox3;
        private IComboBox m_ComboBox4;
        private ILabel m_Label6;
        private ILabel m_Label7;
        private ILabel m_Label8;
        private ILabel m_Label9;
        private ILabel m_Label10;
        private IButton m_Button1;
        private IUserObject m_Template1;
        private ITextBox m_TextBox1;
        private ITextBox m_TextBox2;
        private IButton m_Button2;
        private IButton m_Button3;
        private IButton m_Button4;
        private IButton m_Button5;
        private IButton m_Button6;
        private IGDataGrid m_DataGrid3;
        private ITextBox m_TBTicks1;
        private ITextBox m_TBTicks2;
        private IButton m_Button8;
        private IButton m_Button7;
        private IUserObject m_Template2;
        private ILabel m_Label1;
        private ILabel m_Label11;
        private IButton m_Button9;

        #region Properties

        /// <summary>
        /// Write-only binding point: every field is filled here from the document, so any handler
        /// or helper that runs before this setter sees null controls and a null window.
        /// </summary>
        public Graphics.Objects.ScriptObjects.IGDocumentWrapper Document
        {
            set
            {
                // Every window helper below (Width, Height, Left, Top, Title, Maximize, Close,
                // Print and the rest) dereferences this reference directly.
                m_oWindow = value.getWindow();

                // Each object is fetched by its designer name and cast explicitly, so a name that
                // resolves to an object of another type throws InvalidCastException here and
                // aborts the rest of the binding.
                m_Rectangle1 = (IRectangle)value.getScriptGraphicObjectByName("Rectangle1");
                m_Label2 = (ILabel)value.getScriptGraphicObjectByName("Label2");
                m_Label3 = (ILabel)value.getScriptGraphicObjectByName("Label3");
                m_Label4 = (ILabel)value.getScriptGraphicObjectByName("Label4");
                m_DataGrid1 = (IGDataGrid)value.getScriptGraphicObjectByName("DataGrid1");
                m_DataGrid2 = (IGDataGrid)value.getScriptGraphicObjectByName("DataGrid2");
                m_NetControl1 = (INetControl1)value.getScriptGraphicObjectByName("NetControl1");
                m_ComboBox1 = (IComboBox)value.getScriptGraphicObjectByName("ComboBox1");
                m_ComboBox2 = (IComboBox)value.getScriptGraphicObjectByName("ComboBox2");
                m_Label5 = (ILabel)value.getScriptGraphicObjectByName("Label5");
                m_NetControl2 = (INetControl2)value.getScriptGraphicObjectByName("NetControl2");
                m_ComboBox3 = (IComboBox)value.getScriptGraphicObjectByName("ComboBox3");
                m_ComboBox4 = (IComboBox)value.getScriptGraphicObjectByName("ComboBox4");
                m_Label6 = (ILabel)value.getScriptGraphicObjectByName("Label6");
                m_Label7 = (ILabel)value.getScriptGraphicObjectByName("Label7");
                m_Label8 = (ILabel)value.getScriptGraphicObjectByName("Label8");
                m_Label9 = (ILabel)value.getScriptGraphicObjectByName("Label9");
                m_Label10 = (ILabel)value.getScriptGraphicObjectByName("Label10");
                m_Button1 = (IButton)value.getScriptGraphicObjectByName("Button1");
                m_Template1 = (IUserObject)value.getScriptGraphicObjectByName("Template1");
                m_TextBox1 = (ITextBox)value.getScriptGraphicObjectByName("TextBox1");
                m_TextBox2 = (ITextBox)value.getScriptGraphicObjectByName("TextBox2");
                m_Button2 = (IButton)value.getScriptGraphicObjectByName("Button2");
                m_Button3 = (IButton)value.getScriptGraphicObjectByName("Button3");
                m_Button4 = (IButton)value.getScriptGraphicObjectByName("Button4");
                m_Button5 = (IButton)value.getScriptGraphicObjectByName("Button5");
                m_Button6 = (IButton)value.getScriptGraphicObjectByName("Button6");
                m_DataGrid3 = (IGDataGrid)value.getScriptGraphicObjectByName("DataGrid3");
                m_TBTicks1 = (ITextBox)value.getScriptGraphicObjectByName("TBTicks1");
                m_TBTicks2 = (ITextBox)value.getScriptGraphicObjectByName("TBTicks2");
                m_Button8 = (IButton)value.getScriptGraphicObjectByName("Button8");
                m_Button7 = (IButton)value.getScriptGraphicObjectByName("Button7");
                m_Template2 = (IUserObject)value.getScriptGraphicObjectByName("Template2");
                m_Label1 = (ILabel)value.getScriptGraphicObjectByName("Label1");
                m_Label11 = (ILabel)value.getScriptGraphicObjectByName("Label11");
                m_Button9 = (IButton)value.getScriptGraphicObjectByName("Button9");
            }
        }

        /// <summary>
        /// These helpers pass straight through to m_oWindow with no null check, so calling them
        /// before the Document setter or after Dispose throws NullReferenceException.
        /// </summary>
        private IGWindow Window
        {
            get { return m_oWindow; }
        }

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

        /// <summary>
        /// Plain read-only accessors over the bound fields; they return null before binding and
        /// after Dispose.
        /// </summary>
        private IRectangle Rectangle1
        {
            get { return m_Rectangle1; }
        }

        private ILabel Label2
        {
            get { return m_Label2; }
        }

        private ILabel Label3
        {
            get { return m_Label3; }
        }

        private ILabel Label4
        {
            get { return m_Label4; }
        }

        private IGDataGrid DataGrid1
        {
            get { return m_DataGrid1; }
        }

        private IGDataGrid DataGrid2
        {
            get { return m_DataGrid2; }
        }

        private INetControl1 NetControl1
        {
            get { return m_NetControl1; }
        }

        private IComboBox ComboBox1
        {
            get { return m_ComboBox1; }
        }

        private IComboBox ComboBox2
        {
            get { return m_ComboBox2; }
        }

        private ILabel Label5
        {
            get { return m_Label5; }
        }

        private INetControl2 NetControl2
        {
            get { return m_NetControl2; }
        }

        private IComboBox ComboBox3
        {
            get { return m_ComboBox3; }
        }

        private IComboBox ComboBox4
        {
            get { return m_ComboBox4; }
        }

        private ILabel Label6
        {
            get { return m_Label6; }
        }

        private ILabel Label7
        {
            get { return m_Label7; }
        }

        private ILabel Label8
        {
            get { return m_Label8; }
        }

        private ILabel Label9
        {
            get { return m_Label9; }
        }

        private ILabel Label10
        {
            get { return m_Label10; }
        }

        private IButton Button1
        {
            get { return m_Button1; }
        }

        private IUserObject Template1
        {
            get { return m_Template1; }
        }

        private ITextBox TextBox1
        {
            get { return m_TextBox1; }
        }

        private ITextBox TextBox2
        {
            get { return m_TextBox2; }
        }

        private IButton Button2
        {
            get { return m_Button2; }
        }

        private IButton Button3
        {
            get { return m_Button3; }
        }

        private IButton Button4
        {
            get { return m_Button4; }
        }

        private IButton Button5
        {
            get { return m_Button5; }
        }

        private IButton Button6
        {
            get { return m_Button6; }
        }

        private IGDataGrid DataGrid3
        {
            get { return m_DataGrid3; }
        }

        private ITextBox TBTicks1
        {
            get { return m_TBTicks1; }
        }

        private ITextBox TBTicks2
        {
            get { return m_TBTicks2; }
        }

        private IButton Button8
        {
            get { return m_Button8; }
        }

        private IButton Button7
        {
            get { return m_Button7; }
        }

        private IUserObject Template2
        {
            get { return m_Template2; }
        }

        private ILabel Label1
        {
            get { return m_Label1; }
        }

        private ILabel Label11
        {
            get { return m_Label11; }
        }

        private IButton Button9
        {
            get { return m_Button9; }
        }

        #endregion Properties

        #region Methods
        /// <summary>
        /// Screen tags are not stored by this screen: the setter ignores its arguments and the
        /// getter returns null.
        /// </summary>
        public void setScreenTag(string varName, ScriptTagWrapper tag)
        {

        }

        public ScriptTagWrapper getScreenTag(string varName)
        {
            return null;
        }

        /// <summary>
        /// Resolves a screen tag expression such as "#Tag1.Value": the part before the first dot
        /// has every '#' removed and is looked up, the last '/'-separated segment of the found
        /// tag's _Name replaces it, and the remaining dot parts are appended again before
        /// normalisation.
        /// </summary>
        public object getScreenTagValue(string screenTagExpr)
        {
            try
            {
                string[] tagArrStr = new string[] { screenTagExpr };
                // Without a dot the whole expression is the lookup key and the loop below adds
                // nothing.
                if (screenTagExpr.Contains('.'))
                {
                    tagArrStr = screenTagExpr.Split('.');
                }

                // Worked example: "#Tag1.Value.Low" splits into three parts, "Tag1" is looked up,
                // and a tag named "Group/Motor1" yields "Motor1", which the loop extends to
                // "Motor1.Value.Low".
                var str = getScreenTag(tagArrStr[0].Replace('#'.ToString(), ""))._Name.Split('/').Last();
                if (tagArrStr.Length > 1)
                {
                    for (int i = 1; i < tagArrStr.Length; i++)
                    {
                        str += '.' + tagArrStr[i];
                    }
                }
                
                // Any exception on the way, including a failed lookup, is swallowed by the empty
                // catch and the method returns null.
                return ScreenTagItem.NormalizeRuntimeCall(str);
            }
            catch { }
            return null;
        }

        public event ScreenTagChangingHandler ScreenTagChanging;
        /// <summary>
        /// Adding a handler that is already registered first removes its existing entries, so one
        /// handler is invoked at most once per notification however often it is registered.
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
        /// <summary>
        /// Matches on both Method and Target, so the same method bound to a different instance
        /// stays registered; iterating GetInvocationList works on a snapshot, so removing entries
        /// inside the loop is allowed.
        /// </summary>
        public void UnregisterOnScreenTagChanging(ScreenTagChangingHandler handler)
        {
            if (ScreenTagChanging != null)
            {
                foreach (Delegate item in ScreenTagChanging.GetInvocationList())
                {
                    if (item.Method == handler.Method && item.Target == handler.Target)
                        ScreenTagChanging -= (ScreenTagChangingHandler)item;
                }
            }
        }
        /// <summary>
        /// Raises ScreenTagChanging with the tag name; does nothing when no handler is registered.
        /// </summary>
        private void OnScreenTagChanging(string screenTag)
        {
            if (ScreenTagChanging != null)
                ScreenTagChanging(screenTag);
        }

        /// <summary>
        /// Same register and unregister rules as ScreenTagChanging, applied to the changed
        /// notification.
        /// </summary>
        public event ScreenTagChangedHandler ScreenTagChanged;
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
                foreach (Delegate item in ScreenTagChanged.GetInvocationList())
                {
                    if (item.Method == handler.Method && item.Target == handler.Target)
                        ScreenTagChanged -= (ScreenTagChangedHandler)item;
                }
            }
        }
        /// <summary>
        /// Raises ScreenTagChanged with the tag name; does nothing when no handler is registered.
        /// </summary>
        private void OnScreenTagChanged(string screenTag)
        {
            if (ScreenTagChanged != null)
                ScreenTagChanged(screenTag);
        }

        /// <summary>
        /// Disposes each bound control once and nulls its field, so a second call skips every
        /// control; the control properties return null afterwards.
        /// </summary>
        public void Dispose()
        {
            if (m_Rectangle1 != null)
            {
                m_Rectangle1.Dispose();
                m_Rectangle1 = null;
            }
            if (m_Label2 != null)
            {
                m_Label2.Dispose();
                m_Label2 = null;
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
            if (m_DataGrid1 != null)
            {
                m_DataGrid1.Dispose();
                m_DataGrid1 = null;
            }
            if (m_DataGrid2 != null)
            {
                m_DataGrid2.Dispose();
                m_DataGrid2 = null;
            }
            if (m_NetControl1 != null)
            {
                m_NetControl1.Dispose();
                m_NetControl1 = null;
            }
            if (m_ComboBox1 != null)
            {
                m_ComboBox1.Dispose();
                m_ComboBox1 = null;
            }
            if (m_ComboBox2 != null)
            {
                m_ComboBox2.Dispose();
                m_ComboBox2 = null;
            }
            if (m_Label5 != null)
            {
                m_Label5.Dispose();
                m_Label5 = null;
            }
            if (m_NetControl2 != null)
            {
                m_NetControl2.Dispose();
                m_NetControl2 = null;
            }
            if (m_ComboBox3 != null)
            {
                m_ComboBox3.Dispose();
                m_ComboBox3 = null;
            }
            if (m_ComboBox4 != null)
            {
                m_ComboBox4.Dispose();
                m_ComboBox4 = null;
            }
            if (m_Label6 != null)
            {
                m_Label6.Dispose();
                m_Label6 = null;
            }
            if (m_Label7 != null)
            {
                m_Label7.Dispose();
                m_Label7 = null;
            }
            if (m_Label8 != null)
            {
                m_Label8.Dispose();
                m_Label8 = null;
            }
            if (m_Label9 != null)
            {
                m_Label9.Dispose();
                m_Label9 = null;
            }
            if (m_Label10 != null)
            {
                m_Label10.Dispose();
                m_Label10 = null;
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
            if (m_TextBox1 != null)
            {
                m_TextBox1.Dispose();
                m_TextBox1 = null;
            }
            if (m_TextBox2 != null)
            {
                m_TextBox2.Dispose();
                m_TextBox2 = null;
            }
            if (m_Button2 != null)
            {
                m_Button2.Dispose();
                m_Button2 = null;
            }
            if (m_Button3 != null)
            {
                m_Button3.Dispose();
                m_Button3 = null;
            }
            if (m_Button4 != null)
            {
                m_Button4.Dispose();
                m_Button4 = null;
            }
            if (m_Button5 != null)
            {
                m_Button5.Dispose();
                m_Button5 = null;
            }
            if (m_Button6 != null)
            {
                m_Button6.Dispose();
                m_Button6 = null;
            }
            if (m_DataGrid3 != null)
            {
                m_DataGrid3.Dispose();
                m_DataGrid3 = null;
            }
            if (m_TBTicks1 != null)
            {
                m_TBTicks1.Dispose();
                m_TBTicks1 = null;
            }
            if (m_TBTicks2 != null)
            {
                m_TBTicks2.Dispose();
                m_TBTicks2 = null;
            }
            if (m_Button8 != null)
            {
                m_Button8.Dispose();
                m_Button8 = null;
            }
            if (m_Button7 != null)
            {
                m_Button7.Dispose();
                m_Button7 = null;
            }
            if (m_Template2 != null)
            {
                m_Template2.Dispose();
                m_Template2 = null;
            }
            if (m_Label1 != null)
            {
                m_Label1.Dispose();
                m_Label1 = null;
            }
            if (m_Label11 != null)
            {
                m_Label11.Dispose();
                m_Label11 = null;
            }
            if (m_Button9 != null)
            {
                m_Button9.Dispose();
                m_Button9 = null;
            }

            // This instance's window is only dropped, not closed.
            if (m_oWindow != null)
                m_oWindow = null;
        }

        /// <summary>
        /// Sets the screen's initial state; the combo boxes must be filled before any SelectedIndex
        /// is assigned, because the indices refer to the inserted items.
        /// </summary>
        public void OnOpen(Kernel.Logic.ILogicalUnit sender)
        {
            int i = 0;
            // Items are inserted as "0".."23" and "0".."59", so a combo box's selected index
            // equals the hour or minute it shows, which the handlers rely on when they add
            // SelectedIndex as hours or minutes.
            for (i = 0; i < 24; i++)
            {
                ComboBox1.InsertItem(i.ToString());
                ComboBox3.InsertItem(i.ToString());
            }

            for (i = 0; i < 60; i++)
            {
                ComboBox2.InsertItem(i.ToString());
                ComboBox4.InsertItem(i.ToString());
            }

            // Both date pickers start on the current DATE tag value, which must hold a DateTime
            // for this cast to succeed.
            NetControl1.SelectedDate = (DateTime)ViewerTagManager.GetTagProperty("DATE;0").ValueScript;
            NetControl2.SelectedDate = (DateTime)ViewerTagManager.GetTagProperty("DATE;0").ValueScript;
            // The end time combos take the current hour and minute unchanged.
            ComboBox3.SelectedIndex = ViewerTagManager.GetTagProperty("HOUR24;0").ValueScript;
            ComboBox4.SelectedIndex = ViewerTagManager.GetTagProperty("MINUTE;0").ValueScript;
            // The start time is set ten minutes before the current time: at 14:05 the minute is
            // below 10, so the start combos show hour 13 and minute 55; at 14:25 they show hour 14
            // and minute 15.
            if (ViewerTagManager.GetTagProperty("MINUTE;0").ValueScript < 10)
            {
                ComboBox1.SelectedIndex = ViewerTagManager.GetTagProperty("HOUR24;0").ValueScript - 1;
                ComboBox2.SelectedIndex = ViewerTagManager.GetTagProperty("MINUTE;0").ValueScript + 50;
            } 
            else
            {
                ComboBox1.SelectedIndex = ViewerTagManager.GetTagProperty("HOUR24;0").ValueScript;
                ComboBox2.SelectedIndex = ViewerTagManager.GetTagProperty("MINUTE;0").ValueScript - 10;
            }
            // Logs the filters the grids were configured with before any button changes them.
            Output("DT2 Filter: " + DataGrid2.Filter);
            Output("DT1 Filter: " + DataGrid1.Filter);
            // Seeds the free-text filters: TextBox2 feeds DataGrid1 through Button3 and Button6,
            // and TextBox1 feeds DataGrid2 through Button2 and Button5.
            TextBox2.Text = "638067096000000000 < timestamp AND  timestamp  < 638068830000000000 AND action = 'login failed'";
            TextBox1.Text = "9000 < ID AND ID < 10000 and tagname = 'fVT_Dash_Mobile[0]' ORDER BY lastalarmstate";
        }

        /// <summary>
        /// Returns the three tags OnOpen reads, in the order DATE, HOUR24, MINUTE; an exception
        /// while resolving leaves the remaining entries null, because the catch is empty.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetTags06f07e42_219f_4bdc_a0c5_4c79413bee3c()
        {
            Kernel.Tag.ITagProperty[] tagArr = new Kernel.Tag.ITagProperty[3];
            try
            {
                tagArr[0] = ViewerTagManager.GetTagProperty("DATE;0");
                tagArr[1] = ViewerTagManager.GetTagProperty("HOUR24;0");
                tagArr[2] = ViewerTagManager.GetTagProperty("MINUTE;0");
            }
            catch (Exception)
            {
            }
            return tagArr;
        }
        /// <summary>
        /// Returns an empty array: no screen tags are listed for this handler.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetScreenTags06f07e42_219f_4bdc_a0c5_4c79413bee3c()
        {
            Kernel.Tag.ITagProperty[] tagArr = new Kernel.Tag.ITagProperty[0];
            try
            {
            }
            catch (Exception)
            {
            }
            return tagArr;
        }

        /// <summary>
        /// Copies the current filter of DataGrid1 into Label1 and that of DataGrid2 into Label11
        /// each time it runs, so filter changes made by the buttons become visible.
        /// </summary>
        public void OnWhile(Kernel.Logic.ILogicalUnit sender)
        {
            Label1.Text = DataGrid1.Filter;
            Label11.Text = DataGrid2.Filter;
        }

        /// <summary>
        /// Builds a start and end time from the date pickers and the four combo boxes, stores them
        /// and their tick values in the REPORTTIME[0] and REP_TEMP tags, then applies the tick
        /// range as a filter to both grids and refreshes them.
        /// </summary>
        public void Button1_MouseUp(Kernel.Logic.ILogicalUnit sender)
        {
            Output("Run Filter DataGrid");
            // The selected dates pass through their string form before being parsed back into
            // DateTime values.
            DateTime stTime = Convert.ToDateTime(NetControl1.SelectedDate.ToString());
            DateTime enTime = Convert.ToDateTime(NetControl2.SelectedDate.ToString());
            // Subtracting the current hour and minute clears them, then the combo indices are
            // added; a picked date at 09:30 with ComboBox1 at 14 and ComboBox2 at 5 becomes 14:05
            // on that day, and seconds and smaller parts of the picked value are left unchanged.
            stTime = stTime.AddHours(-stTime.Hour);
            stTime = stTime.AddMinutes(-stTime.Minute);
            stTime = stTime.AddHours(ComboBox1.SelectedIndex);
            stTime = stTime.AddMinutes(ComboBox2.SelectedIndex);
            Output(stTime.ToString());
            enTime = enTime.AddHours(-enTime.Hour);
            enTime = enTime.AddMinutes(-enTime.Minute);
            enTime = enTime.AddHours(ComboBox3.SelectedIndex);
            enTime = enTime.AddMinutes(ComboBox4.SelectedIndex);
            Output(enTime.ToString());
            // REPORTTIME[0] and REP_TEMP receive the same pair of times.
            ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].StartTime;0").ValueScript = stTime;
            ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].EndTime;0").ValueScript = enTime;
            ViewerTagManager.GetTagProperty("REP_TEMP.StartTime;0").ValueScript = stTime;
            ViewerTagManager.GetTagProperty("REP_TEMP.EndTime;0").ValueScript = enTime;
            // The tick values are computed by SVConvert.ToTicksExt and stored as strings in the
            // Tck tags.
            long stticks = SVConvert.ToTicksExt(stTime);
            Output(stticks.ToString());
            long enticks = SVConvert.ToTicksExt(enTime);
            Output(enticks.ToString());
            ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].EndTimeTck;0").ValueScript = enticks.ToString();
            ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].StartTimeTck;0").ValueScript = stticks.ToString();
            // These log lines read the values back from the tags after the writes above.
            Output("Start DT: " + ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].StartTime;0").ValueScript);
            Output("Edn DT: " + ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].EndTime;0").ValueScript);
            Output("Start Tick: " + ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].StartTimeTck;0").ValueScript);
            Output("End Tick: " + ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].EndTimeTck;0").ValueScript);

            // The filter text is the start tick, " < ts AND  ts  < ", then the end tick, so rows
            // exactly on either bound are excluded; DataGrid2 filters on the ts column.
            DataGrid2.Filter = ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].StartTimeTck;0").ValueScript + @" < ts AND  ts  < " + ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].EndTimeTck;0").ValueScript;
            Output("DT2 Filter: " + DataGrid2.Filter);
            // Refresh runs right after the filter is set so the grid shows the new range.
            DataGrid2.Refresh();

            // Same tick range as above, but on the timestamp column of DataGrid1.
            DataGrid1.Filter = ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].StartTimeTck;0").ValueScript + @" < timestamp AND  timestamp  < " + ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].EndTimeTck;0").ValueScript;
            Output("DT1 Filter: " + DataGrid1.Filter);
            DataGrid1.Refresh();
        }
        /// <summary>
        /// Returns the six tags Button1 writes: the two REPORTTIME[0] times, the two REP_TEMP
        /// times, then the end and start tick tags; an exception leaves later entries null.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetTags30bda9bc_2b0d_4ccc_ba7e_1ed06fd90a7f()
        {
            Kernel.Tag.ITagProperty[] tagArr = new Kernel.Tag.ITagProperty[6];
            try
            {
                tagArr[0] = ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].StartTime;0");
                tagArr[1] = ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].EndTime;0");
                tagArr[2] = ViewerTagManager.GetTagProperty("REP_TEMP.StartTime;0");
                tagArr[3] = ViewerTagManager.GetTagProperty("REP_TEMP.EndTime;0");
                tagArr[4] = ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].EndTimeTck;0");
                tagArr[5] = ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].StartTimeTck;0");
            }
            catch (Exception)
            {
            }
            return tagArr;
        }
        /// <summary>
        /// Returns an empty array: no screen tags are listed for this handler.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetScreenTags30bda9bc_2b0d_4ccc_ba7e_1ed06fd90a7f()
        {
            Kernel.Tag.ITagProperty[] tagArr = new Kernel.Tag.ITagProperty[0];
            try
            {
            }
            catch (Exception)
            {
            }
            return tagArr;
        }

        /// <summary>
        /// Copies TextBox1's text into DataGrid2's filter without calling Refresh; Button5 does the
        /// same.
        /// </summary>
        public void Button2_MouseUp(Kernel.Logic.ILogicalUnit sender)
        {
            Output("Run Filter DataGrid");
            DataGrid2.Filter = TextBox1.Text;
            Output("DT2 Filter: " + DataGrid2.Filter);
        }

        /// <summary>
        /// Copies TextBox2's text into DataGrid1's filter without calling Refresh; Button6 does the
        /// same.
        /// </summary>
        public void Button3_MouseUp(Kernel.Logic.ILogicalUnit sender)
        {
            Output("Run Filter DataGrid");
            DataGrid1.Filter = TextBox2.Text;
            Output("DT2 Filter: " + DataGrid1.Filter);
        }

        /// <summary>
        /// Logs DataGrid1's current filter and refreshes that grid, so a filter set by Button3 or
        /// Button6 takes effect here.
        /// </summary>
        public void Button4_MouseUp(Kernel.Logic.ILogicalUnit sender)
        {
            Output("DT1 Filter: " + DataGrid1.Filter);
            DataGrid1.Refresh();
        }
        /// <summary>
        /// Both lists for this handler are empty.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetTags90f0f39b_7ca0_4eb6_a147_488fc93e19ed()
        {
            Kernel.Tag.ITagProperty[] tagArr = new Kernel.Tag.ITagProperty[0];
            try
            {
            }
            catch (Exception)
            {
            }
            return tagArr;
        }
        public Kernel.Tag.ITagProperty[] GetScreenTags90f0f39b_7ca0_4eb6_a147_488fc93e19ed()
        {
            Kernel.Tag.ITagProperty[] tagArr = new Kernel.Tag.ITagProperty[0];
            try
            {
            }
            catch (Exception)
            {
            }
            return tagArr;
        }

        /// <summary>
        /// Same steps as Button2_MouseUp: TextBox1's text becomes DataGrid2's filter, with no
        /// refresh.
        /// </summary>
        public void Button5_MouseUp(Kernel.Logic.ILogicalUnit sender)
        {
            Output("Run Filter DataGrid");
            DataGrid2.Filter = TextBox1.Text;
            Output("DT2 Filter: " + DataGrid2.Filter);
        }

        /// <summary>
        /// Same steps as Button3_MouseUp: TextBox2's text becomes DataGrid1's filter, with no
        /// refresh.
        /// </summary>
        public void Button6_MouseUp(Kernel.Logic.ILogicalUnit sender)
        {
            Output("Run Filter DataGrid");
            DataGrid1.Filter = TextBox2.Text;
            Output("DT2 Filter: " + DataGrid1.Filter);
        }

        /// <summary>
        /// Repeats Button1's time building and tag writes, but instead of filtering the grids it
        /// shows the start and end ticks in TBTicks1 and TBTicks2; no grid filter is changed.
        /// </summary>
        public void Button8_MouseUp(Kernel.Logic.ILogicalUnit sender)
        {
            Output("Run Filter DataGrid");
            DateTime stTime = Convert.ToDateTime(NetControl1.SelectedDate.ToString());
            DateTime enTime = Convert.ToDateTime(NetControl2.SelectedDate.ToString());
            // The hours and minutes of the picked dates are replaced by the combo indices exactly
            // as in Button1_MouseUp.
            stTime = stTime.AddHours(-stTime.Hour);
            stTime = stTime.AddMinutes(-stTime.Minute);
            stTime = stTime.AddHours(ComboBox1.SelectedIndex);
            stTime = stTime.AddMinutes(ComboBox2.SelectedIndex);
            Output(stTime.ToString());
            enTime = enTime.AddHours(-enTime.Hour);
            enTime = enTime.AddMinutes(-enTime.Minute);
            enTime = enTime.AddHours(ComboBox3.SelectedIndex);
            enTime = enTime.AddMinutes(ComboBox4.SelectedIndex);
            Output(enTime.ToString());
            ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].StartTime;0").ValueScript = stTime;
            ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].EndTime;0").ValueScript = enTime;
            ViewerTagManager.GetTagProperty("REP_TEMP.StartTime;0").ValueScript = stTime;
            ViewerTagManager.GetTagProperty("REP_TEMP.EndTime;0").ValueScript = enTime;
            long stticks = SVConvert.ToTicksExt(stTime);
            Output(stticks.ToString());
            long enticks = SVConvert.ToTicksExt(enTime);
            Output(enticks.ToString());
            ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].EndTimeTck;0").ValueScript = enticks.ToString();
            ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].StartTimeTck;0").ValueScript = stticks.ToString();
            // The text boxes are filled from the Tck tags just written, so they show the stored
            // string values.
            TBTicks1.Text = ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].StartTimeTck;0").ValueScript;
            TBTicks2.Text = ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].EndTimeTck;0").ValueScript;
            Output("Start DT: " + ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].StartTime;0").ValueScript);
            Output("Edn DT: " + ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].EndTime;0").ValueScript);
            Output("Start Tick: " + ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].StartTimeTck;0").ValueScript);
            Output("End Tick: " + ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].EndTimeTck;0").ValueScript);
        }
        /// <summary>
        /// Returns the same six tags as the Button1 list, in the same order; an exception leaves
        /// later entries null.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetTags829e1505_2d26_4d43_a518_ab91a389c6af()
        {
            Kernel.Tag.ITagProperty[] tagArr = new Kernel.Tag.ITagProperty[6];
            try
            {
                tagArr[0] = ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].StartTime;0");
                tagArr[1] = ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].EndTime;0");
                tagArr[2] = ViewerTagManager.GetTagProperty("REP_TEMP.StartTime;0");
                tagArr[3] = ViewerTagManager.GetTagProperty("REP_TEMP.EndTime;0");
                tagArr[4] = ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].EndTimeTck;0");
                tagArr[5] = ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].StartTimeTck;0");
            }
            catch (Exception)
            {
            }
            return tagArr;
        }
        /// <summary>
        /// Returns an empty array: no screen tags are listed for this handler.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetScreenTags829e1505_2d26_4d43_a518_ab91a389c6af()
        {
            Kernel.Tag.ITagProperty[] tagArr = new Kernel.Tag.ITagProperty[0];
            try
            {
            }
            catch (Exception)
            {
            }
            return tagArr;
        }

        /// <summary>
        /// Logs DataGrid1's filter and then refreshes DataGrid2 with whatever filter it currently
        /// holds.
        /// </summary>
        public void Button7_MouseUp(Kernel.Logic.ILogicalUnit sender)
        {
            Output("DT2 Filter: " + DataGrid1.Filter);
            DataGrid2.Refresh();
        }
        /// <summary>
        /// Both lists for this handler are empty.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetTags63537582_3575_4c38_897e_c6449d835727()
        {
            Kernel.Tag.ITagProperty[] tagArr = new Kernel.Tag.ITagProperty[0];
            try
            {
            }
            catch (Exception)
            {
            }
            return tagArr;
        }
        public Kernel.Tag.ITagProperty[] GetScreenTags63537582_3575_4c38_897e_c6449d835727()
        {
            Kernel.Tag.ITagProperty[] tagArr = new Kernel.Tag.ITagProperty[0];
            try
            {
            }
            catch (Exception)
            {
            }
            return tagArr;
        }
        /// <summary>
        /// Hands the name "Services1" to RunServiceClientHelper.RunServiceClient; nothing on this
        /// screen is read or changed.
        /// </summary>
        public void Services1(Kernel.Logic.ILogicalUnit sender)
        {
            Kernel.AppClient.RunServiceClientHelper.RunServiceClient("Services1");
        }

        /// <summary>
        /// Hands the name "Startup" to RunServiceClientHelper.RunServiceClient; nothing on this
        /// screen is read or changed.
        /// </summary>
        public void Startup(Kernel.Logic.ILogicalUnit sender)
        {
            Kernel.AppClient.RunServiceClientHelper.RunServiceClient("Startup");
        }

        #endregion Methods
    }
}
