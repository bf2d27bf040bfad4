/*
 * Binds one screen's graphic objects and five named screen tags to this logic class, and releases
 * them again. The Document setter must run first: it stores the window and looks up each object by
 * name, and the private properties below only read those fields back. Screen tags are swapped
 * through setScreenTag by case-insensitive name. Each swap that changes a tag's name raises
 * ScreenTagChanging before the field is replaced and ScreenTagChanged after. getScreenTagValue
 * turns an expression naming a screen tag, optionally followed by a member path, into a runtime
 * call string, and Dispose releases every looked-up object and then the window.
 */
using System;
using Kernel;
using Kernel.Logic;
using Kernel.Tag;
using Kernel.Alarm;
using Kernel.AppClient;
using Kernel.Security;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using System.Linq;

namespace ValroVo.CustomLogic
{
    public partial class Slider_V_01 : IDocumentLogic, IDisposable
    {
        #region IDocumentLogic Members

        /// <summary>
        /// The window is stored per instance, so each screen keeps its own window and Dispose
        /// clears only this instance's window.
        /// </summary>
        private IGWindow m_oWindow;
        /// <summary>
        /// Static, so one value is shared by every instance of this class rather than kept per
        /// screen.
        /// </summary>
        private static bool IsRunningWeb;

        /// <summary>
        /// Each object field stays null until the Document setter runs, and Dispose sets it back to
        /// null.
        /// </summary>
        private IRectangle m_Rectangle1;
        private IRectangle m_Rectangle3;
        private IRectangle m_Rectangle2;
        private ISymbol m_Symbol1;
        private ISlider m_Slider1;
        private ILabel m_L2;
        private ILabel m_L3;
        private ILabel m_L1;
        private ITextBox m_TextBox2;
        private IButton m_Button1;
        private IButton m_Button2;
        public IGDocumentWrapper Document
        {
            set
            {
				m_oWindow = value.getWindow();
                // Each line looks an object up by its name on the screen. The direct cast throws
                // InvalidCastException if the found object is of another type, while a null result
                // stays null.
                m_Rectangle1 = (IRectangle)value.getScriptGraphicObjectByName("Rectangle1");
                m_Rectangle3 = (IRectangle)value.getScriptGraphicObjectByName("Rectangle3");
                m_Rectangle2 = (IRectangle)value.getScriptGraphicObjectByName("Rectangle2");
                m_Symbol1 = (ISymbol)value.getScriptGraphicObjectByName("Symbol1");
                m_Slider1 = (ISlider)value.getScriptGraphicObjectByName("Slider1");
                m_L2 = (ILabel)value.getScriptGraphicObjectByName("L2");
                m_L3 = (ILabel)value.getScriptGraphicObjectByName("L3");
                m_L1 = (ILabel)value.getScriptGraphicObjectByName("L1");
                m_TextBox2 = (ITextBox)value.getScriptGraphicObjectByName("TextBox2");
                m_Button1 = (IButton)value.getScriptGraphicObjectByName("Button1");
                m_Button2 = (IButton)value.getScriptGraphicObjectByName("Button2");
            }
        }

        #endregion

#region IGWindow Methods
//-----------------------------------------------------------------------
        private IGWindow Window { 
			get {
				return m_oWindow;
			}
		}

		/// <summary>
		/// Width, Height, Left, Top and Title forward straight to the stored window. Reading or
		/// writing them before the Document setter runs, or after Dispose, throws
		/// NullReferenceException because m_oWindow is null then.
		/// </summary>
		private double Width { 
			get {
				return m_oWindow.Width;
			}
			set {
				m_oWindow.Width = value;
			}
		}

		private double Height { 
			get {
				return m_oWindow.Height;
			}
			set {
				m_oWindow.Height = value;
			}
		}

		private double Left { 
			get {
				return m_oWindow.Left;
			}
			set {
				m_oWindow.Left = value;
			}
		}

		private double Top { 
			get {
				return m_oWindow.Top;
			}
			set {
				m_oWindow.Top = value;
			}
		}

		private string Title { 
			get {
				return m_oWindow.Title;
			}
			set {
				m_oWindow.Title = value;
			}
		}
		/// <summary>
		/// These five methods pass each call on to the stored window with no checks of their own.
		/// </summary>
		[Obsolete("This method cannot be executed from web client.")]
		private void Maximize() {
			m_oWindow.Maximize();
		}
		[Obsolete("This method cannot be executed from web client.")]
		private void Minimize() {
			m_oWindow.Minimize();
		}
		[Obsolete("This method cannot be executed from web client.")]
		private void Restore() {
			m_oWindow.Restore();
		}
		[Obsolete("This method cannot be executed from web client.")]
		private void Close() {
			m_oWindow.Close();
		}
		[Obsolete("This method cannot be executed from web client.")]
		private void Print(string title) {
			m_oWindow.Print(title);
		}
        
#endregion
#region Properties
//-----------------------------------------------------------------------
		private IRectangle Rectangle1 { 
			// These read-only properties return the fields filled by the Document setter, so they
			// give null before it runs and after Dispose.
			get {
				return m_Rectangle1;
			}
		}
		private IRectangle Rectangle3 { 
			get {
				return m_Rectangle3;
			}
		}
		private IRectangle Rectangle2 { 
			get {
				return m_Rectangle2;
			}
		}
		private ISymbol Symbol1 { 
			get {
				return m_Symbol1;
			}
		}
		private ISlider Slider1 { 
			get {
				return m_Slider1;
			}
		}
		private ILabel L2 { 
			get {
				return m_L2;
			}
		}
		private ILabel L3 { 
			get {
				return m_L3;
			}
		}
		private ILabel L1 { 
			get {
				return m_L1;
			}
		}
		private ITextBox TextBox2 { 
			get {
				return m_TextBox2;
			}
		}
		private IButton Button1 { 
			get {
				return m_Button1;
			}
		}
		private IButton Button2 { 
			get {
				return m_Button2;
			}
		}
        #endregion
#region Screen Tags

    /// <summary>
    /// Every tag field starts as ScriptTagWrapper.Default and is replaced only through its property
    /// setter, which setScreenTag calls.
    /// </summary>
    private ScriptTagWrapper m_vSlider = ScriptTagWrapper.Default;
    private ScriptTagWrapper m_iBckgColor = ScriptTagWrapper.Default;
    private ScriptTagWrapper m_sMin = ScriptTagWrapper.Default;
    private ScriptTagWrapper m_sMax = ScriptTagWrapper.Default;
    private ScriptTagWrapper m_sMed = ScriptTagWrapper.Default;

		private ScriptTagWrapper vSlider {
			get {
				return m_vSlider;
			}
			set {
				// The comparison is by _Name, so assigning a different wrapper with the same name
				// keeps the old one and raises no events. Changing fires while the old tag is
				// still stored, and Changed fires after the new one is in place; the other four
				// setters follow the same order.
				if (m_vSlider._Name != value._Name) {
					OnScreenTagChanging("vSlider");
					m_vSlider = value;
					OnScreenTagChanged("vSlider");
				}
			}
		}
		private ScriptTagWrapper iBckgColor {
			get {
				return m_iBckgColor;
			}
			set {
				if (m_iBckgColor._Name != value._Name) {
					OnScreenTagChanging("iBckgColor");
					m_iBckgColor = value;
					OnScreenTagChanged("iBckgColor");
				}
			}
		}
		private ScriptTagWrapper sMin {
			get {
				return m_sMin;
			}
			set {
				if (m_sMin._Name != value._Name) {
					OnScreenTagChanging("sMin");
					m_sMin = value;
					OnScreenTagChanged("sMin");
				}
			}
		}
		private ScriptTagWrapper sMax {
			get {
				return m_sMax;
			}
			set {
				if (m_sMax._Name != value._Name) {
					OnScreenTagChanging("sMax");
					m_sMax = value;
					OnScreenTagChanged("sMax");
				}
			}
		}
		private ScriptTagWrapper sMed {
			get {
				return m_sMed;
			}
			set {
				if (m_sMed._Name != value._Name) {
					OnScreenTagChanging("sMed");
					m_sMed = value;
					OnScreenTagChanged("sMed");
				}
			}
		}
		
		public void setScreenTag(string varName, ScriptTagWrapper tag)
		{
			// Matching uses ToUpper, so "vslider" and "VSlider" both reach vSlider. A name outside
			// the five cases is ignored with no error.
			switch (varName.ToUpper()) {
			case "VSLIDER":
				vSlider = tag;
				break;
			case "IBCKGCOLOR":
				iBckgColor = tag;
				break;
			case "SMIN":
				sMin = tag;
				break;
			case "SMAX":
				sMax = tag;
				break;
			case "SMED":
				sMed = tag;
				break;
			}
		}
		public ScriptTagWrapper getScreenTag(string varName)
		{
			// An unknown name returns null; getScreenTagValue then fails on reading _Name and ends
			// in its catch block.
			switch (varName.ToUpper()) {
			case "VSLIDER":
				return vSlider;
			case "IBCKGCOLOR":
				return iBckgColor;
			case "SMIN":
				return sMin;
			case "SMAX":
				return sMax;
			case "SMED":
				return sMed;
			default:
				return null;
			}
		}

		public object getScreenTagValue(string screenTagExpr)
		{
			try {
				// For example, "#sMin.Value" splits into "#sMin" and "Value". Every '#' is removed
				// to give "sMin", and the stored tag's _Name is cut at '/' so "Area/Level" becomes
				// "Level". The loop appends the remaining parts, giving "Level.Value" for
				// NormalizeRuntimeCall. An expression with no '.' is used whole.
				string[] parts = new string[]{screenTagExpr};
				if (screenTagExpr.Contains('.')) {
					parts = screenTagExpr.Split('.');
				}
				
				string tagName = getScreenTag(parts[0].Replace('#'.ToString(), ""))._Name.Split('/').Last();
				if(parts.Length > 1) {
					for(int i=1; i<parts.Length; ++i) {
						tagName += ("." + parts[i]);
					}
				}
				
				return ScreenTagItem.NormalizeRuntimeCall(tagName);
			}
			catch {
			}
			// Any exception in the steps above, such as one from an unknown tag name, ends here
			// with null.
			return null;
		}


		
#endregion
#region onScreenTagChanging/Changed Events
	
	public event ScreenTagChangingHandler ScreenTagChanging;
	public void RegisterOnScreenTagChanging(ScreenTagChangingHandler handler)
	{
		if (ScreenTagChanging == null) {
			ScreenTagChanging += handler;
		}
		else
		{
			// Any existing delegate with the same Method and Target is removed before adding, so
			// registering one handler twice leaves it in the list only once.
			UnregisterOnScreenTagChanging(handler);
			ScreenTagChanging += handler;
		}
	}
	public void UnregisterOnScreenTagChanging(ScreenTagChangingHandler handler)
	{
		if (ScreenTagChanging != null) {
			// GetInvocationList returns a separate array, so removing entries inside the loop does
			// not disturb the iteration. Matching on Method and Target removes an equal handler
			// even when it is a different delegate instance.
			foreach(var invokeHandler in ScreenTagChanging.GetInvocationList()) {
				if(invokeHandler.Method == handler.Method &&
					invokeHandler.Target == handler.Target)
				{
					ScreenTagChanging -= (ScreenTagChangingHandler)invokeHandler;
				}
			}
		}
	}
	private void OnScreenTagChanging(string screenTag)
    {
        // Raises the event synchronously on the calling thread; with no subscribers nothing
        // happens.
        if (ScreenTagChanging != null)
        {
        	ScreenTagChanging(screenTag);
        }
    }
	
	public event ScreenTagChangedHandler ScreenTagChanged;
	public void RegisterOnScreenTagChanged(ScreenTagChangedHandler handler)
	{
		// Same rules as RegisterOnScreenTagChanging: a handler with equal Method and Target is
		// kept at most once.
		if (ScreenTagChanged == null) {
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
		if (ScreenTagChanged != null) {
			foreach(var invokeHandler in ScreenTagChanged.GetInvocationList()) {
				if(invokeHandler.Method == handler.Method &&
					invokeHandler.Target == handler.Target)
				{
					ScreenTagChanged -= (ScreenTagChangedHandler)invokeHandler;
				}
			}
		}
	}
	private void OnScreenTagChanged(string screenTag)
    {
        if (ScreenTagChanged != null)
        {
        	ScreenTagChanged(screenTag);
        }
    }
	
#endregion

#region IDisposable Members

		public void Dispose()
		{
			// Each object is disposed and its field set to null, so a second Dispose call skips
			// everything already released. The window is released last, after all the screen
			// objects.
			if(m_Rectangle1 != null) {
				m_Rectangle1.Dispose();
				m_Rectangle1 = null;
			}
			if(m_Rectangle3 != null) {
				m_Rectangle3.Dispose();
				m_Rectangle3 = null;
			}
			if(m_Rectangle2 != null) {
				m_Rectangle2.Dispose();
				m_Rectangle2 = null;
			}
			if(m_Symbol1 != null) {
				m_Symbol1.Dispose();
				m_Symbol1 = null;
			}
			if(m_Slider1 != null) {
				m_Slider1.Dispose();
				m_Slider1 = null;
			}
			if(m_L2 != null) {
				m_L2.Dispose();
				m_L2 = null;
			}
			if(m_L3 != null) {
				m_L3.Dispose();
				m_L3 = null;
			}
			if(m_L1 != null) {
				m_L1.Dispose();
				m_L1 = null;
			}
			if(m_TextBox2 != null) {
				m_TextBox2.Dispose();
				m_TextBox2 = null;
			}
			if(m_Button1 != null) {
				m_Button1.Dispose();
				m_Button1 = null;
			}
			if(m_Button2 != null) {
				m_Button2.Dispose();
				m_Button2 = null;
			}
            // This disposes the window owned by this instance only.
            if (m_oWindow != null)
            {
                m_oWindow.Dispose();
                m_oWindow = null;
            }
		}

    #endregion
}
}
