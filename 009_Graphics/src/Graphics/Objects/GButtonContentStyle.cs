using Graphics.Objects.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;

namespace Graphics.Objects
{
    /// <summary>
    /// Only ContentStyle and SrcFile are persisted. Events and state flags are not.
    /// </summary>
    [DataContractAttribute(Name="GButtonContentStyle",
                           Namespace="Graphics.Objects")]
    public class GButtonContentStyle : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDisposable
    {
        private bool _statusLinkChangging;
        private bool _wasDisposed;

        #region Public properties

        [DataMemberAttribute(Name="ContentStyle")]
        private GPropCombo _contentStyle = new GPropCombo();
        [AttributeDisplayNameAttribute("DisplayName_ContentStyle")]
        [AttributeDescriptionAttribute("Description_ContentStyle")]
        public GPropCombo ContentStyle
        {
            get
            {
                return _contentStyle;
            }

            set
            {
                _contentStyle = value;
            }
        }

        [DataMemberAttribute(Name="SrcFile")]
        private GBrowser _srcFile = new GBrowser();
        [AttributeDescriptionAttribute("Description_BtnSrcFile")]
		[AttributeTooltip("PropertyGrid_Config_SourceFile")]
		[AttributeDisplayNameAttribute("DisplayName_BtnSrcFile")]
        public GBrowser SrcFile
        {
            get
            {
                return _srcFile;
            } 
            
            set
            {
                _srcFile = value;
            }
        }
        #endregion

        #region Constructor

        public GButtonContentStyle()
        {
            List<string> options = new List<string>() {
                StringTable.ContentStyleOnlyText,
                StringTable.ContentStyleOnlyImage,
				StringTable.ContentStyleTextAndImageVertical,
				StringTable.ContentStyleTextAndImageHorizontal,
                StringTable.ContentStyleImageAndTextVertical,
                StringTable.ContentStyleImageAndTextHoriziontal};
           _contentStyle.Options = options;
        }
        
        #endregion   
        
        public void SetNotificationChanges(bool subscribed)
        {
            _statusLinkChangging = subscribed;

            _srcFile.RegisterOnPropertyChanged(new PropertyChangedEventHandler (ProcessPropertyChanged));
            _contentStyle.RegisterOnPropertyChanged(new PropertyChangedEventHandler (ProcessPropertyChanged));
            
			// Changed handlers are registered in both cases. Changing handlers are registered only
			// when subscribed is false.
			if (_statusLinkChangging == true)
			{
				return;
			}

            _srcFile.RegisterOnPropertyChanging(new PropertyChangingEventHandler (ProcessPropertyChanging));
            _contentStyle.RegisterOnPropertyChanging(new PropertyChangingEventHandler (ProcessPropertyChanging));
        }
        
        #region ProcessPropertyChanged
        
        protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            // Child notifications about equality and error state are not passed on as changes of
            // this setting.
            if (e.PropertyName == "IsCommonPropertyEqual")
            {
                return;
            }
            else if (e.PropertyName == "Error")
            {
                return;
            }
            else if (obj == _srcFile)
            {
                if (e.PropertyName != "SrcEnabled")
                {
                    SetChanged("SrcFile");
                }
                return;
            }
            else if (obj == _contentStyle)
            {
                // Index 0 is the text-only option (first in the options list), so the image file
                // can be chosen only for styles that show an image. This depends on the option
                // order in the constructor and in Deserialized.
                _srcFile.SrcEnabled = _contentStyle.SelectedIndex != 0;
                SetChanged("ContentStyle");
            }
        }

        protected void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj == _contentStyle)
            {
                // The changing names carry a "B" prefix and differ from the changed names
                // "ContentStyle" and "SrcFile". Listeners must match each event by its own name.
                SetChanging("BContentStyle");
            }
            else if (obj == _srcFile)
            {
                SetChanging("BSrcFile");
            }
        }
        #endregion
        
        #region PropertyChanged
       
        // Declared so that others can subscribe to this event being raised.
        public event PropertyChangedEventHandler PropertyChanged;

        // Only called when our instance has changed.
        protected void SetChanged (string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged (this, new PropertyChangedEventArgs (name));
            }
        }
        
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // This is an optimization to avoid trying to register the handler to the propertychanged event
            // during the very long custom type validation process executed by the Service Validator PRO.
            // The only propertychange event subscriptions made while the custom types compile will be
            // subscriptions made by the highest root. Subscriptions made on the property itself will be ignored.
            if (LogicalCompiler.ValidatingApplication) { return; }

            if (PropertyChanged == null)
            {
                PropertyChanged += handler;
            }
            else
            {
                // Check if the delegate is already set to prevent it being added multiple times
                UnregisterOnPropertyChanged(handler);
                PropertyChanged += handler;
            }
        }
        
        // UnregisterOnPropertyChanged
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // Unregister from the given event handler if it has been registered.
            if (PropertyChanged == null) { return; }
            foreach (System.Delegate imethod in PropertyChanged.GetInvocationList())
            { 
                // Handlers match by method only, not by target. A handler with the same method on
                // another instance is removed too, so only one subscriber per method remains.
                if (imethod.Method==handler.Method)
                {
                    // Removing inside the loop works because GetInvocationList returns a separate
                    // array.
                    PropertyChanged-=(PropertyChangedEventHandler)imethod;
                }
            }
        }
        #endregion
        
        #region PropertyChanging
       
        // Declared so that others can subscribe to this event being raised.
        public event PropertyChangingEventHandler PropertyChanging;

        // Only called when our instance has changed.
        protected void SetChanging (string name)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging (this, new PropertyChangingEventArgs (name));
            }
        }
        
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // This is an optimization to avoid trying to register the handler to the propertychanging event
            // during the very long custom type validation process executed by the Service Validator PRO.
            // The only propertychange event subscriptions made while the custom types compile will be
            // subscriptions made by the highest root. Subscriptions made on the property itself will be ignored.
            if (LogicalCompiler.ValidatingApplication) { return; }

            if (PropertyChanging == null)
            {
                PropertyChanging += handler;
            }
            else
            {
                // Check if the delegate is already set to prevent it being added multiple times
                UnregisterOnPropertyChanging(handler);
                PropertyChanging += handler;
            }
        }

        // UnregisterOnPropertyChanging
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // Unregister from the given event handler if it has been registered.
            if (PropertyChanging == null) { return; }
            // Matches by method only, as in UnregisterOnPropertyChanged.
            foreach (System.Delegate imethod in PropertyChanging.GetInvocationList())
            {
                if (imethod.Method == handler.Method)
                {
                    PropertyChanging-=(PropertyChangingEventHandler)imethod;
                }
            }
        } 
        #endregion

        #region ICloneable Members

        public virtual object Clone()
        {
            // The clone copies only the two persisted members. Its event subscriptions are empty,
            // and its IsCommonPropertyEqual and InUndoRedo start at their defaults. Call
            // SetNotificationChanges on it to link its children.
            GButtonContentStyle tClone = new GButtonContentStyle();

           ((GButtonContentStyle)tClone).ContentStyle = _contentStyle.Clone() as GPropCombo;
           ((GButtonContentStyle)tClone).SrcFile = _srcFile.Clone() as GBrowser;
            
            return tClone;
        }

        #endregion
        
        #region IComparable Members

        /// <summary>
        /// Any difference, a null argument or another type gives 1, and the method never returns
        /// -1. Use it only to test equality, not to sort.
        /// </summary>
        public int CompareTo(object obj)
        {
            GButtonContentStyle tCompare = obj as GButtonContentStyle;

            if(tCompare == null)
            {
                return 1;
            }
             
            if(_srcFile.CompareTo(tCompare._srcFile) != 0)
            {
                return 1;
            }

            if(_contentStyle.CompareTo(tCompare._contentStyle) != 0)
            {
                return 1;
            }
            
            return 0;
        }

        #endregion

        #region SetValue
        
        /// <summary>
        /// Input that is not a GButtonContentStyle is ignored. A null or empty name copies both
        /// members, and any other name copies nothing. The name is passed on to the child
        /// unchanged.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GButtonContentStyle valueItem = newValue as GButtonContentStyle;
            if (valueItem == null)
            {
                return;
            }

            if (propertyName == "SrcFile")
            {
                _srcFile.SetValue(valueItem._srcFile, propertyName);
                return;
            }
            
            if (propertyName == "ContentStyle")
            {
                _contentStyle.SetValue(valueItem._contentStyle, propertyName);
                return;
            }
            
            // If blank pass the value to all
            if (propertyName == null || propertyName.Length == 0)
            {
                _srcFile.SetValue(valueItem._srcFile, propertyName);
                _contentStyle.SetValue(valueItem._contentStyle, propertyName);
            }
        }
        #endregion
        
        #region Implementation of IPRoperties
		
		/// <summary>
		/// Determines whether this instance is common property equal.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance is common property equal; otherwise, <c>false</c>.
		/// </returns>
		private bool _isCommonPropertyEqual = true;
        [BrowsableAttribute(false)]
		public virtual bool IsCommonPropertyEqual
		{
			get
			{
				return _isCommonPropertyEqual;
			}
			
			set
			{
				// Notifies only on an actual change.
				if(_isCommonPropertyEqual == value)
				{
					return;
				}
					
				_isCommonPropertyEqual = value;
				SetChanged("IsCommonPropertyEqual");
			}
		}

        bool _inUndoRedo = true;
        [BrowsableAttribute(false)]
        public bool InUndoRedo
        {
            get
            {
                return _inUndoRedo;
            }
            set
            {
                // Changes here raise no notification.
                if (_inUndoRedo != value)
                {
                    _inUndoRedo = value;
                }
            }
        }

        /// <summary>
        /// Clones the validation events.
        /// </summary>
        /// <param name="oTargetObject">The o target object.</param>
        public virtual void CloneValidationEvents(object oTargetObject)
        {}

        public bool Validate(String text, ref List<MessageData> errors, 
                             String propertyName="", String objectName="", 
                             String fileName="", String filePath="")
        {
            // Always valid. The errors list is left untouched.
            return true;
        }
        
        [BrowsableAttribute(false)]
        public bool HasError
        {
            get 
            {
              return false;
            }
        }
		#endregion
		
		#region IDisposable Members

		/// <summary>
		/// Perform tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
		
		protected virtual void Dispose(bool disposing)
		{
			// Repeated calls do nothing.
			if(_wasDisposed)
			{
				return;
			}
			
			// Without disposing, the children are left untouched and the object is only marked
			// disposed.
			if(!disposing)
			{ 
				_wasDisposed = true;
				return;
			}	
			
			// Handlers are unregistered before the child is disposed, so the child no longer calls
			// back into this object.
			if(_contentStyle != null)
			{
				_contentStyle.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
				_contentStyle.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));	
				_contentStyle.Dispose();
				_contentStyle = null;
			}
			
			if(_srcFile != null)
			{
				_srcFile.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
				_srcFile.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));	
				_srcFile.Dispose();
				_srcFile = null;
			}

			_wasDisposed = true;
		}

		/// <summary>
		/// DataContractSerializer does not run constructors or field initializers, so a missing
		/// ContentStyle member leaves the field null here.
		/// </summary>
		[OnDeserialized]
		public void Deserialized(System.Runtime.Serialization.StreamingContext context)
        {
			// Handle the Localization of Items in the List that comes from "ConfigSuite.Internationalization.StringTable" Properties.
			if (_contentStyle == null)
             {
                 _contentStyle = new GPropCombo();
             }

             if (_srcFile == null)
             {
                 _srcFile = new GBrowser();
             }

             // Stored options are kept as they are. Only missing ones are rebuilt from StringTable
             // in the current language, in the same order as the constructor.
             if (_contentStyle.Options == null || _contentStyle.Options.Count == 0)
             {
                 List<string> options = new List<string>() {
                    StringTable.ContentStyleOnlyText,
                    StringTable.ContentStyleOnlyImage,
                    StringTable.ContentStyleTextAndImageVertical,
                    StringTable.ContentStyleTextAndImageHorizontal,
                    StringTable.ContentStyleImageAndTextVertical,
                    StringTable.ContentStyleImageAndTextHoriziontal};
                 _contentStyle.Options = options;
             }
        }
    }
}
