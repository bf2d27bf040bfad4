using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Internationalization;
using ConfigSuite.RuntimeConfiguration;
using WPFHelpers.Converters;
using Editors;
using Kernel.Messages;
using Kernel.Helpers;

namespace Graphics.Objects.Properties
{
  [DataContract(
    Name = "GValidatedPropEditDouble",
    Namespace = "Graphics.Objects.Properties")]
  public class GValidatedPropEditDouble : AbstractPropertyContainer,
                                          IDataErrorInfo, ICloneable, IComparable, IGraphicProperty, ICommonProperty
  {
    #region Properties

    /// <summary>
    /// Valore visualizzato nella casella di testo. 
    /// </summary>
    [HidePropertyAttribute]
    public virtual double? Value
    {
      get { return m_oValue; }
      set
      {
        int iDecimalCount = ExponentialToDoubleConverter.getDecimalCount(value, CultureInfo.CurrentCulture);
        int iInitialDecimalCount = ExponentialToDoubleConverter.getDecimalCount(m_oValue, CultureInfo.CurrentCulture);
        // Validation runs when a non-null value replaces null, when both the old and new values
        // are non-null and differ, or when the last value was rejected. A change to null skips it
        // and keeps the last verdict. Values are also compared in exponent form, each with its
        // own decimal count: 1.5 with a count of 2 is "1.50e+000".
        if ((!m_oValue.HasValue && value.HasValue) || m_oValue.HasValue && value.HasValue &&
          ((!m_oValue.Equals(value)) || (m_oValue.HasValue && value.HasValue && (!m_oValue.Value.ToString("e" + iInitialDecimalCount, CultureInfo.InvariantCulture).Equals(value.Value.ToString("e" + iDecimalCount, CultureInfo.InvariantCulture))))) ||
          (!m_bAcceptValue))
        {
          List<MessageData> errors = new List<MessageData>();
          m_bAcceptValue = Validate(value.ToString(), ref errors);

          // If no validation ran, this flag keeps the result from the last validation.
          m_bOnCanChanging = OnCanChanging();
        }

        if (!m_oValue.Equals(value))
        {
          // A rejected value is never stored. At runtime it is only logged, with the error text
          // from the last validation.
          if (m_bAcceptValue)
          {
            // Undo recording is skipped during undo/redo, but SetChanged is still raised below.
            if (m_bOnCanChanging && !InUndoRedo)
              SetChanging("Value");

            m_oValue = value;

            SetChanged("Value");
          }
          else
          {
            if (Program.IsRuntime)
            {
              RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.Project, m_sError);
            }
          }
        }
      }
    }

    /// <summary>
    /// Restituisce o imposta un valore che riflette se la condizione di abilitazione 
    /// alla validazione è soddisfatta
    /// </summary>
    public bool CanValidate
    {
      get { return m_bValidationEnabled; }
      set
      {
        m_bValidationEnabled = value;
      }
    }

    /// <summary>
    /// Restituisce o imposta un valore che riflette 
    /// l'abilitazione del controllo dell'oggetto grafico.
    /// Rappresenta l'equivalente del campo "Enabled" dei controlli Windows Forms utilizzato 
    /// nel designer del plugin.  
    /// </summary>
    /// <value><c>true</c> Abilitato, altrimenti <c>false</c>.</value>
    public bool IsEnabled
    {
      get { return m_bEnabled; }
      set { m_bEnabled = value; }
    }


    /// <summary>
    /// Restituisce o imposta un valore booleano che indica se la stringa immessa e' valida per il tipo di dato richiesto.
    /// La proprietà fa da complemento a "Error"
    /// </summary>
    public bool AcceptValue
    {
      get { return m_bAcceptValue; }
    }

    /// <summary>
    /// Valore iniziale dell'oggetto
    /// </summary>
    [Browsable(false)]
    public double? InitialValue
    {
      get { return m_oInitialValue; }
      set { m_oInitialValue = value; }
    }

    #endregion Properties

    #region Methods

    #region Public

    /// <summary>
    /// Metodo che permette di aggiornare la visualizzazione
    /// </summary>
    public void Refresh()
    {
      // This clears a rejected state. The next assignment then validates only if the value
      // actually differs.
      m_bAcceptValue = true;
    }

    #region CanChanging

    public bool OnCanChanging()
    {
      // With several handlers, only the last one's return value is used.
      if (OnCanChangingEvent != null)
        return OnCanChangingEvent();
      return true;
    }

    /// <summary>
    /// Registra un gestore evento 
    /// </summary>
    /// <param name="handler">
    /// Gestore evento da aggiungere
    /// </param>
    public void RegisterCanChanging(canChanging handler)
    {
      if (OnCanChangingEvent == null)
      {
        OnCanChangingEvent += handler;
        return;
      }

      // Any handler with the same method, whatever its target, is removed first. This keeps one
      // entry per method.
      var invocaton = OnCanChangingEvent.GetInvocationList();

      for (var i = 0; i < invocaton.Length; i++)
      {
        var del = invocaton[i];
        if (del.Method != handler.Method) continue;
        OnCanChangingEvent -= (canChanging)del;
      }

      OnCanChangingEvent += handler;
    }

    /// <summary>
    /// Rimuove un gestore evento
    /// </summary>
    /// <param name="handler">
    /// Gestore evento da rimuovere
    /// </param>
    public void UnregisterCanChanging(canChanging handler)
    {
      if (OnCanChangingEvent == null) return;

      var invocaton = OnCanChangingEvent.GetInvocationList();

      for (var i = 0; i < invocaton.Length; i++)
      {
        var del = invocaton[i];
        if (del.Method != handler.Method) continue;
        OnCanChangingEvent -= (canChanging)del;
      }
    }

    #endregion

    #region AcceptValueDouble

    /// <summary>
    /// Metodo di configurazione del controllo che consente di modificare il range dei valori
    /// consentiti dalla casella di testo 
    /// </summary>   
    /// <param name="property">Casella proprietà coinvolta nell'operazione</param>
    /// <param name="minValue">Valore minimo consentito</param>
    /// <param name="newValue">Valore impostato</param>
    /// <param name="m_sError">Eventuale eccezione segnalatra durante il processo di aggiornamento del richiamo</param>
    public bool OnAcceptValueDouble(GValidatedPropEditDouble property, ref double minValue, double? newValue, ref string m_sError)
    {
      if (m_onAcceptValueDouble != null)
        return m_onAcceptValueDouble(property, ref minValue, newValue, ref m_sError);

      return true;
    }

    public void RegisterOnAcceptValueDouble(AcceptValueDoubleHandler handler)
    {
      if (m_onAcceptValueDouble == null)
      {
        m_onAcceptValueDouble += handler;
        return;
      }

      UnregisterOnAcceptValueDouble(handler);

      m_onAcceptValueDouble += handler;
    }

    public void UnregisterOnAcceptValueDouble(AcceptValueDoubleHandler handler)
    {
      if (this.m_onAcceptValueDouble == null)
        return;

      Delegate[] invocaton = this.m_onAcceptValueDouble.GetInvocationList();

      for (int i = 0; i < invocaton.Length; i++)
      {
        Delegate del = invocaton[i];
        if (del.Method == handler.Method)
        {
          this.m_onAcceptValueDouble -= handler;
        }
      }
    }

    public bool IsOnAcceptValueDoubleHandlerRegistered(AcceptValueDoubleHandler handler)
    {
      var result = false;

      if (m_onAcceptValueDouble != null)
      {
        var invocaton = m_onAcceptValueDouble.GetInvocationList();

        for (var i = 0; i < invocaton.Length; i++)
        {
          // This matches by method name only, so a handler with the same name on another target or
          // type also counts as registered.
          if (((AcceptValueDoubleHandler)invocaton[i]).Method.Name == handler.Method.Name)
          {
            result = true;
            break;
          }
        }
      }

      return result;
    }

    #endregion
    #region IDataErrorInfo Members

    public string Error
    {
      get { return m_sError; }
    }

    public string this[string columnName]
    {
      get
      {
        string result = null;

        if (columnName == "Value")
        {
          // An error is reported only for "Value", only while a handler is registered and the last
          // value was rejected. Otherwise the result is an empty string, never null.
          if (m_onAcceptValueDouble != null)
          {
            try
            {
              if (!m_bAcceptValue)
              {
                result = m_sError;
              }
            }
            catch (Exception exc)
            {
              result = exc.Message;
            }
          }
        }

        if (result == null) return string.Empty;

        return result;
      }
    }

    #endregion

    #region IComparable Members

    /// <summary>
    /// Confronto tra due oggetti
    /// </summary>
    /// <param name="obj">oggetto con cui va effettuato il confronto</param>
    /// <returns>
    /// 0 se i contenuti degli oggetti sono uguali
    /// +1 se i contenuti degli oggetti sono differenti o se l'oggetto di confronto è NULL
    /// </returns>
    public int CompareTo(object obj)
    {
      GValidatedPropEditDouble objValue = obj as GValidatedPropEditDouble;

      if (objValue == null)
        return 1;

      double? newValue = objValue.Value;
      double? currentValue = Value;

      if (newValue == currentValue)
        return 0;

      // This returns only 0 or 1, so it tests equality, not ordering. Two null values compare
      // equal.
      return 1;
    }

    #endregion

    #region ICloneable Members

    /// <summary>
    /// Crea un nuovo oggetto che è una copia dell'istanza corrente.
    /// </summary>
    /// <returns>Un nuovo oggetto che è una copia di questa istanza implementato come metodo virtuale per consentire la clonazione 
    /// da parte delle classi ereditate</returns>
    public object Clone()
    {
      // The runtime type needs a parameterless constructor. The copy starts with no handlers and
      // with m_bAcceptValue false, so setting Value validates it against nothing and accepts it.
      GValidatedPropEditDouble obj = Activator.CreateInstance(GetType()) as GValidatedPropEditDouble;
      obj.Value = this.Value;
      // Only Value and IsEnabled are copied. Validation handlers are copied by
      // CloneValidationEvents.
      obj.IsEnabled = this.IsEnabled;
      return obj;
    }

    #endregion

    /// <summary>
    /// Implementazione per i controlli di tipo GPropertyControl
    /// </summary>
    /// <param name="newValue">Contenitore del tipo di dato da memorizzare</param>
    /// <param name="propertyName">Nome del sottoelemento coinvolgo nel processo di cambiamento della proprietà</param>
    public void SetValue(object newValue, string propertyName)
    {
      GValidatedPropEditDouble objValue = newValue as GValidatedPropEditDouble;
      if (objValue != null)
      {
        m_bValidationEnabled = false;
        Value = objValue.Value;
        m_bValidationEnabled = true;
        // This is raised even when the setter already raised it or the value did not change.
        SetChanged("Value");
      }
    }

    /// <summary>
    /// Memorizza un valore booleano che rileva lo stato di uguaglianza tra i valori di visualizzazione di oggetti comuni
    /// </summary>
    [Browsable(false)]
    public bool IsCommonPropertyEqual
    {
      get { return m_bIsCommonPropertyEqual; }
      set
      {
        if (m_bIsCommonPropertyEqual != value)
        {
          m_bIsCommonPropertyEqual = value;
          SetChanged("IsCommonPropertyEqual");
        }
      }
    }

    /// <summary>
    /// Metodo che clona gli eventi di validazioni contenute
    /// </summary>
    /// <param name="oTargetObject"></param>
    public virtual void CloneValidationEvents(Object oTargetObject)
    {
      GValidatedPropEditDouble oOtherObject = oTargetObject as GValidatedPropEditDouble;
      if (oOtherObject != null)
      {
        if (m_onAcceptValueDouble != null)
        {
          Delegate[] invocaton = m_onAcceptValueDouble.GetInvocationList();

          for (int i = 0; i < invocaton.Length; i++)
          {
            Delegate del = invocaton[i];
            if (del is AcceptValueDoubleHandler)
            {
              // Registering through this method replaces an existing handler with the same method
              // on the target, so repeated cloning does not duplicate it.
              oOtherObject.RegisterOnAcceptValueDouble((AcceptValueDoubleHandler)del);
            }
          }
        }
      }
    }

    [OnSerializing]
    void OnSerializingMethod(StreamingContext context)
    {
      // A saved error is checked again against the current handlers, so the stored HasError
      // reflects them. m_Values is passed as the minimum reference.
      if (m_bError && m_oValue.HasValue)
      {
        List<MessageData> oErrors = new List<MessageData>();
        Validate(m_oValue.ToString(), ref oErrors);
        oErrors.Clear();
      }
    }

    #endregion Public

    #endregion Methods

    #region Fields

    #region Protected

    #region DataMembers

    /// <summary>
    /// The DataMember names form the saved contract. Renaming them breaks loading existing data.
    /// Both fields hide base members of the same name.
    /// </summary>
    [DataMember(Name = "Value")]
    private new double? m_oValue;

    [DataMember(Name = "HasError")]
    private new bool m_bError;

    #endregion DataMembers

    #endregion Protected

    #region Private

    bool m_bEnabled = true, m_bOnCanChanging = true;

    bool m_bAcceptValue;

    bool m_bIsCommonPropertyEqual;

    double? m_oInitialValue;

    private event canChanging OnCanChangingEvent;

    #endregion Private

    #region 

    /// <summary>
    /// Evento generato da una istanza di questa classe
    /// prima che effettui l'onSet.
    /// Un gestore può impedire il cambiamento del valore 
    /// ritornando false
    /// </summary>
    private event AcceptValueDoubleHandler m_onAcceptValueDouble;

    #endregion

    #region Private

    string m_sError;

    double m_Values;

    #endregion

    #endregion Fields

    #region IDataErrorInfo Members

    bool m_bValidationEnabled = true;

    /// <summary>
    /// Indica se l'oggetto grafico presenta un errore di validazione.
    /// </summary>
    [Browsable(false)]
    public new bool HasError
    {
      get { return m_bError; }
    }

    public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
    {
      try
      {
        m_sError = null;

        double d;
        // If the text does not parse, d stays 0, so the handlers check 0. Parsing uses the current
        // culture.
        double.TryParse(text, out d);
        // Only m_sError decides the outcome. The handler's bool return is ignored here. A
        // multicast call returns just the last handler's result.
        OnAcceptValueDouble(this, ref m_Values, d, ref m_sError);
      }
      catch (System.Threading.ThreadAbortException)
      {
        throw;
      }
      catch (Exception)
      {
      }

      if (string.IsNullOrEmpty(m_sError))
      {
        m_bError = false;
      }
      else 
      {
        errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, Error, objectName, propertyName), fileName));
        m_bError = true;

        SetChanged("Error");
        SetChanged("HasError");
      }

      return !m_bError;
    }

    #endregion

    #region IDisposable Members

    private bool m_bDisposed;

    /// <summary>
    /// Il metodo Dispose libera memoria deallocando le risorse non gestite.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      // Repeat calls do nothing. The flag is set only after base.Dispose returns.
      if (m_bDisposed)
        return;

      if (disposing)
      {
        m_sError = null;
        m_oValue = null;
      }

      base.Dispose(disposing);

      m_bDisposed = true;
    }

    #endregion

    #region ctor

    /// <summary>
    /// Metodo che consente di creare una istanza vuota di GValidatedPropEditDouble
    /// </summary>
    public GValidatedPropEditDouble()
    {
      // The flag starts true. m_bAcceptValue starts false, so the first assignment of a non-null
      // value always validates.
      m_bIsCommonPropertyEqual = true;
    }

    #endregion ctor
  }
}
