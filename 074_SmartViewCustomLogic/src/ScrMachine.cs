/*
 * Binds the named elements of a screen built around machine tags and keeps some of them in step
 * with tag values. The Document setter must run first: it stores the window and looks up each
 * element by name, and the window helpers, OnOpen and OnWhile all read those fields. OnOpen
 * selects the first combo box entry, and OnWhile turns four tag values of machine index 0 into
 * rotation angles on four bitmaps. GetTags, GetScreenTags and Func methods sharing a suffix hand
 * back tag lists and values. Dispose releases every bound element and drops the window reference.
 */
using System;
using System.Linq;
using Kernel.AppClient;
using Graphics;
using Graphics.Objects.ScriptObjects;
using Kernel.AppClient.PropertyVar;
using PHIFunctionLibrary.Core;
using ZentaDex.Libs;
using PHIFunctionLibrary.SERemoteClientLib;

namespace SmartView.CustomLogic
{
	/// <summary>
	/// 画面ロジックです。
	/// </summary>
	public class ScrMachine:IDocumentLogic
	{
		/// <summary>
		/// 自身のWindowです。
		/// </summary>
		private IGWindow m_oWindow;
		/// <summary>
		/// Static, so one value is shared by every instance of this class in the process; it starts
		/// as false and nothing shown here changes it.
		/// </summary>
		private static bool IsRunningWeb = false;

		/// <summary>
		/// Each element field below stays null until the Document setter assigns it, and Dispose
		/// sets it back to null, so any code that reads one outside that window gets null.
		/// </summary>
		private IChart m_PieGraph1;
		private IGridChart m_BarGraph3;
		private IGridChart m_BarGraph1;
		private IBitmap m_Bitmap7;
		private IBitmap m_Bitmap8;
		private ILabel m_Label4;
		private IBitmap m_Bitmap1;
		private IBitmap m_Bitmap2;
		private ILabel m_Label2;
		private IBitmap m_Bitmap31;
		private IBitmap m_Bitmap32;
		private ILabel m_Label1;
		private IBitmap m_Bitmap5;
		private IBitmap m_Bitmap6;
		private ILabel m_Label3;
		private IBitmap m_Bitmap3;
		private ILabel m_Label5;
		private ILabel m_Label6;
		private ILabel m_Label7;
		private ILabel m_Label8;
		private IComboBox m_ComboBox1;
		private ILabel m_Label9;
		private ILabel m_Label11;
		private ILabel m_Label12;
		private ISymbol m_Symbol1;
		private IBitmap m_Bitmap4;
		private ILabel m_Label15;
		private ILabel m_Label16;
		private IGridChart m_BarGraph2;
		private ILabel m_Label13;
		private ILabel m_Label14;
		private ILabel m_Label10;
		private ILabel m_Label23;
		private ILabel m_Label24;
		private IButton m_Button1;
		private IGridChart m_BarGraph4;
		private IBitmap m_Bitmap9;
		private IButton m_Button2;


		/// <summary>
		/// 画面を設定します。
		/// </summary>
		public IGDocumentWrapper Document
		{
			// Each lookup is by the element's name on the screen, followed by an explicit cast to
			// the expected interface. A lookup that returns null leaves the field null, and
			// Dispose's null checks then skip that field. An object of a different kind makes the
			// cast throw InvalidCastException, and the fields after it in this list stay
			// unassigned.
			set
			{
				// The window is kept before the elements so the Window helpers work as soon
				// as the screen is bound.
				m_oWindow = value.getWindow();
				// The string passed to each lookup must match the element's name on the screen
				// exactly. Renaming an element on the screen without changing the string here
				// breaks that element's binding.
				m_PieGraph1 = (IChart)value.getScriptGraphicObjectByName("PieGraph1");
				m_BarGraph3 = (IGridChart)value.getScriptGraphicObjectByName("BarGraph3");
				m_BarGraph1 = (IGridChart)value.getScriptGraphicObjectByName("BarGraph1");
				m_Bitmap7 = (IBitmap)value.getScriptGraphicObjectByName("Bitmap7");
				m_Bitmap8 = (IBitmap)value.getScriptGraphicObjectByName("Bitmap8");
				m_Label4 = (ILabel)value.getScriptGraphicObjectByName("Label4");
				m_Bitmap1 = (IBitmap)value.getScriptGraphicObjectByName("Bitmap1");
				m_Bitmap2 = (IBitmap)value.getScriptGraphicObjectByName("Bitmap2");
				m_Label2 = (ILabel)value.getScriptGraphicObjectByName("Label2");
				m_Bitmap31 = (IBitmap)value.getScriptGraphicObjectByName("Bitmap31");
				m_Bitmap32 = (IBitmap)value.getScriptGraphicObjectByName("Bitmap32");
				m_Label1 = (ILabel)value.getScriptGraphicObjectByName("Label1");
				m_Bitmap5 = (IBitmap)value.getScriptGraphicObjectByName("Bitmap5");
				m_Bitmap6 = (IBitmap)value.getScriptGraphicObjectByName("Bitmap6");
				m_Label3 = (ILabel)value.getScriptGraphicObjectByName("Label3");
				m_Bitmap3 = (IBitmap)value.getScriptGraphicObjectByName("Bitmap3");
				m_Label5 = (ILabel)value.getScriptGraphicObjectByName("Label5");
				m_Label6 = (ILabel)value.getScriptGraphicObjectByName("Label6");
				m_Label7 = (ILabel)value.getScriptGraphicObjectByName("Label7");
				m_Label8 = (ILabel)value.getScriptGraphicObjectByName("Label8");
				m_ComboBox1 = (IComboBox)value.getScriptGraphicObjectByName("ComboBox1");
				m_Label9 = (ILabel)value.getScriptGraphicObjectByName("Label9");
				m_Label11 = (ILabel)value.getScriptGraphicObjectByName("Label11");
				m_Label12 = (ILabel)value.getScriptGraphicObjectByName("Label12");
				m_Symbol1 = (ISymbol)value.getScriptGraphicObjectByName("Symbol1");
				m_Bitmap4 = (IBitmap)value.getScriptGraphicObjectByName("Bitmap4");
				m_Label15 = (ILabel)value.getScriptGraphicObjectByName("Label15");
				m_Label16 = (ILabel)value.getScriptGraphicObjectByName("Label16");
				m_BarGraph2 = (IGridChart)value.getScriptGraphicObjectByName("BarGraph2");
				m_Label13 = (ILabel)value.getScriptGraphicObjectByName("Label13");
				m_Label14 = (ILabel)value.getScriptGraphicObjectByName("Label14");
				m_Label10 = (ILabel)value.getScriptGraphicObjectByName("Label10");
				m_Label23 = (ILabel)value.getScriptGraphicObjectByName("Label23");
				m_Label24 = (ILabel)value.getScriptGraphicObjectByName("Label24");
				m_Button1 = (IButton)value.getScriptGraphicObjectByName("Button1");
				m_BarGraph4 = (IGridChart)value.getScriptGraphicObjectByName("BarGraph4");
				m_Bitmap9 = (IBitmap)value.getScriptGraphicObjectByName("Bitmap9");
				m_Button2 = (IButton)value.getScriptGraphicObjectByName("Button2");
			}
		}

		/// <summary>
		/// 自身のWindowを設定します。
		/// </summary>
		private IGWindow Window { get { return m_oWindow; } }

		/// <summary>
		/// サイズを取得または設定します。
		/// </summary>
		private double Width { get { return m_oWindow.Width; } set { m_oWindow.Width = value; } }

		/// <summary>
		/// サイズを取得または設定します。
		/// </summary>
		private double Height { get { return m_oWindow.Height; } set { m_oWindow.Height = value; } }

		/// <summary>
		/// 初期位置を取得または設定します。
		/// </summary>
		private double Left { get { return m_oWindow.Left; } set { m_oWindow.Left = value; } }

		/// <summary>
		/// 初期位置を取得または設定します。
		/// </summary>
		private double Top { get { return m_oWindow.Top; } set { m_oWindow.Top = value; } }

		/// <summary>
		/// タイトルを取得または設定します。
		/// </summary>
		private string Title { get { return m_oWindow.Title; } set { m_oWindow.Title = value; } }

		/// <summary>
		/// 最大化を行います。
		/// </summary>
		private void Maximize() { m_oWindow.Maximize(); }

		/// <summary>
		/// 最小化を行います。
		/// </summary>
		private void Minimize() { m_oWindow.Minimize(); }

		/// <summary>
		/// 最大化／最小化の状態を戻します。
		/// </summary>
		private void Restore() { m_oWindow.Restore(); }

		/// <summary>
		/// 画面を閉じます。
		/// </summary>
		private void Close() { m_oWindow.Close(); }

		/// <summary>
		/// 画面全体を印刷を行います。
		/// </summary>
		/// <param name="title">印刷時に利用するタイトルを設定する。</param>
		private void Print(string title) { m_oWindow.Print(title); }
		/// <summary>
		/// 画面全体を指定されたプリンタ名で印刷を行います。
		/// </summary>
		/// <param name="printerName">画面全体を印刷を行います。</param>
		private void PrintTo(string printerName) { m_oWindow.PrintTo(printerName); }
		
        /// <summary>
        /// PieGraph1を設定します
        /// </summary>
        private IChart PieGraph1 { get { return m_PieGraph1; } }
        /// <summary>
        /// BarGraph3を設定します
        /// </summary>
        private IGridChart BarGraph3 { get { return m_BarGraph3; } }
        /// <summary>
        /// BarGraph1を設定します
        /// </summary>
        private IGridChart BarGraph1 { get { return m_BarGraph1; } }
        /// <summary>
        /// Bitmap7を設定します
        /// </summary>
        private IBitmap Bitmap7 { get { return m_Bitmap7; } }
        /// <summary>
        /// Bitmap8を設定します
        /// </summary>
        private IBitmap Bitmap8 { get { return m_Bitmap8; } }
        /// <summary>
        /// Label4を設定します
        /// </summary>
        private ILabel Label4 { get { return m_Label4; } }
        /// <summary>
        /// Bitmap1を設定します
        /// </summary>
        private IBitmap Bitmap1 { get { return m_Bitmap1; } }
        /// <summary>
        /// Bitmap2を設定します
        /// </summary>
        private IBitmap Bitmap2 { get { return m_Bitmap2; } }
        /// <summary>
        /// Label2を設定します
        /// </summary>
        private ILabel Label2 { get { return m_Label2; } }
        /// <summary>
        /// Bitmap31を設定します
        /// </summary>
        private IBitmap Bitmap31 { get { return m_Bitmap31; } }
        /// <summary>
        /// Bitmap32を設定します
        /// </summary>
        private IBitmap Bitmap32 { get { return m_Bitmap32; } }
        /// <summary>
        /// Label1を設定します
        /// </summary>
        private ILabel Label1 { get { return m_Label1; } }
        /// <summary>
        /// Bitmap5を設定します
        /// </summary>
        private IBitmap Bitmap5 { get { return m_Bitmap5; } }
        /// <summary>
        /// Bitmap6を設定します
        /// </summary>
        private IBitmap Bitmap6 { get { return m_Bitmap6; } }
        /// <summary>
        /// Label3を設定します
        /// </summary>
        private ILabel Label3 { get { return m_Label3; } }
        /// <summary>
        /// Bitmap3を設定します
        /// </summary>
        private IBitmap Bitmap3 { get { return m_Bitmap3; } }
        /// <summary>
        /// Label5を設定します
        /// </summary>
        private ILabel Label5 { get { return m_Label5; } }
        /// <summary>
        /// Label6を設定します
        /// </summary>
        private ILabel Label6 { get { return m_Label6; } }
        /// <summary>
        /// Label7を設定します
        /// </summary>
        private ILabel Label7 { get { return m_Label7; } }
        /// <summary>
        /// Label8を設定します
        /// </summary>
        private ILabel Label8 { get { return m_Label8; } }
        /// <summary>
        /// ComboBox1を設定します
        /// </summary>
        private IComboBox ComboBox1 { get { return m_ComboBox1; } }
        /// <summary>
        /// Label9を設定します
        /// </summary>
        private ILabel Label9 { get { return m_Label9; } }
        /// <summary>
        /// Label11を設定します
        /// </summary>
        private ILabel Label11 { get { return m_Label11; } }
        /// <summary>
        /// Label12を設定します
        /// </summary>
        private ILabel Label12 { get { return m_Label12; } }
        /// <summary>
        /// Symbol1を設定します
        /// </summary>
        private ISymbol Symbol1 { get { return m_Symbol1; } }
        /// <summary>
        /// Bitmap4を設定します
        /// </summary>
        private IBitmap Bitmap4 { get { return m_Bitmap4; } }
        /// <summary>
        /// Label15を設定します
        /// </summary>
        private ILabel Label15 { get { return m_Label15; } }
        /// <summary>
        /// Label16を設定します
        /// </summary>
        private ILabel Label16 { get { return m_Label16; } }
        /// <summary>
        /// BarGraph2を設定します
        /// </summary>
        private IGridChart BarGraph2 { get { return m_BarGraph2; } }
        /// <summary>
        /// Label13を設定します
        /// </summary>
        private ILabel Label13 { get { return m_Label13; } }
        /// <summary>
        /// Label14を設定します
        /// </summary>
        private ILabel Label14 { get { return m_Label14; } }
        /// <summary>
        /// Label10を設定します
        /// </summary>
        private ILabel Label10 { get { return m_Label10; } }
        /// <summary>
        /// Label23を設定します
        /// </summary>
        private ILabel Label23 { get { return m_Label23; } }
        /// <summary>
        /// Label24を設定します
        /// </summary>
        private ILabel Label24 { get { return m_Label24; } }
        /// <summary>
        /// Button1を設定します
        /// </summary>
        private IButton Button1 { get { return m_Button1; } }
        /// <summary>
        /// BarGraph4を設定します
        /// </summary>
        private IGridChart BarGraph4 { get { return m_BarGraph4; } }
        /// <summary>
        /// Bitmap9を設定します
        /// </summary>
        private IBitmap Bitmap9 { get { return m_Bitmap9; } }
        /// <summary>
        /// Button2を設定します
        /// </summary>
        private IButton Button2 { get { return m_Button2; } }

		/// <summary>
		/// 指定された名前の画面要素へ画面タグを登録します。
		/// </summary>
		/// <param name="varName">対象の画面要素名を指定する。</param>
		/// <param name="tag">登録する画面タグを指定する。
		/// </param>
		public void setScreenTag(string varName, Kernel.Tag.ScriptTagWrapper tag) {
		}

		/// <summary>
		/// 指定された名前の画面要素へ登録されている画面タグを取得します。
		/// </summary>
		/// <param name="varName">対象の画面要素名を指定する。</param>
		/// <returns>Kernel.Tag.ScriptTagWrapper</returns>
		public Kernel.Tag.ScriptTagWrapper getScreenTag(string varName) { //do nothing
            // Returns null for every name, and setScreenTag above keeps nothing, so no tag
            // registered through that method can be read back here.
            return null;
        }

        /// <summary>
        /// Turns a screen tag expression into a runtime name: the part before the first period
        /// names the screen tag, any later parts are appended again, and the result goes through
        /// NormalizeRuntimeCall.
        /// </summary>
        public object getScreenTagValue(string screenTagExpr)
        {
            // Any exception raised by these steps, such as a null expression or a failed lookup,
            // is swallowed by the catch below, and the method then returns null instead of
            // throwing.
            try
            {
                //先にサイト部品用orプロパティ変数記述かの判定用。必要であればサイト部品かプロパティ変数と関数の間の.を#に変換する。
                string[] innerfname = new string[] { screenTagExpr };
                // With no period the single-element array holds the whole expression, so the loop
                // further down adds nothing. With periods, every part after the first is kept for
                // that loop.
                if (screenTagExpr.Contains('.'))
                {
                    innerfname = screenTagExpr.Split('.');
                }


                // Only the first part has '#' removed, and every '#' in it goes, not just a
                // leading one; later parts keep theirs. For "#Tag1.Prop" the lookup is for "Tag1".
                string name = getScreenTag(innerfname[0].Replace('#'.ToString(), ""))._Name;
                // A null or empty tag name ends the method with null before any further splitting.
                if (string.IsNullOrEmpty(name))
                    return null;
                // Keeps only the text after the last '/'. For "a/b/c" that is "c"; a name with no
                // slash is kept whole.
                name = name.Split('/').Last();


                //サイト部品又はプロパティ変数が付加されていた場合はピリオドで区切られたものを加算する。
                if (innerfname.Length > 1)
                {
                    // Rejoins the remaining parts onto the short name with periods. For
                    // "#Tag1.Prop.Sub" with a tag name of "a/b/c" the loop produces "c.Prop.Sub".
                    for (int i = 1; i < innerfname.Length; i++)
                    {
                        name = name + "." + innerfname[i];
                    }
                }
                // The joined name is passed on as built, and whatever NormalizeRuntimeCall returns
                // is this method's result.
                return Kernel.Tag.ScreenTagItem.NormalizeRuntimeCall(name);
            }
            catch { }
            // Reached only when the try block throws, because every path inside it returns.
            return null;
        }

        /// <summary>
        /// Holds the handlers that OnScreenTagChanging calls. RegisterOnScreenTagChanging makes
        /// sure each handler is on the list at most once.
        /// </summary>
        public event ScreenTagChangingHandler ScreenTagChanging;
        /// <summary>
        /// Registering the same handler twice leaves a single copy on the list, because any earlier
        /// matching entry is removed before the handler is added.
        /// </summary>
        public void RegisterOnScreenTagChanging(ScreenTagChangingHandler handler)
        {
            // When the list is empty, nothing can match the handler, so it is added without the
            // removal pass.
            if (ScreenTagChanging == null)
            {
                this.ScreenTagChanging += handler;
            }
            else
            {
                // Removal has to run before the add. In the other order the new entry would match
                // too and be removed straight away.
                this.UnregisterOnScreenTagChanging(handler);
                this.ScreenTagChanging += handler;
            }
        }
        /// <summary>
        /// Removes every entry whose method and target both equal the handler's. A different
        /// delegate instance that wraps the same method on the same object therefore counts as the
        /// same handler.
        /// </summary>
        public void UnregisterOnScreenTagChanging(ScreenTagChangingHandler handler)
        {
            if (this.ScreenTagChanging != null)
            {
                // GetInvocationList returns a separate array, so removing entries from the event
                // inside this loop does not upset the iteration.
                foreach (Delegate tmp in this.ScreenTagChanging.GetInvocationList())
                {
                    // Both method and target must match. The same method bound to another object
                    // instance is left registered.
                    if ((tmp.Method == handler.Method) && (tmp.Target == handler.Target))
                        this.ScreenTagChanging -= (ScreenTagChangingHandler)tmp;
                }
            }
        }
        /// <summary>
        /// Passes the screen tag string to every registered handler, and does nothing when the list
        /// is empty.
        /// </summary>
        private void OnScreenTagChanging(string screenTag)
        {
            if (this.ScreenTagChanging != null)
            {
                this.ScreenTagChanging(screenTag);
            }
        }

        /// <summary>
        /// Works like ScreenTagChanging, with its own handler list, for the notice raised after a
        /// change.
        /// </summary>
        public event ScreenTagChangedHandler ScreenTagChanged;
        /// <summary>
        /// Follows the same remove-then-add rule as RegisterOnScreenTagChanging, so each handler
        /// appears at most once.
        /// </summary>
        public void RegisterOnScreenTagChanged(ScreenTagChangedHandler handler)
        {
            if (ScreenTagChanged == null)
            {
                this.ScreenTagChanged += handler;
            }
            else
            {
                this.UnregisterOnScreenTagChanged(handler);
                this.ScreenTagChanged += handler;
            }
        }
        /// <summary>
        /// Matches on both method and target, over a copied invocation list, as the changing-side
        /// version does.
        /// </summary>
        public void UnregisterOnScreenTagChanged(ScreenTagChangedHandler handler)
        {
            if (this.ScreenTagChanged != null)
            {
                foreach (Delegate tmp in this.ScreenTagChanged.GetInvocationList())
                {
                    if ((tmp.Method == handler.Method) && (tmp.Target == handler.Target))
                        this.ScreenTagChanged -= (ScreenTagChangedHandler)tmp;
                }
            }
        }
        /// <summary>
        /// Invokes the handlers only when at least one is registered, passing the screen tag string
        /// through unchanged.
        /// </summary>
        private void OnScreenTagChanged(string screenTag)
        {
            if (this.ScreenTagChanged != null)
            {
                this.ScreenTagChanged(screenTag);
            }
        }

        /// <summary>
		/// 使用済みリソースを解放します。
		/// </summary>
		/// <remarks>Documentプロパティ以外のすべてのプロパティ設定を解放する２段階の拡張Disposeメソッド</remarks>
		public void Dispose()
		{
			// Each element is disposed and then nulled. The null check skips elements that were
			// never bound and turns a second Dispose call into a no-op for them. The order follows
			// the binding order in the Document setter.
			if (m_PieGraph1 != null) { m_PieGraph1.Dispose(); m_PieGraph1 = null; }
			if (m_BarGraph3 != null) { m_BarGraph3.Dispose(); m_BarGraph3 = null; }
			if (m_BarGraph1 != null) { m_BarGraph1.Dispose(); m_BarGraph1 = null; }
			if (m_Bitmap7 != null) { m_Bitmap7.Dispose(); m_Bitmap7 = null; }
			if (m_Bitmap8 != null) { m_Bitmap8.Dispose(); m_Bitmap8 = null; }
			if (m_Label4 != null) { m_Label4.Dispose(); m_Label4 = null; }
			if (m_Bitmap1 != null) { m_Bitmap1.Dispose(); m_Bitmap1 = null; }
			if (m_Bitmap2 != null) { m_Bitmap2.Dispose(); m_Bitmap2 = null; }
			if (m_Label2 != null) { m_Label2.Dispose(); m_Label2 = null; }
			if (m_Bitmap31 != null) { m_Bitmap31.Dispose(); m_Bitmap31 = null; }
			if (m_Bitmap32 != null) { m_Bitmap32.Dispose(); m_Bitmap32 = null; }
			if (m_Label1 != null) { m_Label1.Dispose(); m_Label1 = null; }
			if (m_Bitmap5 != null) { m_Bitmap5.Dispose(); m_Bitmap5 = null; }
			if (m_Bitmap6 != null) { m_Bitmap6.Dispose(); m_Bitmap6 = null; }
			if (m_Label3 != null) { m_Label3.Dispose(); m_Label3 = null; }
			if (m_Bitmap3 != null) { m_Bitmap3.Dispose(); m_Bitmap3 = null; }
			if (m_Label5 != null) { m_Label5.Dispose(); m_Label5 = null; }
			if (m_Label6 != null) { m_Label6.Dispose(); m_Label6 = null; }
			if (m_Label7 != null) { m_Label7.Dispose(); m_Label7 = null; }
			if (m_Label8 != null) { m_Label8.Dispose(); m_Label8 = null; }
			if (m_ComboBox1 != null) { m_ComboBox1.Dispose(); m_ComboBox1 = null; }
			if (m_Label9 != null) { m_Label9.Dispose(); m_Label9 = null; }
			if (m_Label11 != null) { m_Label11.Dispose(); m_Label11 = null; }
			if (m_Label12 != null) { m_Label12.Dispose(); m_Label12 = null; }
			if (m_Symbol1 != null) { m_Symbol1.Dispose(); m_Symbol1 = null; }
			if (m_Bitmap4 != null) { m_Bitmap4.Dispose(); m_Bitmap4 = null; }
			if (m_Label15 != null) { m_Label15.Dispose(); m_Label15 = null; }
			if (m_Label16 != null) { m_Label16.Dispose(); m_Label16 = null; }
			if (m_BarGraph2 != null) { m_BarGraph2.Dispose(); m_BarGraph2 = null; }
			if (m_Label13 != null) { m_Label13.Dispose(); m_Label13 = null; }
			if (m_Label14 != null) { m_Label14.Dispose(); m_Label14 = null; }
			if (m_Label10 != null) { m_Label10.Dispose(); m_Label10 = null; }
			if (m_Label23 != null) { m_Label23.Dispose(); m_Label23 = null; }
			if (m_Label24 != null) { m_Label24.Dispose(); m_Label24 = null; }
			if (m_Button1 != null) { m_Button1.Dispose(); m_Button1 = null; }
			if (m_BarGraph4 != null) { m_BarGraph4.Dispose(); m_BarGraph4 = null; }
			if (m_Bitmap9 != null) { m_Bitmap9.Dispose(); m_Bitmap9 = null; }
			if (m_Button2 != null) { m_Button2.Dispose(); m_Button2 = null; }
			
        	// The window is not disposed here, only released, for this instance alone.
        	if (m_oWindow != null) { m_oWindow = null; }
		}

        /// <summary>
        /// Runs when the screen opens and needs the Document setter to have bound ComboBox1
        /// already, because it reads the element through that field.
        /// </summary>
        public void OnOpen(Kernel.Logic.ILogicalUnit sender)
        {
			// Selects the first entry, index 0, so the combo box opens with an item chosen.
			ComboBox1.SelectedIndex = 0;

        }

        /// <summary>
        /// Each line reads one tag of machine index 0, named as in "VT_MACHINE[0].Availability;0"
        /// because 0.ToString() yields "0". The (Int32) cast on ValueScript is an unboxing cast, so
        /// the value must be a boxed int or it throws. The library result plus 90 becomes the
        /// bitmap's angle: a result of 45 gives an Angle of 135.
        /// </summary>
        public void OnWhile(Kernel.Logic.ILogicalUnit sender)
        {
			 // Bitmap2 follows Availability, Bitmap32 Performance, Bitmap6 Quality and Bitmap8
			 // OEE. These are the same four tags, in the same order, that
			 // GetTagsf2dc4085_8d17_4259_8182_1e54a4a5089c returns.
			 Bitmap2.Angle = (double)(90 + User_Functions_Library1.FindAngleSemicirclePLus0to100((Int32)Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].Availability;0", true).ValueScript));
			 Bitmap32.Angle = (double)(90 + User_Functions_Library1.FindAngleSemicirclePLus0to100((Int32)Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].Performance;0", true).ValueScript));
			 Bitmap6.Angle = (double)(90 + User_Functions_Library1.FindAngleSemicirclePLus0to100((Int32)Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].Quality;0", true).ValueScript));
			 Bitmap8.Angle = (double)(90 + User_Functions_Library1.FindAngleSemicirclePLus0to100((Int32)Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].OEE;0", true).ValueScript));
			
        }

        /// <summary>
        /// Returns the four tags that OnWhile reads, in the order Availability, Performance,
        /// Quality, OEE. The array always has four slots.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetTagsf2dc4085_8d17_4259_8182_1e54a4a5089c()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[4];
            // Any exception is swallowed, and the array is still returned. Slots are filled in
            // order, so if the Performance lookup throws, slot 0 holds Availability and slots 1 to
            // 3 stay null.
            try
            {
				ret[0] = Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].Availability;0", true);
				ret[1] = Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].Performance;0", true);
				ret[2] = Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].Quality;0", true);
				ret[3] = Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].OEE;0", true);
			}
            catch(System.Exception ) {}
            return ret;    
        }
        /// <summary>
        /// Returns a new empty array on each call, so this suffix has no screen tags to go with its
        /// four machine tags.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetScreenTagsf2dc4085_8d17_4259_8182_1e54a4a5089c()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[0];
		    return ret;
        }
        /// <summary>
        /// Returns the value of the first element of the array it is given. An empty array throws
        /// IndexOutOfRangeException and a null first element throws NullReferenceException, so it
        /// expects at least one filled slot, as the GetTags method with the same suffix supplies.
        /// </summary>
        public object Func____222fc761_a54a_46e3_a944_0033d743d5fb(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
                    return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

        /// <summary>
        /// Builds a one-element array holding the OEE tag of machine 0. Unlike the four-tag version
        /// above it has no try block, so a failed lookup throws to the caller.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetTags222fc761_a54a_46e3_a944_0033d743d5fb()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[1];
			ret[0] = Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].OEE;0", true);
            return ret;    
        }
        /// <summary>
        /// An empty array, new on each call, meaning this suffix uses no screen tags.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetScreenTags222fc761_a54a_46e3_a944_0033d743d5fb()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[0];
		    return ret;
        }
        /// <summary>
        /// Reads index 0 only, which fits the one-element array from
        /// GetTags5987660a_c7c8_47c5_94f3_fe2243189d1a.
        /// </summary>
        public object Func____5987660a_c7c8_47c5_94f3_fe2243189d1a(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
                    return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

        /// <summary>
        /// The same Availability tag that OnWhile reads, here handed out on its own.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetTags5987660a_c7c8_47c5_94f3_fe2243189d1a()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[1];
			ret[0] = Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].Availability;0", true);
            return ret;    
        }
        public Kernel.Tag.ITagProperty[] GetScreenTags5987660a_c7c8_47c5_94f3_fe2243189d1a()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[0];
		    return ret;
        }
        /// <summary>
        /// Like the other Func methods, it returns the raw ValueScript object without converting
        /// it.
        /// </summary>
        public object Func____78218e3f_073d_43d9_a169_316664fa9f4b(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
                    return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

        /// <summary>
        /// Wraps the Performance tag of machine 0 in a one-element array.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetTags78218e3f_073d_43d9_a169_316664fa9f4b()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[1];
			ret[0] = Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].Performance;0", true);
            return ret;    
        }
        public Kernel.Tag.ITagProperty[] GetScreenTags78218e3f_073d_43d9_a169_316664fa9f4b()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[0];
		    return ret;
        }
        public object Func____965c9c9c_2bdd_410d_9225_23de03b21b8c(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
                    return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

        /// <summary>
        /// Wraps the Quality tag of machine 0 in a one-element array.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetTags965c9c9c_2bdd_410d_9225_23de03b21b8c()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[1];
			ret[0] = Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].Quality;0", true);
            return ret;    
        }
        public Kernel.Tag.ITagProperty[] GetScreenTags965c9c9c_2bdd_410d_9225_23de03b21b8c()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[0];
		    return ret;
        }
        public object Func____b04f40c6_e3b2_4d8b_ae13_541f3281f47c(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
                    return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

        /// <summary>
        /// Wraps the ID_Machine tag of machine 0 in a one-element array.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetTagsb04f40c6_e3b2_4d8b_ae13_541f3281f47c()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[1];
			ret[0] = Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].ID_Machine;0", true);
            return ret;    
        }
        public Kernel.Tag.ITagProperty[] GetScreenTagsb04f40c6_e3b2_4d8b_ae13_541f3281f47c()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[0];
		    return ret;
        }
        public object Func____f19b9dd3_c48a_4362_a430_3ebab77c3b17(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
                    return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

        /// <summary>
        /// Builds the same ID_Machine array as GetTagsb04f40c6_e3b2_4d8b_ae13_541f3281f47c, under
        /// its own suffix, so either pair can be changed without touching the other.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetTagsf19b9dd3_c48a_4362_a430_3ebab77c3b17()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[1];
			ret[0] = Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].ID_Machine;0", true);
            return ret;    
        }
        public Kernel.Tag.ITagProperty[] GetScreenTagsf19b9dd3_c48a_4362_a430_3ebab77c3b17()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[0];
		    return ret;
        }
        public object Func____294db828_c83e_4028_84fd_ca2213a5ffca(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
                    return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

        /// <summary>
        /// Wraps the RunDT_Status tag of machine 0 in a one-element array.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetTags294db828_c83e_4028_84fd_ca2213a5ffca()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[1];
			ret[0] = Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].RunDT_Status;0", true);
            return ret;    
        }
        public Kernel.Tag.ITagProperty[] GetScreenTags294db828_c83e_4028_84fd_ca2213a5ffca()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[0];
		    return ret;
        }
        public object Func____1cfd015f_0cf2_4163_b08c_e658aae5a402(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
                    return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

        /// <summary>
        /// Wraps the RunDT_Status_Reason tag of machine 0 in a one-element array.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetTags1cfd015f_0cf2_4163_b08c_e658aae5a402()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[1];
			ret[0] = Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].RunDT_Status_Reason;0", true);
            return ret;    
        }
        public Kernel.Tag.ITagProperty[] GetScreenTags1cfd015f_0cf2_4163_b08c_e658aae5a402()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[0];
		    return ret;
        }
        public object Func____ea4171a1_ae5d_48b7_a870_ebd4dc8a479e(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
                    return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

        /// <summary>
        /// Requests the same RunDT_Status tag as GetTags294db828_c83e_4028_84fd_ca2213a5ffca, under
        /// a separate suffix.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetTagsea4171a1_ae5d_48b7_a870_ebd4dc8a479e()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[1];
			ret[0] = Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].RunDT_Status;0", true);
            return ret;    
        }
        public Kernel.Tag.ITagProperty[] GetScreenTagsea4171a1_ae5d_48b7_a870_ebd4dc8a479e()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[0];
		    return ret;
        }
        public object Func____8a98c1e9_6152_4b33_80ee_05537c8f7cae(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
                    return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

        /// <summary>
        /// Wraps the Good tag of machine 0 in a one-element array.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetTags8a98c1e9_6152_4b33_80ee_05537c8f7cae()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[1];
			ret[0] = Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].Good;0", true);
            return ret;    
        }
        public Kernel.Tag.ITagProperty[] GetScreenTags8a98c1e9_6152_4b33_80ee_05537c8f7cae()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[0];
		    return ret;
        }
        public object Func____5c7ceaf0_1680_4f0e_8285_6c1330e92fe5(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
                    return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

        /// <summary>
        /// Wraps the Waste tag of machine 0 in a one-element array.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetTags5c7ceaf0_1680_4f0e_8285_6c1330e92fe5()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[1];
			ret[0] = Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].Waste;0", true);
            return ret;    
        }
        public Kernel.Tag.ITagProperty[] GetScreenTags5c7ceaf0_1680_4f0e_8285_6c1330e92fe5()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[0];
		    return ret;
        }
        public object Func____bd9c6e7b_2b04_4570_bdbb_bea36d39c99e(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
                    return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

        /// <summary>
        /// Reads index 0 of machine 0's Prod_Quant_Reason array. The inner index is built the same
        /// way as the machine index and gives "Prod_Quant_Reason[0]".
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetTagsbd9c6e7b_2b04_4570_bdbb_bea36d39c99e()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[1];
			ret[0] = Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].Prod_Quant_Reason["+0.ToString()+"];0", true);
            return ret;    
        }
        public Kernel.Tag.ITagProperty[] GetScreenTagsbd9c6e7b_2b04_4570_bdbb_bea36d39c99e()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[0];
		    return ret;
        }
        public object Func____99a16b42_84e3_4c64_bce1_5b73b32ada36(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
                    return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

        /// <summary>
        /// Same pattern as the pair above with inner index 1, giving
        /// "VT_MACHINE[0].Prod_Quant_Reason[1];0".
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetTags99a16b42_84e3_4c64_bce1_5b73b32ada36()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[1];
			ret[0] = Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].Prod_Quant_Reason["+1.ToString()+"];0", true);
            return ret;    
        }
        public Kernel.Tag.ITagProperty[] GetScreenTags99a16b42_84e3_4c64_bce1_5b73b32ada36()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[0];
		    return ret;
        }
        public object Func____a1a399ee_943c_4411_ac3f_fea430efc6ee(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
                    return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

        /// <summary>
        /// Inner index 2 of Prod_Quant_Reason for machine 0.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetTagsa1a399ee_943c_4411_ac3f_fea430efc6ee()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[1];
			ret[0] = Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].Prod_Quant_Reason["+2.ToString()+"];0", true);
            return ret;    
        }
        public Kernel.Tag.ITagProperty[] GetScreenTagsa1a399ee_943c_4411_ac3f_fea430efc6ee()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[0];
		    return ret;
        }
        public object Func____276dadfd_1e04_4fbd_aabb_3afed84552e8(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
                    return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

        /// <summary>
        /// Inner index 3 of Prod_Quant_Reason for machine 0.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetTags276dadfd_1e04_4fbd_aabb_3afed84552e8()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[1];
			ret[0] = Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].Prod_Quant_Reason["+3.ToString()+"];0", true);
            return ret;    
        }
        public Kernel.Tag.ITagProperty[] GetScreenTags276dadfd_1e04_4fbd_aabb_3afed84552e8()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[0];
		    return ret;
        }
        public object Func____04734f65_4ddb_4496_97e0_b70aee93c4eb(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
                    return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

        /// <summary>
        /// Inner index 4 of Prod_Quant_Reason for machine 0, the last of the five consecutive
        /// reason slots requested here.
        /// </summary>
        public Kernel.Tag.ITagProperty[] GetTags04734f65_4ddb_4496_97e0_b70aee93c4eb()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[1];
			ret[0] = Kernel.Tag.ViewerTagManager.GetTagProperty("VT_MACHINE["+0.ToString()+"].Prod_Quant_Reason["+4.ToString()+"];0", true);
            return ret;    
        }
        public Kernel.Tag.ITagProperty[] GetScreenTags04734f65_4ddb_4496_97e0_b70aee93c4eb()
        {
		    Kernel.Tag.ITagProperty[] ret = new Kernel.Tag.ITagProperty[0];
		    return ret;
        }
			
		/// <summary>
		/// On mouse up, opens the screen named "ScrMachinePred" and then writes a line to the
		/// application output. The name must match that screen's name exactly.
		/// </summary>
		public void Button1_MouseUp(Kernel.Logic.ILogicalUnit sender)
        {
			SVGraphics.OpenGraphic("ScrMachinePred");


// Runs after the open call, so the message is written only if OpenGraphic returns without
// throwing.
SVApplications.Output("Open Machine Pred");

        }

		/// <summary>
		/// On mouse up, opens the screen named "ScrMachineBatch", with no output line, unlike
		/// Button1.
		/// </summary>
		public void Button2_MouseUp(Kernel.Logic.ILogicalUnit sender)
        {
			SVGraphics.OpenGraphic("ScrMachineBatch");

        }

    	/// <summary>
    	/// Passes the fixed name "Services1" to the service client helper, so the service that runs
    	/// is chosen by that string.
    	/// </summary>
    	public void Services1(Kernel.Logic.ILogicalUnit sender)
        {
            RunServiceClientHelper.RunServiceClient("Services1");
        }
			
    	/// <summary>
    	/// Passes "Startup" to the same helper. Only the name string differs from Services1.
    	/// </summary>
    	public void Startup(Kernel.Logic.ILogicalUnit sender)
        {
            RunServiceClientHelper.RunServiceClient("Startup");
        }
	}//クラス定義の終わり
}//名前空間の終わり
