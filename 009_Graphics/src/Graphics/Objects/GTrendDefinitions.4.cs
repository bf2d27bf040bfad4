using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;

using Kernel.Logic;
using Kernel.Helpers;

namespace Graphics.Objects
{
    /// <summary>
    /// Classe para representação das definições de gráfico de tendências
    /// </summary>
    public partial class GTrendDefinitions : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, Graphics.Objects.Properties.IGraphicProperty, ICommonProperty, ITooltip
    {
        #region Interface implementations
        /// <summary>
        /// Implementa a interface <see cref="INotifyPropertyChanged"/>
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = changedHandler, previous, combined;
                do
                {
                    previous = handler;
                    combined = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
                    // CompareExchange stores the combined list only if no other thread changed the
                    // field since it was read. If another thread did, the loop retries with the
                    // newer list, so no concurrent subscription is lost.
                    handler = System.Threading.Interlocked.CompareExchange(ref changedHandler, combined, previous);
                } while (handler != previous);
            }
            remove
            {
                PropertyChangedEventHandler handler = changedHandler, previous, combined;
                do
                {
                    previous = handler;
                    // Removing a delegate that is not in the list leaves the list as it was, and
                    // the loop still ends.
                    combined = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref changedHandler, combined, previous);
                } while (handler != previous);
            }
        }
        /// <summary>
        /// Função que altera a o indicador de modificação do objeto
        /// </summary>
        /// <param name="prop">Propriedade a ser alterada</param>
        public void SetChanged(string prop) { if (changedHandler != null) changedHandler(this, new PropertyChangedEventArgs(prop)); }

        /// <summary>
        /// Função para registrar o evento de modificação do objeto
        /// </summary>
        /// <param name="handler">Método a ser chamado após a modificação</param>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // While the application is being validated, the handler is added without removing
            // earlier ones, so the same method can be subscribed more than once.
            if (LogicalCompiler.ValidatingApplication)
                PropertyChanged += handler;
            else if (changedHandler == null)
                PropertyChanged += handler;
            else
            {
                // Outside validation, any handler with the same method is removed first, so that
                // method ends up subscribed only once.
                UnregisterOnPropertyChanged(handler);
                PropertyChanged += handler;
            }
        }
        /// <summary>
        /// Função para remover o evento de modificação do objeto
        /// </summary>
        /// <param name="handler">Método a ser chamado após a modificação</param>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (changedHandler != null)
            {
                // GetInvocationList returns a copy, so unsubscribing inside the loop does not
                // disturb the array being walked.
                Delegate[] hs = changedHandler.GetInvocationList();
                for (int i = 0; i < hs.Length; i++)
                {
                    Delegate h = hs[i];
                    // Handlers match on method alone, not on target. Every subscriber using the
                    // same method is removed, whichever instance it belongs to.
                    if (h.Method == handler.Method)
                        PropertyChanged -= (PropertyChangedEventHandler)h;
                }
            }
        }

        /// <summary>
        /// Implementa a interface <see cref="INotifyPropertyChanging"/>
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler handler = propertyChanging, previous, combined;
                do
                {
                    previous = handler;
                    combined = (PropertyChangingEventHandler)Delegate.Combine(previous, value);
                    // Uses the same lock-free retry as PropertyChanged, on its own field.
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanging, combined, previous);
                } while (handler != previous);
            }
            remove
            {
                PropertyChangingEventHandler handler = propertyChanging, previous, combined;
                do
                {
                    previous = handler;
                    combined = (PropertyChangingEventHandler)Delegate.Remove(previous, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanging, combined, previous);
                } while (handler != previous);
            }
        }
        /// <summary>
        /// Função que altera a o indicador de modificação do objeto
        /// </summary>
        /// <param name="prop">Propriedade a ser alterada</param>
        public void SetChanging(string prop) { if (propertyChanging != null) propertyChanging(this, new PropertyChangingEventArgs(prop)); }

        /// <summary>
        /// Função para registrar o evento de modificação do objeto, antes de ser realizada a modificação.
        /// </summary>
        /// <param name="handler">Método a ser chamado após a modificação</param>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // Same rule as RegisterOnPropertyChanged: duplicates are allowed only during
            // validation.
            if (LogicalCompiler.ValidatingApplication)
                PropertyChanging += handler;
            else if (propertyChanging == null)
                PropertyChanging += handler;
            else
            {
                UnregisterOnPropertyChanging(handler);
                PropertyChanging += handler;
            }
        }
        /// <summary>
        /// Função para remover o evento de modificação do objeto
        /// </summary>
        /// <param name="handler">Método a ser chamado após a modificação</param>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (propertyChanging != null)
            {
                Delegate[] hs = propertyChanging.GetInvocationList();
                for (int i = 0; i < hs.Length; i++)
                {
                    Delegate h = hs[i];
                    // Matching on method alone also removes subscribers of other instances.
                    if (h.Method == handler.Method)
                        PropertyChanging -= (PropertyChangingEventHandler)h;
                }
            }
        }

        /// <summary>
        /// Evento para acionar a obtenção do nome da Tag dentro da aba leave.
        /// </summary>
        public event ScreenTags getScreenTag
        {
            add
            {
                ScreenTags handler = screenTagHandler, previous, combined;
                do
                {
                    previous = handler;
                    combined = (ScreenTags)Delegate.Combine(previous, value);
                    // Uses the same lock-free retry as PropertyChanged, on the screen tag handler
                    // field.
                    handler = System.Threading.Interlocked.CompareExchange(ref screenTagHandler, combined, previous);
                } while (handler != previous);
            }
            remove
            {
                ScreenTags handler = screenTagHandler, previous, combined;
                do
                {
                    previous = handler;
                    combined = (ScreenTags)Delegate.Remove(previous, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref screenTagHandler, combined, previous);
                } while (handler != previous);
            }
        }

        /// <summary>
        /// Função para registrar o evento de click para pegar a tag da aba leave.
        /// </summary>
        /// <param name="handler">Método a ser chamado após a modificação</param>
        public void RegisterOnGetScreenTag(ScreenTags handler)
        {
            // Unlike the property events, this always removes handlers with the same method before
            // adding, with no validation case.
            if (screenTagHandler == null)
                getScreenTag += handler;
            else
            {
                UnregisterOnGetScreenTag(handler);
                getScreenTag += handler;
            }
        }
        /// <summary>
        /// Função para remover o evento de click para pegar a tag da aba leave.
        /// </summary>
        /// <param name="handler">Método a ser chamado após a modificação</param>
        public void UnregisterOnGetScreenTag(ScreenTags handler)
        {
            if (screenTagHandler != null)
            {
                Delegate[] hs = screenTagHandler.GetInvocationList();
                for (int i = 0; i < hs.Length; i++)
                {
                    Delegate h = hs[i];
                    // Matching on method alone also removes subscribers of other instances.
                    if (h.Method == handler.Method)
                        getScreenTag -= (ScreenTags)h;
                }
            }
        }

        #endregion

        /// <summary>
        /// Método que passa como padrão os valores incialmente especificados nas propriedades.
        /// </summary>
        public void SetDefaultValues()
        {
            // Each area gets its own grid row: toolbar 0, trend 1, timestamp 2, pen area 3.
            TrendGridIndex = 1;
            ToolbarGridIndex = 0;
            PenAreaGridIndex = 3;
            TimestampAreaGridIndex = 2;
            StartPaused = false;
            StartCursor = true;
            ShowPenArea = true;
            ShowToolbar = true;
            ShowTimestampArea = true;
            ShowMultipleScales = true;
            // The hours, minutes and seconds constructor gives 30 seconds.
            InitialDuration = new TimeSpan(0, 0, 30);
            // An empty date tag leaves the start and end dates without a tag.
            TagInitialDate = "";
            TagEndDate = "";
            LimitAdditionalPens = false;
        }
    }
}
