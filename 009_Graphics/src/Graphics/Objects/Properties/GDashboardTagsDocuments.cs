/*
 * Holds a list of tag names to ignore as a graphic property and reports edits to it through
 * PropertyChanging and PropertyChanged. The list can change in three ways: the IgnoredTags setter
 * replaces the collection, edits inside the collection are forwarded once SetNotificationChanges
 * has hooked it, and SetValue copies another instance's items in place. While InUndoRedo is set,
 * the changing notice is skipped but the changed notice still fires. Event fields are updated with
 * compare-and-swap loops, and Dispose empties and drops the collection.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Kernel.Logic;
using Kernel;
using Graphics.Resources;
using Kernel.Helpers;
using System.ComponentModel.Design.Serialization;
using System.Runtime.Serialization;
using System.Printing;
using System.Collections.Generic;
using System.Linq.Expressions;
using WPFHelpers.Collections;
/////////////////////////////////////////////////////////////////////////////
namespace Graphics.Objects.Properties
{
   /// <summary>
   /// With DataContract applied, only members marked DataMember are serialized, which here is just
   /// the tag collection.
   /// </summary>
   [DataContract(Name = nameof(GDashboardTagsDocuments), Namespace = "Graphics.Objects.Properties")]
   public class GDashboardTagsDocuments : 
      INotifyPropertyChanged,
      INotifyPropertyChanging,
      ICloneable,
      IComparable,
      IGraphicProperty,
      ICommonProperty,
      IDisposable
   {
      #region Data members

      /// <summary>
      /// Serialized under "IgnoredTags"; the constructor starts it as an empty collection and
      /// Dispose sets it to null.
      /// </summary>
      [DataMember(Name = "IgnoredTags")]
      PHIObservableCollectionWpf<string> ignoredTags;

      /// <summary>
      /// Listeners of UpdateItemsSource, kept out of serialization like the other delegate fields.
      /// </summary>
      [field: NonSerialized()]
      EventHandler updateItemsSource;

      /// <summary>
      /// When true, the setter and ProcessPropertyChanging skip the changing notice for
      /// IgnoredTags; changed notices are still raised.
      /// </summary>
      bool inUndoRedo;
      #endregion Data members

      #region Properties
      public PHIObservableCollectionWpf<string> IgnoredTags
      {
         get
         {
            return ignoredTags;
         }
         set
         {
            // Assigning the collection already held raises no events. Changing fires before the
            // field is replaced, so listeners can still read the old collection, and Changed fires
            // after.
            if (!ignoredTags.Equals(value))
            {
               if (!inUndoRedo)
                  SetChanging(nameof(IgnoredTags));
               ignoredTags = value;
               SetChanged(nameof(IgnoredTags));
            }
         }
      }

      public bool InUndoRedo
      {
         get { return inUndoRedo; }
         set { inUndoRedo = value; }
      }
      #endregion Properties

      #region Events

      public event EventHandler UpdateItemsSource
      {
         add
         {
            EventHandler handler = null;
            EventHandler newHandler;
            // The loop reads the current delegate, builds the combined one, and stores it only if
            // the field still holds what was read; otherwise another thread changed it in between
            // and the step is retried, so no subscription is lost.
            do
            {
               handler = updateItemsSource;
               newHandler = (EventHandler)EventHandler.Combine(handler, value);
            }
            while (handler != (object)System.Threading.Interlocked.CompareExchange(ref updateItemsSource, newHandler, handler));
         }
         remove
         {
            EventHandler handler = null;
            EventHandler newHandler;
            do
            {
               handler = updateItemsSource;
               newHandler = (EventHandler)EventHandler.Remove(handler, value);
            }
            while (handler != (object)System.Threading.Interlocked.CompareExchange(ref updateItemsSource, newHandler, handler));
         }
      }
      #endregion Events

      /// <summary>
      /// Hooks the collection held at call time; a collection assigned later through IgnoredTags is
      /// not hooked by this class. The collection-changed hook is always added, the
      /// property-changing hook only when subscribed is false.
      /// </summary>
      public void SetNotificationChanges(bool subscribed)
      {
         ignoredTags.RegisterOnCollectionChanged(ProcessPropertyChanged);
         if (subscribed)
            return;
         ignoredTags.RegisterOnPropertyChanging(ProcessPropertyChanging);
      }

      public void ProcessPropertyChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
      {
         // Only events from the currently held collection are forwarded, so a replaced collection
         // that is still hooked no longer raises IgnoredTags changes here.
         if (sender == ignoredTags)
            SetChanged(nameof(IgnoredTags));
      }

      public void ProcessPropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
      {
         // Every changing notice from the collection is reported as an IgnoredTags change,
         // whatever e.PropertyName says.
         if (InUndoRedo)
            return;
         SetChanging(nameof(IgnoredTags));
      }

      #region INotifyPropertyChanged Members

      [field: NonSerialized()]
      PropertyChangedEventHandler propertyChanged;

      protected void SetChanged(String name)
      {
         // With no subscribers this does nothing.
         if (propertyChanged != null)
         {
            propertyChanged(this, new PropertyChangedEventArgs(name));
         }
      }

      public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
      {
         // While LogicalCompiler.ValidatingApplication is true the handler is dropped, not kept
         // for later, so it has to be registered again afterwards to take effect.
         if (LogicalCompiler.ValidatingApplication)
            return;
         // Handlers with the same Method and Target are removed first, so repeated registration
         // leaves one subscription per method and listener.
         if (propertyChanged != null)
         {
            UnregisterOnPropertyChanged(handler);
         }
         PropertyChanged += handler;
      }

      public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
      {
         if (propertyChanged == null)
            return;
         // The loop walks a snapshot of the invocation list, so removing entries does not disturb
         // it. Matching is by Method and Target, so the same method bound to other targets stays.
         Delegate[] array = propertyChanged.GetInvocationList();
         for (int i = 0; i < array.Length; i++)
         {
            Delegate del = array[i];

            if (del.Method == handler.Method && del.Target == handler.Target)
            {
               PropertyChanged -= (PropertyChangedEventHandler)del;
            }
         }
      }

      public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
      {
         add
         {
            System.ComponentModel.PropertyChangedEventHandler handler = null;
            System.ComponentModel.PropertyChangedEventHandler newHandler;
            do
            {
               handler = propertyChanged;
               newHandler = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Combine(handler, value);
            }
            while (handler != (object)System.Threading.Interlocked.CompareExchange(ref propertyChanged, newHandler, handler));
         }
         remove
         {
            System.ComponentModel.PropertyChangedEventHandler handler = null;
            System.ComponentModel.PropertyChangedEventHandler newHandler;
            do
            {
               handler = propertyChanged;
               newHandler = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Remove(handler, value);
            }
            while (handler != (object)System.Threading.Interlocked.CompareExchange(ref propertyChanged, newHandler, handler));
         }
      }
      #endregion

      #region INotifyPropertyChanging Members
      protected void SetChanging(string name)
      {
         if (propertyChanging == null)
            return;
         propertyChanging(this, new PropertyChangingEventArgs(name));
      }
      public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
      {
         if (LogicalCompiler.ValidatingApplication)
            return;
         // As in RegisterOnPropertyChanged, earlier copies are removed first so repeated
         // registration does not stack.
         if (propertyChanging != null)
            UnregisterOnPropertyChanging(handler);
         PropertyChanging += handler;
      }
      public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
      {
         if (propertyChanging == null)
            return;
         Delegate[] array = propertyChanging.GetInvocationList();
         for (int i = 0; i < array.Length; i++)
         {
            Delegate del = array[i];

            // Matching is by Method alone, unlike UnregisterOnPropertyChanged, so the same method
            // subscribed from other target instances is removed too.
            if (del.Method == handler.Method)
            {
               PropertyChanging -= (PropertyChangingEventHandler)del;
            }
         }
      }
      [field: NonSerialized()]
      PropertyChangingEventHandler propertyChanging;
      public event PropertyChangingEventHandler PropertyChanging
      {
         add
         {
            PropertyChangingEventHandler handler = null;
            PropertyChangingEventHandler newHandler;
            do
            {
               handler = propertyChanging;
               newHandler = (PropertyChangingEventHandler)Delegate.Combine(handler, value);
            }
            while (handler != (object)System.Threading.Interlocked.CompareExchange(ref propertyChanging, newHandler, handler));
         }
         remove
         {
            PropertyChangingEventHandler handler = null;
            PropertyChangingEventHandler newHandler;
            do
            {
               handler = propertyChanging;
               newHandler = (PropertyChangingEventHandler)Delegate.Remove(handler, value);
            }
            while (handler != (object)System.Threading.Interlocked.CompareExchange(ref propertyChanging, newHandler, handler));
         }
      }
      #endregion

      #region ICloneable
      /// <summary>
      /// The copy receives a cloned collection through the setter; its notices reach no one because
      /// the new instance has no subscribers yet. InUndoRedo is not copied, and
      /// IsCommonPropertyEqual starts true from the constructor.
      /// </summary>
      public object Clone()
      {
         return new GDashboardTagsDocuments() { IgnoredTags = IgnoredTags.Clone() as PHIObservableCollectionWpf<string> };
      }

      #endregion

      #region IComparable

      /// <summary>
      /// Returns 0 only for another instance of this type whose IgnoredTags Equals this one's;
      /// null, other types and unequal collections all give 1 and never a negative value, so this
      /// acts as an equality check rather than an ordering.
      /// </summary>
      public int CompareTo(object obj)
      {
         GDashboardTagsDocuments targetObj = obj as GDashboardTagsDocuments;
         if (targetObj == null)
            return 1;

         if (!targetObj.IgnoredTags.Equals(IgnoredTags))
            return 1;

         return 0;
      }

      #endregion

      /// <summary>
      /// Copies items into the existing collection instead of replacing it, so hooks made by
      /// SetNotificationChanges stay attached. Example: current {"a"}, newValue {"b","c"}: the list
      /// is cleared, "b" and "c" are added, then one IgnoredTags Changed is raised.
      /// </summary>
      public void SetValue(object newValue, string propertyName)
      {
         GDashboardTagsDocuments loTargetObj = newValue as GDashboardTagsDocuments;
         if (loTargetObj != null)
         {
            // The items are copied out before clearing, so newValue may be this same instance.
            List<string> loItems = new List<string>(loTargetObj.IgnoredTags);
            ignoredTags.Clear();
            foreach (string lolsDetail in loItems)
            {
               ignoredTags.Add(lolsDetail);
            }
            // One Changed notice after all adds, in addition to any per-item notices forwarded
            // from hooked collection events.
            SetChanged(nameof(IgnoredTags));
         }

         // Raised even when newValue is not of this type, so listeners refresh after every call.
         if (updateItemsSource != null)
            updateItemsSource(this, new EventArgs());
      }

      #region ICommonProperty

      /// <summary>
      /// Starts true from the constructor; the setter raises a notice only when the value actually
      /// differs.
      /// </summary>
      bool isCommonPropertyEqual;

      [Browsable(false)]
      public bool IsCommonPropertyEqual
      {
         get
         {
            return isCommonPropertyEqual;
         }
         set
         {
            if (isCommonPropertyEqual != value)
            {
               isCommonPropertyEqual = value;
               SetChanged(nameof(IsCommonPropertyEqual));
            }
         }
      }

      public virtual void CloneValidationEvents(object oTargetObject)
      {
      }

      [Browsable(false)]
      public bool HasError
      {
         // Always false, and Validate always returns true, so this property never reports
         // validation errors.
         get
         {
            return false;
         }
      }
      public virtual bool Validate(string text, ref List<Kernel.Messages.MessageData> errors,
                                   string propertyName = "", string objectName = "",
                                   string fileName = "", string filePath = "")
      {
         return true;
      }

      #endregion

      #region IDisposable Members

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      bool disposed = false;
      /// <summary>
      /// The disposed flag turns repeated calls into no-ops; the collection is cleared and released
      /// only when disposing is true.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
         if (!disposed)
         {
            if (true == disposing)
            {
               if (ignoredTags != null)
               {
                  ignoredTags.Clear();
                  ignoredTags = null;
               }
            }
            disposed = true;
         }
      }
      #endregion

      public GDashboardTagsDocuments()
      {
         // Fields are assigned directly, so no notices are raised during construction.
         ignoredTags = new PHIObservableCollectionWpf<string>();

         isCommonPropertyEqual = true;
      }
   }
}
