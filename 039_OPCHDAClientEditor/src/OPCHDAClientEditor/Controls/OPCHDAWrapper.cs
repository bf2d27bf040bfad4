using System;
using System.Windows.Media;
using System.ComponentModel;
using OPCHDAClientEditor.OPCHDAKernel;
using OPCHDAClientEditor.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Controls;
using WPFHelpers;
using WPFHelpers.Controls;
using ConfigSuite.ProjectSettings;
using Kernel.Messages;
using Kernel.Logic;
using Kernel.Helpers;
using Paths = Kernel.Helpers.Paths;
using Kernel;
using Microsoft.Win32;
using System.Security.Principal;

namespace OPCHDAClientEditor.Controls
{
    /// <summary>
    /// Wrapper for the OPCHDA editor
    /// </summary>
	public class OPCHDAWrapper : INotifyPropertyChanging, INotifyPropertyChanged, IDisposable
	{
		#region Public Members
		/// <summary>
		/// Flag to get if the object is new
		/// </summary>
		public bool IsNew {
			get => isNew;
			set => isNew = value;
		}

		/// <summary>
		/// View reference
		/// </summary>
		public OPCHDAView View {
			get => view;
		
			set => view = value;
		}
		
		/// <summary>
		/// Returns the server complete uri
		/// </summary>
		public string ServerUri {
			get {
				string returnval = Server;

				// RemotePC never returns null (it falls back to "localhost"), so this suffix is
				// added whenever the stored name is non-empty, e.g. Server "Srv" with RemotePC
				// "localhost" gives "Srv:localhost". Only an explicitly empty remote name leaves
				// the bare server name.
				if (RemotePC.Length > 0)
				{
					returnval += ":" + RemotePC;
				}
	
				return returnval;
			}
		}

		/// <summary>
		/// Gets or sets the opc server uri
		/// </summary>
		public string Server {
			get => headerProperties.Server == null ? "" : headerProperties.Server;
			set {
				if (headerProperties.Server != value)
				{
					// While undo or redo is applying a value, no PropertyChanging is raised, so
					// restoring a value does not record a new undo step. PropertyChanged is still
					// raised so bindings refresh.
					if (!inUndoRedo)
					{
						SetChanging("Server");
					}

					headerProperties.Server = value;
					RaisePropertyChanged("Server");
				}
			}
		}

		/// <summary>
		/// Gets or sets the remote computer
		/// </summary>
		public string RemotePC {
			get => headerProperties.RemotePC != null ? headerProperties.RemotePC : "localhost";

			set {
				if (headerProperties.RemotePC != value)
				{
					if (!inUndoRedo)
					{
						SetChanging("RemotePC");
					}

					headerProperties.RemotePC = value;
					RaisePropertyChanged("RemotePC");
				}
			}
		}

		/// <summary>
		/// Gets or sets the foreground of the display
		/// </summary>
		public Brush Foreground {
			get => foreground;

			set {
				if(foreground != value)
				{
					foreground = value;
					RaisePropertyChanged("Foreground");
				}
			}
		}

		/// <summary>
		/// Gets or sets the item used for trigger
		/// </summary>
		public string Trigger {
			get {
				return headerProperties.Trigger == null ? "" : headerProperties.Trigger;
			}
			set {
				// A leading '@' marks a value picked from the tag picker: it is stripped and the
				// picker's text box is set to the bare name before the comparison, so "@Tag1" and
				// "Tag1" count as the same value. This branch needs View and its trigger picker to
				// be set.
				if (value.IndexOf('@') == 0)
				{
					// Exactly one character is removed, so "@@Tag" becomes "@Tag".
					value = value.Substring(1);
                    var phiTextBox = WPFHelper.FindVisualChild<PhiTextBox>(View.m_oTagPickerTrigger.Content as Visual);
					
					if (phiTextBox != null)
					{
						phiTextBox.Valor = value;
					}
				}

				if (headerProperties.Trigger != value)
				{
					if (!inUndoRedo)
					{
						SetChanging("Trigger");
					}

					headerProperties.Trigger = value;
					RaisePropertyChanged("Trigger");
				}
			}
		}

		/// <summary>
		/// Gets or sets the action
		/// </summary>
		public string Action {
			get {
				// An empty action is replaced by "Read" and stored on first read, without raising
				// PropertyChanging or PropertyChanged. A null action would throw here.
				if (headerProperties.Action.Length == 0)
				{
					headerProperties.Action = "Read";
				}

				return headerProperties.Action;
			}
			set {
				if (headerProperties.Action != value)
				{
					if (!inUndoRedo)
					{
						SetChanging("Action");
					}

					headerProperties.Action = value;
													
					RaisePropertyChanged("Action");
				}
			}
		}

		/// <summary>
		/// Gets or sets the value for in undo redo
		/// </summary>
		public bool InUndoRedo {
			get {
				return inUndoRedo;
			}
			set {
				inUndoRedo = value;
			}
		}

		/// <summary>
		/// Gets or sets the enable logical formula
		/// </summary>
		public string Enable {
			get => headerProperties.Enable == null ? "" : headerProperties.Enable;			
			set {
				if(headerProperties.Enable != value)
				{
					if (!inUndoRedo)
					{
						SetChanging("Enable");
					}

					headerProperties.Enable = value;
					
					// The enable logic is rebuilt after the new formula is stored and before
					// listeners are notified, so handlers see updated logic. This needs view and
					// its document to be set.
					headerProperties.UpdateEnableLogic(Paths.ReturnCompiledGroupName(view.Document.FullName, view.Document.Editor.DocDirectory));
					RaisePropertyChanged("Enable");
				}
			}
		}

		/// <summary>
		/// Update servers combobox in editor
		/// </summary>
		public void UpdateServers() {
			// Raising a change for Servers makes bound controls read the getter again, which
			// repeats the ping and the server lookup.
			RaisePropertyChanged(nameof(Servers));
		}

		/// <summary>
		/// Returns the Servers available
		/// </summary>
		public string[] Servers {
			get {
				// During initialization no lookup is made and null is returned instead of an empty
				// array. Callers must handle null.
				if (IsInitializing)
				{
					return null;
				}

				IList<string> servers = new List<string>();
				// Because RemotePC defaults to "localhost", the local, unpinged lookup only runs
				// when the remote name is explicitly empty. A host that fails the ping yields an
				// empty array rather than an error.
				if (RemotePC.Length != 0)
				{
					if (PingHost(RemotePC))
					{
						GetServers(servers, RemotePC);
					}
				}
				else
				{
					GetServers(servers, "");
				}

				return servers.ToArray();
			}
		}

		/// <summary>
		///     Registers a command handler for the PropertyChanging event from this object.
		/// </summary>
		/// <param name="handler">
		///     The handler to register
		/// </param>
		public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
		{
			// While the application is being validated, no handlers are attached.
			if (!LogicalCompiler.ValidatingApplication)
			{ 
				if (propertyChanging == null)
				{
					PropertyChanging += handler;
				}
				else
				{
					// Any handler with the same method is removed before adding, so re-registering
					// does not duplicate notifications. The match ignores the target, so a handler
					// on another instance with the same method is removed as well.
					UnregisterOnPropertyChanging(handler);
					PropertyChanging += handler;
				}
			}
		}

		/// <summary>
		///     Unregisters a command handler for the PropertyChanging event from this object.
		/// </summary>
		/// <param name="handler">
		///     The handler to unregister
		/// </param>
		public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
		{
			if (propertyChanging != null)
			{
				var invocationList = propertyChanging.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					var curr = invocationList[i] as PropertyChangingEventHandler;
					if (curr.Method == handler.Method)
					{
						PropertyChanging -= (PropertyChangingEventHandler)(object)invocationList[i];
					}
				}
			}
		}

		/// <summary>
		///     Registers a command handler for the PropertyChanged event from this object.
		/// </summary>
		/// <param name="handler">
		///     The handler to register
		/// </param>
		public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler) {
			if (!LogicalCompiler.ValidatingApplication)
			{
				if (propertyChanged == null)
				{
					PropertyChanged += handler;
				}
				else
				{
					// Same replace-before-add rule as the PropertyChanging registration.
					UnregisterOnPropertyChanged(handler);
					PropertyChanged += handler;
				}
			}
		}

		/// <summary>
		///     Unregisters a command handler for the PropertyChanged event from this object.
		/// </summary>
		/// <param name="handler">
		///     The handler to unregister
		/// </param>
		public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler) {
			if (propertyChanged != null)
			{
				var invocationList = propertyChanged.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					var curr = invocationList[i] as PropertyChangedEventHandler;
					if (curr.Method == handler.Method)
					{
						PropertyChanged -= (PropertyChangedEventHandler)(object)invocationList[i];
					}
				}
			}
		}

		/// <summary>
		/// Method to get the opc server list
		/// </summary>
		/// <param name="names"></param>
		/// <param name="hostName"></param>
		public void GetServers(IList<string> names, string hostName) {
			try
			{
				OpcHdaDllHelper helper = new OpcHdaDllHelper();
				string[] serverList = helper.GetServers(hostName);

				if (serverList != null)
				{
					foreach (string name in serverList)
					{						
						names.Add(name);
					}
				}

				// Dispose is skipped if GetServers throws. Any exception is logged as critical and
				// the list keeps whatever was added so far. The log call itself needs view and an
				// OPCHDADocument.
				helper.Dispose();
			}
			catch (Exception e)
			{
				Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.critical, new MessageData("OPCHDAWrapper - GetServers -- ", e, view.Document.FullNameDocument, ((OPCHDADocument)view.Document).GetEditorReference()));
			}
		}

		/// <summary>
		/// Event when PropertyChanging used for undo redo
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging
		{
			// This is a lock-free add: the combined delegate is published only if the field still
			// holds the value it was built from. Otherwise it retries with the newer value, so
			// concurrent adds and removes are not lost.
			add
			{
				PropertyChangingEventHandler handler;
				var current = propertyChanging;
				do
				{
					handler = current;
					var handlerNew = (PropertyChangingEventHandler)(Delegate.Combine(handler, value));
					current = Interlocked.CompareExchange(ref propertyChanging, handlerNew, handler);
				} while (current != handler);
			}

			remove
			{
				PropertyChangingEventHandler handler;
				var current = propertyChanging;

				do
				{
					handler = current;
					var handlerNew = (PropertyChangingEventHandler)(Delegate.Remove(handler, value));

					current = Interlocked.CompareExchange(ref propertyChanging, handlerNew, handler);
				} while (current != handler);
			}
		}

		/// <summary>
		/// SetChanging
		/// </summary>
		/// <param name="name"></param>
		protected void SetChanging(string name)
		{
			// The field is read twice, so a concurrent removal between the check and the call
			// could leave it null.
			if (propertyChanging != null)
			{
				var propertyChangedEventArgs = new PropertyChangingEventArgs(name);
				propertyChanging(this, propertyChangedEventArgs);
			}
		}

		/// <summary>
		/// PropertyChanged event
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				PropertyChangedEventHandler handler;
				var current = propertyChanged;

				do
				{
					handler = current;
					var handlerNew = (PropertyChangedEventHandler)(Delegate.Combine(handler, value));

					current = Interlocked.CompareExchange(ref propertyChanged, handlerNew, handler);
				} while (current != handler);
			}

			remove
			{
				PropertyChangedEventHandler handler;
				var current = propertyChanged;

				do
				{
					handler = current;
					var handlerNew = (PropertyChangedEventHandler)(Delegate.Remove(handler, value));

					current = Interlocked.CompareExchange(ref propertyChanged, handlerNew, handler);
				} while (current != handler);
			}
		}
		
		/// <summary>
		/// RaisePropertyChanged
		/// </summary>
		private void RaisePropertyChanged(string propertyName)
		{
			// Handlers run on the caller's thread. WPF bindings usually expect this to be the UI
			// thread.
			if (propertyChanged != null)
			{
				var propertyChangedEventArgs = new PropertyChangedEventArgs(propertyName);
				propertyChanged(this, propertyChangedEventArgs);
			}
		}

		/// <summary>
		/// Dipose
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dipose method
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			// Repeated calls are no-ops. After disposal headerProperties is null, so property
			// accessors throw.
			if (!disposed)
			{
				if (disposing)
				{
					if (headerProperties != null)
					{
						headerProperties.Dispose();
					}

					headerProperties = null;
					view = null;
					foreground = null;
				}

				disposed = true;
			}
		}
		#endregion Public Members
		
		/// <summary>
		/// Method is supposed to return if hostname is reacheable
		/// </summary>
		/// <returns></returns>
		private bool PingHost(string hostname)
		{
			try
			{
				Ping pingSender = new Ping();
				PingOptions options = new PingOptions();
				// The 250 ms limit keeps an unreachable host from stalling the Servers getter,
				// which may run on the UI thread. Any exception, such as an unresolvable name,
				// counts as unreachable.
				int timeout = 250;

				if (pingSender.Send(hostname, timeout).Status != IPStatus.Success)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public OPCHDAWrapper()
		{			
			headerProperties = new OPCHDAProperties();
			foreground = Brushes.Black;
			// The object stays initializing until a caller clears the public field, and Servers
			// returns null until then.
			IsInitializing = true;
			isNew = true;
		}
		#region Variable Members
		/// <summary>
		/// Is new object
		/// </summary>
		private bool isNew;

		/// <summary>
		/// View reference
		/// </summary>
		private OPCHDAView view;

		/// <summary>
		/// obj with properties
		/// </summary>
		public OPCHDAProperties headerProperties;

		/// <summary>
		/// Cached foreground brush
		/// </summary>
		private Brush foreground;

		/// <summary>
		/// Flag to know if is already init
		/// </summary>
		public bool IsInitializing;

		/// <summary>
		/// Changing property event
		/// </summary>
		private PropertyChangingEventHandler propertyChanging;

		/// <summary>
		/// Property changed event
		/// </summary>
		private PropertyChangedEventHandler propertyChanged;

		/// <summary>
		/// Flag to identify undo redo state
		/// </summary>
		private bool inUndoRedo;

		/// <summary>
		/// Flag to know if has been disposed
		/// </summary>
		private bool disposed;
		#endregion Variable Members
	}
}
