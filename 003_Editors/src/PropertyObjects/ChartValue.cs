/*
 * Holds one serializable chart entry: a header, a legend, a brush and a tag-picker visibility, and
 * raises change notifications around each edit. The Header, Legend and Color setters raise
 * PropertyChanging before the new value is stored and PropertyChanged after it, but when
 * InUndoRedo is true they skip the changing event. Header also parses each new text through
 * GeneralTagEnumerator and keeps initialHeader pointing at a header that parsed. The register
 * methods drop any handler with the same target method before adding one, so each method is
 * subscribed at most once. CompareTo reports only equal or unequal.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using Kernel.Logic;
using Kernel.Tag;

namespace Editors.PropertyObjects
{
    /// <summary>
    /// Only the fields marked DataMember are serialized; isDisposed and InUndoRedo are not.
    /// </summary>
    [DataContract(Name = "ChartValue")]
    public class ChartValue : INotifyPropertyChanged, INotifyPropertyChanging, IComparable, ICloneable, IDisposable
    {
        /// <summary>
        /// Acts as the fallback for HeaderWithAt, and the Header setter rewrites it.
        /// </summary>
        [DataMember(Name = "InitialHeader")]
        private string initialHeader;

        [DataMember(Name = "Header")]
        private string header;

        [DataMember(Name = "Legend")]
        private string legend;

        [DataMember(Name = "Color")]
        private Brush color;

        [DataMember(Name = "ShowTagPicker")]
        private Visibility showTagPicker;

        [DataMember(Name = "HeaderWithAt")]
        private string headerWithAt;

        private bool isDisposed;

        /// <summary>
        /// The chained assignment stores name in initialHeader first and then runs the Header
        /// setter. With either outcome of the parse, initialHeader ends up equal to name. If name
        /// is null, the setter returns early because header is already null.
        /// </summary>
        public ChartValue(string name)
        {
            showTagPicker = Visibility.Collapsed;
            Header = initialHeader = name;
        }

        /// <summary>
        /// Legend is set after Header, so the Header setter's events are raised first.
        /// </summary>
        public ChartValue(string name, string legend, bool isPie)
        {
            showTagPicker = Visibility.Collapsed;
            Header = initialHeader = name;
            Legend = legend;
        }

        public string InitialHeader
        {
            get { return initialHeader; }
        }

        public string HeaderWithAt
        {
            // Returns initialHeader until headerWithAt is given a non-null value.
            get { return headerWithAt ?? initialHeader; }
            set { headerWithAt = value; }
        }


        public string Header
        {
            get { return header; }
            set
            {
                // Assigning the same string raises no events and skips the parse.
                if (header == value)
                {
                    return;
                }
                if (!InUndoRedo)
                {
                    SetChanging("Header");
                }
                header = value;
                SetChanged("Header");
                // Only the first element the enumerator yields is checked, and a default ErrorCode
                // key counts as a valid header.
                GeneralTagEnumerator enumerator = new GeneralTagEnumerator(header, null);
                if (enumerator.MoveNext() && enumerator.Current.ErrorCode.Key == default(EnumTagStringErrors))
                {
                    // A header that parses becomes the new initialHeader, so the fallback always
                    // tracks the latest valid text.
                    initialHeader = header;
                    enumerator.Dispose();
                    return;
                }
                enumerator.Dispose();
                // When the new header does not parse, the initial header is re-checked, and it is
                // replaced only if it was itself invalid. A valid initial header is kept as it
                // stands.
                enumerator = new GeneralTagEnumerator(initialHeader, null);
                if (!(enumerator.MoveNext() && enumerator.Current.ErrorCode.Key == default(EnumTagStringErrors)))
                {
                    initialHeader = header;
                }
                enumerator.Dispose();
            }
        }

        public string Legend
        {
            get { return legend; }
            set
            {
                if (legend != value)
                {
                    if (InUndoRedo)
                    {
                        legend = value;
                        SetChanged("Legend");
                        return;
                    }
                    SetChanging("Legend");
                    legend = value;
                    SetChanged("Legend");
                }
            }
        }

        public Brush Color
        {
            get { return color; }
            set
            {
                // When the current color is null, this check never returns, so assigning null over
                // null still raises both events.
                if (color != null && color.Equals(value))
                {
                    return;
                }
                if (InUndoRedo)
                {
                    color = value;
                    SetChanged("Color");
                    return;
                }
                SetChanging("Color");
                color = value;
                SetChanged("Color");
            }
        }

        public Visibility ShowTagPicker
        {
            get { return showTagPicker; }
            set
            {
                // Raises PropertyChanged even when the value is unchanged, and it never raises
                // PropertyChanging.
                showTagPicker = value;
                SetChanged("ShowTagPicker");
            }
        }

        public bool InUndoRedo { get; set; }

        public bool IsEmpty
        {
            // Color is ignored, so an entry that has only a color still counts as empty.
            get { return string.IsNullOrEmpty(header) && string.IsNullOrEmpty(legend); }
        }


        public object Clone()
        {
            // The clone is built from the current Header, so its initialHeader becomes that header
            // rather than this entry's initialHeader. It starts with no handlers and InUndoRedo
            // false, and Color is given its own copy through Brush.Clone.
            var chartValue = new ChartValue(Header)
            {
                Legend = Legend,
                Color = Color?.Clone(),
                ShowTagPicker = ShowTagPicker,
                headerWithAt = headerWithAt
            };
            return chartValue;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void SetChanged(string name)
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot leave a null to invoke.
            PropertyChangedEventHandler changed = PropertyChanged;
            if (changed != null)
            {
                changed(this, new PropertyChangedEventArgs(name));
            }
        }


        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // While the application is being validated, no handler is attached at all. The
            // unregister methods have no such check.
            if (LogicalCompiler.ValidatingApplication)
            {
                return;
            }
            if (PropertyChanged != null)
            {
                // Matching is by Method only, not Target. For example, if two objects subscribe
                // the same instance method, the second registration removes the first one's
                // handler. Removing inside the loop is fine because GetInvocationList returns a
                // separate array.
                Delegate[] invocationList = PropertyChanged.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    Delegate @delegate = invocationList[i];
                    if (@delegate.Method == handler.Method)
                    {
                        PropertyChanged -= (PropertyChangedEventHandler)@delegate;
                    }
                }
            }
            PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null)
            {
                return;
            }
            // Removes every subscribed delegate whose method matches, whatever object it is bound
            // to.
            Delegate[] invocationList = PropertyChanged.GetInvocationList();
            for (int i = 0; i < invocationList.Length; i++)
            {
                Delegate @delegate = invocationList[i];
                if (@delegate.Method == handler.Method)
                {
                    PropertyChanged -= (PropertyChangedEventHandler)@delegate;
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        protected void SetChanging(string name)
        {
            PropertyChangingEventHandler changing = PropertyChanging;
            if (changing != null)
            {
                changing(this, new PropertyChangingEventArgs(name));
            }
        }

        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // Same gate as RegisterOnPropertyChanged: no changing handler is attached during
            // validation.
            if (LogicalCompiler.ValidatingApplication)
            {
                return;
            }
            if (PropertyChanging != null)
            {
                // Matches by Method alone, as in RegisterOnPropertyChanged.
                Delegate[] invocationList = PropertyChanging.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    Delegate @delegate = invocationList[i];
                    if (@delegate.Method == handler.Method)
                    {
                        PropertyChanging -= (PropertyChangingEventHandler)@delegate;
                    }
                }
            }
            PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging == null)
            {
                return;
            }
            Delegate[] invocationList = PropertyChanging.GetInvocationList();
            for (int i = 0; i < invocationList.Length; i++)
            {
                Delegate @delegate = invocationList[i];
                if (@delegate.Method == handler.Method)
                {
                    PropertyChanging -= (PropertyChangingEventHandler)@delegate;
                }
            }
        }


        /// <summary>
        /// Never returns a negative value, so this works as an equality test, not an ordering.
        /// Header and Legend are compared as strings and Color by reference. ShowTagPicker,
        /// initialHeader and headerWithAt are ignored.
        /// </summary>
        public int CompareTo(object obj)
        {
            ChartValue chartValue = obj as ChartValue;
            if (chartValue == null)
            {
                return 1;
            }
            if (chartValue.Header != Header)
            {
                return 1;
            }
            if (chartValue.Legend != Legend)
            {
                return 1;
            }
            if (chartValue.Color != Color)
            {
                return 1;
            }
            return 0;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The isDisposed flag makes repeated calls no-ops. Clearing the fields does not detach
        /// event handlers.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }
            if (disposing)
            {
                header = null;
                legend = null;
                color = null;
            }
            isDisposed = true;
        }
    }
}
