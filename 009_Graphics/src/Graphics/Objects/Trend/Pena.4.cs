using System;
using Kernel;
using System.Windows;
using Kernel.Logic;
using Microsoft.Research.DynamicDataDisplay;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using ConfigSuite.AttributeHelper;

namespace Graphics.Objects.Trend
{
	public partial class Pena : IPena, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, Kernel.Tag.IEventHandler
	{
		public void RegisterUpdateAllScalesEvent(updateAllScalesHandler handler)
		{
			if (this.scalesUpdatedHandler != null)
				UnregisterUpdateAllScalesEvent(handler);

			updateAllScalesEvent += handler;
		}

		public void UnregisterUpdateAllScalesEvent(updateAllScalesHandler handler)
		{
			if (this.scalesUpdatedHandler == null) return;

			Delegate[] invocationList = scalesUpdatedHandler.GetInvocationList();
			for (int i = 0; i < invocationList.Length; i++)
			{
				Delegate existing = invocationList[i];
				// Matches on the method alone, not the target, so every subscriber running this
				// method is removed, whichever instance it belongs to.
				if (existing.Method == handler.Method)
					updateAllScalesEvent -= (updateAllScalesHandler)existing;
			}
		}

		public void updateAllScales(IPena penChanged, double minScale, double maxScale)
		{
			if (this.scalesUpdatedHandler != null)
				this.scalesUpdatedHandler.Invoke(penChanged, minScale, maxScale);
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				PropertyChangedEventHandler current = this.propertyChanged;
				PropertyChangedEventHandler previous;
				do
				{
					previous = current;
					PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
					// Compare-and-swap retry: if another thread replaced the field after it was
					// read, the loop recombines with the newer list so neither subscription is
					// lost.
					current = Interlocked.CompareExchange(ref this.propertyChanged, combined, previous);
				}
				while (current != previous);
			}
			remove
			{
				PropertyChangedEventHandler current = this.propertyChanged;
				PropertyChangedEventHandler previous;
				do
				{
					previous = current;
					PropertyChangedEventHandler reduced = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
					// Same retry as the add accessor, so a concurrent add is not undone by this
					// removal.
					current = Interlocked.CompareExchange(ref this.propertyChanged, reduced, previous);
				}
				while (current != previous);
			}
		}

		public void SetChanged(string prop)
		{
			// Does nothing when no listener is attached.
			if (this.propertyChanged != null)
				this.propertyChanged.Invoke(this, new PropertyChangedEventArgs(prop));
		}

		public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{
			// While the application is being validated, no handler is attached at all.
			if (LogicalCompiler.ValidatingApplication) return;

			// Removing first means registering the same method twice leaves one subscription, not
			// two.
			if (this.propertyChanged != null)
				UnregisterOnPropertyChanged(handler);

			PropertyChanged += handler;
		}

		public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{
			if (this.propertyChanged == null) return;

			// The invocation list is a snapshot, so unsubscribing inside the loop does not disturb
			// the iteration.
			Delegate[] invocationList = this.propertyChanged.GetInvocationList();
			for (int i = 0; i < invocationList.Length; i++)
			{
				Delegate existing = invocationList[i];
				// Only handlers with this method bound to this same target are dropped; those bound
				// to other objects stay.
				if (existing.Method == handler.Method && existing.Target == handler.Target)
					PropertyChanged -= (PropertyChangedEventHandler)existing;
			}
		}

		public event PropertyChangingEventHandler PropertyChanging
		{
			add
			{
				PropertyChangingEventHandler current = this.propertyChanging;
				PropertyChangingEventHandler previous;
				do
				{
					previous = current;
					PropertyChangingEventHandler combined = (PropertyChangingEventHandler)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange(ref this.propertyChanging, combined, previous);
				}
				while (current != previous);
			}
			remove
			{
				PropertyChangingEventHandler current = this.propertyChanging;
				PropertyChangingEventHandler previous;
				do
				{
					previous = current;
					PropertyChangingEventHandler reduced = (PropertyChangingEventHandler)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref this.propertyChanging, reduced, previous);
				}
				while (current != previous);
			}
		}

		public void SetChanging(string prop)
		{
			if (this.propertyChanging != null)
				this.propertyChanging.Invoke(this, new PropertyChangingEventArgs(prop));
		}

		public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
		{
			if (LogicalCompiler.ValidatingApplication) return;

			if (this.propertyChanging != null)
				UnregisterOnPropertyChanging(handler);

			PropertyChanging += handler;
		}

		public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
		{
			if (this.propertyChanging == null) return;

			Delegate[] invocationList = this.propertyChanging.GetInvocationList();
			for (int i = 0; i < invocationList.Length; i++)
			{
				Delegate existing = invocationList[i];
				if (existing.Method == handler.Method && existing.Target == handler.Target)
					PropertyChanging -= (PropertyChangingEventHandler)existing;
			}
		}

	/// <summary>
	/// Built on first read and kept, so later reads return the same list instance.
	/// </summary>
	public List<string> SigmaSource { get { return colorNames ??= new List<string> { "1s", "2s", "3s" }; } }

#if false // repeat of Pena+.cs
		public double SpcMinValue { get => this.lowerLimit;
			set
			{
				// Exact comparison: NaN never equals the stored value, so assigning NaN always
				// raises the notification.
				if(this.lowerLimit == value) return;

				this.lowerLimit = value;
				// Listeners are told of the string form, not of SpcMinValue itself.
				SetChanged("SpcMinValueString");
			}
		}
		public double SpcMaxValue { get => this.maxValue2;
			set
			{
				if(this.maxValue2 == value) return;

				this.maxValue2 = value;
				SetChanged("SpcMaxValueString");
			}
		}
		public double SpcAvgValue { get => this.averageLimit;
			set
			{
				if(this.averageLimit == value) return;

				this.averageLimit = value;
				SetChanged("SpcAvgValueString");
			}
		}
		public double SpcDevValue { get => this.devValue;
			set
			{
				if(this.devValue == value) return;

				this.devValue = value;
				SetChanged("SpcDevValueString");
			}
		}
          public double SpcDevPosValue { get => this.sigmaValue;
              set
              {
                  this.sigmaValue = value;
              }
          }
#endif
	}
}
