/*
 * Models the action a button carries as five child property objects: a type combo, a self-close
 * flag, a toggle tag, a combo of .gra screen files and a screen-tags picker. Each child's change
 * and changing notifications are relayed as this object's own, named after the child, once
 * SetNotificationChanges has hooked the handlers. Changes to the type combo also switch the other
 * children's enabled state. Refresh rescans the graphics folder and re-selects the picker's target
 * screen, suppressing relayed notifications while it runs. After deserialization, Deserialized
 * rebuilds the option lists and maps stored type indexes above 1 onto index 1 plus checkbox flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using WPFHelpers.Collections;

namespace Graphics.Objects {
/// <summary>
/// Data-contract contract name and namespace are what the serializer matches in stored files, so
/// changing them stops existing data from loading into this type.
/// </summary>
[DataContract(Name = "GButtonAction", Namespace = "Graphics.Objects.Properties")]
public class GButtonAction : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDisposable
{
    #region Fields

    /// <summary>
    /// None of the data members is required, so any of them can be absent from a stream;
    /// Deserialized recreates whichever child came back null.
    /// </summary>
    [DataMember(Name = "ButtonType", IsRequired = false)]
    private GPropCombo _buttonType;

    [DataMember(Name = "SelfClose", IsRequired = false)]
    private GPropBool _selfClose;

    [DataMember(Name = "ToogleTag", IsRequired = false)]
    private GPropEditTag _toogleTag;

    [DataMember(Name = "ActionTarget", IsRequired = false)]
    private GPropCombo _actionTarget;

    [DataMember(Name = "ScreenTagsPicker", IsRequired = false)]
    private GScreenTagsPicker _screenTagsPicker;

    /// <summary>
    /// Holds the flag passed to SetNotificationChanges; nothing else in this class reads it.
    /// </summary>
    private bool m_angular;

    /// <summary>
    /// True only while Refresh runs; ProcessPropertyChanged and ProcessPropertyChanging check it so
    /// the option and selection updates Refresh makes are not relayed as user edits.
    /// </summary>
    private bool pendingUpdateObject;

    #endregion
    #region Properties

    [AttributeDisplayName("DisplayName_ButtonType")]
    [AttributeDescription("Description_ButtonType")]
    [AttributeTooltip("PropertyGrid_Config_ActionType")]
    [OrderAttribute(0)]
    public GPropCombo ButtonType
    {
        get { return _buttonType; }
        set
        {
            // Compares references, so assigning the same child object raises nothing.
            if (_buttonType == value) return;
            _buttonType = value;
            SetChanged("ButtonType");
        }
    }

    [OrderAttribute(1)]
    [AttributeTooltip("PropertyGrid_Config_Actions_SelfClose")]
    [AttributeDisplayName("DisplayName_SelfClose")]
    [AttributeDescription("Description_SelfClose")]
    public GPropBool SelfClose
    {
        get { return _selfClose; }
        set
        {
            if (_selfClose == value) return;
            _selfClose = value;
            SetChanged("SelfClose");
        }
    }

    [AttributeDescription("Description_ToogleTag")]
    [AttributeTooltip("PropertyGrid_Config_Actions_ToggleTag")]
    [AttributeDisplayName("DisplayName_ToogleTag")]
    [OrderAttribute(2)]
    public GPropEditTag ToogleTag
    {
        get { return _toogleTag; }
        set
        {
            if (_toogleTag == value) return;
            _toogleTag = value;
            SetChanged("ToogleTag");
        }
    }

    [AttributeDisplayName("DisplayName_ActionTarget")]
    [AttributeDescription("Description_ActionTarget")]
    [OrderAttribute(3)]
    [AttributeTooltip("PropertyGrid_Config_Actions_ActionsTarget")]
    public GPropCombo ActionTarget
    {
        get { return _actionTarget; }
        set
        {
            if (_actionTarget == value) return;
            _actionTarget = value;
            SetChanged("ActionTarget");
        }
    }

    [AttributeDisplayName("DisplayName_SreenTagsPicker")]
    [AttributeDescription("DisplayName_SreenTagsPicker")]
    [AttributeTooltip("PropertyGrid_Config_Actions_ScreenTagsPicker")]
    [OrderAttribute(4)]
    public GScreenTagsPicker ScreenTagsPicker
    {
        get { return _screenTagsPicker; }
        set
        {
            if (_screenTagsPicker == value) return;
            // The constructor sets InUndoRedo to true, so a newly constructed instance skips this
            // changing notification until a caller sets InUndoRedo to false.
            if (!InUndoRedo)
                SetChanging("ScreenTagsPicker");
            _screenTagsPicker = value;
            SetChanged("ScreenTagsPicker");
        }
    }
    #endregion

    public override string ToString()
    {
        // Shows the selected type text in lists, or an empty string when the combo is null (for
        // example after Dispose).
        return ButtonType == null ? "" : ButtonType.SelectedValue;
    }

    public GButtonAction()
    {
        _buttonType = new GPropCombo();
        _selfClose = new GPropBool();
        _toogleTag = new GPropEditTag();
        _actionTarget = new GPropCombo();
        _screenTagsPicker = new GScreenTagsPicker();

        _netEqualValue = true;
        _inUndoRedo = true;

        // Type options are index 0 for script and index 1 for action; ProcessPropertyChanged and
        // Deserialized rely on these positions.
        List<string> buttonlist = new List<string>();
        buttonlist.Add(StringTable.ButtonTypeScript);
        buttonlist.Add(StringTable.ButtonTypeAction);
        ButtonType.Options = buttonlist;

        List<string> images = new List<string>();
        // Fills images with every .gra document under the graphics path and its subfolders; the
        // list becomes the target combo's choices.
        Paths.GetDocumentsWithSubFolders(Paths.GraphicsPath, images, "*.gra", "");
        ActionTarget.Options = images;
        ActionTarget.MinWidth = 120;

        // The target combo and picker are enabled only when the type is not the script entry at
        // index 0.
        ActionTarget.PropComboEnabled = ButtonType.SelectedIndex != 0;
        ScreenTagsPicker.Enabled = ActionTarget.PropComboEnabled;
        ScreenTagsPicker.ScreenTags.Clear();
        // Starts the picker with a fresh collection holding one empty pair.
        ScreenTagsPicker.ScreenTagsDictionary = new PHIObservableCollectionWpf<PairTagScreenTag>();
        ScreenTagsPicker.ScreenTagsDictionary.Add(new PairTagScreenTag());

        SelfClose.Value = true;

        ToogleTag.GroupBoxVisibility = Visibility.Visible;
        ActionTarget.GroupBoxVisibility = Visibility.Visible;

        SelfClose.Value = false;
        ToogleTag.IsEnabledChecked = false;
        ActionTarget.IsEnabledChecked = false;

        ToogleTag.IsEnabledText = StringTable.ButtonToogle;
        ActionTarget.IsEnabledText = StringTable.ButtonTypeOpen;

        SelfClose.Margin = new Thickness(11, 0, 0, 0);
        ToogleTag.Margin = new Thickness(6, 17, 6, 7);
        ActionTarget.Margin = new Thickness(6, 17, 7, 7);
        ActionTarget.MinHeight = 25;
        ActionTarget.MinWidth = 120;
    }


    /// <summary>
    /// Must be called before child edits are relayed, including on clones and on deserialized
    /// instances, because neither the constructor nor Deserialized hooks the handlers. Changed
    /// handlers are always registered; changing handlers are registered only when subscribed is
    /// false. Repeat calls do not stack handlers, because each child's register method removes an
    /// earlier delegate with the same method first.
    /// </summary>
    public void SetNotificationChanges(bool subscribed)
    {
        m_angular = subscribed;

        _buttonType.RegisterOnPropertyChanged(ProcessPropertyChanged);
        _selfClose.RegisterOnPropertyChanged(ProcessPropertyChanged);
        _actionTarget.RegisterOnPropertyChanged(ProcessPropertyChanged);
        _toogleTag.RegisterOnPropertyChanged(ProcessPropertyChanged);
        _screenTagsPicker.RegisterOnPropertyChanged(ProcessPropertyChanged);

        if (!m_angular)
        {
            _buttonType.RegisterOnPropertyChanging(ProcessPropertyChanging);
            _selfClose.RegisterOnPropertyChanging(ProcessPropertyChanging);
            _actionTarget.RegisterOnPropertyChanging(ProcessPropertyChanging);
            _toogleTag.RegisterOnPropertyChanging(ProcessPropertyChanging);
            _screenTagsPicker.RegisterOnPropertyChanging(ProcessPropertyChanging);
        }
    }

    #region Events

    /// <summary>
    /// Cuando una propiedad ha cambiado propaga la información.
    /// </summary>
    protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
    {
        // Ignores the children's own equality flag and error notifications, so those are not
        // reported as edits of this action.
        if (e.PropertyName == "IsCommonPropertyEqual")
        {
            return;
        }

        if (e.PropertyName == "Error")
        {
            return;
        }

        if (obj == _actionTarget)
        {
            // Enabled-state changes are made by this method's type-combo branch, so they are not
            // relayed as target edits.
            if (e.PropertyName == "PropComboEnabled") return;
            if (pendingUpdateObject) return;
            // Keeps the picker's target screen equal to the chosen file before listeners hear of
            // the change.
            ScreenTagsPicker.Target = _actionTarget.SelectedValue;
            SetChanged("ActionTarget");
        }
        else if (obj == _selfClose)
            SetChanged("SelfClose");
        else if (obj == _toogleTag)
            SetChanged("ToogleTag");
        else if (obj ==_buttonType)
        {
            // Example: index 0 disables all four; index 2 leaves SelfClose and ToogleTag enabled
            // but disables the target combo and picker; index 1 enables everything.
            SelfClose.IsEnable = _buttonType.SelectedIndex != 0;
            ToogleTag.IsEnabled = _buttonType.SelectedIndex != 0;
            if (_buttonType.SelectedIndex == 0 || _buttonType.SelectedIndex == 2)
            {
                ActionTarget.PropComboEnabled = false;
                ScreenTagsPicker.Enabled = false;
            }
            else
            {
                ActionTarget.PropComboEnabled = true;
                ScreenTagsPicker.Enabled = true;
            }
            SetChanged("ButtonType");
        }
        else if (obj == _screenTagsPicker)
        {
            if (pendingUpdateObject) return;
            SetChanged("ScreenTagsPicker");
        }

    }

    /// <summary>
    /// Cuando una propiedad está cambiando.
    /// </summary>
    protected void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
    {
        // Only the five current children are relayed; an event from a detached or replaced child
        // is dropped.
        if (obj != _buttonType && obj != _actionTarget && obj != _selfClose && obj != _toogleTag && obj != _screenTagsPicker) return;
        if (pendingUpdateObject) return;
        // Every child's changing notification is reported under the single name "ButtonAction",
        // not the child's name.
        SetChanging("ButtonAction");
    }
        #endregion

    /// <summary>
    /// True when any of self-close, toggle tag or open-target is switched on.
    /// </summary>
    public bool hasCode()
    {
        return SelfClose.Value || ToogleTag.IsEnabledChecked || ActionTarget.IsEnabledChecked;
    }

    public void Refresh()
    {
        // Set first so the option and selection changes below are not relayed; it is cleared again
        // only at the end of the method.
        pendingUpdateObject = true;

        string target = string.IsNullOrEmpty(ScreenTagsPicker.Target) ? "" : ScreenTagsPicker.Target;

        List<string> images = new List<string>();
        Paths.GetDocumentsWithSubFolders(Paths.GraphicsPath, images, "*.gra", "");
        // The Where part is evaluated by ToList before the assignment, so it reads the old
        // options; since it only keeps names already in images, the result is the freshly scanned
        // names without duplicates, in scan order.
        ActionTarget.Options = images.Union(images.Where(name => ActionTarget.Options.Contains(name))).ToList();

        // Example: target "Main.gra" at position 2 of the scan selects index 2. IndexOf returns
        // the first occurrence, which matches its position in the deduplicated option list.
        if (images.Contains(target))
        {
            ActionTarget.SelectedIndex = images.IndexOf(target);
        }
        else if (images.Count <= 0)
        {
            ActionTarget.PropComboEnabled = false;
            ScreenTagsPicker.Enabled = false;
        }
        else if (!string.IsNullOrWhiteSpace(target) && ActionTarget.SelectedIndex != -1)
        {
            ActionTarget.SelectedIndex = -1;
            ScreenTagsPicker.Target = ActionTarget.SelectedValue;
        }

        // Reloads the picker's tags for whatever target it now holds.
        ScreenTagsPicker.PopulateScreenTags();
        pendingUpdateObject = false;
    }


    #region Interface IDataManagerGraphics

    /// <summary>
    /// The new instance runs the full constructor, including a disk scan, before its children are
    /// replaced by clones. The clone's children have no relay handlers until SetNotificationChanges
    /// is called on it.
    /// </summary>
    public object Clone()
    {
        GButtonAction result = new GButtonAction();

        result.ButtonType = _buttonType.Clone() as GPropCombo;
        result.SelfClose = _selfClose.Clone() as GPropBool;
        result.ActionTarget = _actionTarget.Clone() as GPropCombo;
        result.ToogleTag = _toogleTag.Clone() as GPropEditTag;
        result.ScreenTagsPicker = _screenTagsPicker.Clone() as GScreenTagsPicker;

        return result;
    }

    /// <summary>
    /// Works as an equality test only: 0 when all five children compare equal, otherwise 1. A null
    /// argument or an argument of another type also gives 1, so it does not define an ordering.
    /// </summary>
    public int CompareTo(object obj)
    {
        GButtonAction valor = obj as GButtonAction;
        if (valor == null || _buttonType.CompareTo(valor._buttonType) != 0 ) return 1;
        if (_selfClose.CompareTo(valor._selfClose) != 0) return 1;
        if (_actionTarget.CompareTo(valor._actionTarget) != 0) return 1;
        if (_toogleTag.CompareTo(valor._toogleTag) != 0) return 1;
        if (_screenTagsPicker.CompareTo(valor._screenTagsPicker) != 0) return 1;

        return 0;
    }

    /// <summary>
    /// Copies one child's value from another GButtonAction, chosen by propertyName. A null or empty
    /// name copies all five. An unrecognised name, or a value that is not a GButtonAction, does
    /// nothing.
    /// </summary>
    public void SetValue(object newValue, string propertyName)
    {
        GButtonAction t = newValue as GButtonAction;

        if (t == null) return;

        if (propertyName == "ButtonType")
        {
            _buttonType.SetValue(t._buttonType, propertyName);
        }
        else if (propertyName == "SelfClose")
        {
            _selfClose.SetValue(t._selfClose, propertyName);
        }
        else if (propertyName == "ActionTarget")
        {
            _actionTarget.SetValue(t._actionTarget, propertyName);
        }
        else if (propertyName == "ToogleTag")
        {
            _toogleTag.SetValue(t._toogleTag, propertyName);
        }
        else if (propertyName == "ScreenTagsPicker")
        {
            _screenTagsPicker.SetValue(t._screenTagsPicker, propertyName);
        }
        else if (string.IsNullOrEmpty(propertyName))
        {
            _buttonType.SetValue(t._buttonType, propertyName);
            _selfClose.SetValue(t._selfClose, propertyName);
            _actionTarget.SetValue(t._actionTarget, propertyName);
            _toogleTag.SetValue(t._toogleTag, propertyName);
            _screenTagsPicker.SetValue(t._screenTagsPicker, propertyName);
        }
    }

    [Browsable(false)]
    public virtual bool IsCommonPropertyEqual
    {
        get { return _netEqualValue; }
        set
        {
            if (_netEqualValue != value)
            {
                _netEqualValue = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }
    }

    [Browsable(false)]
    public bool InUndoRedo
    {
        get { return _inUndoRedo; }
        set
        {
            if (_inUndoRedo != value)
            {
                _inUndoRedo = value;
            }
        }
    }

    public virtual void CloneValidationEvents(object oTargetObject)
    {
    }

    /// <summary>
    /// Accepts every input and adds nothing to errors.
    /// </summary>
    public bool Validate(string text, ref List<MessageData> errors,
        string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
    {
        return true;
    }

    [Browsable(false)]
    public bool HasError
    {
        get { return false; }
    }




    #endregion

    #region Propiedades INotifyPropertyChanged

    [field: NonSerialized]
    private PropertyChangedEventHandler _Event;

    /// <summary>
    /// Llama al evento oportuno en caso de cumplirse una propiedad.
    /// </summary>
    /// <param name="name"> Nombre del atributo que cambia en el objeto.</param>
    protected void SetChanged(String name)
    {
        // With no subscribers the call is a no-op.
        if (_Event != null)
        {
            _Event(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// Registra en el objeto que cambiara su propiedad.
    /// </summary>
    /// <param name="handler">Referencia</param>
    public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
    {
        // While the application is being validated, no handler is attached at all.
        if (LogicalCompiler.ValidatingApplication)
        {
            return;
        }

        if (_Event == null)
        {
            PropertyChanged += handler;
            return;
        }

        // Removes any delegates sharing the handler's method before adding it once. The match is
        // by method only, so a delegate for the same method on another target object is removed as
        // well.
        UnregisterOnPropertyChanged(handler);
        PropertyChanged += handler;
    }

    /// <summary>
    /// Liberacion de los recursos usados.
    /// </summary>
    /// <param name="handler"> Liberar el elemento escogido por el parámetro.</param>
    public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
    {
        // Walks the invocation list so every matching delegate is removed, not just the last one
        // added.
        if (_Event == null) return;
        Delegate[] delegates = _Event.GetInvocationList();
        for (int i = 0; i < delegates.Length; i++)
        {
            Delegate deleg = delegates[i];
            if (deleg.Method == handler.Method)
            {
                PropertyChanged -= (PropertyChangedEventHandler)deleg;
            }
        }
    }

    /// <summary>
    /// Evento generico llamado por la modificación de cualquier campo.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            PropertyChangedEventHandler preHandler;
            PropertyChangedEventHandler tempValue = _Event;
            PropertyChangedEventHandler combinedValue;

            do
            {
                preHandler = tempValue;
                // Lock-free add: the new combined delegate is stored only if _Event still holds
                // the value it was built from; otherwise the loop retries with the value another
                // thread wrote.
                combinedValue = (PropertyChangedEventHandler)Delegate.Combine(preHandler, value);
                tempValue = Interlocked.CompareExchange(ref _Event, combinedValue, preHandler);
            } while (tempValue != preHandler);
        }
        remove
        {
            PropertyChangedEventHandler preHandler;
            PropertyChangedEventHandler tempValue = _Event;
            PropertyChangedEventHandler discardHandler;

            do
            {
                preHandler = tempValue;
                // Same compare-and-swap retry as the add accessor, using Delegate.Remove.
                discardHandler = (PropertyChangedEventHandler)Delegate.Remove(preHandler, value);
                tempValue = Interlocked.CompareExchange(ref _Event, discardHandler, preHandler);
            } while (tempValue != preHandler);
        }
    }

    #endregion

    #region Propiedades INotifyPropertyChanging

    [field: NonSerialized]
    private PropertyChangingEventHandler _eventChanging;

    /// <summary>
    /// Both start true; the constructor also sets them true, but data-contract deserialization
    /// skips both field initializers and the constructor, so a deserialized instance starts with
    /// them false.
    /// </summary>
    private bool _netEqualValue = true;
    private bool _inUndoRedo = true;
    /// <summary>
    /// Signald before Property Changes.
    /// </summary>
    /// <param name="name">name of the property</param>
    protected void SetChanging(String name)
    {
        if (_eventChanging != null)
        {
            _eventChanging(this, new PropertyChangingEventArgs(name));
        }
    }

    /// <summary>
    /// Registers a new handler that is called before a property changes.
    /// </summary>
    /// <param name="handler">event having property changes</param>
    public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
    {
        // Mirrors RegisterOnPropertyChanged: skipped during application validation, and removes
        // earlier delegates with the same method before adding.
        if (LogicalCompiler.ValidatingApplication)
        {
            return;
        }

        if (_eventChanging == null)
        {
            PropertyChanging += handler;
            return;
        }

        UnregisterOnPropertyChanging(handler);
        PropertyChanging += handler;
    }

    /// <summary>
    /// Unregisters a handler of the framework that notifies property changes
    /// </summary>
    /// <param name="handler">Eevent having property changed</param>
    public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
    {
        if (_eventChanging == null) return;
        Delegate[] delegates = _eventChanging.GetInvocationList();
        for (int i = 0; i < delegates.Length; i++)
        {
            Delegate deleg = delegates[i];
            if (deleg.Method == handler.Method)
            {
                PropertyChanging -= (PropertyChangingEventHandler)deleg;
            }
        }
    }

    /// <summary>
    /// Event for properties signaling property changing
    /// </summary>
    public event PropertyChangingEventHandler PropertyChanging
    {
        add
        {
            PropertyChangingEventHandler preHandler;
            PropertyChangingEventHandler tempValue = _eventChanging;
            PropertyChangingEventHandler combinedValue;

            do
            {
                preHandler = tempValue;
                combinedValue = (PropertyChangingEventHandler)Delegate.Combine(preHandler, value);
                // Compare-and-swap retry loop, as for the changed event.
                tempValue = Interlocked.CompareExchange(ref _eventChanging, combinedValue, preHandler);
            } while (tempValue != preHandler);
        }
        remove
        {
            PropertyChangingEventHandler preHandler;
            PropertyChangingEventHandler tempValue = _eventChanging;
            PropertyChangingEventHandler discardHandler;

            do
            {
                preHandler = tempValue;
                discardHandler = (PropertyChangingEventHandler)Delegate.Remove(preHandler, value);
                tempValue = Interlocked.CompareExchange(ref _eventChanging, discardHandler, preHandler);
            } while (tempValue != preHandler);
        }
    }

    #endregion
    #region IDisposable

    /// <summary>
    /// Flag: Has Dispose already been called?
    /// </summary>
    bool disposed = false;

    /// <summary>
    /// Implement IDisposable.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        // Suppress finalization.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Dispose(bool disposing) executes in two distinct scenarios.
    /// If disposing is true, the method has been called directly
    /// or indirectly by a user's code and the child properties are released.
    /// If disposing is false, only the disposed flag is set.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        // A second call does nothing.
        if (disposed) return;
        // The class has no finalizer, so the false path only sets the flag. The true path unhooks,
        // disposes and nulls each child, after which the properties return null and ToString
        // returns an empty string.
        if (disposing)
        {
            if (_buttonType != null)
            {
                // Unhooking before Dispose keeps a disposed child from calling back into this
                // object.
                _buttonType.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _buttonType.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _buttonType.Dispose();
                _buttonType = null;
            }

            if (_selfClose != null)
            {
                _selfClose.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _selfClose.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _selfClose.Dispose();
                _selfClose = null;
            }

            if (_actionTarget != null)
            {
                _actionTarget.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _actionTarget.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _actionTarget.Dispose();
                _actionTarget = null;
            }

            if (_toogleTag != null)
            {
                _toogleTag.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _toogleTag.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _toogleTag.Dispose();
                _toogleTag = null;
            }

            if (_screenTagsPicker != null)
            {
                _screenTagsPicker.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                _screenTagsPicker.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                _screenTagsPicker.Dispose();
                _screenTagsPicker = null;
            }
        }

        disposed = true;
    }
    #endregion

    #region DataMember

    /// <summary>
    /// Runs after data-contract deserialization, which skips the constructor, so missing children
    /// and derived UI settings are rebuilt here.
    /// </summary>
    [OnDeserialized]
    public void Deserialized(StreamingContext context)
    {
        if (_buttonType == null)
        {
            _buttonType = new GPropCombo();
        }

        // Type options are rebuilt on every load so their text and positions match the current
        // string table.
        _buttonType.Options = new List<string>();
        _buttonType.Options.Add(StringTable.ButtonTypeScript);
        _buttonType.Options.Add(StringTable.ButtonTypeAction);

        if (_selfClose == null)
            _selfClose = new GPropBool();

        if (_toogleTag == null)
        {
            _toogleTag = new GPropEditTag();
        }

        if (_actionTarget == null)
        {
            _actionTarget = new GPropCombo();
        }

        // Stored target options are kept; the disk is scanned only when none were stored.
        if (ActionTarget.Options == null || ActionTarget.Options.Count == 0)
        {
            List<string> images = new List<string>();
            Paths.GetDocumentsWithSubFolders(Paths.GraphicsPath, images, "*.gra", "");
            ActionTarget.Options = images;
        }

        if (_screenTagsPicker == null)
        {
            _screenTagsPicker = new GScreenTagsPicker();
        }

        ToogleTag.GroupBoxVisibility = Visibility.Visible;
        ActionTarget.GroupBoxVisibility = Visibility.Visible;

        // Maps stored type indexes above 1 onto index 1 plus flags. Example: index 3 sets
        // SelfClose and ActionTarget's checkbox and becomes 1; index 2 sets SelfClose only. In
        // both cases the toggle checkbox is set when ToogleTag.Expr is empty.
        if (_buttonType.SelectedIndex > 1)
        {
            SelfClose.Value = _buttonType.SelectedIndex == 2 || _buttonType.SelectedIndex == 3;
            ToogleTag.IsEnabledChecked = string.IsNullOrEmpty(ToogleTag.Expr) ? true : false;
            ActionTarget.IsEnabledChecked = _buttonType.SelectedIndex == 3;
            _buttonType.SelectedIndex = 1;
        }

        // Checkbox captions, margins and sizes repeat the constructor's values, because the
        // constructor does not run during deserialization.
        ToogleTag.IsEnabledText = StringTable.ButtonToogle;
        ActionTarget.IsEnabledText = StringTable.ButtonTypeOpen;

        SelfClose.Margin = new Thickness(11, 0, 0, 0);
        ToogleTag.Margin = new Thickness(6, 17, 6, 7);
        ActionTarget.Margin = new Thickness(6, 17, 7, 7);
        ActionTarget.MinHeight = 25;
        ActionTarget.MinWidth = 120;
    }

    #endregion
}
}
