/*
 * Holds one string value for a graphic object and lets registered AcceptValueHandler delegates
 * decide whether a new value may replace it. The Text setter puts the candidate in NewValue, runs
 * the handlers and keeps their verdict in m_acceptValue. The IDataErrorInfo indexer turns that
 * verdict into an error for the "Text" column. Validate writes MessageData entries and sets the
 * serialized HasError flag. IsNew set to true skips validation, which Clone relies on to copy the
 * value. All handlers live in one multicast delegate, changed through compare-and-exchange loops,
 * and CloneValidationEvents copies them to another instance.
 */
using ConfigSuite.Internationalization;
using Editors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Kernel.Messages;
using System.Threading;

namespace Graphics.Objects.Properties
{
    [DataContract(Name="GValidatedPropEdit", Namespace="Graphics.Objects.Properties")]
    public class GValidatedPropEdit : AbstractPropertyContainer, IDataErrorInfo, ICloneable , IComparable, IGraphicProperty, Kernel.Helpers.ICommonProperty
    {
        /// <summary>
        /// Candidate value seen by the handlers during a Text set, since m_text still holds the old
        /// value while they run; handlers must read this field, not Text.
        /// </summary>
        public string NewValue;

        /// <summary>
        /// Set by the first assignment to Text, then refreshed by the indexer each time the "Text"
        /// column reports no error.
        /// </summary>
        string m_lastValue;
        bool m_isNew;
        /// <summary>
        /// Verdict of the last validation in the Text setter; it starts false, so with handlers
        /// registered the indexer reports an error until a set passes or Refresh is called.
        /// </summary>
        bool m_acceptValue;
        [DataMember(Name="Text")]
        string m_text;
        bool m_isDisposed;

        /// <summary>
        /// Verifica se a propriedade é Nova.
        /// Novas propriedades não são avaliadas durante a validação dos dados.
        /// </summary>
        public bool IsNew
        {
            get
            {
                return m_isNew;
            }
            set
            {
                // Raises the notification only on a real change, so writing the same value twice
                // stays silent.
                if (m_isNew == value) return;
                m_isNew = value;
                SetChanged("IsNew");
            }
        }

        /// <summary>
        /// Valor da Propriedade.
        /// </summary>
        [HidePropertyAttribute()]
        public virtual string Text
        {
            get
            {
                return m_text;
            }
            set
            {
                // New properties take any value without consulting the handlers.
                if (!IsNew)
                {
                    try
                    {
                        //NOTA: Sempre que é feito um 'set' força a repor a variável interna a 'true'.
                        NewValue = value; m_acceptValue = true;
                        // A rejected value leaves m_text untouched and returns before any change
                        // notification.
                        if (!OnAcceptValue(this))
                        {
                            m_acceptValue = false;
                            return;
                        }
                    }
                    catch (InvalidGraphicObjectNameException)//Ignora esta exceção para todos os campos do objecto
                    {
                        // Rejection by exception is handled like a false return, so m_acceptValue
                        // tells the indexer the value failed.
                        m_acceptValue = false;
                        return;
                    }
                }

                // When m_text is null (first assignment) neither this check nor the equality check
                // below applies, and the value is stored directly.
                if (m_text != null && m_text != value)
                    SetChanged("Text");

                // Re-assigning the current value, e.g. "A" over "A", still runs validation above
                // but stops here with no notification.
                if (m_text != null && m_text.Equals(value))
                    return;

                if (m_lastValue == null)
                    m_lastValue = value;

                // SetChanging is skipped during undo/redo, while SetChanged below still runs.
                if (!InUndoRedo)
                    SetChanging("Text");

                m_text = value;
                SetChanged("Text");
            }
        }

        public void Refresh()
        {
            // Clears a rejection so the indexer reports no error for "Text" until the next set
            // fails.
            m_acceptValue = true;
        }

        public bool AcceptValue
        {
            get
            {
                return m_acceptValue;
            }
        }

        #region implementa AcceptValue
        public delegate bool AcceptValueHandler(GValidatedPropEdit property);
        private AcceptValueHandler m_onAcceptValue;
        [System.Runtime.CompilerServices.SpecialNameAttribute]
        private void add_m_onAcceptValue(AcceptValueHandler value)
        {
            AcceptValueHandler oldValue;
            AcceptValueHandler newValue;


            // Retries until no other thread replaced m_onAcceptValue between the read and the
            // exchange, so concurrent adds are not lost.
            do
            {
                oldValue = m_onAcceptValue;
                newValue = oldValue;
                newValue += value;
            }
            while (System.Threading.Interlocked.CompareExchange(ref m_onAcceptValue, newValue, oldValue) != oldValue) ;
        }
        [System.Runtime.CompilerServices.SpecialNameAttribute]
        private void remove_m_onAcceptValue(AcceptValueHandler value)
        {
            AcceptValueHandler oldValue;
            AcceptValueHandler newValue;


            // Same retry loop as the add accessor, used for removal.
            do
            {
                oldValue = m_onAcceptValue;
                newValue = oldValue;
                newValue -= value;
            }
            while (System.Threading.Interlocked.CompareExchange(ref m_onAcceptValue, newValue, oldValue) != oldValue) ;
        }

        /// <summary>
        /// Executa o evento AcceptValue desta propriedade.
        /// O evento verifica se o valor desta propriedade é válido.
        /// </summary>
        public bool OnAcceptValue(GValidatedPropEdit property)
        {
            // The multicast call returns the result of the last handler in the invocation list.
            if (m_onAcceptValue != null)
                return m_onAcceptValue(property);

            return true;
        }

        /// <summary>
        /// Permite registar um AcceptValueHandler que verifica se o valor desta propriedade é válido.
        /// A validação será efectuada quando o valor for alterado.
        /// </summary>
        public void RegisterOnAcceptValue(AcceptValueHandler handler)
        {
            // Removes any handler with the same method first, so registering the same method twice
            // leaves it in the list once.
            if (m_onAcceptValue != null)
                UnregisterOnAcceptValue(handler);
            add_m_onAcceptValue(handler);
        }

        /// <summary>
        /// Permite retirar um AcceptValueHandler que verifica se o valor desta propriedade é válido.
        /// A validação irá deixar de ser efectuada quando o valor for alterado.
        /// </summary>
        public void UnregisterOnAcceptValue(AcceptValueHandler handler)
        {
            if (m_onAcceptValue == null)
                return;

            Delegate[] delegates = m_onAcceptValue.GetInvocationList();
            for (int i = 0; i < delegates.Length; ++i)
            {
                Delegate del = delegates[i];
                // Matches by method only, so a handler with the same method but a different target
                // object is also removed.
                if (del.Method == handler.Method)
                {
                    remove_m_onAcceptValue((AcceptValueHandler)del);
                }
            }
        }

        public bool IsOnAcceptValueRegistered(AcceptValueHandler handler)
        {
            if (m_onAcceptValue == null)
                return false;

            Delegate[] delegates = m_onAcceptValue.GetInvocationList();
            for (int i = 0; i < delegates.Length; ++i)
            {
                Delegate del = delegates[i];
                // Compares method names only, so different methods sharing a name count as
                // registered.
                if (((AcceptValueHandler)del).Method.Name == handler.Method.Name)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        [BrowsableAttribute(false)]
        public string LastValue
        {
            get
            {
                return m_lastValue;
            }
        }
        
        [BrowsableAttribute(false)]
        public string Error
        {
            get
            {
                return null;
            }
        }

        public string this[string columnName]
        {
            get
            {
                string result = null;
                switch (columnName)
                {
                    case "Text":
                        {
                            // With no validators registered, every value is accepted and Text
                            // reports no error.
                            if (m_onAcceptValue != null)
                            {
                                try
                                {
                                    // Reports the verdict stored by the last Text set rather than
                                    // validating again.
                                    if (!m_acceptValue)
                                        result = StringTable.InvalidGraphicObjectNameException_Text;
                                }
                                catch (InvalidGraphicObjectNameException ex)
                                {
                                    result = ex.Message;
                                }

                            }
                            else if (!OnAcceptValue(this))
                                result = StringTable.InvalidGraphicObjectNameException_Text;

                            if (result == null)
                            {
                                // Only a value that shows no error becomes the new LastValue.
                                m_lastValue = Text;
                            }
                        }
                        break;
                }

                return result;
            }
        }

        [OnSerializing]
        void OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            // Before a property that had an error is written, validation runs again so the
            // serialized HasError matches the current handlers; the message list is discarded.
            if (m_hasError)
            {
                List<MessageData> errors = new List<MessageData>();
                Validate(m_text, ref errors);
                errors.Clear();
                errors = null;
            }
        }

        #region ICloneable Members

        public int CompareTo(object obj)
        {
            
            GValidatedPropEdit g = obj as GValidatedPropEdit;
            if (g == null) return 1;

            // Returns 0 for equal Text and 1 otherwise, never a negative value, so this only tells
            // equal from not equal.
            if (string.Equals(g.Text, Text)) return 0;
            
            return 1;
        }

        public object Clone()
        {
            // Creates the runtime type through its parameterless constructor; IsNew is set to true
            // around the Text copy so the clone's handlers, if any, do not reject it.
            object cloned = Activator.CreateInstance(GetType());
            ((GValidatedPropEdit)cloned).IsNew = true;
            ((GValidatedPropEdit)cloned).Text = Text;
            ((GValidatedPropEdit)cloned).IsNew = false;
            return cloned;
        }

        #endregion

        public void SetValue(object newValue, string propertyName)
        {
            GValidatedPropEdit o = (newValue as GValidatedPropEdit);
            if (o == null) return;
            // Goes through the Text setter, so a rejected value leaves this property unchanged;
            // propertyName is not used.
            Text = o.Text;
            // Notifies listeners even when the setter rejected the value or found it equal.
            SetChanged("Text");
        }

        bool m_isCommonPropertyEqual = true;
        [BrowsableAttribute(false)]
        public bool IsCommonPropertyEqual
        {
            get
            {
                return m_isCommonPropertyEqual;
            }
            set
            {
                if (m_isCommonPropertyEqual == value)
                    return;
                m_isCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        public virtual void CloneValidationEvents(object oTargetObject)
        {
            GValidatedPropEdit oNewProp = oTargetObject as GValidatedPropEdit;
            // Nothing is copied when the target is not a GValidatedPropEdit or no handlers are
            // registered.
            if (oNewProp == null || m_onAcceptValue == null)
                return;

            Delegate[] delegates = m_onAcceptValue.GetInvocationList();
            for (int i = 0; i < delegates.Length; ++i)
            {
                Delegate del = delegates[i];
                if (del is AcceptValueHandler)
                {
                    // RegisterOnAcceptValue drops duplicates by method on the target, so calling
                    // this twice does not double the handlers.
                    oNewProp.RegisterOnAcceptValue((AcceptValueHandler)del);
                }
            }
            return;
        }

        [DataMember(Name="HasError")]
        bool m_hasError;
        [BrowsableAttribute(false)]
        public bool HasError
        {
            get
            {
                return m_hasError;
            }
        }

        public virtual bool Validate(string text, ref List<MessageData> errors,
            string propertyName = "",
            string objectName = "",
            string fileName = "",
            string filePath = "") 
        {
            string strError = "";
            try
            {
                // Validates the current state through the handlers, which read NewValue and Text.
                if (!OnAcceptValue(this))
                    strError = StringTable.InvalidGraphicObjectNameException_Text;
            }
            catch(ThreadAbortException) // Quando acontecem estas excepções, obrigar de forma forte as threads a terminarem
            {
                throw;
            }
            catch (InvalidGraphicObjectNameException ex)
            {
                strError = ex.Message;
            }

            
            
            // Only a failure adds a message, built with the error, objectName and propertyName and
            // linked to fileName; HasError follows the outcome.
            if (!String.IsNullOrEmpty(strError))
            {                
                errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, strError, objectName, propertyName), fileName));
                m_hasError = true;
            }
            else
            {
                m_hasError = false;
                return true;
            }

            return false;
        }

        protected override void Dispose(bool disposing)
        {
            // A second Dispose call does nothing.
            if (m_isDisposed)
                return;

            if (disposing)
            {
                m_text = null;
                m_lastValue = null;
                this.NewValue = null;
            }

            base.Dispose(disposing);
            m_isDisposed = true;
        }

        public GValidatedPropEdit()
        {
            // Starts as an empty string so a handler that reads NewValue before any set gets ""
            // instead of null.
            this.NewValue = "";
            m_isCommonPropertyEqual = true;
        }
    }
}
