/*
 * Handles a trend pen's sigma labels, its change check against another pen, and three groups of
 * subscribers: scale-update handlers, PropertyChanged handlers and PropertyChanging handlers. The
 * two property events keep their delegates in backing fields and update them through
 * compare-and-swap loops. SetChanged and SetChanging raise those fields with a property name. The
 * Register helpers remove matching entries before adding and attach nothing while
 * LogicalCompiler.ValidatingApplication is set. updateAllScales passes a pen and its new range to
 * whatever allScalesHandler holds.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Collections.Generic;
using Microsoft.Research.DynamicDataDisplay;
using ConfigSuite.AttributeHelper;
using Kernel.Models;
using Kernel.EventArgs;
using Kernel.Graphics.API;
using GeneralManager.API;
using Memento;
using MR.Kernel.Graphic;
using Snoopy;
using Kernel.Tag;
using Kernel.Logic;

namespace Graphics.Objects.Trend
{
    /// <summary> Classe per la gestione delle Penne: Colore, Spessore, e Tipo       </summary>
    public partial class Pena : IPena, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, IEventHandler
    {
        #region Proprietà

        /// <summary>   Sigma source for the trend widget </summary>
        [IgnoreDataMember]
        public List<string> SigmaSource
        {
            get 
            {
                // The list is built on the first read while colorNames is null. Later reads return
                // the stored list as it is, starting with these three labels in this order.
                if (colorNames == null) colorNames = new List<string>() { "1s", "2s", "3s" };
                return colorNames;
            }
        }

        #endregion //Proprietà

        #region Membri della classe

        /// <summary> Confronta le penne </summary>
        public bool HasChanged(IPena pen)
        {
            // A difference in any one of these ten values makes the pen count as changed, and
            // false comes back only when all ten match. Each pair is compared with the != operator
            // of that property's type.
            if ((PenColor != pen.PenColor) ||
               (Thickness != pen.Thickness) ||
               (LineStyle != pen.LineStyle) ||       
               (SPC_Min != pen.SPC_Min) ||
               (SPC_Max != pen.SPC_Max) ||
               (SPC_Average != pen.SPC_Average) ||
               (SPC_StandardDeviation != pen.SPC_StandardDeviation) ||
               (Spc_StandardDeviationSigmaIndex != pen.Spc_StandardDeviationSigmaIndex) ||
               (Tag != pen.Tag) ||
               (Description != pen.Description)
               )
                return true;
            else
                return false;
        }

        public void CopyValues(IPena copyFrom)
        {
        }

        #endregion //Membri della classe

        #region Implementazione dell'interfaccia IPena

        /// <summary>   Registra un handler esterno alla classe per gli eventi scatenati alla 
        ///             chiamata del metodo updateAllScales                                     </summary>
        public void RegisterUpdateAllScalesEvent(updateAllScalesHandler handler)
        {
            // When allScalesHandler is non-null, UnregisterUpdateAllScalesEvent runs with the same
            // handler first, dropping entries whose method matches before the handler is added.
            if (allScalesHandler != null)
                UnregisterUpdateAllScalesEvent(handler);
            updateAllScalesEvent += handler;
        }

        /// <summary>   Toglie la registrazione di un handler esterno alla classe per gli eventi 
        ///             scatenati alla chiamata del metodo updateAllScales                      </summary>
        public void UnregisterUpdateAllScalesEvent(updateAllScalesHandler handler)
        {
            if (allScalesHandler == null) return;

            // The loop walks a copy of the invocation list, so removals made inside it do not
            // change what is iterated. Matching is by method alone, so a handler with the same
            // method on a different instance is removed too.
            Delegate[] invList = allScalesHandler.GetInvocationList();
            for (int i = 0; i < invList.Length; i++)
            {
                Delegate d = invList[i];
                if (d.Method == handler.Method)
                    updateAllScalesEvent -= (updateAllScalesHandler)d;
            }
        }

        /// <summary>   Permette alla penna di aggiornare l'interfaccia in caso di
        ///             cambiamenti nelle scale, e di chiedere alla classe del charts
        ///             di aggiornare le scale comuni alle penne di ogni tendina     </summary>
        public void updateAllScales(IPena penChanged, double minScale, double maxScale)
        {
            // With no handler attached the call does nothing. Otherwise the pen and both scale
            // bounds are passed on unchanged.
            if (allScalesHandler != null)
                allScalesHandler(penChanged, minScale, maxScale);
        }

        #endregion //Implementazione dell'interfaccia IPena

        #region Eventi

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handlerOld;
                PropertyChangedEventHandler handlerNew;
                PropertyChangedEventHandler handlerCurrent;

                // Lock-free add: read the field, build a combined delegate, and store it only if
                // the field still holds what was read. CompareExchange returns the value the field
                // had before the swap. If another thread added h2 after h1 was read, that value
                // differs from handlerOld, so the loop combines again onto h1+h2 and neither
                // addition is lost.
                handlerCurrent = propertyChanged;
                do
                {
                    handlerOld = handlerCurrent;
                    handlerNew = (PropertyChangedEventHandler)Delegate.Combine(handlerOld, value);
                    handlerCurrent = System.Threading.Interlocked.CompareExchange(ref propertyChanged, handlerNew, handlerOld);
                } while (handlerCurrent != handlerOld);
            }
            remove
            {
                PropertyChangedEventHandler handlerOld;
                PropertyChangedEventHandler handlerNew;
                PropertyChangedEventHandler handlerCurrent;

                // The remove accessor uses the same retry loop. Delegate.Remove drops the last
                // occurrence of value, and if value is absent the field is swapped for an equal
                // delegate, so it stays unchanged.
                handlerCurrent = propertyChanged;
                do
                {
                    handlerOld = handlerCurrent;
                    handlerNew = (PropertyChangedEventHandler)Delegate.Remove(handlerOld, value);
                    handlerCurrent = System.Threading.Interlocked.CompareExchange(ref propertyChanged, handlerNew, handlerOld);
                } while (handlerCurrent != handlerOld);
            }
        }
        /// <summary> Scatena l'evento PropertyChanged  </summary>
        public void SetChanged(string prop)
        {
            // The backing delegate is invoked directly with prop as the property name. With no
            // subscribers nothing is raised.
            if (propertyChanged != null)
                this.propertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // While LogicalCompiler.ValidatingApplication is true, the method returns before
            // attaching the handler.
            if      (LogicalCompiler.ValidatingApplication) return;
            else if (propertyChanged == null) 
                PropertyChanged += handler;
            else
            {
                // Removing first keeps at most one handler per method and target, so repeated registration
                // does not fire the same callback twice per change.
                UnregisterOnPropertyChanged(handler);
                PropertyChanged += handler;
            }
        }
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (propertyChanged == null) return;
            // The loop walks a copy of the invocation list. Each match goes through the event's
            // remove accessor, which takes out one occurrence at a time. With a list [h, h], for
            // example, two iterations match and both copies are removed.
            Delegate[] invList = propertyChanged.GetInvocationList();
            for (int i = 0; i < invList.Length; i++)
            {
                Delegate d = invList[i];
                // Unlike the scales handlers, the match also takes the target instance, so another
                // object's handler with the same method stays.
                if (d.Method == handler.Method && d.Target == handler.Target)
                    PropertyChanged -= (PropertyChangedEventHandler)d;
            }
        }

        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler handlerOld;
                PropertyChangingEventHandler handlerNew;
                PropertyChangingEventHandler handlerCurrent;

                // This is the same compare-and-swap add loop as for PropertyChanged, applied to
                // the propertyChanging field.
                handlerCurrent = propertyChanging;
                do
                {
                    handlerOld = handlerCurrent;
                    handlerNew = (PropertyChangingEventHandler)Delegate.Combine(handlerOld, value);
                    handlerCurrent = System.Threading.Interlocked.CompareExchange(ref propertyChanging, handlerNew, handlerOld);
                } while (handlerCurrent != handlerOld);
            }
            remove
            {
                PropertyChangingEventHandler handlerOld;
                PropertyChangingEventHandler handlerNew;
                PropertyChangingEventHandler handlerCurrent;

                // This is the same compare-and-swap remove loop, retried until no other thread has
                // changed propertyChanging in between.
                handlerCurrent = propertyChanging;
                do
                {
                    handlerOld = handlerCurrent;
                    handlerNew = (PropertyChangingEventHandler)Delegate.Remove(handlerOld, value);
                    handlerCurrent = System.Threading.Interlocked.CompareExchange(ref propertyChanging, handlerNew, handlerOld);
                } while (handlerCurrent != handlerOld);
            }
        }
        /// <summary> Scatena l'evento PropertyChanging  </summary>
        public void SetChanging(string prop)
        {
            // PropertyChanging is raised with prop, and with no subscribers nothing happens.
            if (propertyChanging != null)
                this.propertyChanging(this, new PropertyChangingEventArgs(prop));
        }

        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // The validation flag blocks attaching here as well. Otherwise the steps match
            // RegisterOnPropertyChanged.
            if      (LogicalCompiler.ValidatingApplication) return;
            else if (propertyChanging == null) 
                PropertyChanging += handler;
            else
            {
                // Removing first keeps at most one handler per method and target, so repeated registration
                // does not fire the same callback twice.
                UnregisterOnPropertyChanging(handler);
                PropertyChanging += handler;
            }
        }
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (propertyChanging == null) return;
            // The loop walks a copy of the list, so removals during it do not change what is
            // iterated. Only entries with both the same method and the same target as handler are
            // removed.
            Delegate[] invList = propertyChanging.GetInvocationList();
            for (int i = 0; i < invList.Length; i++)
            {
                Delegate d = invList[i];
                if (d.Method == handler.Method && d.Target == handler.Target)
                    PropertyChanging -= (PropertyChangingEventHandler)d;
            }
        }

        #endregion //Eventi
    }
}
