using ConfigSuite.Internationalization;
using System;
using System.ComponentModel;
using System.Threading;

namespace Editors.Controls
{
    /// <summary>
    /// Defines the AcceptValueHandler
    /// </summary>
    /// <param name="sender">The sender<see cref="TagViewerItem"/></param>
    /// <param name="value">The value<see cref="object"/></param>
    /// <returns>The <see cref="bool"/></returns>
    public delegate bool AcceptValueHandler(TagViewerItem sender, object? value);

    /// <summary>
    /// Defines the <see cref="TagViewerItem" />
    /// </summary>
    public class TagViewerItem : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Defines the <see cref="string"/>
        /// </summary>
        private string property;

        /// <summary>
        /// Defines the <see cref="object"/>
        /// </summary>
        private object value;

        /// <summary>
        /// Defines the <see cref="Boolean"/>
        /// </summary>
        private Boolean hasChanged;

        /// <summary>
        /// Defines the <see cref="Boolean"/>
        /// </summary>
        private Boolean acceptValue;

        /// <summary>
        /// Defines the <see cref="string"/>
        /// </summary>
        private string errorMessage;

        /// <summary>
        /// Defines the <see cref="PropertyChangedEventHandler"/>
        /// </summary>
        private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// Defines the <see cref="AcceptValueHandler"/>
        /// </summary>
        private AcceptValueHandler acceptValueHandler;

        /// <summary>
        /// Gets a value indicating whether AcceptValue
        /// </summary>
        public bool AcceptValue { get => acceptValue; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TagViewerItem"/> class.
        /// </summary>
        public TagViewerItem()
        {
            property = "";
            // A placeholder object keeps Value non-null until a real value is set.
            this.value = new object();
            // Starts as accepted, so a value set before any validation is stored.
            acceptValue = true;
            errorMessage = "";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TagViewerItem"/> class.
        /// </summary>
        /// <param name="property">The property<see cref="string"/></param>
        public TagViewerItem(string property)
        {
            this.property = property;
            // A placeholder object keeps Value non-null until a real value is set.
            this.value = new object();
            acceptValue = true;
            errorMessage = "";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TagViewerItem"/> class.
        /// </summary>
        /// <param name="property">The property<see cref="string"/></param>
        /// <param name="value">The value<see cref="Kernel.Tag.ScriptVar"/></param>
        public TagViewerItem(string property, Kernel.Tag.ScriptVar value)
        {
            this.property = property;
            // Stored without going through the Value setter, so no validation or change
            // notification happens here.
            this.value = value;
            acceptValue = true;
            errorMessage = "";
        }

        /// <summary>
        /// Gets the Property
        /// </summary>
        public string Property { get => property; }

        /// <summary>
        /// Gets or sets the ErrorMessage
        /// </summary>
        public string ErrorMessage { get => errorMessage; set => errorMessage = value; }

        /// <summary>
        /// Gets or sets the Value
        /// </summary>
        public object Value
        {
            get
            {
                return value;
            }
            set
            {
                // A rejected value is dropped without raising PropertyChanged. ValidateValue must
                // run before this setter, or the previous verdict is applied to the new value.
                if (!acceptValue)
                    return;
                this.value = value;
                SetChanged("Value");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether HasChanged
        /// </summary>
        public bool HasChanged { get => hasChanged; set => hasChanged = value; }

        /// <summary>
        /// The ValidateValue
        /// </summary>
        /// <param name="value">The value<see cref="object"/></param>
        public void ValidateValue(object value)
        {
            // With several subscribers, only the return of the last one invoked decides
            // acceptance; earlier results are discarded.
            if (acceptValueHandler is not null)
                acceptValue = acceptValueHandler(this, value);
            else
            {
                // With no subscriber every value is accepted, so removing the last handler also
                // clears a previous rejection at the next validation.
                acceptValue = true;
                return;
            }

            return;
        }

        /// <summary>
        /// The SetChanged
        /// </summary>
        /// <param name="propertyName">The propertyName<see cref="string"/></param>
        public void SetChanged(string propertyName)
        {
            // With no listeners the notification is skipped rather than invoking a null delegate.
            if (propertyChanged == null)
                return;
            propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Defines the PropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Lock-free add: combine onto a snapshot and publish it only if the field still
                // holds that snapshot. Otherwise retry with the handler another thread stored, so
                // concurrent subscriptions are not lost.
                PropertyChangedEventHandler handler = propertyChanged;
                PropertyChangedEventHandler snapshot;
                do
                {
                    snapshot = handler;
                    PropertyChangedEventHandler temp = (PropertyChangedEventHandler)Delegate.Combine(snapshot, value);
                    handler = Interlocked.CompareExchange(ref propertyChanged, temp, snapshot);
                } while ((object)handler != snapshot);
            }
            remove
            {
                // Same compare-and-swap retry as add. Removing a delegate that is not subscribed
                // leaves the list unchanged, and removing the last one sets the field to null.
                PropertyChangedEventHandler handler = propertyChanged;
                PropertyChangedEventHandler snapshot;
                do
                {
                    snapshot = handler;
                    PropertyChangedEventHandler temp = (PropertyChangedEventHandler)Delegate.Remove(snapshot, value);
                    handler = Interlocked.CompareExchange(ref propertyChanged, temp, snapshot);
                } while ((object)handler != snapshot);
            }
        }

        /// <summary>
        /// Defines the AcceptValueEvent
        /// </summary>
        public event AcceptValueHandler AcceptValueEvent
        {
            add
            {
                // Same compare-and-swap loop as PropertyChanged, so concurrent subscribers to
                // validation are not lost.
                AcceptValueHandler handler = acceptValueHandler;
                AcceptValueHandler snapshot;
                do
                {
                    snapshot = handler;
                    AcceptValueHandler temp = (AcceptValueHandler)Delegate.Combine(snapshot, value);
                    handler = Interlocked.CompareExchange(ref acceptValueHandler, temp, snapshot);
                } while ((object)handler != snapshot);
            }
            remove
            {
                // Removing the last validator makes ValidateValue accept everything and the
                // indexer report no error.
                AcceptValueHandler handler = acceptValueHandler;
                AcceptValueHandler snapshot;
                do
                {
                    snapshot = handler;
                    AcceptValueHandler temp = (AcceptValueHandler)Delegate.Remove(snapshot, value);
                    handler = Interlocked.CompareExchange(ref acceptValueHandler, temp, snapshot);
                } while ((object)handler != snapshot);
            }
        }

        /// <inheritdoc/>
        public string Error => null;

        /// <inheritdoc/>
        public string this[string columnName]
        {
            get
            {
                string result = null;
                // Only the Value column can report an error. The result depends on the last
                // ValidateValue verdict, not on the current value.
                if (columnName == "Value")
                {
                    // Without a subscribed handler no error is ever reported, even if acceptValue
                    // was left false.
                    if (acceptValueHandler != null)
                    {
                        try
                        {
                            if (acceptValue)
                            {
                                result = null;
                            }
                            else
                                result = StringTable.InvalidTagRagerException_Number;
                        }
                        catch (Exception ex)
                        {
                            result = ex.Message;
                        }
                    }
                }
                return result;
            }
        }
    }
}
