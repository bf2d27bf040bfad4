/*
 * A key/value pair for chart data that notifies listeners through INotifyPropertyChanged whenever
 * Key or Value actually changes. Subscriptions are added and removed lock-free with a
 * compare-and-swap loop. OnPropertyChanged reads a snapshot of the handler field before invoking
 * it.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Kernel;

namespace Editors.PropertyObjects
{
    public class ChartDataPoint : INotifyPropertyChanged
    {
        private string _key;
        private double _value;
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Both values go through the setters, but no handler can be attached yet, so no event is
        /// raised here.
        /// </summary>
        public ChartDataPoint(string key, double value)
        {
            Key = key;
            Value = value;
        }

        public string Key
        {
            get => _key;
            set
            {
                if (_key != value)
                {
                    _key = value;
                    OnPropertyChanged("Key");
                }
            }
        }

        public double Value
        {
            get => _value;
            set
            {
                // With double, NaN != NaN is true, so assigning NaN when the value is already NaN
                // still raises the event.
                if (_value != value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler val2;
                var val = _propertyChanged;
                // Retry until no other thread replaced the field between the read and the swap;
                // CompareExchange returns the previous value, and that value equals the snapshot
                // only when this write took effect.
                do
                {
                    val2 = val;
                    var value2 = (PropertyChangedEventHandler)Delegate.Combine(val2, value);
                    val = Interlocked.CompareExchange(ref _propertyChanged, value2, val2);
                } while ((object)val != val2);
            }
            remove
            {
                PropertyChangedEventHandler val2;
                var val = _propertyChanged;
                do
                {
                    val2 = val;
                    var value2 = (PropertyChangedEventHandler)Delegate.Remove(val2, value);
                    val = Interlocked.CompareExchange(ref _propertyChanged, value2, val2);
                } while ((object)val != val2);
            }
        }

        protected void OnPropertyChanged(string name)
        {
            // A local copy keeps a concurrent remove from nulling the handler between the null
            // check and the call.
            PropertyChangedEventHandler val = _propertyChanged;
            if (val != null)
            {
                val(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
