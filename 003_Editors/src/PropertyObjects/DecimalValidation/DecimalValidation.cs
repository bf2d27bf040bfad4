using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using System.ComponentModel;

namespace Editors.PropertyObjects.DecimalValidation;

/// <summary>
/// Klasse für die Behandlung und Validierung der Nachkommastellen in den Projektoptionen
/// </summary>
public class DecimalValidation : IDataErrorInfo
{
    #region Attributes
    //Error des Properties
    private string _error;

    //gesetzter Wert des Properties
    private string _value;

    //Status, ob im Rahmen von Undo/Redo
    private bool _inUndoRedo;
    #endregion

    #region Events
    //Event für PropertyChanged
    private event PropertyChangedEventHandler PropertyChanged;

    //Event für PropertChanging
    private event PropertyChangingEventHandler PropertyChanging;
    #endregion

    #region Constructors
    /// <summary>
    /// Klasse für die Behandlung und Validierung der Nachkommastellen in den Projektoptionen
    /// </summary>
    public DecimalValidation()
    {
    }
    #endregion
    #region Properties of decimalvalidation
    /// <summary>
    /// Wert des Properties Nachkommastellen
    /// </summary>
    public string Value
    {
        get
        {
            return _value;
        }

        set
        {
            _value = value;
            int decimals;
            // TryParse uses the current culture, so "3", " 3" and "+3" parse; "3.0", an empty
            // string and null fail and leave Decimals unchanged.
            if (!int.TryParse(_value, out decimals))
            {
                // On a parse failure this message is shown, and the method returns before the
                // range check, so Decimals keeps its previous value.
                _error = ConfigSuite.Internationalization.StringTable.DecimalValidation_ErrorString;
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, _error);
                SetChanged("Value");
                return;
            }

            // Only 0 to 8 decimal places are accepted; 9 or -1 gives an error and the settings are
            // not touched.
            if (decimals > 8 || decimals < 0)
            {
                _error = ConfigSuite.Internationalization.StringTable.DecimalValidation_Error;
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, _error);
            }
            else
            {
                // An empty string marks the value as valid; the indexer compares against "" and
                // not against null.
                _error = "";
            }

            // Decimals is written only when the current input passed both checks, so an invalid
            // entry never overwrites the last valid setting.
            if (string.IsNullOrEmpty(_error))
            {
                ProjectSettingsHandler.Decimals = decimals;
            }
            // Raised in the error case as well, so the binding reads the indexer again and shows
            // or clears the error text.
            SetChanged("Value");
        }
    }

    /// <summary>
    /// Status, ob im Rahmen von Undo/Redo
    /// </summary>
    public bool InUndoRedo
    {
        get
        {
            return _inUndoRedo;
        }

        set
        {
            _inUndoRedo = value;
        }
    }

    /// <summary>
    /// Error bei der Validierung
    /// </summary>
    public string Error { get { return null; } }

    /// <summary>
    /// Validierung des Properties
    /// </summary>
    public string this[string columnName]
    {
        get 
        {
            string result;
            if (columnName == "Value")
            {
                // Before the first assignment to Value, _error is null, which differs from "", so
                // the null is returned and turned into "" by the line below, meaning no error.
                if (_error != "")
                {
                    result = _error;
                }
                else
                {
                    result = null;
                }
            }
            else
            {
                result = null;
            }
            // WPF treats null and "" alike as no error; this always returns a string.
            return result ?? "";
        }
    }

    /// <summary>
    /// Registrierung eines Methoden-Handlers am Event PropertyChanged
    /// </summary>
    /// <param name="handler"> Registrierungshandler </param>
    public void RegisterOnPropertyChaged(PropertyChangedEventHandler handler)
    {
        while (true)
        {
            if (PropertyChanged != null)
            {
                // Any existing registration of the same method is removed first, so repeated calls
                // leave the handler subscribed only once.
                UnregisterOnPropertyChaged(handler);
            }
            PropertyChanged += handler;
            break;
        }
    }

    /// <summary>
    /// Entfernen der Registrierung eines Methoden-Handlers am Event PropertyChanged
    /// </summary>
    /// <param name="handler"> Entfernungshandler </param>
    public void UnregisterOnPropertyChaged(PropertyChangedEventHandler handler)
    {
        if (PropertyChanged == null) return;

        var invocationList = PropertyChanged.GetInvocationList();
        for (var i = 0; i < invocationList.Length; i++)
        {
            // Matching is by method only, so a handler of the same method on another target also
            // counts as a match.
            if (invocationList[i].Method != handler.Method) continue;
            PropertyChanged -= handler;
        }
    }

    /// <summary>
    /// Ändern der PropertyChanged
    /// </summary>
    /// <param name="name"> Neuer Inhalt </param>
    public void SetChanged(string name)
    {
        while (true)
        {
            if (PropertyChanged == null) return;
            PropertyChanged(this, new PropertyChangedEventArgs(name));
            break;
        }
    }

    /// <summary>
    /// Registrierung eines Methoden-Handlers am Event PropertyChanging
    /// </summary>
    /// <param name="handler"> Registrierungshandler </param>
    public void RegisterOnPropertyChaged(PropertyChangingEventHandler handler)
    {
        while (true)
        {
            if (PropertyChanging != null)
            {
                // Same as for PropertyChanged: an earlier registration is removed before the
                // handler is added again.
                UnregisterOnPropertyChaged(handler);
                PropertyChanging += handler;
                break;
            }
            PropertyChanging += handler;
            break;
        }
    }

    /// <summary>
    /// Entfernen der Registrierung eines Methoden-Handlers am Event PropertyChanging
    /// </summary>
    /// <param name="handler"> Entfernungshandler </param>
    public void UnregisterOnPropertyChaged(PropertyChangingEventHandler handler)
    {
        if (PropertyChanging == null)
        {
            return;
        }
        var invocationList = PropertyChanging.GetInvocationList();
        for (int i = 0; i < invocationList.Length; i++)
        {
            if (invocationList[i].Method == handler.Method)
            {
                PropertyChanging -= handler;
            }
        }
    }

    /// <summary>
    /// Ändern der PropertyChanging
    /// </summary>
    /// <param name="name"> Neuer Inhalt </param>
    protected void SetChanging(string name)
    {
        while (true)
        {
            // Raised only when a subscriber exists.
            if (this.PropertyChanging != null)
            {
                this.PropertyChanging(this, new PropertyChangingEventArgs(name));
                break;
            }
            break;
        }
        return;
    }
    #endregion
}
