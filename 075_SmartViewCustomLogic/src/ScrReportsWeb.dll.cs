#pragma warning disable 1591, BHE0007, CS1591, SER004

namespace SmartView.CustomLogic
{
	/// <summary>
	/// Class ScreenLogic_ScrReportsWeb.
	/// </summary>
	public class ScrReportsWeb : Graphics.IDocumentLogic, System.IDisposable
	{
		
		#region Fields members

		/// <summary>
		/// Represents the current screen. f this value is <value>null</value> then it is not in run-time mode.
		/// </summary>
		private static Graphics.Objects.ScriptObjects.IGWindow m_oWindow;

		/// <summary>
		/// True if the application runs in DynaView mode; False if it runs on SmartView.
		/// </summary>
		private static System.Boolean IsRunningWeb;


		
		
		/// GroupBox1
        private Graphics.Objects.ScriptObjects.IGroupbox m_GroupBox1;
        
        
        
        
        /// Button1
        private Graphics.Objects.ScriptObjects.IButton m_Button1;
        
        
        /// TextBox1
        private Graphics.Objects.ScriptObjects.ITextBox m_TextBox1;
        
        
        /// Label1
        private Graphics.Objects.ScriptObjects.ILabel m_Label1;
        
        
        /// Label2
        private Graphics.Objects.ScriptObjects.ILabel m_Label2;
        
        
        /// Label7
        private Graphics.Objects.ScriptObjects.ILabel m_Label7;
        
        
        /// ComboBox5
        private Graphics.Objects.ScriptObjects.IComboBox m_ComboBox5;
        
        
        /// TextBox2
        private Graphics.Objects.ScriptObjects.ITextBox m_TextBox2;
        
        
        /// TextBox3
        private Graphics.Objects.ScriptObjects.ITextBox m_TextBox3;
        
		#endregion Fields members

		#region Constructors
        #endregion Constructors


		#region Document initializer

		/// <summary>
		/// Sets the document on which the logic object acts.
		/// </summary>
		/// <value>The document on which the logic object acts.</value>
		/// <permission cref="System.Security.PermissionSet">
		/// PermissionSet is unrestricted
		/// </permission>
		public Graphics.Objects.ScriptObjects.IGDocumentWrapper Document
		{
            // The window is stored in a static field. It is therefore shared by every instance of
            // this class, and the last document set wins.
            set
            {
                //Init scr_Reports document variables 
                m_oWindow = value.getWindow();
                // Each lookup uses the object name from the screen. If an object is renamed or
                // changes type, the cast throws InvalidCastException here and the setter stops
                // partway.
                m_GroupBox1 = (Graphics.Objects.ScriptObjects.IGroupbox)value.getScriptGraphicObjectByName("GroupBox1");
                m_Button1 = (Graphics.Objects.ScriptObjects.IButton)value.getScriptGraphicObjectByName("Button1");
                m_TextBox1 = (Graphics.Objects.ScriptObjects.ITextBox)value.getScriptGraphicObjectByName("TextBox1");
                m_Label1 = (Graphics.Objects.ScriptObjects.ILabel)value.getScriptGraphicObjectByName("Label1");
                m_Label2 = (Graphics.Objects.ScriptObjects.ILabel)value.getScriptGraphicObjectByName("Label2");
                m_Label7 = (Graphics.Objects.ScriptObjects.ILabel)value.getScriptGraphicObjectByName("Label7");
                m_ComboBox5 = (Graphics.Objects.ScriptObjects.IComboBox)value.getScriptGraphicObjectByName("ComboBox5");
                m_TextBox2 = (Graphics.Objects.ScriptObjects.ITextBox)value.getScriptGraphicObjectByName("TextBox2");
                // Fields assigned after a failed cast keep their previous values.
                m_TextBox3 = (Graphics.Objects.ScriptObjects.ITextBox)value.getScriptGraphicObjectByName("TextBox3");
            }
		}

		#endregion Document initializer

		#region Screen properties and methods

        #region Window

        #region Properties
        /// <summary>
        /// Returns a screen object used to manipulate the properties and methods of the current screen.
        /// This property is read only.
        /// </summary>
        /// <value><c>Window</c> including all tags defined for this specific screen.</value>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        private static Graphics.Objects.ScriptObjects.IGWindow Window { get { return m_oWindow; } }

        /// <summary>
        /// The width of the screen.
        /// </summary>
        /// <value>The width of the screen.</value>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        private static System.Double Width {
            // The window accessors dereference the static field directly. They throw
            // NullReferenceException before Document is set or after Dispose clears it.
            get { return m_oWindow.Width; }
            set { m_oWindow.Width = value; }
        }

        /// <summary>
        /// The height of the screen.
        /// </summary>
        /// <value>The height of the screen.</value>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        private static System.Double Height {
            // This has the same null rule as Width.
            get { return m_oWindow.Height; }
            set { m_oWindow.Height = value; }
        }

        /// <summary>
        /// The x position of the screen.
        /// </summary>
        /// <value>The x position of the screen.</value>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        private static System.Double Left {
            // This has the same null rule as Width.
            get { return m_oWindow.Left; }
            set { m_oWindow.Left = value; }
        }

        /// <summary>
        /// The y position of the screen.
        /// </summary>
        /// <value>The y position of the screen.</value>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        private static System.Double Top {
            // This has the same null rule as Width.
            get { return m_oWindow.Top; }
            set { m_oWindow.Top = value; }
        }

        /// <summary>
        /// Return the name of the screen.
        /// </summary>
        /// <value>The name of the screen.</value>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        private static System.String Title {
            // This has the same null rule as Width.
            get { return m_oWindow.Title; }
            set { m_oWindow.Title = value; }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Maximize this screen.
        /// </summary>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        private static void Maximize() { m_oWindow.Maximize(); }

        /// <summary>
        /// Minimize this screen.
        /// </summary>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        private static void Minimize() { m_oWindow.Minimize(); }

        /// <summary>
        /// Restore this screen.
        /// </summary>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        private static void Restore() { m_oWindow.Restore(); }

        /// <summary>
        /// Close this screen.
        /// </summary>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        private static void Close() { m_oWindow.Close(); }

        /// <summary>
        /// Open the document in a window and print it.
        /// </summary>
        /// <param name="title"></param> 
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        private static void Print(System.String title) { m_oWindow.Print(title); }
        #endregion Methods

        #endregion Window

        #region Objects Properties
        /// <summary>
        /// Returns a screen object (IGroupbox) used to manipulate the properties and methods of the <c>GroupBox1</c> 
        /// object on the screen.
        /// </summary>
        /// <value><c>GroupBox1</c> (IGroupbox) including all tags defined for the object associated with this screen.</value>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        private Graphics.Objects.ScriptObjects.IGroupbox GroupBox1{ get{ return m_GroupBox1; }}
        
        /// <summary>
        /// Returns a screen object (IButton) used to manipulate the properties and methods of the <c>Button1</c> 
        /// object on the screen.
        /// </summary>
        /// <value><c>Button1</c> (IButton) including all tags defined for the object associated with this screen.</value>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        private Graphics.Objects.ScriptObjects.IButton Button1{ get{ return m_Button1; }}
        
        /// <summary>
        /// Returns a screen object (ITextBox) used to manipulate the properties and methods of the <c>TextBox1</c> 
        /// object on the screen.
        /// </summary>
        /// <value><c>TextBox1</c> (ITextBox) including all tags defined for the object associated with this screen.</value>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        private Graphics.Objects.ScriptObjects.ITextBox TextBox1{ get{ return m_TextBox1; }}
        
        /// <summary>
        /// Returns a screen object (ILabel) used to manipulate the properties and methods of the <c>Label1</c> 
        /// object on the screen.
        /// </summary>
        /// <value><c>Label1</c> (ILabel) including all tags defined for the object associated with this screen.</value>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        private Graphics.Objects.ScriptObjects.ILabel Label1{ get{ return m_Label1; }}
        
        /// <summary>
        /// Returns a screen object (ILabel) used to manipulate the properties and methods of the <c>Label2</c> 
        /// object on the screen.
        /// </summary>
        /// <value><c>Label2</c> (ILabel) including all tags defined for the object associated with this screen.</value>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        private Graphics.Objects.ScriptObjects.ILabel Label2{ get{ return m_Label2; }}
        
        /// <summary>
        /// Returns a screen object (ILabel) used to manipulate the properties and methods of the <c>Label7</c> 
        /// object on the screen.
        /// </summary>
        /// <value><c>Label7</c> (ILabel) including all tags defined for the object associated with this screen.</value>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        private Graphics.Objects.ScriptObjects.ILabel Label7{ get{ return m_Label7; }}
        
        /// <summary>
        /// Returns a screen object (IComboBox) used to manipulate the properties and methods of the <c>ComboBox5</c> 
        /// object on the screen.
        /// </summary>
        /// <value><c>ComboBox5</c> (IComboBox) including all tags defined for the object associated with this screen.</value>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        private Graphics.Objects.ScriptObjects.IComboBox ComboBox5{ get{ return m_ComboBox5; }}
        
        /// <summary>
        /// Returns a screen object (ITextBox) used to manipulate the properties and methods of the <c>TextBox2</c> 
        /// object on the screen.
        /// </summary>
        /// <value><c>TextBox2</c> (ITextBox) including all tags defined for the object associated with this screen.</value>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        private Graphics.Objects.ScriptObjects.ITextBox TextBox2{ get{ return m_TextBox2; }}
        
        /// <summary>
        /// Returns a screen object (ITextBox) used to manipulate the properties and methods of the <c>TextBox3</c> 
        /// object on the screen.
        /// </summary>
        /// <value><c>TextBox3</c> (ITextBox) including all tags defined for the object associated with this screen.</value>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        private Graphics.Objects.ScriptObjects.ITextBox TextBox3{ get{ return m_TextBox3; }}

        /// <summary>
        /// Set tag trough script.
        /// </summary>
        /// <param name="varName">Name of variable.</param>
        /// <param name="tag">Tag that will be set.</param>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "tag", Justification = "Unable to change it here.")]
        public void setScreenTag(System.String varName, Kernel.Tag.ScriptTagWrapper tag)
        {
        }

        /// <summary>
        /// Get tag trough script.
        /// </summary>
        /// <param name="varName">Name of variable.</param> 
        /// <returns>Tag that is requested.</returns>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        public Kernel.Tag.ScriptTagWrapper getScreenTag(System.String varName)
        {
            return null;
        }

        /// <summary>
        /// Gets the value of the dynamic tag on this screen.
        /// </summary>
        /// <param name="screenTagExpr">The name of the tag.</param> 
        /// <returns>Object representing the value of the corresponding dynamic tag on this screen.</returns>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        public System.Object getScreenTagValue(System.String screenTagExpr)
        {
            // Every exception in this block is swallowed, including a null or unknown name and a
            // failed lookup. The caller then gets null, with no error.
            try
            {
                System.String[] tagParts = new System.String[] { screenTagExpr };

                // The first part is the screen tag, and any further dotted parts are members
                // appended after it. For example, "#Tag.Field.Sub" splits into "#Tag", "Field" and
                // "Sub".
                if (screenTagExpr.Contains('.'))
                    tagParts = screenTagExpr.Split('.');

                // All '#' characters are removed before lookup. Only the last '/' segment of the
                // tag's _Name is kept, so a _Name of "a/b/X" becomes "X".
                System.String tagName = System.Linq.Enumerable.Last<System.String>(getScreenTag(tagParts[0].Replace('#'.ToString(), ""))._Name.Split('/'));

                // The member parts are joined back onto the short name. Continuing the example,
                // "X" becomes "X.Field.Sub".
                if (tagParts.Length > 1)
                    for (System.Int32 i = 1; i < tagParts.Length; i++)
                        tagName += "." + tagParts[i];

                // The rebuilt name is resolved by the runtime, not by this screen.
                return Kernel.Tag.ScreenTagItem.NormalizeRuntimeCall(tagName);
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Occurs when one of the dynamic tags on this window changes.
        /// Event arguments are:
        /// The name of the dynamic tag as a <typeref name="System.String"/>.
        /// </summary>
        public event Graphics.ScreenTagChangingHandler ScreenTagChanging;

        /// <summary>
        /// Registers a method with this screen for the <see cref="ScreenTagChanging"/> event.
        /// </summary>
        /// <param name="handler">The method to register to handle the event.</param> 
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        public void RegisterOnScreenTagChanging(Graphics.ScreenTagChangingHandler handler)
        {
            // When handlers already exist, any earlier copy of this handler is removed before it
            // is added again. Registering the same handler twice therefore leaves a single
            // subscription, not two calls per event.
            if (ScreenTagChanging == null)
                ScreenTagChanging += handler;
            else
            {
                // Removing a handler that isn't subscribed does nothing, so this call is harmless
                // for a new handler.
                UnregisterOnScreenTagChanging(handler);
                ScreenTagChanging += handler;
            }
        }

        /// <summary>
        /// Un-registers a method with this screen for the <see cref="ScreenTagChanging"/> event.
        /// </summary>
        /// <param name="handler">The method to register to handle the event.</param> 
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        public void UnregisterOnScreenTagChanging(Graphics.ScreenTagChangingHandler handler)
        {
            // Delegates are matched by Method and Target, so a new delegate for the same method on
            // the same object counts as the same handler. Removing inside the loop is allowed
            // because GetInvocationList returns a separate array.
            if (ScreenTagChanging != null)
                foreach (System.Delegate del in ScreenTagChanging.GetInvocationList())
                    if (del.Method == handler.Method && del.Target == handler.Target)
                        ScreenTagChanging -= (Graphics.ScreenTagChangingHandler) del;
        }

        /// <summary>
        /// Occurs when the value of dynamic tags on this screen changes.
        /// </summary> 
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        private void OnScreenTagChanging(System.String screenTag)
        {
            // With no subscribers the event field is null, and raising it without this check would
            // throw NullReferenceException.
            if (ScreenTagChanging != null)
                ScreenTagChanging(screenTag);
        }

        /// <summary>
        /// Occurs when one of the dynamic tags on this window changes.
        /// Event arguments are:
        /// The name of the dynamic tag as a <typeref name="System.String"/>.
        /// </summary>
        public event Graphics.ScreenTagChangedHandler ScreenTagChanged;

        /// <summary>
        /// Registers a method with this screen for the <see cref="ScreenTagChanged"/> event.
        /// </summary>
        /// <param name="handler">The method to register to handle the event.</param> 
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        public void RegisterOnScreenTagChanged(Graphics.ScreenTagChangedHandler handler)
        {
            // This follows the same rule as the changing event: one subscription per method and
            // target pair.
            if (ScreenTagChanged == null)
                ScreenTagChanged += handler;
            else
            {
                UnregisterOnScreenTagChanged(handler);
                ScreenTagChanged += handler;
            }
        }

        /// <summary>
        /// Un-registers a method with this screen for the <see cref="ScreenTagChanged"/> event.
        /// </summary>
        /// <param name="handler">The method to register to handle the event.</param> 
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        public void UnregisterOnScreenTagChanged(Graphics.ScreenTagChangedHandler handler)
        {
            // Matching and removal work as in UnregisterOnScreenTagChanging.
            if (ScreenTagChanged != null)
                foreach (System.Delegate del in ScreenTagChanged.GetInvocationList())
                    if (del.Method == handler.Method && del.Target == handler.Target)
                        ScreenTagChanged -= (Graphics.ScreenTagChangedHandler)del;
        }
  
        /// <summary>
        /// Occurs when the value of dynamic tags on this screen changes.
        /// </summary> 
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        private void OnScreenTagChanged(System.String screenTag)
        {
            // The null check prevents a throw when nobody is subscribed.
            if (ScreenTagChanged != null)
                ScreenTagChanged(screenTag);
        }
        #endregion Objects Properties

		#endregion Screen properties and methods


        #region Document Disposer

        /// <summary>
        /// <para>Releases all object references.</para>
        /// </summary>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        public void Dispose()
		{
			//Dispose methods:
            if (GroupBox1 != null)
                GroupBox1.Dispose();
            // Each control is disposed only if its lookup produced a value, so a screen missing an
            // object does not throw here.
            if (Button1 != null)
                Button1.Dispose();
            // This follows the same null guard as the other controls.
            if (TextBox1 != null)
                TextBox1.Dispose();
            // This follows the same null guard.
            if (Label1 != null)
                Label1.Dispose();
            // This follows the same null guard.
            if (Label2 != null)
                Label2.Dispose();
            // This follows the same null guard.
            if (Label7 != null)
                Label7.Dispose();
            // This follows the same null guard.
            if (ComboBox5 != null)
                ComboBox5.Dispose();
            // This follows the same null guard.
            if (TextBox2 != null)
                TextBox2.Dispose();
            // This is the last control. The window reference is cleared only after all controls
            // are disposed.
            if (TextBox3 != null)
                TextBox3.Dispose();
			
			//Setting window to null
			m_oWindow = null;
		}
		#endregion

        #region Events handling

        /// <summary>
        ///  Occurs when a screen is initialized.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
		public void OnOpen(Kernel.Logic.ILogicalUnit sender) {
            // PLEASE DO NOT TEST TAG-LIST IN THIS FUNCTION
                ComboBox5.SelectedIndex = 0;
		}
		

      /// <summary>
      ///  Occurs when a user releases the left mouse button from this control.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <exception cref="Graphics.ScriptRuntimeException"/>
      /// <permission cref="System.Security.PermissionSet">
      /// PermissionSet is unrestricted
      /// </permission>
		public void Button1_MouseUp(Kernel.Logic.ILogicalUnit sender) {
            // PLEASE DO NOT TEST TAG-LIST IN THIS FUNCTION

            ZentaDex.Libs.SVApplications.Output("Start Report");

            // Period 0 gets its name from the typed text followed directly by the selected entry,
            // with no separator. For example, "Line" and "Day" give "LineDay". If the text box is
            // empty, the name is just the entry text.
            Kernel.Tag.ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].RepName;0", true).ValueScript = (Kernel.Tag.ScriptVar)(TextBox1.Text + ComboBox5.SelectedText);
            // Period 1 puts " _2" between the typed text and the entry, so "Line" and "Day" give
            // "Line _2Day". This keeps the two names distinct even when both inputs match.
            Kernel.Tag.ViewerTagManager.GetTagProperty("REPORTTIME[" + 1.ToString() + "].RepName;0", true).ValueScript = (Kernel.Tag.ScriptVar)(TextBox1.Text + " _2" + ComboBox5.SelectedText);
            // Only period 0 receives the current user and profile. Period 1 gets a name and
            // nothing else.
            Kernel.Tag.ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].RepUser;0", true).ValueScript = Kernel.Tag.ViewerTagManager.GetTagProperty("CURRENTUSER;0", true).ValueScript;
            Kernel.Tag.ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].RepProfile;0", true).ValueScript = Kernel.Tag.ViewerTagManager.GetTagProperty("CURRENTUSERPROFILE;0", true).ValueScript;

            // The same user and profile values are also copied into REP_TEMP, separately from the
            // period 0 entries.
            Kernel.Tag.ViewerTagManager.GetTagProperty("REP_TEMP.RepUser;0", true).ValueScript = Kernel.Tag.ViewerTagManager.GetTagProperty("CURRENTUSER;0", true).ValueScript;
            Kernel.Tag.ViewerTagManager.GetTagProperty("REP_TEMP.RepProfile;0", true).ValueScript = Kernel.Tag.ViewerTagManager.GetTagProperty("CURRENTUSERPROFILE;0", true).ValueScript;

            // This cast throws InvalidCastException if the tag value is not a boxed DateTime. By
            // then the names, user and profile have already been written, but no report has been
            // saved yet.
            System.DateTime d1 = (System.DateTime)Kernel.Tag.ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].StartTime;0", true).ValueScript;

            // The end time is read the same way and has the same cast rule as the start time.
            System.DateTime d2 = (System.DateTime)Kernel.Tag.ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].EndTime;0", true).ValueScript;

            // The name is read back from the tag rather than reused from the text just built. The
            // saved file name is therefore whatever the tag holds after the write. The value must
            // cast to String.
            ZentaDex.Libs.SVReport.SaveFile("Report_Test1", (System.String)Kernel.Tag.ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].RepName;0", true).ValueScript);

            // The second report is saved only after the first returns. If the first save throws,
            // this one never runs.
            ZentaDex.Libs.SVReport.SaveFile("Report_Test2", (System.String)Kernel.Tag.ViewerTagManager.GetTagProperty("REPORTTIME[" + 1.ToString() + "].RepName;0", true).ValueScript);

            ZentaDex.Libs.SVApplications.Output("End Report");
		}

        /// <summary>
        /// Gets the screen runtime tags from required for the logic.
        /// </summary>  
        /// <returns>Tags required for logic.</returns>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        public Kernel.Tag.ITagProperty[] GetTags0b1fbc6d_5505_40b1_82fd_73717818e374()
        {
             // The array size of 10 must match the number of entries filled below. If one lookup
             // throws, the remaining slots stay null and the partly filled array is still
             // returned.
             Kernel.Tag.ITagProperty[] oTags = new Kernel.Tag.ITagProperty[10];

            try
            {
                // This list holds every tag that the button handler reads or writes, in the same
                // names and formats. Any tag added to the handler belongs here as well.
                oTags[0] = Kernel.Tag.ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].RepName;0", true);

                oTags[1] = Kernel.Tag.ViewerTagManager.GetTagProperty("REPORTTIME[" + 1.ToString() + "].RepName;0", true);

                oTags[2] = Kernel.Tag.ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].RepUser;0", true);

                oTags[3] = Kernel.Tag.ViewerTagManager.GetTagProperty("CURRENTUSER;0", true);

                oTags[4] = Kernel.Tag.ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].RepProfile;0", true);

                oTags[5] = Kernel.Tag.ViewerTagManager.GetTagProperty("CURRENTUSERPROFILE;0", true);

                oTags[6] = Kernel.Tag.ViewerTagManager.GetTagProperty("REP_TEMP.RepUser;0", true);

                oTags[7] = Kernel.Tag.ViewerTagManager.GetTagProperty("REP_TEMP.RepProfile;0", true);

                oTags[8] = Kernel.Tag.ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].StartTime;0", true);

                oTags[9] = Kernel.Tag.ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].EndTime;0", true);

            }
            catch (System.Exception) { }      
            // The array is returned even after a failure, so callers may see null entries.
            return oTags;
        }

        /// <summary>
        /// Gets the screen runtime tags from animations on this screen.
        /// </summary>  
        /// <returns>Tags required for animation.</returns>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        public Kernel.Tag.ITagProperty[] GetScreenTags0b1fbc6d_5505_40b1_82fd_73717818e374()
        {
             // An empty array is returned rather than null, meaning this screen has no animation
             // tags.
             Kernel.Tag.ITagProperty[] retList = new Kernel.Tag.ITagProperty[0];

            return retList;
        }

		public System.Object Func____3da1caf1_8b69_455b_92ab_6d5c572520ef(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
			 // This reads index 0 without a length check, so the array must hold at least one
			 // entry. GetTags with the same suffix supplies exactly one, the StartTime tag.
			 return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

		/// <summary>
        /// Gets the screen runtime tags from required for the logic.
        /// </summary>  
        /// <returns>Tags required for logic.</returns>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        public Kernel.Tag.ITagProperty[] GetTags3da1caf1_8b69_455b_92ab_6d5c572520ef()
        {
             // This holds the single tag read by the function with the same suffix. The size must
             // stay at least 1.
             Kernel.Tag.ITagProperty[] oTags = new Kernel.Tag.ITagProperty[1];

                // There is no try block here, unlike the larger list, so a failed lookup reaches
                // the caller.
                oTags[0] = Kernel.Tag.ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].StartTime;0", true);

            return oTags;
        }

        /// <summary>
        /// Gets the screen runtime tags from animations on this screen.
        /// </summary>  
        /// <returns>Tags required for animation.</returns>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        public Kernel.Tag.ITagProperty[] GetScreenTags3da1caf1_8b69_455b_92ab_6d5c572520ef()
        {
             // An empty array, not null, is returned.
             Kernel.Tag.ITagProperty[] retList = new Kernel.Tag.ITagProperty[0];

            return retList;
        }

		public System.Object Func____c55657de_5263_4069_9910_d1b76c5159e6(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
			 // This reads index 0 without a check. The matching GetTags supplies the EndTime tag
			 // in that slot.
			 return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

		/// <summary>
        /// Gets the screen runtime tags from required for the logic.
        /// </summary>  
        /// <returns>Tags required for logic.</returns>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        public Kernel.Tag.ITagProperty[] GetTagsc55657de_5263_4069_9910_d1b76c5159e6()
        {
             // This is a single entry for the function with the same suffix.
             Kernel.Tag.ITagProperty[] oTags = new Kernel.Tag.ITagProperty[1];

                // A failed lookup propagates, because there is no try block.
                oTags[0] = Kernel.Tag.ViewerTagManager.GetTagProperty("REPORTTIME[" + 0.ToString() + "].EndTime;0", true);

            return oTags;
        }

        /// <summary>
        /// Gets the screen runtime tags from animations on this screen.
        /// </summary>  
        /// <returns>Tags required for animation.</returns>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
        public Kernel.Tag.ITagProperty[] GetScreenTagsc55657de_5263_4069_9910_d1b76c5159e6()
        {
             // An empty array is returned, as for the other animation lists.
             Kernel.Tag.ITagProperty[] retList = new Kernel.Tag.ITagProperty[0];

            return retList;
        }

		/// <summary>
        ///  Occurs when a screen is initialized.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <exception cref="Graphics.ScriptRuntimeException"/>
        /// <permission cref="System.Security.PermissionSet">
        /// PermissionSet is unrestricted
        /// </permission>
		public void Startup(Kernel.Logic.ILogicalUnit sender) {
            // PLEASE DO NOT TEST TAG-LIST IN THIS FUNCTION
			Kernel.AppClient.RunServiceClientHelper.RunServiceClient("Startup");
		}
		
        #endregion
	}
}
#pragma warning restore 1591, BHE0007, CS1591, SER004
