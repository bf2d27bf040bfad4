/*
 * Keeps the list of screen tags read from another graphics document, named by Target, together
 * with a list of tag-to-screen-tag pairs, and reports changes through PropertyChanging and
 * PropertyChanged events. PopulateScreenTags opens the target document and reloads ScreenTags when
 * its tag names differ. It then removes pairs whose screen tag no longer exists. The constructor
 * wires both collections to handlers that forward their changes as events on this object, and
 * Dispose detaches those handlers before emptying the collections. Clone, CompareTo and SetValue
 * let callers copy, compare and assign instances, but only ScreenTags takes part in comparison and
 * SetValue.
 */
using Graphics.Misc;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using UserControlsLayout;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.AccessControl;
using System.Windows;
using WPFHelpers.Collections;
using WPFHelpers.Messages;
using System.Collections.Specialized;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Объект, реализующий свойства объекта GScreenTagsPicker.
    /// </summary>
    [DataContract(Namespace = "Graphics.Objects.Properties", Name = "GScreenTagsPicker")]
    public class GScreenTagsPicker : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDisposable
    {
		/// <summary>
		/// Serialized under the name ScreenTags; the property setter swaps the instance and raises
		/// only PropertyChanged, with no matching PropertyChanging.
		/// </summary>
		[DataMember(Name = "ScreenTags")]
		private PHIObservableCollectionWpf<ScreenTagItem> _ScreenTags = new PHIObservableCollectionWpf<ScreenTagItem>();

		public PHIObservableCollectionWpf<ScreenTagItem> ScreenTags
		{
			get { return _ScreenTags; }
			set
			{
				_ScreenTags = value;
				SetChanged("ScreenTags");
			}
		}

		/// <summary>
		/// PopulateScreenTags never removes pairs whose ScreenTag is empty; it removes only pairs
		/// naming a screen tag absent from the target document.
		/// </summary>
		[DataMember(Name = "ScreenTagsDictionary")]
		private PHIObservableCollectionWpf<PairTagScreenTag> _ScreenTagsDictionary = new PHIObservableCollectionWpf<PairTagScreenTag>();

		public PHIObservableCollectionWpf<PairTagScreenTag> ScreenTagsDictionary
		{
			get { return _ScreenTagsDictionary; }
			set
			{
				// While InUndoRedo is set, listeners get only the changed notification for this
				// property, not the changing one.
				if (!InUndoRedo) SetChanging("ScreenTagsDictionary");
				_ScreenTagsDictionary = value;
				SetChanged("ScreenTagsDictionary");
			}
		}

		private bool subscribedToCollectionChanged = false;
		private bool _InUndoRedo = false;

		/// <summary>
		/// Set by callers; in the code here it only gates the PropertyChanging event of the
		/// ScreenTagsDictionary setter.
		/// </summary>
		public bool InUndoRedo
		{
			get { return _InUndoRedo; }
			set { _InUndoRedo = value; }
		}

		private string _Target = "";

		public string Target 
		{ 
			get { return _Target; }
			set 
			{ 
				// Reloading is skipped on the first assignment: going from "" to "Main" only
				// raises PropertyChanged, while going from "Main" to "Aux" calls
				// PopulateScreenTags before PropertyChanged, so listeners see the refreshed tags.
				if (_Target != value)
				{
					bool hadTarget = !string.IsNullOrEmpty(_Target);
					_Target = value;
					if (hadTarget)
						PopulateScreenTags();
					SetChanged("Target");
				}
			}
		}

		private bool _Enabled = true;

        public bool Enabled 
        {
	        get { return _Enabled; }
	        set { if (_Enabled != value) { _Enabled = value; SetChanged("Enabled"); } }
        }



		public GScreenTagsPicker()
        {
			// Passing false registers the changing handlers as well as the collection-changed
			// handlers, so both collections forward both kinds of notification.
			SetNotificationChanges(false);
		}

		/// <summary>
		/// The changing handlers are registered only when subscribed is false; the
		/// collection-changed handlers are registered in either case.
		/// </summary>
		public void SetNotificationChanges(bool subscribed)
		{
            subscribedToCollectionChanged = subscribed;
            if (!subscribedToCollectionChanged)
            {
				ScreenTags.RegisterOnPropertyChanging(OnScreenTagsChanging);
				ScreenTagsDictionary.RegisterOnPropertyChanging(OnScreenTagsDictionaryChanging);
            }
			ScreenTags.RegisterOnCollectionChanged(OnScreenTagsCollectionChanged);
			ScreenTagsDictionary.RegisterOnCollectionChanged(OnScreenTagsDictionaryCollectionChanged);
        }

        public void PopulateScreenTags()
        {
			// With no Target nothing is loaded; a null ScreenTags is replaced by a list holding
			// one empty item, and an existing list is left as it is.
			if (string.IsNullOrEmpty(Target))
			{
				if (ScreenTags == null)
				{
					ScreenTags = new PHIObservableCollectionWpf<ScreenTagItem>();
					ScreenTags.Add(new ScreenTagItem("", "", null)); // 1-й пустой, там выпадающий список для выбора
				}
				return;
			}
			bool updateView = false;
			// Target "Main" opens GraphicsPath + "Main.gra"; if the result is null or not a
			// GDocument, the method returns and both collections stay unchanged.
			GDocument oDocument = new GEditor().CreateDocument(Paths.GraphicsPath + Target + ".gra") as GDocument;
	        if (oDocument == null)
		        return;

			// Example: current names [A, B] against document names [A, C] have equal counts, so
			// the loop below finds the mismatch at index 1 and a reload follows.
			if (ScreenTags.Count != oDocument.ScreenTags.Items.Count)
				updateView = true;

			if (!updateView)
			{
				int i = 0;
				// Every index is compared, so lists of equal length that differ in any name
				// trigger a reload.
				while (i < ScreenTags.Count)
				{
					if (ScreenTags[i].Name != oDocument.ScreenTags.Items[i].Name)
					{
						updateView = true;
						break;
					}
					i++;
				}
			}

			if (!updateView)
				return;

	        List<string> AvailableTags = new List<string>();
			// The document's own Items collection is assigned, so ScreenTags then refers to that
			// same instance rather than a copy.
			ScreenTags = oDocument.ScreenTags.Items;
	        foreach (var GItem in ScreenTags)
	        {
				AvailableTags.Add(GItem.Name);
			}
	        // Walks backwards so that removing an entry doesn't shift the indices still to be
	        // visited; in the example above, a pair naming B is removed, while pairs naming A, C
	        // or nothing stay.
	        for (int i = ScreenTagsDictionary.Count - 1; i >= 0; i--)
	        {
				// удаляем не найденные пары Тег-Картинка
				if (!string.IsNullOrEmpty(ScreenTagsDictionary[i].ScreenTag) && !AvailableTags.Contains(ScreenTagsDictionary[i].ScreenTag))
					ScreenTagsDictionary.Remove(ScreenTagsDictionary[i]);
	        }
		}

		private void OnScreenTagsChanging(object sender, PropertyChangingEventArgs args) { SetChanging("ScreenTags"); }
		private void OnScreenTagItemChanged(object sender, PropertyChangedEventArgs args) { SetChanged("ScreenTags"); }
		private void OnScreenTagItemChanging(object sender, PropertyChangingEventArgs args) { SetChanging("ScreenTags"); }
		private void OnScreenTagsDictionaryChanging(object sender, PropertyChangingEventArgs args) { SetChanging("ScreenTagsDictionary"); }
		private void OnScreenTagsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args) { SetChanged("ScreenTags"); }
		private void OnScreenTagsDictionaryCollectionChanged(object sender, NotifyCollectionChangedEventArgs args) { SetChanged("ScreenTagsDictionary"); }

		/// <summary>
		/// Equal only when the counts match and each position holds the very same item instance;
		/// items with equal names but different instances count as different.
		/// </summary>
		public bool IsScreenTagsEqual(PHIObservableCollectionWpf<ScreenTagItem> oFiels)
		{
			if (oFiels.Count != ScreenTags.Count)
				return false;
			for (int i = 0; i < oFiels.Count; i++)
			{
				if (ReferenceEquals(oFiels[i], ScreenTags[i]) == false)
					return false;
			}
			return true;
		}
		/// <summary>
		/// Does nothing when the items are already the same instances, so no events fire; otherwise
		/// it raises changing, replaces the contents through SetCollection, then raises changed.
		/// </summary>
		public void SetScreenTags(PHIObservableCollectionWpf<ScreenTagItem> collection)
		{
			if (!IsScreenTagsEqual(collection))
			{
				SetChanging("ScreenTags");
				ScreenTags.SetCollection(collection);
				SetChanged("ScreenTags");
			}
		}

		protected void SetChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Skipped entirely while LogicalCompiler.ValidatingApplication is set. Any existing
        /// handler with the same method is removed first, matched by method only and not by target
        /// instance, so repeated registration leaves one subscription for that method.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
			if (LogicalCompiler.ValidatingApplication) return;
            if (PropertyChanged == null) { PropertyChanged += handler; return; }
            Delegate[] eventHandlers = PropertyChanged.GetInvocationList();
            for (int index = 0; index < eventHandlers.Length; index++)
            {
                Delegate eventDelegate = eventHandlers[index];
                if (eventDelegate.Method == handler.Method)
                    PropertyChanged -= (PropertyChangedEventHandler)eventDelegate;
            }
            PropertyChanged += handler;
        }
        /// <summary>
        /// Removes every subscription whose method matches handler, whatever instance it was bound
        /// to.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
			if (PropertyChanged == null) return;
            Delegate[] eventHandlers = PropertyChanged.GetInvocationList();
            for (int index = 0; index < eventHandlers.Length; index++)
            {
                Delegate eventDelegate = eventHandlers[index];
                if (eventDelegate.Method == handler.Method)
                    PropertyChanged -= (PropertyChangedEventHandler)eventDelegate;
            }
        }
        protected void SetChanging(string name)
        {
			if (PropertyChanging == null) return;
            PropertyChanging(this, new PropertyChangingEventArgs(name));
        }
        public event PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// Same scheme as RegisterOnPropertyChanged, applied to the changing event.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication) return;
            if (PropertyChanging == null) { PropertyChanging += handler; return; }
            Delegate[] eventHandlers = PropertyChanging.GetInvocationList();
            for (int index = 0; index < eventHandlers.Length; index++)
            {
                Delegate eventDelegate = eventHandlers[index];
                if (eventDelegate.Method == handler.Method)
                    PropertyChanging -= (PropertyChangingEventHandler)eventDelegate;
            }
            PropertyChanging += handler;
        }
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging == null) return;
            Delegate[] eventHandlers = PropertyChanging.GetInvocationList();
            for (int index = 0; index < eventHandlers.Length; index++)
            {
                Delegate eventDelegate = eventHandlers[index];
                if (eventDelegate.Method == handler.Method)
                    PropertyChanging -= (PropertyChangingEventHandler)eventDelegate;
            }
        }

        /// <summary>
        /// The copy gets cloned collections but keeps the default Target "" and Enabled true, since
        /// only the two collections are copied.
        /// </summary>
        public object Clone()
        {
			GScreenTagsPicker oScreenTagsPicker = new GScreenTagsPicker();
			oScreenTagsPicker.ScreenTags = ScreenTags.Clone();
			oScreenTagsPicker.ScreenTagsDictionary = ScreenTagsDictionary.Clone();
			return oScreenTagsPicker;
        }
        /// <summary>
        /// Never returns a negative value: 0 means obj is a picker whose ScreenTags holds the same
        /// instances in the same order, and anything else yields 1; ScreenTagsDictionary is not
        /// compared.
        /// </summary>
        public int CompareTo(object obj)
        {
			GScreenTagsPicker oTarget = obj as GScreenTagsPicker;
			if (oTarget == null) return 1;
			if (oTarget.IsScreenTagsEqual(ScreenTags)) return 0;
            return 1;
        }
        /// <summary>
        /// propertyName is not used, and only ScreenTags is taken from the source picker.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
			GScreenTagsPicker oValue = newValue as GScreenTagsPicker;
			if (oValue == null) return;
			SetScreenTags(oValue.ScreenTags);
		}
		private bool _IsCommonPropertyEqual = true;
		[Browsable(false)]
		public bool IsCommonPropertyEqual
		{
			get { return _IsCommonPropertyEqual; }
			set { if (_IsCommonPropertyEqual != value) { _IsCommonPropertyEqual = value; SetChanged("IsCommonPropertyEqual"); } }
		}
		public virtual void CloneValidationEvents(object oTargetObject)
		{}
		[Browsable(false)]
		public bool HasError { get { return false; } }
		/// <summary>
		/// Accepts any input: no errors are added and the result is always true.
		/// </summary>
		public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "") { return true; }


		private bool _InGarbageCollect = false;
        /// <summary>
        /// True only while Dispose(true) is tearing down the collections.
        /// </summary>
        public bool InGarbageCollect        {
            get { return _InGarbageCollect; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

		bool Disposed = false;
        protected virtual void Dispose(bool disposing)
        {
			// The Disposed flag turns repeated Dispose calls into no-ops.
			if (Disposed) return;
			if (disposing)
			{
				_InGarbageCollect = true;

				if (_ScreenTags != null)
				{
					// Handlers are detached before the items are nulled and the list is cleared,
					// so the nulling and Clear below no longer call into
					// OnScreenTagsCollectionChanged or OnScreenTagsChanging.
					this._ScreenTags.UnregisterOnCollectionChanged(OnScreenTagsCollectionChanged);
					this._ScreenTags.UnregisterOnPropertyChanging(OnScreenTagsChanging);
					for (int i = 0; i < _ScreenTags.Count; i++)
					{
						_ScreenTags[i].UnregisterOnPropertyChanging(OnScreenTagItemChanging);
						_ScreenTags[i] = null;
					}
					_ScreenTags.Clear();
					_ScreenTags = null;
				}

				if (_ScreenTagsDictionary != null)
				{
					this._ScreenTagsDictionary.UnregisterOnCollectionChanged(OnScreenTagsDictionaryCollectionChanged);
					this._ScreenTagsDictionary.UnregisterOnPropertyChanging(OnScreenTagsDictionaryChanging);
					this._ScreenTagsDictionary.Clear();
					_ScreenTagsDictionary = null;
				}

				_InGarbageCollect = false;
			}
			Disposed = true;
        }


	}
} // namespace Graphics.Objects.Properties
