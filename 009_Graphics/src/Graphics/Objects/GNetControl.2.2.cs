/*
 * Builds the visual component for a hosted .NET control and routes its property notifications.
 * CreateComponent loads the control's assembly once into m_assembly, either from a file path, an
 * already loaded assembly or by name, and then creates a single cached instance by type name. WPF
 * elements are returned as they are, while Windows Forms controls are wrapped in NetControlWrapper
 * with combo box and list box sizing adjusted. SetNotificationChange subscribes
 * ProcessPropertyChanged and ProcessPropertyChanging to ControlContent. Changed notifications then
 * go through HandleWrapperPropertyChange, which marks the configuration changed or passes size
 * changes on to the parent GView.
 */
using Kernel.Collections;
using Kernel.Messages;
using Kernel.Helpers;
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using System.Reflection;
using WPFHelpers;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Kernel;
using Kernel.Clients;
using Graphics.Dialogs;
using Kernel.Tag;
using System.ComponentModel;
using Graphics.Objects.Properties;
using ConfigSuite;
using Kernel.Logic;
using Kernel.AppClient;
using DrawMode = System.Windows.Forms.DrawMode;

namespace Graphics.Objects
{   
	public partial class GNetControl : AbstractGObjectNetControls, ICloneable, IEventHandler
	{
        /// <summary>
        /// Creates the hosted control component
        /// </summary>
        /// <returns>The hosted control element</returns>
        protected override FrameworkElement CreateComponent()
        {
            // Once the object is disposed, no component is built and callers get null.
            if (disposed)
                return null;

            // Any failure while loading or instantiating is logged against the parent document and
            // yields null instead of propagating.
            try
            {
                // Load Assembly is not loaded previously
                if (m_assembly == null)
                {
                    // Try to load from assembly name
                    if (ControlAssemblyName != null)
                    {
                        // Browseable controls may come from a file path, and an assembly already
                        // loaded under that name is reused rather than loaded again.
                        if (IsBrowseable)
                        {
                            if (!LogicalHelper.IsAssemblyLoaded(ControlAssemblyName))
                            {
                                // Get Type Name
                                if (!string.IsNullOrEmpty(PathBrowse))
                                {
                                    // The file content is read fully into memory so the assembly
                                    // can be loaded from bytes.
                                    byte[] lByte = null;

                                    // If world type is remote, read through the remote stream
                                    if (Program.IsRemote)
                                    {
                                        FileServiceClients GACImagesServer = null;

                                        Stream tS;

                                        // In remote mode the bytes come from an RStream over
                                        // PathBrowse; the stream length sets the buffer size, and
                                        // the stream is closed after one read.
                                        tS = new RStream(PathBrowse, GACImagesServer, false);

                                        //Array of bytes
                                        lByte = new byte[tS.Length];
                                        tS.Read(lByte, 0, int.Parse(tS.Length.ToString()));
                                        tS.Close();
                                    }
                                    else
                                    {
                                        // Get File Stream
                                        lByte = System.IO.File.ReadAllBytes(PathBrowse);
                                    }

                                    //assembly loaded from array, preventing the lock of the assembly dll
                                    m_assembly = Assembly.Load(lByte);
                                    lByte = null;
                                }
                                else
                                {
                                    // Without a browse path, the assembly is resolved by its name
                                    // alone.
                                    m_assembly = Assembly.Load(ControlAssemblyName);
                                }
                            }
                            else
                            {
                                m_assembly = LogicalHelper.GetLoadedAssembly(ControlAssemblyName);
                            }
                        }
                        else
                        {
                            // Non-browseable controls are always loaded by assembly name.
                            m_assembly = Assembly.Load(ControlAssemblyName);
                        }
                    }
                }

                // The type is looked up only while m_tControl is still null, so later calls keep
                // the cached value.
                if (m_tControl == null && ControlType != null)
                    m_tControl = m_assembly.GetType(ControlTypeName);

                // Create Instance
                if (controlInstance == null && ControlTypeName != null)
                {
                    // The instance is created only while controlInstance is null and is reused on
                    // later calls.
                    controlInstance = m_assembly.CreateInstance(ControlTypeName);

                    // Prepare to design
                    if (!Program.IsRuntime)
                    {
                        // Get Type
                        Type tPanel = controlInstance.GetType();

                        // Outside runtime, each property found by reflection is set so the control
                        // cannot be edited or focused on the design surface; a control lacking a
                        // property is left unchanged for it.
                        if (tPanel.GetProperty("IsReadOnly") != null)
                            tPanel.GetProperty("IsReadOnly").SetValue(controlInstance, true, null);

                        if (tPanel.GetProperty("Focusable") != null)
                            tPanel.GetProperty("Focusable").SetValue(controlInstance, false, null);

                        if (tPanel.GetProperty("IsEditable") != null)
                            tPanel.GetProperty("IsEditable").SetValue(controlInstance, false, null);
                    }
                }

                // WPF elements need no host and are returned directly.
                if (controlInstance is FrameworkElement)
                    return (FrameworkElement)controlInstance;

                if (controlInstance is System.Windows.Forms.Control)
                {
                    // Windows Forms controls are hosted through NetControlWrapper, which is named
                    // after this object's Name text.
                    NetControlWrapper wrapper = new NetControlWrapper((System.Windows.Forms.Control)controlInstance, Name.Text);

                    // Remove integral height and size the drop down
                    if (wrapper.wfHost.Child is System.Windows.Forms.ComboBox)
                    {
                        ((System.Windows.Forms.ComboBox)wrapper.wfHost.Child).IntegralHeight = false;
                        ((System.Windows.Forms.ComboBox)wrapper.wfHost.Child).DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;

                        // Item height is the control height minus 6, applied only when positive.
                        // For example, a height of 26 gives an item height of 20, while a height
                        // of 6 or less keeps the default.
                        if (Convert.ToInt32(Size._Height) - 6 > 0)
                            ((System.Windows.Forms.ComboBox)wrapper.wfHost.Child).ItemHeight = Convert.ToInt32(Size._Height) - 6;

                        // The hosted combo box takes its height and width from this object's Size.
                        wrapper.wfHost.Child.Height = Convert.ToInt32(Size._Height);
                        wrapper.wfHost.Child.Width = Convert.ToInt32(Size._Width);
                    }
                    // Remove integral height
                    else if (wrapper.wfHost.Child is System.Windows.Forms.ListBox)
                    {
                        ((System.Windows.Forms.ListBox)wrapper.wfHost.Child).IntegralHeight = false;
                    }

                    return wrapper;
                }

                // Any other instance type yields no component.
                return null;
            }
            catch (Exception e)
            {
                Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(e, ParentDocument.FullNameDocument, GetEditorReference()));
                return null;
            }
        }

        /// <summary>
        /// Set Notification Changed events to GNetControl
        /// </summary>
        /// <returns></returns>
        public override bool SetNotificationChange()
        {
            // Base registration always runs first; while the application is being validated,
            // nothing more is subscribed.
            base.SetNotificationChange();

            if (LogicalCompiler.ValidatingApplication)
                return true;

            // The changed handler is registered before the subscription check. The changing
            // handler is added only when not already subscribed, and only at design time.
            ControlContent.RegisterOnPropertyChanged(this.ProcessPropertyChanged);

            if (base.IsSubscribed)
                return true;

            if (!Program.IsRuntime)
            {
                ControlContent.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
            }

            return true;
        }

        /// <summary>
        /// Process Property Changed of any proper object member
        /// </summary>
        /// <param name="obj">Object that changed property</param>
        /// <param name="e">Property Notification</param>
        protected override void ProcessPropertyChanged(object obj, System.ComponentModel.PropertyChangedEventArgs e)
        {
			// At runtime, handling is queued asynchronously on the object's dispatcher, and the
			// notification is dropped if there is none; at design time it is handled immediately.
			if (Program.IsRuntime)
			{
				Dispatcher tD = this.DispatcherObject;

				if (tD == null)
					return;

				tD.BeginInvoke(new System.Action(delegate()
				{
					// set value
					this.HandleWrapperPropertyChange(obj, e);
				}));
			}
			else
			{
				HandleWrapperPropertyChange(obj, e);
			}
        }

        private void HandleWrapperPropertyChange(object obj, PropertyChangedEventArgs e)
        {
			// Nothing is handled until a component exists.
			if (Component == null)
				return;

			// IsCommonPropertyEqual notifications are ignored.
			if (e.PropertyName == "IsCommonPropertyEqual")
				return;

			// A change in the hosted content marks Config as changed and sets hasChanged without
			// base processing.
			if (obj == this.ControlContent)
			{
				base.SetChanged("Config");
				hasChanged = true;
				return;
			}

			// For Size, only Height and Width reach base processing, after which the enclosing
			// GView adjusts the wrapper through NetControlWrapperHelper. Any other Size property
			// is ignored.
			if (obj == Size)
			{
				// Let's cascade the size change to the view
				if (e.PropertyName == "Height" || e.PropertyName == "Width")
				{
					base.ProcessPropertyChanged(obj, e);

					GView lView = WPFHelper.GetVisualParent<GView>(Component);

					if (lView != null)
						lView.NetControlWrapperHelper(this);
				}
				return;
			}

			// Notifications from every other source go to base processing.
			base.ProcessPropertyChanged(obj, e);
		}


		/// <summary>
		/// Process Property Changing of any proper object member
		/// </summary>
		/// <param name="obj">Object that changed property</param>
		/// <param name="e">Property Notification</param>
		protected override void ProcessPropertyChanging(object obj, System.ComponentModel.PropertyChangingEventArgs e)
		{
			// Before the content changes, the object is marked as changing under "NetControl"
			// instead of going through base handling.
			if (obj == this.ControlContent)
			{
				base.SetChanging("NetControl");
				return;
			}

			base.ProcessPropertyChanging(obj, e);
		}
	}
}
