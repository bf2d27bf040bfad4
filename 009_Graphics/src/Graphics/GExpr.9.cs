/*
 * Keeps the error and validity state of an expression and its event subscriptions. A single flag,
 * m_bHasError, backs AcceptValue. The Error setter writes the message and that flag together, and
 * the IDataErrorInfo indexer reads them back. The indexer reports an error only while an
 * AcceptExpressionValue handler is attached. Just before serialization, an invalid expression is
 * checked again, either with Validate or from the stored message, depending on CanValidate.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using Kernel.Messages;
using System.Collections.Generic;
using Kernel.Properties;

namespace Graphics
{
    public partial class GExpr : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDataErrorInfo, IDisposable, IEventHandler
    {
        #region Events PART

        /// <summary>
        /// Both accessors add or remove the handler without a lock. Each pass builds a new delegate
        /// from the snapshot it read. CompareExchange stores it only if the field still holds that
        /// snapshot. If another thread changed the field in between, the loop retries with the
        /// newer value, so no concurrent subscription is lost.
        /// </summary>
        public event AcceptExpressionValueHandler AcceptExpressionValueEvent
        {
            add
            {
                AcceptExpressionValueHandler current = acceptExpressionHandler;
                AcceptExpressionValueHandler previous;
                do
                {
                    previous = current;
                    AcceptExpressionValueHandler combined = (AcceptExpressionValueHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref acceptExpressionHandler, combined, previous);
                }
                while (current != previous);
            }
            remove
            {
                AcceptExpressionValueHandler current = acceptExpressionHandler;
                AcceptExpressionValueHandler previous;
                do
                {
                    previous = current;
                    AcceptExpressionValueHandler reduced = (AcceptExpressionValueHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref acceptExpressionHandler, reduced, previous);
                }
                while (current != previous);
            }
        }
        #endregion
        #region IGraphicProperty

        /// <summary>
        /// Длина выражения. Для разных типов длина различная
        /// </summary>
        public int MaxLength
        {
            get
            {
                // The named selection and index properties are limited to 129 characters. Any
                // other name falls to the default of 16384, and that includes a null PropertyName,
                // because a switch on a null string goes to default.
                switch (PropertyName)
                {
                    case "Selected Text":
                        return 129;
                    case "Tooltip":
                        return 129;
                    case "Selected Value":
                        return 129;
                    case "Row Index":
                        return 129;
                    case "Selected Grid Index":
                        return 129;
                    case "Depth Index":
                        return 129;
                    case "Column Index":
                        return 129;
                    case "Selected Index":
                        return 129;
                    case "Selected Array Index":
                        return 129;
                    default:
                        return 16384;
                }

            }
        }

        /// <summary>
        /// Признак того, что сохранненное в текущем типе значение корректно
        /// </summary>
        public bool AcceptValue
        {
            // AcceptValue is always the inverse of m_bHasError. Setting it raises no change
            // notification.
            get { return !m_bHasError; }
            set
            {
                m_bHasError = !value;
            }
        }

        #endregion

        public bool AddressesITag
        {
            get { return addressesITag; }
            // The setter notifies only on a real change, so assigning the same value twice raises
            // nothing.
            set
            {
                if (addressesITag == value)
                    return;
                addressesITag = value;
                SetChanged("AddressesITag");
            }
        }

        #region IDataErrorInfo

        public string Error
        {
            set
            {
                // Null and empty are treated as the same "no error" state. For example, going from
                // null to "" returns early, with no notification and no change to AcceptValue.
                if (string.IsNullOrEmpty(errorMessage) && string.IsNullOrEmpty(value) ||
                    errorMessage == value)
                    return;
                errorMessage = value;
                // Validity follows from the message: any non-empty text marks the value as not
                // accepted, and clearing the message accepts it again.
                AcceptValue = string.IsNullOrEmpty(errorMessage);
                SetChanged("Error");
            }
            get { return errorMessage; }
        }

        public bool CanValidate
        {
            get { return m_bCanValidate; }
            // Unlike the other setters here, this one raises no notification.
            set
            {
                if (m_bCanValidate == value)
                    return;
                m_bCanValidate = value;
            }
        }

        #endregion
        public string this[string columnName]
        {
            get
            {
                string result = null;
                // Only the "Expression" column carries an error. Every other column returns ""
                // right away.
                if (columnName == "Expression")
                {
                    // Without any AcceptExpressionValue subscriber, no error is reported even when
                    // m_bHasError is set.
                    if (acceptExpressionHandler != null)
                    {
                        try
                        {
                            if (!AcceptValue)
                            {
                                result = errorMessage;
                            }
                        }
                        catch (Exception ex)
                        {
                            result = ex.Message;
                        }
                    }
                }
                else
                {
                    return "";
                }
                // A null result, meaning a valid value or a null message, is returned as "" so
                // bindings always receive a string.
                return result ?? "";
            }
        }

        #region PROPERTY CHANGING
        public bool IsPropertyChangingEventHandlerRegistered(PropertyChangingEventHandler prospectiveHandler)
        {
            if (propertyChangingHandler != null)
            {
                // Handlers are matched by method name alone, not by target object. A method with
                // the same name on another instance therefore counts as already registered.
                Delegate[] delArray = propertyChangingHandler.GetInvocationList();
                for (int i = 0; i < delArray.Length; i++)
                    if (((PropertyChangingEventHandler)delArray[i]).Method.Name == prospectiveHandler.Method.Name)
                        return true;
            }
            return false;
        }
        #endregion
        #region PROPERTY CHANGED
        public bool IsPropertyChangedEventHandlerRegistered(PropertyChangedEventHandler prospectiveHandler)
        {
            if (propertyChangedHandler != null)
            {
                Delegate[] delArray = propertyChangedHandler.GetInvocationList();
                for (int i = 0; i < delArray.Length; i++)
                    if (((PropertyChangedEventHandler)delArray[i]).Method.Name == prospectiveHandler.Method.Name)
                        return true;
            }
            return false;
        }
        #endregion
        #region ACCEPT EXPRESSION VALUE
        /// <summary>
        /// Определяет, зарегистрирован ли обработчик события AcceptExpressionValueEvent.
        /// </summary>
        /// <param name="prospectiveHandler">Ссылка на обработчик для поиска</param>
        /// <returns>true - обработчик зарегистрирован, false - наоборот</returns>
        public bool IsAcceptExpressionValueEventHandlerRegistered(AcceptExpressionValueHandler prospectiveHandler)
        {
            if (acceptExpressionHandler != null)
            {
                Delegate[] delArray = acceptExpressionHandler.GetInvocationList();
                for (int i = 0; i < delArray.Length; i++)
                    if (((AcceptExpressionValueHandler)delArray[i]).Method.Name == prospectiveHandler.Method.Name)
                        return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Runs before the object is serialized. If no error is flagged, it does nothing.
        /// </summary>
        [OnSerializing]
        void ValidateOnSerializing(StreamingContext a)
        {
            if (!m_bHasError)
                return;

            // When validation is disabled, the flag is only recomputed from the current message,
            // so a cleared message turns the value valid.
            if (!m_bCanValidate)
            {
                AcceptValue = string.IsNullOrEmpty(errorMessage);
                return;
            }

            List<MessageData> mesg = new List<MessageData>();
            // Otherwise the expression is validated again with empty context strings. The
            // collected messages are thrown away, and only the returned result is kept as
            // AcceptValue.
            AcceptValue = Validate(_expr, ref mesg, "", "", "", "");
            mesg.Clear();
            mesg = null;
        }

        /// <summary>
        /// By default this yields the raw expression text. It is virtual, so derived types can
        /// supply a different expression.
        /// </summary>
        protected virtual string GetExpressionForQuality()
        {
            return _expr;
        }
    }
}
