/*
 * Waits for a dialog's dispatcher to work through its layout stages, and holds one bindable
 * smoke-test case per dialog type. Each case pairs a window factory with measured results. Every
 * setter raises PropertyChanged only when the value really changes; the double properties compare
 * within a small tolerance.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Suite.Diagnostics
{
    public partial class DialogStyleSmokeWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Each await resumes only once the dispatcher reaches that priority. The first lets
        /// pending higher-priority work such as data binding and rendering drain. The second forces
        /// a layout pass at Background. The third waits until remaining input and background work
        /// has cleared.
        /// </summary>
        private static async Task WaitForLayoutAsync(Window dialog)
        {
            await dialog.Dispatcher.InvokeAsync(() => { }, DispatcherPriority.Loaded);
            await dialog.Dispatcher.InvokeAsync(dialog.UpdateLayout, DispatcherPriority.Background);
            await dialog.Dispatcher.InvokeAsync(() => { }, DispatcherPriority.ContextIdle);
        }
    }

    public sealed class DialogStyleSmokeCase : INotifyPropertyChanged
    {
        /// <summary>
        /// TypeFullName falls back to Name when FullName is null, so it is never null for a type
        /// passed here.
        /// </summary>
        public DialogStyleSmokeCase(Type type, string factoryMode, Func<Window> factory)
        {
            TypeFullName = type.FullName ?? type.Name;
            DisplayName = type.Name;
            FactoryMode = factoryMode;
            Factory = factory;
        }

        public string DisplayName { get; }
        public string TypeFullName { get; }
        public string FactoryMode { get; }
        public Func<Window> Factory { get; }

        /// <summary>
        /// Status and Notes both start as "Pending" until a run overwrites them.
        /// </summary>
        private string _status = "Pending";
        public string Status
        {
            get { return _status; }
            set { if (_status == value) return; _status = value; OnPropertyChanged(nameof(Status)); }
        }

        private string _notes = "Pending";
        public string Notes
        {
            get { return _notes; }
            set { if (_notes == value) return; _notes = value; OnPropertyChanged(nameof(Notes)); }
        }

        private double _lastWidth;
        public double LastWidth
        {
            get { return _lastWidth; }
            // A change smaller than 0.1 is ignored and keeps the old value: setting 400.05 after
            // 400 leaves 400 and raises no event. LastHeight uses the same rule.
            set { if (System.Math.Abs(_lastWidth - value) < 0.1) return; _lastWidth = value; OnPropertyChanged(nameof(LastWidth)); }
        }

        private double _lastHeight;
        public double LastHeight
        {
            get { return _lastHeight; }
            set { if (System.Math.Abs(_lastHeight - value) < 0.1) return; _lastHeight = value; OnPropertyChanged(nameof(LastHeight)); }
        }

        private double _occupancy;
        public double Occupancy
        {
            get { return _occupancy; }
            // The tolerance is tighter here: setting 0.50005 after 0.5 is ignored, but 0.5002 is
            // stored.
            set { if (System.Math.Abs(_occupancy - value) < 0.0001) return; _occupancy = value; OnPropertyChanged(nameof(Occupancy)); }
        }

        private int _visibleElements;
        public int VisibleElements
        {
            get { return _visibleElements; }
            set { if (_visibleElements == value) return; _visibleElements = value; OnPropertyChanged(nameof(VisibleElements)); }
        }

        private bool _hasClipping;
        public bool HasClipping
        {
            get { return _hasClipping; }
            set { if (_hasClipping == value) return; _hasClipping = value; OnPropertyChanged(nameof(HasClipping)); }
        }

        private bool _hasOverflow;
        public bool HasOverflow
        {
            get { return _hasOverflow; }
            set { if (_hasOverflow == value) return; _hasOverflow = value; OnPropertyChanged(nameof(HasOverflow)); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the null-conditional makes this a no-op.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
