using Editors.PropertyObjects;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using ConfigSuite;
using ConfigSuite.Internationalization;
using System.Windows;
using ConfigSuite.AttributeHelper;
using Kernel.Helpers;
using Kernel.Messages;
using System.Collections.Generic;

namespace Graphics.Objects.Properties
{
	/// <summary>
	/// Defines the Cache Property for Graphic Objects.
	/// </summary> 
	[DataContract(Name = "GPropCache", Namespace = "Graphics.Objects.Properties")]
	public class GPropCache : Editors.AbstractPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty
	{
		#region Type

		/// <summary>
		/// Objects Cache Behaviour Type<see cref="int"/>
		/// 0 - Normal Type
		/// 1 - Controlled Type
		/// </summary>
		[DataMember(Name = "CacheType")]
		private int mType;

		#endregion Type


		#region IsEnable

		/// <summary>
		/// Is Cache enable <see cref="GPropBool"/>
		/// </summary>
		[DataMember(Name = "IsEnable")]
		private GPropBool mIsEnable;

		#endregion IsEnable

		#region Options

		/// <summary>
		/// Cache Options (CacheWindows_OnDemand or CacheWindows_PreCached) <see cref="GPropCombo"/>
		/// </summary>
		[DataMember(Name = "Options")]
		private GPropCombo mOptions;

		#endregion Options

		#region Instances

		/// <summary>
		/// Instances count to precache <see cref="PropEditInt"/>
		/// </summary>
		[DataMember(Name = "Instances")]
		private PropEditInt mInstances;

		#endregion Instances

		#region PreCachedList

		/// <summary>
		/// List of Pre Cached graphics <see cref="GPropCachePreCachedList"/>
		/// </summary>
		[DataMember(Name = "PreCachedList")]
		private GPropCachePreCachedList mPreCachedList;

		#endregion PreCachedList

		private bool mDisposed;

		#region Constructors

		/// <summary>
		/// Initializes the <see cref="GPropCache"/> class.
		/// </summary>
		public GPropCache()
		{
			// Every child starts disabled because caching starts off. They are re-enabled only
			// through the change handler, which runs once SetNotificationChanges(true) has
			// subscribed it.
			mIsEnable = new GPropBool() { Value = false };
			// The option order is significant: index 1 (pre-cached) is what enables Instances and
			// the pre-cached list in Object_PropertyChanged.
			mOptions = new GPropCombo() { Options = new System.Collections.Generic.List<string>() { StringTable.CacheWindows_OnDemand, StringTable.CacheWindows_PreCached }, PropComboEnabled = false };
			mInstances = new PropEditInt() { Value = 1, IsEnable = false };
			mPreCachedList = new GPropCachePreCachedList() { IsEnabled = false };
			// A new instance counts as equal across a multi-object selection until the
			// common-property logic says otherwise.
			mIsCommonPropertyEqual = true;
		}

		/// <summary>
		/// Initializes the <see cref="GPropCache"/> class.
		/// </summary>
		/// <param name="type">Cache Type </param>
		/// <remarks>
		/// <list type="bullet">
		/// <item>
		/// <description> 0 - Cache Shade Rule </description>
		/// </item>
		/// <item>
		/// <description> 1 - Cache Display Rule </description>
		/// </item>
		/// </list>
		/// </remarks>
		public GPropCache(int type)
			: this()
		{
			mType = type;
			// Type 0 keeps the default visibility of every child. Any other type hides Instances,
			// and only type 1 also makes the pre-cached list visible.
			if (mType == 0)
			{
				return;
			}
			mInstances.Visibility = System.Windows.Visibility.Hidden;
			if (mType == 1)
			{
				mPreCachedList.Visibility = System.Windows.Visibility.Visible;
			}
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Is Cache enabled <see cref="GPropBool"/>
		/// </summary>
		[Order(1)]
		[AttributeTooltip("PropertyGrid_Info_Cache_IsEnabled")]
		[AttributeDescription("Description_Cache_IsEnabled")]
        [AttributeDisplayName("DisplayName_IsEnabled")]
		public GPropBool IsEnable
		{
			get { return mIsEnable; }
			set
			{
				if (mIsEnable != value)
				{
					mIsEnable = value;
					SetChanged("IsEnable");
				}
			}
		}

		/// <summary>
		/// Chache Options <see cref="GPropCombo"/>
		/// Enum: Graphics.Enums.GraphicsConstants.CacheWindows
		/// </summary>
		[AttributeTooltip("PropertyGrid_Info_Cache_Options")]
		[AttributeDisplayName("DisplayName_Options")]
		[AttributeDescription("Description_Cache_Options")]
		[Order(2)]
		public GPropCombo Options
		{
			get { return mOptions; }
			set
			{
				if (mOptions != value)
				{
					mOptions = value;
					SetChanged("Options");
				}
			}
		}

		/// <summary>
		/// Instances count to precache <see cref="PropEditInt"/>
		/// </summary>
		[AttributeDisplayName("DisplayName_Instances")]
		[AttributeDescription("Description_Cache_Instances")]
		[Order(3)]
		[AttributeTooltip("PropertyGrid_Info_Cache_Instances")]
		public PropEditInt Instances
		{
			get { return mInstances; }
			set
			{
				if (mInstances != value)
				{
					mInstances = value;
					SetChanged("Instances");
				}
			}
		}

		/// <summary>
		/// List of Pre Cached graphics <see cref="GPropCachePreCachedList"/>
		/// </summary>
		[Order(4)]
		[AttributeTooltip("PropertyGrid_Info_Cache_PreCachedGraphics")]
		[AttributeDescription("Description_Cache_PreCachedList")]
		[AttributeDisplayName("DisplayName_PreCachedList")]
		public GPropCachePreCachedList PreCachedList
		{
			get { return mPreCachedList; }
			set
			{
				if (mPreCachedList != value)
				{
					mPreCachedList = value;
					SetChanged("PreCachedList");
				}
			}
		}

		#endregion Properties

		#region Public methods

		/// <summary>
		/// Makes a deep copy of current object <see cref="ICloneable"/>
		/// </summary>
		public object Clone()
		{
			// Clone always uses the parameterless constructor, so mType and the Visibility set by
			// the type constructor are not carried over; the copy keeps default visibility and
			// type 0. The copy also gets IsCommonPropertyEqual true and has no notification
			// subscriptions.
			return new GPropCache()
			{
				IsEnable = mIsEnable.Clone() as GPropBool,
				Options = mOptions.Clone() as GPropCombo,
				Instances = mInstances.Clone() as PropEditInt,
				PreCachedList = mPreCachedList.Clone() as GPropCachePreCachedList
			};
		}

		/// <summary>
		/// Compares the given object with founded object by searching all the properties of the GPropCache class.
		/// </summary>
		/// <param name="obj">Object to Compare <see cref="System.Object"/> </param>
		/// <returns>Returns if the value is 0, object is found. Otherwise different from 0 </returns>
		/// <remarks>
		/// <list type="bullet">
		/// <item>
		/// <description> 0 - Found </description>
		/// </item>
		/// <item>
		/// <description> 1 - Not Found </description>
		/// </item>
		/// </list>
		/// </remarks>
		public int CompareTo(object obj)
		{
			GPropCache result = obj as GPropCache;
			if (result == null)
			{
				return 1;
			}

			// This is an equality test, not an ordering: any difference returns 1 regardless of
			// direction, so the result is unsuitable for sorting. mType is not compared.
			if (result.IsEnable.CompareTo(IsEnable) != 0)
			{
				return 1;
			}

			if (result.Options.CompareTo(Options) != 0)
			{
				return 1;
			}

			if (result.Instances.CompareTo(Instances) != 0)
			{
				return 1;
			}

			if (result.PreCachedList.CompareTo(PreCachedList) != 0)
			{
				return 1;
			}

			return 0;
		}

		/// <summary>
		/// Set New value to current object. Property has to have the same name of the current object.
		/// </summary>
		/// <param name="newValue">New Value <see cref="GPropCache"/> to set </param>
		/// <param name="propertyName">Property Name to set the value. Null or Empty, set the value to all properties. </param>
		public void SetValue(object newValue, string propertyName)
		{
			// Input that is not a GPropCache, including null, is ignored without raising any
			// change notification.
			GPropCache obj = newValue as GPropCache;
			if (obj == null)
			{
				return;
			}

			// A null or empty name copies all four children and raises a change for each. The
			// empty name is passed on to each child so that it copies all of its own values too.
			if (propertyName == null || propertyName.Length == 0)
			{
				IsEnable.SetValue(obj.IsEnable, propertyName);
				Options.SetValue(obj.Options, propertyName);
				Instances.SetValue(obj.Instances, propertyName);
				PreCachedList.SetValue(obj.PreCachedList, propertyName);

				SetChanged("IsEnable");
				SetChanged("Options");
				SetChanged("Instances");
				SetChanged("PreCachedList");

				return;
			}

			if (propertyName == "IsEnable")
			{
				IsEnable.SetValue(obj.IsEnable, propertyName);
				SetChanged("IsEnable");
				return;
			}

			if (propertyName == "Options")
			{
				Options.SetValue(obj.Options, propertyName);
				SetChanged("Options");
				return;
			}

			if (propertyName == "Instances")
			{
				Instances.SetValue(obj.Instances, propertyName);
				SetChanged("Instances");
				return;
			}

			// An unknown property name is silently ignored and raises no notification.
			if (propertyName == "PreCachedList")
			{
				PreCachedList.SetValue(obj.PreCachedList, propertyName);
				SetChanged("PreCachedList");
				return;
			}
		}

        #endregion Public methods

        #region IGraphicProperty

        bool mIsCommonPropertyEqual;

        /// <summary>
        /// Common Property is Equal between objects. Used in Common Properties <see cref="IGraphicProperty"/>
        /// </summary>
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return mIsCommonPropertyEqual; }
            set
            {
                if (mIsCommonPropertyEqual != value)
                {
                    mIsCommonPropertyEqual = value;
                    SetChanged("IsCommonPropertyEqual");
                }
            }
        }

        /// <summary>
        /// Clones the validation events <see cref="IGraphicProperty"/>
        /// </summary>
        /// <param name="oTargetObject">Target Graphic Object <see cref="System.Object"/> </param>
        public virtual void CloneValidationEvents(object oTargetObject)
        {

        }

        /// <summary>
        /// Indicates whether the property has an error. Always false.
        /// </summary>
        [Browsable(false)]
        public bool HasError
        {
            get { return false; }
        }

        /// <summary>
        /// Validates the property. Always valid.
        /// </summary>
        /// <param name="text">Text to validate</param>
        /// <param name="errors">Errors list <see cref="MessageData"/></param>
        /// <param name="propertyName">Property Name</param>
        /// <param name="objectName">Object Name</param>
        /// <param name="fileName">File Name</param>
        /// <param name="filePath">File Path</param>
        /// <returns>Always true</returns>
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }

        /// <summary>
        /// Sets the notification changes of the current class. If Checked, registers all the properties to the related Event, otherwise Unregister <see cref="Kernel.Helpers.ICommonProperty"/>
        /// </summary>
        /// <param name="subscribed">Subscribed Value<see cref="bool"/> </param>
        public void SetNotificationChanges(bool subscribed)
        {
            // Subscribing twice would presumably register the handlers twice, so each true call
            // should be paired with a false call. This assumes the child Register methods do not
            // deduplicate, which is not shown here.
            if (subscribed)
            {
                IsEnable.RegisterOnPropertyChanging(Object_PropertyChanging);
                IsEnable.RegisterOnPropertyChanged(Object_PropertyChanged);

                Options.RegisterOnPropertyChanging(Object_PropertyChanging);
                Options.RegisterOnPropertyChanged(Object_PropertyChanged);

                Instances.RegisterOnPropertyChanging(Object_PropertyChanging);
                Instances.RegisterOnPropertyChanged(Object_PropertyChanged);

                PreCachedList.RegisterOnPropertyChanging(Object_PropertyChanging);
                PreCachedList.RegisterOnPropertyChanged(Object_PropertyChanged);

                // The pre-cached list also has to wire up its own inner children; registering
                // handlers on it alone only covers its direct events.
                PreCachedList.SetNotificationChanges(true);
            }
            else
            {
                IsEnable.UnregisterOnPropertyChanging(Object_PropertyChanging);
                IsEnable.UnregisterOnPropertyChanged(Object_PropertyChanged);

                Options.UnregisterOnPropertyChanging(Object_PropertyChanging);
                Options.UnregisterOnPropertyChanged(Object_PropertyChanged);

                Instances.UnregisterOnPropertyChanging(Object_PropertyChanging);
                Instances.UnregisterOnPropertyChanged(Object_PropertyChanged);

                PreCachedList.UnregisterOnPropertyChanging(Object_PropertyChanging);
                PreCachedList.UnregisterOnPropertyChanged(Object_PropertyChanged);

                PreCachedList.SetNotificationChanges(false);
            }
        }

        /// <summary>
        /// Object Property Changing <see cref="PropertyChangingEventArgs"/>
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Event Values <see cref="PropertyChangingEventArgs"/> </param>
        private void Object_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // The sender is matched by reference against the current child objects. If a child is
            // replaced through a setter after subscribing, the old child's events fall through and
            // are ignored.
            if (sender == IsEnable)
            {
                SetChanging("IsEnable");
                return;
            }

            if (sender == Options)
            {
                SetChanging("Options");
                return;
            }

            if (sender == Instances)
            {
                SetChanging("Instances");
                return;
            }

            if (sender == PreCachedList)
            {
                SetChanging("PreCachedList");
                return;
            }
        }

        /// <summary>
        /// Object Property Changed <see cref="PropertyChangedEventArgs"/>
        /// </summary>
        /// <param name="sender">Sender Object </param>
        /// <param name="e">Event Values <see cref="PropertyChangedEventArgs"/> </param>
        private void Object_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only value-bearing notifications are handled: "Value" from the bool and int editors,
            // "SelectedIndex" from the combo and "PreCachedSelecteds" from the list. Any other
            // property name from a child is ignored, so it neither re-evaluates enablement nor
            // raises a change here.
            if (e.PropertyName == "Value" || e.PropertyName == "SelectedIndex" || e.PropertyName == "PreCachedSelecteds")
            {
                if (sender == IsEnable)
                {
                    // Keep these three assignments in this order: the pre-cached list copies
                    // Instances.IsEnable, so Instances must be updated first.
                    Options.PropComboEnabled = IsEnable.Value;
                    // Instances and the pre-cached list are enabled only when caching is on and
                    // the second option (index 1, the pre-cached entry in the list built by the
                    // constructor) is selected. Example: IsEnable true with SelectedIndex 0 leaves
                    // both disabled.
                    Instances.IsEnable = IsEnable.Value == true && Options.SelectedIndex == 1;
                    PreCachedList.IsEnabled = Instances.IsEnable;
                    SetChanged("IsEnable");
                    return;
                }
                if (sender == Options)
                {
                    // Changing the option re-evaluates the same rule as a change of IsEnable; the
                    // combo's own enabled state is left alone because it depends only on IsEnable.
                    Instances.IsEnable = IsEnable.Value == true && Options.SelectedIndex == 1;
                    PreCachedList.IsEnabled = Instances.IsEnable;
                    SetChanged("Options");
                    return;
                }
                if (sender == Instances)
                {
                    SetChanged("Instances");
                    return;
                }
                if (sender == PreCachedList)
                {
                    // A change in the list is reported under the name "PreCachedSelecteds", not
                    // "PreCachedList". Listeners that watch for the list property by name will not
                    // see this event.
                    SetChanged("PreCachedSelecteds");
                    return;
                }
                return;
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The display text falls back to the selected option only when caching is enabled;
            // otherwise it shows the localized "Disabled" text.
            if (IsEnable.Value == false)
            {
                return StringTable.Disabled;
            }

            return Options.SelectedValue;
        }


        #endregion IGraphicProperty

        /// <summary>
        /// Children are unhooked before they are disposed so that a late notification cannot reach
        /// this object's handlers. The fields are then nulled, so any member access after Dispose
        /// will fail.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // This guard makes a second Dispose call a no-op, so the base Dispose also runs only
            // once.
            if (mDisposed)
            {
                return;
            }

            if (disposing)
            {
                if (mIsEnable != null)
                {
                    mIsEnable.UnregisterOnPropertyChanged(Object_PropertyChanged);
                    mIsEnable.UnregisterOnPropertyChanging(Object_PropertyChanging);
                    mIsEnable.Dispose();
                }

                mIsEnable = null;

                if (mOptions != null)
                {
                    mOptions.UnregisterOnPropertyChanged(Object_PropertyChanged);
                    mOptions.UnregisterOnPropertyChanging(Object_PropertyChanging);
                    mOptions.Dispose();
                }

                mOptions = null;

                if (mInstances != null)
                {
                    mInstances.UnregisterOnPropertyChanged(Object_PropertyChanged);
                    mInstances.UnregisterOnPropertyChanging(Object_PropertyChanging);
                    mInstances.Dispose();
                }


                mInstances = null;

                if (mPreCachedList != null)
                {
                    mPreCachedList.UnregisterOnPropertyChanged(Object_PropertyChanged);
                    mPreCachedList.UnregisterOnPropertyChanging(Object_PropertyChanging);
                    // Mirrors SetNotificationChanges(true) by releasing the list's inner
                    // subscriptions before it is disposed.
                    mPreCachedList.SetNotificationChanges(false);
                    mPreCachedList.Dispose();
                }

                mPreCachedList = null;

            }

            base.Dispose(disposing);
            mDisposed = true;
        }
    }
}
