using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Globalization;
using System.Runtime.Serialization;

using ConfigSuite;

using Kernel;
using Kernel.Helpers;
using Kernel.Messages;

using Editors;

using WPFHelpers;
using WPFHelpers.Converters;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Soll für double-Properties verwendet werden.<br/>
    /// Dabei wird sichergestellt, dass der Benutzer gültige Werte eingibt.
    /// </summary>
    [DataContract(Namespace = "Graphics.Objects.Properties", Name = "GValidatedPropEditDouble")]
    public class GValidatedPropEditDouble : AbstractPropertyContainer, IDataErrorInfo, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        #region private Variables

        private bool m_bIsEnabled = true;
        private bool m_bAcceptValue = false;
        private string m_sErrorString;

        private double m_dMinValue;
        private double? m_nInitialValue = null;
        [DataMember(Name = "Value")]
        private double? m_nValue = null;
        [DataMember(Name = "HasError")]
        private bool m_bHasError = false;
        private bool m_bCanChanging = true;
        private bool m_bCanValidate = true;
        private event canChanging onCanChanging;
        private event AcceptValueDoubleHandler onAcceptValueDouble;
        private bool m_bIsCommonPropertyEqual = true;
        private bool m_bIsDisposed = false;

        #endregion //private Variables

        /// <summary>
        /// Double-Wert (default/null: wird nicht übernommen)
        /// </summary>
        [Editors.HideProperty]
        public virtual double? Value
        {
            get
            {
                return m_nValue;
            }
            set
            {
                // Digit counts feed the "e" formats below, so two values that are Equal as doubles
                // can still compare different in their formatted text and trigger a fresh
                // validation.
                int iDigits = ExponentialToDoubleConverter.getDecimalCount(value, CultureInfo.CurrentCulture);
                int iDigitsM_nValue = ExponentialToDoubleConverter.getDecimalCount(m_nValue, CultureInfo.CurrentCulture);

                // Validation runs when a non-null value replaces null, when both values are
                // non-null and differ numerically or in their exponential text, or when the last
                // value was not accepted. A null new value with the value already accepted skips
                // validation and reuses the previous AcceptValue.
                if ((value.HasValue && !m_nValue.HasValue) || (m_nValue.HasValue &&
                    value.HasValue &&
                    (!m_nValue.Equals(value) ||
                     (m_nValue.HasValue && value.HasValue &&
                      !m_nValue.Value.ToString("e" + iDigitsM_nValue, CultureInfo.InvariantCulture).Equals(value.Value.ToString("e" + iDigits, CultureInfo.InvariantCulture))
                     )
                    )
                    ) ||
                    !m_bAcceptValue)
                {
                    List<MessageData> lstErrors = new List<MessageData>();

                    // A null value becomes an empty string here. Validate then passes 0 to the
                    // handlers, because the failed TryParse leaves dNumber at 0.
                    m_bAcceptValue = Validate(value.ToString(), ref lstErrors);
                    // The result only decides whether SetChanging is raised. A false result does
                    // not stop the assignment below.
                    m_bCanChanging = OnCanChanging();
                }
                // The assignment and the warning both require a real change, so setting the same
                // value twice never logs and never raises change notifications.
                if (!m_nValue.Equals(value))
                {
                    if (m_bAcceptValue)
                    {
                        if (m_bCanChanging)
                        {
                            // During undo or redo no SetChanging is raised, so restoring a value
                            // does not record a new undo step; SetChanged is still raised.
                            if (!InUndoRedo)
                            {
                                SetChanging(nameof(Value));
                            }
                        }
                        m_nValue = value;
                        SetChanged(nameof(Value));
                    }
                    else
                    {
                        // A rejected value leaves m_nValue unchanged. At runtime the last handler
                        // error text is only logged as a warning.
                        if (RuntimeConfiguration.Program.IsRuntime)
                        {
                            RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, RuntimeSource.ObjectManager, m_sErrorString);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wenn gesetzt ist, wird der Value-Wert geprüft, ansonsten nicht.
        /// </summary>
        public bool CanValidate
        {
            get
            {
                return m_bCanValidate;
            }
            set
            {
                m_bCanValidate = value;
            }
        }

        /// <summary>
        /// Gibt an, ob das aktuelle Propertie im Editor (PropertyGrid) modifiziert werden kann.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return m_bIsEnabled;
            }
            set
            {
                m_bIsEnabled = value;
            }
        }

        /// <summary>
        /// Gibt an, ob der Wert akzeptiert wird oder nicht.
        /// </summary>
        public bool AcceptValue
        {
            get
            {
                return m_bAcceptValue;
            }
        }

        /// <summary>
        /// Gibt den Anfangswert an.
        /// </summary>
        [Browsable(false)]
        public double? InitialValue
        {
            get
            {
                return m_nInitialValue;
            }
            set
            {
                m_nInitialValue = value;
            }
        }

        /// <summary>
        /// Markiert den aktuellen Wert als akzeptiert.
        /// </summary>
        public void Refresh()
        {
            // This forces acceptance without validating. The next assignment then skips validation
            // unless the values differ.
            m_bAcceptValue = true;
        }

        /// <summary>
        /// Ruft <see cref="onCanChanging"/> ab.
        /// </summary>
        public bool OnCanChanging()
        {
            if (onCanChanging != null)
            {
                return onCanChanging();
            }
            return true;
        }
        /// <summary>
        /// Registriert einen Handler für <see cref="OnCanChanging"/>.
        /// Bereits registrierte Handler mit derselben Methode werden zuvor entfernt.
        /// </summary>
        /// <param name="handler">Der Handler, der auf die Funktion reagieren soll.</param>
        public void RegisterCanChanging(canChanging handler)
        {
            // Any handler with the same Method is removed first, so registering the same method
            // twice still invokes it once. The match compares only Method, so the same method
            // bound to another target is removed as well.
            if (onCanChanging != null)
            {
                Delegate[] delegates = onCanChanging.GetInvocationList();
                foreach (Delegate d in delegates)
                {
                    if (((canChanging)d).Method == handler.Method)
                    {
                        onCanChanging -= (canChanging)d;
                    }
                }
            }
            onCanChanging += handler;
        }
        /// <summary>
        /// Entfernt einen Handler der Funktion <see cref="OnCanChanging"/> wieder.
        /// </summary>
        /// <param name="handler">Der Handler der die Funktion verlassen soll.</param>
        public void UnregisterCanChanging(canChanging handler)
        {
            if (onCanChanging != null)
            {
                Delegate[] delegates = onCanChanging.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    Delegate d = delegates[i];
                    // This matches by Method only, so every delegate of that method is removed,
                    // whatever its target.
                    if (((canChanging)d).Method == handler.Method)
                    {
                        onCanChanging -= (canChanging)d;
                    }
                }
            }
        }

        /// <summary>
        /// Ruft <see cref="onAcceptValueDouble"/> ab.
        /// </summary>
        /// <param name="property"></param>
        /// <param name="minValue"></param>
        /// <param name="newValue"></param>
        /// <param name="m_sError"></param>
        /// <returns></returns>
        public bool OnAcceptValueDouble(GValidatedPropEditDouble property, ref double minValue, double? newValue, ref string m_sError)
        {
            if (onAcceptValueDouble != null)
            {
                // Only the last handler's return value is returned, but every handler can write
                // into minValue and the error text by ref.
                return onAcceptValueDouble(property, ref minValue, newValue, ref m_sError);
            }
            return true;
        }

        /// <summary>
        /// Funktion zur Registrierung von  <see cref="GValidatedPropEditDouble.OnAcceptValueDouble(GValidatedPropEditDouble, ref double, double?, ref string)"/>.
        /// Registriert einen Handler für <see cref="onAcceptValueDouble"/>.
        /// </summary>
        /// <param name="handler">Der Handler, der auf die Funktion reagieren soll.</param>
        public void RegisterOnAcceptValueDouble(AcceptValueDoubleHandler handler)
        {
            if (onAcceptValueDouble != null)
            {
                // Unregistering first keeps a method from being added twice to the invocation
                // list.
                UnregisterOnAcceptValueDouble(handler);
            }
            onAcceptValueDouble += handler;
        }

        /// <summary>
        /// Entfernt einen Handler der Funktion <see cref="GValidatedPropEditDouble.OnAcceptValueDouble(GValidatedPropEditDouble, ref double, double?, ref string)"/> wieder.
        /// </summary>
        /// <param name="handler">Der Handler der die Funktion verlassen soll.</param>
        public void UnregisterOnAcceptValueDouble(AcceptValueDoubleHandler handler)
        {
            if (onAcceptValueDouble != null)
            {
                var delegates = onAcceptValueDouble.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    if (delegates[i].Method == handler.Method)
                    {
                        onAcceptValueDouble -= handler;
                    }
                }
            }
        }

        /// <summary>
        /// Prüft, ob ein Handler für die Funktion <see cref="OnAcceptValueDouble(GValidatedPropEditDouble, ref double, double?, ref string)"/> registriert ist.
        /// </summary>
        /// <param name="handler">Der Handler.</param>
        /// <returns>Returns true, wenn der Handler für <see cref="OnAcceptValueDouble(GValidatedPropEditDouble, ref double, double?, ref string)"/> registriert ist.</returns>
        public bool IsOnAcceptValueDoubleHandlerRegistered(AcceptValueDoubleHandler handler)
        {
            bool isRegistered = false;

            if (onAcceptValueDouble != null)
            {
                Delegate[] delegates = onAcceptValueDouble.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    // This compares only the method name, so overloads or same-named methods of
                    // other types count as registered.
                    if (((AcceptValueDoubleHandler)delegates[i]).Method.Name == handler.Method.Name)
                    {
                        isRegistered = true;
                    }
                }
            }
            return isRegistered;
        }

        #region Serialization

        /// <summary>
        /// Gibt einen Fehler des aktuellen Objektes zurück.
        /// </summary>
        public string Error
        {
            get
            {
                return m_sErrorString;
            }
        }

        /// <summary>
        /// Gibt, je nach übergebenen Namen, den richten Fehler zurück.
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns>Fehlerstring.</returns>
        public string this[string columnName]
        {
            get
            {
                string sError = null;
                switch (columnName)
                {
                    case "Value":
                        // Without any accept handler, this property never reports an error, even
                        // if m_sErrorString is set.
                        if (onAcceptValueDouble != null)
                        {
                            try
                            {
                                if (m_bAcceptValue)
                                {
                                    sError = null;
                                }
                                else
                                {
                                    sError = m_sErrorString;
                                }
                            }
                            catch (Exception e)
                            {
                                sError = e.Message;
                            }
                        }
                        break;
                    default:
                        break;
                }
                // Binding expects an empty string rather than null to mean no error.
                return sError ?? "";
            }
        }

        /// <summary>
        /// Prüft einen fehlerhaften Wert vor dem Serialisieren erneut.
        /// </summary>
        /// <param name="context">Der aktuelle Context.</param>
        [OnSerializing]
        void onSerializing(StreamingContext context)
        {
            // Only values that failed before are checked again, so HasError and the error text are
            // current when written. The result itself is discarded.
            if (m_bHasError && m_nValue.HasValue)
            {
                List<MessageData> lstErrors = new List<MessageData>();

                Validate(m_nValue.ToString(), ref lstErrors);
                lstErrors.Clear();
                lstErrors = null;
            }
        }

        #endregion //serialization

        #region ICompareClone

        /// <summary>
        /// Vergleicht die Werte der aktuellen Instanzen miteinander
        /// </summary>
        /// <param name="obj">Die zu vergleichende Instanz</param>
        /// <returns>0 true, sonst false</returns>
        public int CompareTo(object obj)
        {
            double? nThis;
            double? nOther;
            GValidatedPropEditDouble graphProp;

            graphProp = obj as GValidatedPropEditDouble;

            if (graphProp == null)
                return 1;
            
            nThis = this.Value;
            nOther = graphProp.Value;

            // Two nulls are equal; null against a value is not. Unequal values always give 1, so
            // this result supports equality tests only, not ordering.
            if (nThis == nOther)
                return 0;
            else
                return 1;
            
        }

        /// <summary>
        /// Klont das aktuell aufgerufene Objekt.
        /// </summary>
        /// <returns>Klon.</returns>
        public object Clone()
        {
            // The concrete runtime type is created, so that type needs a public parameterless
            // constructor.
            object res = Activator.CreateInstance(this.GetType());
            ((GValidatedPropEditDouble)res).Value = this.Value;
            ((GValidatedPropEditDouble)res).IsEnabled = this.IsEnabled;
            return res;
        }

        /// <summary>
        /// Setzt den neuen Wert.
        /// </summary>
        /// <param name="newValue">Der neue Wert.</param>
        /// <param name="propertyName"></param>
        public void SetValue(object newValue, string propertyName)
        {
            GValidatedPropEditDouble newP = newValue as GValidatedPropEditDouble;

            if (newP != null)
            {
                // The flag is reset around the assignment, but neither the Value setter nor
                // Validate reads m_bCanValidate, so validation still runs.
                m_bCanValidate = false;
                this.Value = newP.Value;
                m_bCanValidate = true;
                // SetChanged is raised even when the setter rejected the value or it was
                // unchanged, so listeners refresh in either case.
                SetChanged(nameof(Value));
            }
        }

        #endregion //ICompareClone

        #region Multiselect

        /// <summary>
        /// Zeigt an, ob die aktuelle Instanz mit anderen übereinstimmt (Multiselect)
        /// </summary>
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get
            {
                return m_bIsCommonPropertyEqual;
            }
            set
            {
                // The notification is raised only on an actual change.
                if (m_bIsCommonPropertyEqual != value)
                {
                    m_bIsCommonPropertyEqual = value;
                    this.SetChanged("IsCommonPropertyEqual");
                }
            }
        }

        /// <summary>
        /// Kopiert alle registrierten Validation-Eventhandler vom Trägerobjekt in ein andere Objekt.
        /// </summary>
        /// <param name="oTargetObject"></param>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
            GValidatedPropEditDouble targetObject = oTargetObject as GValidatedPropEditDouble;
            if (targetObject == null)
                return;

            // ACHTUNG: Beim memberweisen Kopieren der Eigenschaft "onAcceptValueDouble" wird stets die 
            // selbe Referenz wie in der Originalinstanz verwendet. Nur ein Neusetzen der Events
            // gewährleistet, das die Eventdelegates in der Instanz die korrekten Zielobjekte haben

            if (this.onAcceptValueDouble != null)
            {
                var invocationList = this.onAcceptValueDouble.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    // Each delegate keeps its original target. RegisterOnAcceptValueDouble removes
                    // any existing handler with the same method first, so calling this twice adds
                    // no duplicates.
                    if (invocationList[i] is AcceptValueDoubleHandler)
                    {
                        targetObject.RegisterOnAcceptValueDouble((AcceptValueDoubleHandler)invocationList[i]);
                    }
                }
            }
        }

        #endregion //Multiselct

        #region Dispose

        /// <summary>
        /// Gibt die Ressourcen des Objektes frei.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // This guard makes repeated Dispose calls harmless and keeps base.Dispose to a single
            // call.
            if (this.m_bIsDisposed)
                return;

            if (disposing)
            {
                this.m_sErrorString = null;
                this.m_nValue = null;
            }

            base.Dispose(disposing);
            this.m_bIsDisposed = true;
        }

        #endregion //Dispose

        #region Validation

        /// <summary>
        /// Gibt den Zustand des aktuellen Objektes zurück.
        /// </summary>
        [Browsable(false)]
        public bool HasError
        {
            get
            {
                return m_bHasError;
            }
        }

        /// <summary>
        /// Überprüft den übergebenen Text, ob er ein gültiger Double-Wert ist 
        /// und schreibt entsprechende Daten in die übergebene Fehlerliste.
        /// </summary>
        /// <param name="text">Der zu überprüfende Text bzw. Wert.</param>
        /// <param name="propertyName">Propertyname gemäß Lokalisierungstringtabelle</param>
        /// <param name="objectName">Objektname gemäß Lokalisierungstringtabelle.</param>
        /// <param name="fileName">Für die Fehlermeldung.</param>
        /// <param name="filePath">Für die Fehlermeldung.</param>
        /// <param name="errors">Liste mit den vorhandenen Fehlern.</param>
        /// <returns>Returns "True", wenn kein Fehler vorliegt.</returns>
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            double dNumber = 0;

            try
            {
                // The error text is cleared first, so only handler output from this run counts. An
                // exception from a handler leaves whatever it had written so far.
                m_sErrorString = null;
                // Unparseable text is validated as 0, not rejected here. Parsing uses the current
                // culture.
                double.TryParse(text, out dNumber);
                // Handlers may change m_dMinValue through the ref parameter; that value persists
                // across calls.
                OnAcceptValueDouble(this, ref m_dMinValue, new double?(dNumber), ref m_sErrorString);
            }
            catch (System.Threading.ThreadAbortException) { throw; }
            catch (System.Exception)
            {
            }
            // Success is decided solely by whether any handler wrote error text, not by the
            // handlers' boolean result.
            if (string.IsNullOrEmpty(m_sErrorString))
            {
                m_bHasError = false;
            }
            else
            {
                // The error is added to the caller's list and formatted with the localized
                // template, using Error (the text just set), the object name and the property
                // name.
                errors.Add(new MessageData(string.Format(Internationalization.StringTable.GeneralValidation_Error, Error, objectName, propertyName), fileName));
                m_bHasError = true;
                SetChanged(nameof(Error));
                SetChanged(nameof(HasError));
            }

            return !m_bHasError;
        }

        #endregion //Validation

    }
}
