using Color = System.Windows.Media.Color;

namespace Graphics.Objects.Properties
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters;
    using System.Threading;



    using System.Windows.Media;

    using System.Windows;

    /// <summary>
    /// The most basic of properties -- expression.
    /// </summary>
    /// <remarks>
    /// Most graphical objects use expressions in their scripts or tags. This class pops up a custom editor so
    /// that Kernel expression tags can be edited appropriately.
    /// </remarks>
    public partial class GPropEditTag : GExpr
    {
        /// <summary>
        /// Required to pass dictionary of tags back from service to property editor.
        /// </summary>
        /// <returns>List of available tags for the edited screen.</returns>
        public delegate DictionaryOfScreenTags ScreenTags();

        #region Fields

        /// <summary>
        /// Backing field of the getScreenTag event. It is null when no handler is registered, and a
        /// multicast delegate when several are.
        /// </summary>
        private ScreenTags myScreenTag;

        /// <summary>
        /// Holds the last dictionary returned by a handler, or the one assigned directly.
        /// </summary>
        private DictionaryOfScreenTags screenTagDic;

        private bool isEnabled = true;

        private bool acceptsDataType = true;

        private bool insertBracketsInVectors = true;

        /// <summary>
        /// Tag buttons are hidden unless a screen sets this. The value is reset to Collapsed after
        /// loading.
        /// </summary>
        private Visibility groupBoxVisibility = Visibility.Collapsed;

        /// <summary>
        /// Parsed xaml name for IsEnabledExpr description.
        /// </summary>
        [DataMember(Name = "IsEnabledText")]
        private string isEnabledText = "";

        /// <summary>
        /// Parsed xaml result for checkbox.
        /// </summary>
        [DataMember(Name = "IsEnabledChecked")]
        private bool isEnabledChecked;

        /// <summary>
        /// Reset to zero after loading, so any margin set in the editor is not kept across a save
        /// and load.
        /// </summary>
        private Thickness isEnabledMargin = new Thickness(0.0);

        /// <summary>
        /// Flags whether this object has been disposed.
        /// </summary>
        private bool isDisposed = false;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets tag property.
        /// </summary>
        /// <remarks>
        /// Sends notifications so that, for example, expressions can be updated.
        /// </remarks>
        public string Tag
        {
            get => this.Expression;

            set
            {
                // Notifies only on a real change. The tag has no changing notification, so this
                // setter alone records no undo step.
                if (this.Expression != value)
                {
                    this.Expression = value;
                    // The value lives in Expression but is announced under the Tag name.
                    SetChanged(nameof(this.Tag));
                }
            }
        }

        /// <summary>
        /// Events out to external services so that available tags are updated when editing this property.
        /// </summary>
        /// <remarks>
        /// The service may not notify on tag changes and may not have tags defined  when the delegate function is
        /// created, so this allows the client to receive an update when it needs to present the tags. However, it
        /// still would be better for the service to notify when the tags are changed.
        /// </remarks>
        public event ScreenTags getScreenTag
        {
            add
            {
                ScreenTags comparand, exchange;
                // Lock-free add. The new combined delegate is stored only if the field still holds
                // the value read here. If another thread changed it in between, the loop retries
                // with the newer value, so no concurrent registration is lost.
                ScreenTags current = this.myScreenTag;

                do
                {
                    comparand = current;
                    exchange = (ScreenTags)Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref this.myScreenTag, exchange, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }

            remove
            {
                ScreenTags comparand, exchange;
                // Same lock-free loop as add. If value is not in the list, Delegate.Remove returns
                // the current delegate unchanged, and the exchange leaves the field as it was.
                ScreenTags current = this.myScreenTag;

                do
                {
                    comparand = current;
                    exchange = (ScreenTags)Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref this.myScreenTag, exchange, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
        }

        /// <summary>
        /// Get the collection of tags for the screen.
        /// </summary>
        /// <remarks>
        /// The dictionary holds both valid tags and descriptions/documentation for each tag.
        /// </remarks>
        public DictionaryOfScreenTags ScreenTagDic
        {
            get
            {
                // Each read calls every registered handler and keeps only the last handler's
                // return value. That result replaces the cached dictionary, including when it is
                // null. With no handler, the last assigned or constructed dictionary is returned.
                if (this.myScreenTag != null)
                {
                    this.screenTagDic = this.myScreenTag();
                }

                return this.screenTagDic;
            }

            set
            {
                this.screenTagDic = value;
            }
        }
        #endregion

        #region Contructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GPropEditTag"/> class.
        /// </summary>
        public GPropEditTag()
        {
            // Gives ScreenTagDic a non-null result before any handler is registered.
            this.screenTagDic = new DictionaryOfScreenTags();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Register tags for screen property based on event to screen.
        /// </summary>
        /// <param name="e">A delegate method that supplies the tags of the screen.</param>
        /// <remarks>
        /// A handler with the same method that is already registered is removed first,
        /// so that it is only registered once.
        /// </remarks>
        public void RegisterScreenTag(ScreenTags e)
        {
            // Any handler using the same method as e is dropped first. After this, e is the only
            // registration of that method, however many times this is called.
            if (this.myScreenTag != null)
            {
                this.UnregisterScreenTag(e);
            }

            this.getScreenTag += e;
        }

        /// <summary>
        /// Unregister for getScreenTag event notifications.
        /// </summary>
        /// <param name="e">The handler for the event to be unregistered.</param>
        /// <remarks>
        /// This method removes the registration for the delegate function,
        /// and should be called when the owner of the property goes
        /// out of scope, so it can be recovered.
        /// </remarks>
        public void UnregisterScreenTag(ScreenTags e)
        {
            Delegate[] list;
            ScreenTags current;

            if (this.myScreenTag == null)
            {
                return;
            }

            // Find the event and then remove.
            list = this.myScreenTag.GetInvocationList();

            // The loop walks a snapshot taken before any removal, so removing through the event
            // inside the loop does not disturb the iteration.
            for (int i = 0; i < list.Length; i++)
            {
                current = (ScreenTags)list[i];
                // Matches on the method only, not the target. Delegates of the same method bound
                // to different instances are all removed, not just the one passed in.
                if (current.Method == e.Method)
                {
                    this.getScreenTag -= current;
                }
            }
        }

        /// <summary>
        /// Check to see if our event (if it exists), registered for.
        /// </summary>
        public bool IsScreenTagEventRegistered(ScreenTags handler)
        {
            if (this.myScreenTag == null)
            {
                return false;
            }

            Delegate[] listeners = this.myScreenTag.GetInvocationList();

            for (int i = 0; i != listeners.Length; i++)
            {
                if (null != listeners[i])
                {
                    // Matches by method name only. A handler with the same method name from
                    // another type or instance counts as registered.
                    if (((ScreenTags)listeners[i]).Method.Name == handler.Method.Name)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets or sets flags whether or not the expression is enabled.
        /// </summary>
        /// <remarks>
        /// The expression string can indicate when the expression is enabled. The user can also
        /// change fields by using an editor.
        /// </remarks>
        public bool IsEnabled
        {
            get => this.isEnabled;

            set
            {
                if (this.isEnabled != value)
                {
                    this.isEnabled = value;
                    SetChanged(nameof(this.IsEnabled));
                }
            }
        }

        /// <summary>
        /// Gets or sets a flag whether or not to accepts data type entries in another field.
        /// </summary>
        /// <remarks>
        /// Some elements in the Script area with types need to have their data types
        /// placed using expression functions rather than being imported with an entry
        /// tool like the PropertyEditor. This field notifies the editors to accept or
        /// not accept this entry.
        /// </remarks>
        public bool AcceptsDataType
        {
            get => this.acceptsDataType;

            set
            {
                if (this.acceptsDataType != value)
                {
                    this.acceptsDataType = value;
                    SetChanged(nameof(this.AcceptsDataType));
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not to insert brackets in place when they lead or trail vectors.
        /// </summary>
        /// <remarks>
        /// When editing a value in trend tags, for example, the value can be a vector, and the vector should have
        /// no start or trailing brackets when using the value elsewhere.
        /// </remarks>
        public bool InsertBracketInVectors
        {
            get => this.insertBracketsInVectors;

            set
            {
                if (this.insertBracketsInVectors != value)
                {
                    this.insertBracketsInVectors = value;
                    SetChanged(nameof(this.InsertBracketInVectors));
                }
            }
        }

        /// <summary>
        /// Gets or sets groupbox visibility property.
        /// </summary>
        /// <remarks>
        /// So that a screen can have tags buttons hidden or seen.
        /// </remarks>
        public Visibility GroupBoxVisibility
        {
            get => this.groupBoxVisibility;

            set
            {
                if (this.groupBoxVisibility != value)
                {
                    this.groupBoxVisibility = value;
                    SetChanged(nameof(this.GroupBoxVisibility));
                }
            }
        }

        /// <summary>
        /// Gets or sets parsed string for xaml file indicating a checkbox description in the IsEnabled property.
        /// </summary>
        public string IsEnabledText
        {
            get => this.isEnabledText;

            set
            {
                if (this.isEnabledText != value)
                {
                    this.isEnabledText = value;
                    SetChanged(nameof(this.IsEnabledText));
                }
            }
        }

        /// <summary>
        /// Gets or sets parsed boolean field for xaml's checkbox result.
        /// </summary>
        public bool IsEnabledChecked
        {
            get => this.isEnabledChecked;

            set
            {
                if (this.isEnabledChecked != value)
                {
                    // During undo or redo the changing notification is skipped, so replaying a
                    // value does not record a new undo step. The changed notification is still
                    // raised. Only IsEnabledChecked and Margin record an undo step; the other
                    // setters raise only a changed notification.
                    if (this.InUndoRedo == false)
                    {
                        SetChanging(nameof(this.IsEnabledChecked));
                    }

                    this.isEnabledChecked = value;

                    SetChanged(nameof(this.IsEnabledChecked));
                }
            }
        }

        /// <summary>
        /// Gets or sets Margin property.
        /// </summary>
        public Thickness Margin
        {
            get => this.isEnabledMargin;

            set
            {
                if (this.isEnabledMargin != value)
                {
                    // Same undo rule as IsEnabledChecked.
                    if (this.InUndoRedo == false)
                    {
                        SetChanging(nameof(this.Margin));
                    }

                    this.isEnabledMargin = value;

                    SetChanged(nameof(this.Margin));
                }
            }
        }

        /// <summary>
        /// Clone method returning a new and equal property.
        /// </summary>
        /// <returns>A clone of the object.</returns>
        public override object Clone()
        {
            GPropEditTag newClass = base.Clone() as GPropEditTag;

            // Values are copied through the setters. Each one that differs from the clone's
            // current value raises a change notification on the clone. IsEnabledChecked and Margin
            // also raise a changing notification unless the clone is in undo or redo.
            newClass.AcceptsDataType = this.acceptsDataType;
            newClass.GroupBoxVisibility = this.groupBoxVisibility;
            newClass.IsEnabledChecked = this.isEnabledChecked;
            newClass.IsEnabledText = this.isEnabledText;
            newClass.IsEnabled = this.isEnabled;
            newClass.Margin = this.isEnabledMargin;
            return newClass;
        }

        /// <summary>
        /// Compare to determine if dealing with this property type, and if the types are the same.
        /// </summary>
        /// <param name="obj">An object to compare to this.</param>
        /// <returns>0 if equal, otherwise 1 if not.</returns>
        public override int CompareTo(object obj)
        {
            if (obj is GPropEditTag GScript)
            {
                // Only the expression is compared; the display and editor settings are ignored.
                // The result is never negative, so this gives equality, not an ordering.
                if (this.Expression == GScript.Expression)
                {
                    return 0;
                }
            }

            return 1;
        }

        /// <summary>
        /// Copies item expression into this one.
        /// </summary>
        /// <param name="newValue">A new string for the expression.</param>
        /// <param name="propertyName">The expression tag corresponding to this property.</param>
        public override void SetValue(object newValue, string propertyName)
        {
            GPropEditTag clonedClass = newValue as GPropEditTag;

            // A null value or an object of any other type is ignored, and the current tag is kept.
            if (clonedClass == null)
            {
                return;
            }

            // Going through Tag raises a change notification only when the expression actually
            // differs.
            this.Tag = clonedClass.Tag;
        }

        /// <summary>
        /// Hides the property from the property grid.
        /// </summary>
        [Browsable(false)]
        public override bool IsCommonPropertyEqual
        {
            get => base.IsCommonPropertyEqual;
            set => base.IsCommonPropertyEqual = value;
        }
        #endregion

        #region IO

        /// <summary>
        /// Restores the default settings after de-serialization.
        /// </summary>
        /// <param name="context">The streaming context for the de-serialization.</param>
        [OnDeserialized]
        public void Deserialized(System.Runtime.Serialization.StreamingContext context)
        {
            base.Deserialized(context);

            // These fields are not data members, and data contract deserialization does not run
            // field initializers or the constructor. Without these lines they would load as false,
            // zero and the first Visibility value instead of their defaults. isEnabledText and
            // isEnabledChecked are data members, so they keep their loaded values.
            this.isEnabled = true;

            // Fix up defaults to be automatically de-serialized as a default.
            this.isEnabledMargin = new Thickness(0.0);
            this.groupBoxVisibility = Visibility.Collapsed;
            this.acceptsDataType = true;
            this.insertBracketsInVectors = true;
        }

        /// <summary>
        /// Check to see if the event (if it exists), registered for.
        /// </summary>
        /// <remarks>This checks to see if an event handler is attached.</remarks>
        /// <param name="prospectiveHandler">A function signature to compare to the one referenced.</param>
        /// <returns>True if the event is registered.</returns>
        public bool IsGetScreenTagEventHandlerRegistered(ScreenTags prospectiveHandler)
        {
            if (this.myScreenTag == null)
            {
                return false;
            }

            Delegate[] listeners = this.myScreenTag.GetInvocationList();

            for (int i = 0; i != listeners.Length; i++)
            {
                if (null != listeners[i])
                {
                    // Same name-only match as IsScreenTagEventRegistered.
                    if (((ScreenTags)listeners[i]).Method.Name == prospectiveHandler.Method.Name)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion

        #region IDispose

        /// <summary>
        /// Overridden dispose handles the specific dispose for this type of graphic.
        /// </summary>
        /// <param name="disposing">Indicates whether this method is being called explicitly from an <c>IDispose</c> call.</param>
        protected override void Dispose(bool disposing)
        {
            // A second call returns here, so the base dispose runs only once.
            if (this.isDisposed)
            {
                return;
            }

            base.Dispose(disposing);

            // Set this flag true so that if the user makes an erroneous second call to Dispose it will be ignored.
            // We want to avoid a DisposedException or similar.
            this.isDisposed = true;
        }

        #endregion
    }
}
