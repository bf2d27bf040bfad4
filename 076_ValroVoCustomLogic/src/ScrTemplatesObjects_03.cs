/*
 * Screen logic for a viewer document. The Document setter captures the window and nine named
 * graphic objects (six user objects and three sliders). Private properties expose them, and
 * Dispose releases them. OnOpen and OnClose switch a blink-enable tag on and off. Each GetTags
 * method shares a suffix with a Func method that reads the first tag's ValueScript, so the Func
 * must receive the array from its matching GetTags. Screen-tag handlers go through Register
 * methods that drop an equal handler before adding it, and Services1 and Startup pass a name on to
 * the service client helper.
 */
using System;
using System.Linq;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;
using Graphics;
using Kernel.Logic;
namespace ValroVo.CustomLogic
{
    public class ScrTemplatesObjects_03 : IDocumentLogic, IDisposable
    {

        /// <summary>
        /// Per instance, so the window and the Width, Title, Maximize and similar helpers act on
        /// this screen's own window, and Dispose clears only this one.
        /// </summary>
        IGWindow m_oWindow = null;
        private static bool IsRunningWeb = false; 
        IUserObject m_Template5 = null;
        IUserObject m_Template1 = null;
        ISlider m_Slider1 = null;
        ISlider m_Slider2 = null;
        ISlider m_Slider3 = null;
        IUserObject m_Template2 = null;
        IUserObject m_Template3 = null;
        IUserObject m_Template4 = null;
        IUserObject m_Template6 = null;
        public IGDocumentWrapper  Document
        {
            set
            {
		// Each lookup uses an "as" cast, so a field is null when no object has that name or the
		// object is of another type. Callers of the getters below and Dispose must allow for null.
		m_oWindow = value.getWindow();
		m_Template5 = value.getScriptGraphicObjectByName("Template5")as IUserObject;
		m_Template1 = value.getScriptGraphicObjectByName("Template1")as IUserObject;
		m_Slider1 = value.getScriptGraphicObjectByName("Slider1")as ISlider;
		m_Slider2 = value.getScriptGraphicObjectByName("Slider2")as ISlider;
		m_Slider3 = value.getScriptGraphicObjectByName("Slider3")as ISlider;
		m_Template2 = value.getScriptGraphicObjectByName("Template2")as IUserObject;
		m_Template3 = value.getScriptGraphicObjectByName("Template3")as IUserObject;
		m_Template4 = value.getScriptGraphicObjectByName("Template4")as IUserObject;
		m_Template6 = value.getScriptGraphicObjectByName("Template6")as IUserObject;

            }
        }

		IGWindow Window
		{
			get
			{
				return m_oWindow;
			}
		}

		/// <summary>
		/// Width, Height, Left, Top, Title and the window methods use m_oWindow without a null
		/// check. Document must be set before any of them runs and Dispose must not have run yet,
		/// or they throw NullReferenceException.
		/// </summary>
		double Width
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
		double Height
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
		double Left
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
		double Top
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
		string Title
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
 		IUserObject Template5
		{
			get
			{
				return m_Template5;
			}
		}
 		IUserObject Template1
		{
			get
			{
				return m_Template1;
			}
		}
 		ISlider Slider1
		{
			get
			{
				return m_Slider1;
			}
		}
 		ISlider Slider2
		{
			get
			{
				return m_Slider2;
			}
		}
 		ISlider Slider3
		{
			get
			{
				return m_Slider3;
			}
		}
 		IUserObject Template2
		{
			get
			{
				return m_Template2;
			}
		}
 		IUserObject Template3
		{
			get
			{
				return m_Template3;
			}
		}
 		IUserObject Template4
		{
			get
			{
				return m_Template4;
			}
		}
 		IUserObject Template6
		{
			get
			{
				return m_Template6;
			}
		}
		public void setScreenTag(string varName, ScriptTagWrapper tag)
		{

		}
		public ScriptTagWrapper getScreenTag(string varName)
		{
			return null;

		}

		public object getScreenTagValue(string screenTagExpr)
		{
			try
			{
				// An expression without a dot stays a single segment, so tab[0] is the whole
				// expression and the loop below adds nothing.
				string[] tab = {screenTagExpr};
				if(screenTagExpr.Contains('.'))
				{
					tab = screenTagExpr.Split('.');
				}
				// The first segment, with every '#' removed, is looked up as a screen tag, and
				// only the last '/' part of that tag's name is kept. For example, "#Tank.Level"
				// looks up "Tank", and if its _Name is "a/b/Var", varName becomes "Var" and then
				// "Var.Level".
				string varName = getScreenTag(tab[0].Replace('#'.ToString(),""))._Name.Split('/').Last();
				if(tab.Length > 1)
				{
					 
					for(int i = 1; i < tab.Length; i ++)
					{
						varName += "." + tab[i];
					}
				}
				return ScreenTagItem.NormalizeRuntimeCall(varName);
			}
			catch{}
			return null;
		}
		public  event Graphics.ScreenTagChangingHandler ScreenTagChanging;
		/// <summary>
		/// Removing an equal handler first means a second registration of the same handler leaves
		/// one copy in the invocation list, not two.
		/// </summary>
		public  void RegisterOnScreenTagChanging(Graphics.ScreenTagChangingHandler handler)
		{
			if(ScreenTagChanging == null)
			{
				ScreenTagChanging += handler;
			}
			else
			{
				UnregisterOnScreenTagChanging(handler);
				ScreenTagChanging += handler;
			}
		}
		public void UnregisterOnScreenTagChanging(Graphics.ScreenTagChangingHandler handler)
		{
			if(ScreenTagChanging != null)
				foreach(var item in ScreenTagChanging.GetInvocationList())
				{
					// Handlers are matched by method and target, so a new delegate instance for
					// the same method on the same object counts as equal. Removal inside the loop
					// is allowed because GetInvocationList returns a separate array.
					if(item.Method == handler.Method && item.Target == handler.Target)
					{
						ScreenTagChanging -= (Graphics.ScreenTagChangingHandler)item;
					}
				}
			}
		private void OnScreenTagChanging(string screenTag)
		{
			// The null check skips raising when nothing is subscribed, because invoking a null
			// delegate would throw.
			if(ScreenTagChanging != null)
			ScreenTagChanging(screenTag);
		}
		public  event Graphics.ScreenTagChangedHandler ScreenTagChanged;
		public  void RegisterOnScreenTagChanged(Graphics.ScreenTagChangedHandler handler)
		{
			if(ScreenTagChanged == null)
			{
				ScreenTagChanged += handler;
			}
			else
			{
				UnregisterOnScreenTagChanged(handler);
				ScreenTagChanged += handler;
			}
		}
		public void UnregisterOnScreenTagChanged(Graphics.ScreenTagChangedHandler handler)
		{
			if(ScreenTagChanged != null)
				foreach(var item in ScreenTagChanged.GetInvocationList())
				{
					if(item.Method == handler.Method && item.Target == handler.Target)
					{
						ScreenTagChanged -= (Graphics.ScreenTagChangedHandler)item;
					}
				}
			}
		private void OnScreenTagChanged(string screenTag)
		{
			if(ScreenTagChanged != null)
			ScreenTagChanged(screenTag);
		}
		public void Dispose()
        {
            // Each object is disposed once and its field set to null, so calling Dispose again
            // skips it. The window is only released here; it is not closed or disposed.
            if (m_Template5 != null)
            { 
				m_Template5.Dispose();
				m_Template5 = null;
            }
            if (m_Template1 != null)
            { 
				m_Template1.Dispose();
				m_Template1 = null;
            }
            if (m_Slider1 != null)
            { 
				m_Slider1.Dispose();
				m_Slider1 = null;
            }
            if (m_Slider2 != null)
            { 
				m_Slider2.Dispose();
				m_Slider2 = null;
            }
            if (m_Slider3 != null)
            { 
				m_Slider3.Dispose();
				m_Slider3 = null;
            }
            if (m_Template2 != null)
            { 
				m_Template2.Dispose();
				m_Template2 = null;
            }
            if (m_Template3 != null)
            { 
				m_Template3.Dispose();
				m_Template3 = null;
            }
            if (m_Template4 != null)
            { 
				m_Template4.Dispose();
				m_Template4 = null;
            }
            if (m_Template6 != null)
            { 
				m_Template6.Dispose();
				m_Template6 = null;
            }

			if(m_oWindow != null)
			{
				m_oWindow = null;
			}
        }

		public void OnOpen(ILogicalUnit sender)
		{
			// OnOpen sets this tag's ValueScript to true, and OnClose sets it back to false.
			ViewerTagManager.GetTagProperty("BLINKENABLE;0",true).ValueScript = true;
		}

		public ITagProperty[] GetTags9dfd9862_c18d_497f_b725_2cf3a672641a()
		{
			Kernel.Tag.ITagProperty[] objDynTags = new Kernel.Tag.ITagProperty[]{
				null
			};
			try
			{
				// If the lookup throws, the error is swallowed and element 0 stays null, so
				// callers get a one-element array either way.
				objDynTags[0] = ViewerTagManager.GetTagProperty("BLINKENABLE;0",true);
			}
			catch(Exception err)
			{}
			return objDynTags;
		}

		public ITagProperty[] GetScreenTags9dfd9862_c18d_497f_b725_2cf3a672641a()
		{
			// These GetScreenTags methods return an empty array, so they declare no screen tags.
			Kernel.Tag.ITagProperty[] objDynTags = new Kernel.Tag.ITagProperty[]{};
			return objDynTags;
		}

		public void OnClose(ILogicalUnit sender)
		{
			ViewerTagManager.GetTagProperty("BLINKENABLE;0",true).ValueScript = false;
		}

		public ITagProperty[] GetTags770dcc03_6329_45a1_9ae5_bc259b18823f()
		{
			Kernel.Tag.ITagProperty[] objDynTags = new Kernel.Tag.ITagProperty[]{
				null
			};
			try
			{
				objDynTags[0] = ViewerTagManager.GetTagProperty("BLINKENABLE;0",true);
			}
			catch(Exception err)
			{}
			return objDynTags;
		}

		public ITagProperty[] GetScreenTags770dcc03_6329_45a1_9ae5_bc259b18823f()
		{
			Kernel.Tag.ITagProperty[] objDynTags = new Kernel.Tag.ITagProperty[]{};
			return objDynTags;
		}

		public  object Func____5a71ba4f_d9b4_4fe8_8b9f_eb799a93c6ee(ITagProperty[] Dynamic_Tag_Var_For_Script)
		{
			// This method reads element 0 only; passing an empty array throws
			// IndexOutOfRangeException. With the array from the matching GetTags method, it
			// returns the value of "IVECTOR[8];0".
			return Dynamic_Tag_Var_For_Script[0].ValueScript;
		}

		public ITagProperty[] GetTags5a71ba4f_d9b4_4fe8_8b9f_eb799a93c6ee()
		{
			return new Kernel.Tag.ITagProperty[]{
				ViewerTagManager.GetTagProperty("IVECTOR["+(8).ToString()+"];0",true)
			};
		}

		public ITagProperty[] GetScreenTags5a71ba4f_d9b4_4fe8_8b9f_eb799a93c6ee()
		{
			Kernel.Tag.ITagProperty[] objDynTags = new Kernel.Tag.ITagProperty[]{};
			return objDynTags;
		}

		public  object Func____9c8b47ab_8932_4e2a_9e55_c7ae2410f9a2(ITagProperty[] Dynamic_Tag_Var_For_Script)
		{
			return Dynamic_Tag_Var_For_Script[0].ValueScript;
		}

		public ITagProperty[] GetTags9c8b47ab_8932_4e2a_9e55_c7ae2410f9a2()
		{
			// Same pattern as the method above, with index 9, giving "IVECTOR[9];0".
			return new Kernel.Tag.ITagProperty[]{
				ViewerTagManager.GetTagProperty("IVECTOR["+(9).ToString()+"];0",true)
			};
		}

		public ITagProperty[] GetScreenTags9c8b47ab_8932_4e2a_9e55_c7ae2410f9a2()
		{
			Kernel.Tag.ITagProperty[] objDynTags = new Kernel.Tag.ITagProperty[]{};
			return objDynTags;
		}

		public  object Func____27ca4408_db79_45d4_bade_e3dae1e91652(ITagProperty[] Dynamic_Tag_Var_For_Script)
		{
			return Dynamic_Tag_Var_For_Script[0].ValueScript;
		}

		public ITagProperty[] GetTags27ca4408_db79_45d4_bade_e3dae1e91652()
		{
			// Same pattern, with index 10, giving "IVECTOR[10];0".
			return new Kernel.Tag.ITagProperty[]{
				ViewerTagManager.GetTagProperty("IVECTOR["+(10).ToString()+"];0",true)
			};
		}

		public ITagProperty[] GetScreenTags27ca4408_db79_45d4_bade_e3dae1e91652()
		{
			Kernel.Tag.ITagProperty[] objDynTags = new Kernel.Tag.ITagProperty[]{};
			return objDynTags;
		}

		public void Services1(ILogicalUnit sender)
		{
			// The string passed here is the name the helper runs, "Services1"; Startup below
			// passes "Startup" the same way.
			Kernel.AppClient.RunServiceClientHelper.RunServiceClient("Services1");
		}

		public void Startup(ILogicalUnit sender)
		{
			Kernel.AppClient.RunServiceClientHelper.RunServiceClient("Startup");
		}
	}
}
