/*
 * Binds one trend screen's window and its named controls, then drives the trend chart from the
 * history start and end tags. The Document setter must run first, because every wrapper and
 * handler reads the fields it fills. OnOpen writes the start and end tags from the current
 * DATETIME tag and checks CheckBox1. The next OnWhile call sees the checked box, fills the tag
 * list, sets the chart's time window and default pens, and unchecks the box. Button handlers then
 * add or remove pens, play or pause, or reapply the time window, and Dispose releases the
 * controls.
 */
using System;
 using Graphics;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;
using Kernel.Logic;
using System.Linq;
 using ZentaDex.Libs;

namespace SmartView.CustomLogic
{
public class ScrTrendHistMobileTags : IDocumentLogic
{
 	/// <summary>
 	/// Per instance: the window wrappers below act on this screen's own window.
 	/// </summary>
 	private IGWindow m_oWindow;
 	/// <summary>
 	/// Static, so every instance of this screen shares one value; OnOpen reads it to choose how far
 	/// back the history window starts.
 	/// </summary>
 	private static bool IsRunningWeb;
 	private ICheckBox m_CheckBox1;
 	private IBitmap m_Image1;
 	private IBitmap m_Image2;
 	private ILabel m_Label4;
 	private IGTrendScottPlot m_Trend1;
 	private IComboBox m_ComboBox5;
 	private IButton m_Button3;
 	private IButton m_Button4;
 	private IButton m_Button5;
 	private IButton m_Button6;
 	private IButton m_Button9;
 	private IButton m_Button2;
 	private IDateTimePicker m_DateTimePicker1;
 	private IDateTimePicker m_DateTimePicker2;
 	private ILabel m_Label1;
 	private ILabel m_Label2;
 	private IButton m_Button1;
 	/// <summary>
 	/// Fills every control field by looking up the object by name and casting it; if a named object
 	/// has another type, the cast throws InvalidCastException and the later fields stay unset.
 	/// </summary>
 	public IGDocumentWrapper Document
 	{
 		set
 		{
 			m_oWindow = value.getWindow();
 			m_CheckBox1 = (ICheckBox)value.getScriptGraphicObjectByName("CheckBox1");
 			m_Image1 = (IBitmap)value.getScriptGraphicObjectByName("Image1");
 			m_Image2 = (IBitmap)value.getScriptGraphicObjectByName("Image2");
 			m_Label4 = (ILabel)value.getScriptGraphicObjectByName("Label4");
 			m_Trend1 = (IGTrendScottPlot)value.getScriptGraphicObjectByName("Trend1");
 			m_ComboBox5 = (IComboBox)value.getScriptGraphicObjectByName("ComboBox5");
 			m_Button3 = (IButton)value.getScriptGraphicObjectByName("Button3");
 			m_Button4 = (IButton)value.getScriptGraphicObjectByName("Button4");
 			m_Button5 = (IButton)value.getScriptGraphicObjectByName("Button5");
 			m_Button6 = (IButton)value.getScriptGraphicObjectByName("Button6");
 			m_Button9 = (IButton)value.getScriptGraphicObjectByName("Button9");
 			m_Button2 = (IButton)value.getScriptGraphicObjectByName("Button2");
 			m_DateTimePicker1 = (IDateTimePicker)value.getScriptGraphicObjectByName("DateTimePicker1");
 			m_DateTimePicker2 = (IDateTimePicker)value.getScriptGraphicObjectByName("DateTimePicker2");
 			m_Label1 = (ILabel)value.getScriptGraphicObjectByName("Label1");
 			m_Label2 = (ILabel)value.getScriptGraphicObjectByName("Label2");
 			m_Button1 = (IButton)value.getScriptGraphicObjectByName("Button1");
 		}
 	}
 	/// <summary>
 	/// The members from here to Print and PrintTo only forward to m_oWindow, so they work only
 	/// after Document has been set and before Dispose clears the field.
 	/// </summary>
 	private IGWindow Window
 	{
 		get { return m_oWindow; }
 	}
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
 	private ICheckBox CheckBox1
 	{
 		get
 		{
 			return m_CheckBox1;
 		}
 	}
 	private IBitmap Image1
 	{
 		get
 		{
 			return m_Image1;
 		}
 	}
 	private IBitmap Image2
 	{
 		get
 		{
 			return m_Image2;
 		}
 	}
 	private ILabel Label4
 	{
 		get
 		{
 			return m_Label4;
 		}
 	}
 	private IGTrendScottPlot Trend1
 	{
 		get
 		{
 			return m_Trend1;
 		}
 	}
 	private IComboBox ComboBox5
 	{
 		get
 		{
 			return m_ComboBox5;
 		}
 	}
 	private IButton Button3
 	{
 		get
 		{
 			return m_Button3;
 		}
 	}
 	private IButton Button4
 	{
 		get
 		{
 			return m_Button4;
 		}
 	}
 	private IButton Button5
 	{
 		get
 		{
 			return m_Button5;
 		}
 	}
 	private IButton Button6
 	{
 		get
 		{
 			return m_Button6;
 		}
 	}
 	private IButton Button9
 	{
 		get
 		{
 			return m_Button9;
 		}
 	}
 	private IButton Button2
 	{
 		get
 		{
 			return m_Button2;
 		}
 	}
 	private IDateTimePicker DateTimePicker1
 	{
 		get
 		{
 			return m_DateTimePicker1;
 		}
 	}
 	private IDateTimePicker DateTimePicker2
 	{
 		get
 		{
 			return m_DateTimePicker2;
 		}
 	}
 	private ILabel Label1
 	{
 		get
 		{
 			return m_Label1;
 		}
 	}
 	private ILabel Label2
 	{
 		get
 		{
 			return m_Label2;
 		}
 	}
 	private IButton Button1
 	{
 		get
 		{
 			return m_Button1;
 		}
 	}
 	/// <summary>
 	/// Stores nothing: whatever is passed is ignored.
 	/// </summary>
 	public void setScreenTag(string varName, ScriptTagWrapper tag)
 	{
 	}
 	/// <summary>
 	/// Returns null for every name.
 	/// </summary>
 	public ScriptTagWrapper getScreenTag(string varName)
 	{
 		return null;
 	}
 	/// <summary>
 	/// Turns an expression such as "#Motor.Speed" into a runtime name. It splits on '.', giving
 	/// ["#Motor", "Speed"], strips '#' from the first part, and looks up "Motor". If that tag is
 	/// named "Area/Motor", only "Motor" is kept, and the result is "Motor.Speed" before
 	/// normalizing.
 	/// </summary>
 	public object getScreenTagValue(string screenTagExpr)
 	{
 		// Any exception inside the block, such as a failed lookup or a null name, is swallowed and
 		// the method returns null.
 		try {
 			string[] components = new string[] { screenTagExpr };
 			if(screenTagExpr.Contains('.'))
 			{
 				components = screenTagExpr.Split('.');
 			}
 			string name = getScreenTag(components[0].Replace('#'.ToString(), ""))._Name;
 			if (string.IsNullOrEmpty(name)) return null;
 			name = name.Split('/').Last();
 			if(components.Length > 1)
 			{
 				for(int i = 1; i < components.Length; i++)
 				{
 					name += "." + components[i];
 				}
 			}
 			return ScreenTagItem.NormalizeRuntimeCall(name);
 		}
 		catch {}
 		return null;
 	}
	public event ScreenTagChangingHandler ScreenTagChanging;
	/// <summary>
	/// Removes every subscription with the same method and target before adding, so registering the
	/// same handler twice leaves only one subscription.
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
			// GetInvocationList returns an array snapshot, so removing delegates from the event
			// inside this loop does not disturb the iteration.
			foreach (var d in ScreenTagChanging.GetInvocationList())
			{
				// Compares method and target rather than delegate identity, so a newly created
				// delegate for the same method still matches.
				if (d.Method == handler.Method && d.Target == handler.Target)
				{
					ScreenTagChanging -= (ScreenTagChangingHandler)d;
				}
			}
		}
	}
	private void OnScreenTagChanging(string screenTag)
	{
		// The null check is needed because invoking an event with no subscribers would throw
		// NullReferenceException.
		if(ScreenTagChanging != null) ScreenTagChanging(screenTag);		
	}
	public event ScreenTagChangedHandler ScreenTagChanged;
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
			foreach (var d in ScreenTagChanged.GetInvocationList())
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
		if(ScreenTagChanged != null) ScreenTagChanged(screenTag);		
	}
 	/// <summary>
 	/// Each control is disposed and its field nulled, so a second call skips it. The window
 	/// reference is only dropped, not disposed.
 	/// </summary>
 	public void Dispose()
 	{
 		if(m_CheckBox1 != null)
 		{
 			m_CheckBox1.Dispose();
 			m_CheckBox1 = null;
 		}
 		if(m_Image1 != null)
 		{
 			m_Image1.Dispose();
 			m_Image1 = null;
 		}
 		if(m_Image2 != null)
 		{
 			m_Image2.Dispose();
 			m_Image2 = null;
 		}
 		if(m_Label4 != null)
 		{
 			m_Label4.Dispose();
 			m_Label4 = null;
 		}
 		if(m_Trend1 != null)
 		{
 			m_Trend1.Dispose();
 			m_Trend1 = null;
 		}
 		if(m_ComboBox5 != null)
 		{
 			m_ComboBox5.Dispose();
 			m_ComboBox5 = null;
 		}
 		if(m_Button3 != null)
 		{
 			m_Button3.Dispose();
 			m_Button3 = null;
 		}
 		if(m_Button4 != null)
 		{
 			m_Button4.Dispose();
 			m_Button4 = null;
 		}
 		if(m_Button5 != null)
 		{
 			m_Button5.Dispose();
 			m_Button5 = null;
 		}
 		if(m_Button6 != null)
 		{
 			m_Button6.Dispose();
 			m_Button6 = null;
 		}
 		if(m_Button9 != null)
 		{
 			m_Button9.Dispose();
 			m_Button9 = null;
 		}
 		if(m_Button2 != null)
 		{
 			m_Button2.Dispose();
 			m_Button2 = null;
 		}
 		if(m_DateTimePicker1 != null)
 		{
 			m_DateTimePicker1.Dispose();
 			m_DateTimePicker1 = null;
 		}
 		if(m_DateTimePicker2 != null)
 		{
 			m_DateTimePicker2.Dispose();
 			m_DateTimePicker2 = null;
 		}
 		if(m_Label1 != null)
 		{
 			m_Label1.Dispose();
 			m_Label1 = null;
 		}
 		if(m_Label2 != null)
 		{
 			m_Label2.Dispose();
 			m_Label2 = null;
 		}
 		if(m_Button1 != null)
 		{
 			m_Button1.Dispose();
 			m_Button1 = null;
 		}
 		if(m_oWindow != null)
 		{
 			m_oWindow = null;
 		}
 	}
 	public void OnOpen(ILogicalUnit sender)
 	{
 		// Both reads unbox ValueScript, so a DATETIME value that is not a DateTime throws
 		// InvalidCastException here.
 		DateTime hist_now = (DateTime)Kernel.Tag.ViewerTagManager.GetTagProperty("DATETIME;0", true).ValueScript;
 		DateTime dateTime_now = (DateTime)Kernel.Tag.ViewerTagManager.GetTagProperty("DATETIME;0", true).ValueScript;
 		// If DATETIME is 10:30 and IsRunningWeb is false, start becomes 09:30 and end 10:30. If
 		// the flag is true, start and end are both 10:30, which makes a zero-length window.
 		if(!IsRunningWeb)
 		{
 			Kernel.Tag.ViewerTagManager.GetTagProperty("HISTSTARTTIME;0", true).ValueScript = hist_now.AddHours(-1);
 		}
 		else
 		{
 			Kernel.Tag.ViewerTagManager.GetTagProperty("HISTSTARTTIME;0", true).ValueScript = hist_now;
 		}
 		Kernel.Tag.ViewerTagManager.GetTagProperty("HISTENDTIME;0", true).ValueScript = dateTime_now;
 		// Checking the box makes the next OnWhile call run its one-time chart setup.
 		CheckBox1.IsChecked = true;
 	}
 	public ITagProperty[] GetTags8ce11e5c_705d_4cd9_9701_3750c6189094()
 	{
 		// If a lookup throws, the catch leaves that slot and the later slots null, so callers can
 		// receive a partly filled array.
 		ITagProperty[] tagsArray = new ITagProperty[3];
 		try {
 			tagsArray[0] = Kernel.Tag.ViewerTagManager.GetTagProperty("DATETIME;0", true);
 			tagsArray[1] = Kernel.Tag.ViewerTagManager.GetTagProperty("HISTSTARTTIME;0", true);
 			tagsArray[2] = Kernel.Tag.ViewerTagManager.GetTagProperty("HISTENDTIME;0", true);
 		} catch (Exception) {
 		}
 		return tagsArray;
 	}
 	public ITagProperty[] GetScreenTags8ce11e5c_705d_4cd9_9701_3750c6189094()
 	{
 		// No screen tags are used, so an empty array is returned rather than null.
 		ITagProperty[] tagsArray = new ITagProperty[0];
 		return tagsArray;
 	}
 	public void OnWhile(ILogicalUnit sender)
 	{
 		// The setup block runs only while the box is checked. Because it unchecks the box itself,
 		// it runs once per check, not on every call.
 		if(CheckBox1.IsChecked)
 		{
 			// Clearing the list first keeps repeated setups from adding duplicate entries. The
 			// loop then adds exactly ten names, fVT_Dash_Mobile[0] to fVT_Dash_Mobile[9].
 			ComboBox5.RemoveAllItems();
 			for(var i = 0; i < 10; i++)
 			{
 				 ComboBox5.InsertItem("fVT_Dash_Mobile[" + i + "]");
 			}
 			ComboBox5.SelectedIndex = 0;
 			CheckBox1.IsChecked = false;
 			// Reads the same tags that OnOpen wrote. With 09:30 and 10:30 the chart gets a
 			// one-hour duration starting at 09:30.
 			DateTime start = (DateTime)Kernel.Tag.ViewerTagManager.GetTagProperty("HISTSTARTTIME;0", true).ValueScript;
 			DateTime end = (DateTime)Kernel.Tag.ViewerTagManager.GetTagProperty("HISTENDTIME;0", true).ValueScript;
 			Trend1.UpdateDuration(end - start);
 			Trend1.UpdateStartDate(start);
 			Trend1.AddPen("fVT_Dash_Mobile[0]", "fVT_Dash_Mobile[0]", "Blue");
 			Trend1.AddPen("fVT_Dash_Mobile[1]", "fVT_Dash_Mobile[1]", "Green");
 			Trend1.AddPen("fVT_Dash_Mobile[2]", "fVT_Dash_Mobile[2]", "Purple");
 			Trend1.AddPen("fVT_Dash_Mobile[3]", "fVT_Dash_Mobile[3]", "Red");
 			// ShowSingleScale is called directly after ShowMultipleScales, so the single-scale
 			// call is the last scale setting applied.
 			Trend1.ShowMultipleScales();
			Trend1.ShowSingleScale();
			// Fixes the first pen's axis range at -20 to 110.
			Trend1.SetPenMin("fVT_Dash_Mobile[0]", -20);
			Trend1.SetPenMax("fVT_Dash_Mobile[0]", 110);
 		}
 	}
 	public ITagProperty[] GetTagsca6ad648_a483_4c97_aabd_7484433cb03b()
 	{
 		// Same pattern as the three-tag list above: a failed lookup leaves null slots, which are
 		// returned as they are.
 		ITagProperty[] tagsArray = new ITagProperty[2];
 		try {
 			tagsArray[0] = Kernel.Tag.ViewerTagManager.GetTagProperty("HISTSTARTTIME;0", true);
 			tagsArray[1] = Kernel.Tag.ViewerTagManager.GetTagProperty("HISTENDTIME;0", true);
 		} catch (Exception) {
 		}
 		return tagsArray;
 	}
 	public ITagProperty[] GetScreenTagsca6ad648_a483_4c97_aabd_7484433cb03b()
 	{
 		ITagProperty[] tagsArray = new ITagProperty[0];
 		return tagsArray;
 	}
 	/// <summary>
 	/// Uses the current combo text as both the pen's tag and its label. Boolean tags have
 	/// interpolation turned off for that pen.
 	/// </summary>
 	public void Button3_MouseUp(ILogicalUnit sender)
 	{
 		Trend1.AddPen(ComboBox5.SelectedText, ComboBox5.SelectedText, "Blue");
 		if(SVTagsUF.IsBoolean(ComboBox5.SelectedText))
 		{
 			Trend1.SetPenInterpolated(ComboBox5.SelectedText, false);
 		}
 	}
 	public void Button4_MouseUp(ILogicalUnit sender)
 	{
 		// Removes the pen named by the combo's current text.
 		Trend1.RemovePen(ComboBox5.SelectedText);
 	}
 	public void Button5_MouseUp(ILogicalUnit sender)
 	{
 		Trend1.Play();
 	}
 	public void Button6_MouseUp(ILogicalUnit sender)
 	{
 		Trend1.Pause();
 	}
 	public void Button9_MouseUp(ILogicalUnit sender)
 	{
 		Trend1.RemoveAllPens();
 	}
 	public void Button2_MouseUp(ILogicalUnit sender)
 	{
 		// Adds the same four default pens and axis settings as the OnWhile setup, but does not
 		// change the time window or the combo list.
 		Trend1.AddPen("fVT_Dash_Mobile[0]", "fVT_Dash_Mobile[0]", "Blue");
 		Trend1.AddPen("fVT_Dash_Mobile[1]", "fVT_Dash_Mobile[1]", "Green");
 		Trend1.AddPen("fVT_Dash_Mobile[2]", "fVT_Dash_Mobile[2]", "Purple");
 		Trend1.AddPen("fVT_Dash_Mobile[3]", "fVT_Dash_Mobile[3]", "Red");
 		Trend1.ShowMultipleScales();
		Trend1.ShowSingleScale();
		Trend1.SetPenMin("fVT_Dash_Mobile[0]", -20);
		Trend1.SetPenMax("fVT_Dash_Mobile[0]", 110);
 	}
 	/// <summary>
 	/// Returns the value of the first element only. An empty or null array throws before anything
 	/// is returned.
 	/// </summary>
 	public object Func____b67796a4_fe96_452d_8ca3_99bd00a072ac(ITagProperty[] Dynamic_Tag_Var_For_Script)
 	{
 		return Dynamic_Tag_Var_For_Script[0].ValueScript;
 	}
 	public ITagProperty[] GetTagsb67796a4_fe96_452d_8ca3_99bd00a072ac()
 	{
 		// A one-element array holding the start-time tag, matching what the Func method with the
 		// same suffix reads from index 0.
 		return new ITagProperty[] {			Kernel.Tag.ViewerTagManager.GetTagProperty("HISTSTARTTIME;0", true)};
 	}
 	public ITagProperty[] GetScreenTagsb67796a4_fe96_452d_8ca3_99bd00a072ac()
 	{
 		ITagProperty[] tagsArray = new ITagProperty[0];
 		return tagsArray;
 	}
 	public object Func____d66be30f_c554_4633_bf31_60c7418656e5(ITagProperty[] Dynamic_Tag_Var_For_Script)
 	{
 		return Dynamic_Tag_Var_For_Script[0].ValueScript;
 	}
 	public ITagProperty[] GetTagsd66be30f_c554_4633_bf31_60c7418656e5()
 	{
 		// A one-element array holding the end-time tag, matching the index 0 read of its Func
 		// method.
 		return new ITagProperty[] {			Kernel.Tag.ViewerTagManager.GetTagProperty("HISTENDTIME;0", true)};
 	}
 	public ITagProperty[] GetScreenTagsd66be30f_c554_4633_bf31_60c7418656e5()
 	{
 		ITagProperty[] tagsArray = new ITagProperty[0];
 		return tagsArray;
 	}
 	public void Button1_MouseUp(ILogicalUnit sender)
 	{
 		// Reapplies the current start and end tags to the chart. If end is earlier than start, for
 		// example 09:00 against 09:30, the span is negative, -00:30:00, and it is still passed to
 		// UpdateDuration.
 		DateTime start = (DateTime)Kernel.Tag.ViewerTagManager.GetTagProperty("HISTSTARTTIME;0", true).ValueScript;
 		DateTime end = (DateTime)Kernel.Tag.ViewerTagManager.GetTagProperty("HISTENDTIME;0", true).ValueScript;
 		TimeSpan timeSpan = end - start;
 		Trend1.UpdateDuration(timeSpan);
 		Trend1.UpdateStartDate(start);
 		// Writes start, end and their difference as three separate output lines.
 		SVApplications.Output(start.ToString());
 		SVApplications.Output(end.ToString());
 		SVApplications.Output((end - start).ToString());
 	}
 	public ITagProperty[] GetTagse930ead4_c443_4b43_add3_bcdf31266cf1()
 	{
 		ITagProperty[] tagsArray = new ITagProperty[2];
 		try {
 			tagsArray[0] = Kernel.Tag.ViewerTagManager.GetTagProperty("HISTSTARTTIME;0", true);
 			tagsArray[1] = Kernel.Tag.ViewerTagManager.GetTagProperty("HISTENDTIME;0", true);
 		} catch (Exception) {
 		}
 		return tagsArray;
 	}
 	public ITagProperty[] GetScreenTagse930ead4_c443_4b43_add3_bcdf31266cf1()
 	{
 		ITagProperty[] tagsArray = new ITagProperty[0];
 		return tagsArray;
 	}
 	public void Services1(ILogicalUnit sender)
 	{
 		// Starts the service client registered as "Services1".
 		Kernel.AppClient.RunServiceClientHelper.RunServiceClient("Services1");
 	}
 	public void Startup(ILogicalUnit sender)
 	{
 		// Starts the service client registered as "Startup".
 		Kernel.AppClient.RunServiceClientHelper.RunServiceClient("Startup");
 	}
}
}
