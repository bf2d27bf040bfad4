/*
 * Holds the settings for a momentary button in the graphics property grid: an on/off flag, a tag,
 * and two expressions for that tag, one for pressed and one for released, defaulting to "1" and
 * "0". The four member objects are created by the constructor, or restored by DataContract
 * deserialization and then patched in the OnDeserialized hook. The flag's value enables or
 * disables the other three. Once SetNotificationChanges hooks this instance onto the members,
 * their events come back through ProcessPropertyChanged and ProcessPropertyChanging. Those
 * handlers rewrite the tag expression when needed and re-raise the events as this object's own
 * PropertyChanged and PropertyChanging, under its property names. Clone, CompareTo and SetValue
 * work member by member, and Dispose detaches the handlers and releases the members.
 */
using ConfigSuite.AttributeHelper;
using Editors;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;


namespace Graphics.Objects.Properties;

/// <summary>
/// Momentary button properties: the tag and the values written to it when pressed and when released
/// </summary>
[DataContract(Name = "GButtonMomentaryButton", Namespace = "Graphics.Objects")]
public class GButtonMomentaryButton : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, Kernel.Helpers.ICommonProperty, IDisposable
{
    /// <summary>
    /// The four members are serialized under these element names, which differ from some field and
    /// property names: toggleButton is stored as "ToggleButton" and shown as MomentaryButton. Since
    /// none is required, a missing element leaves its field null until the OnDeserialized hook
    /// fills it.
    /// </summary>
    [DataMember(Name = "ToggleButton", IsRequired = false)]
    GPropBool toggleButton;
    [DataMember(Name = "Tag", IsRequired = false)]
    GPropEditTag tag;
    [DataMember(Name = "Pressed", IsRequired = false)]
    GExpr press;
    [DataMember(Name = "NotPressed", IsRequired = false)]
    GExpr notPress;

    /// <summary>
    /// The setters only store the object. They raise no change notification and do not register
    /// this instance's handlers on the new member; SetNotificationChanges does that. Order(0) to
    /// Order(3) give the display order of the four properties.
    /// </summary>
    [AttributeTooltip(""), Order(0), AttributeDescription("Description_MomentaryButton"), AttributeDisplayName("DisplayName_MomentaryButton")]
    public GPropBool MomentaryButton 
    {
        get => toggleButton;
        set
        {
            toggleButton = value;
        }
    }

    [AttributeDisplayName("DisplayName_Tag"), AttributeDescription("Description_Tag"), AttributeTooltip("PropertyGrid_Config_ButtonMomentary_Tag"), Order(1)]
    public GPropEditTag Tag
    {
        get => tag;
        set
        {
            tag = value;
        }
    }

    [AttributeDisplayName("DisplayName_Pressed"), AttributeDescription("Description_Pressed"), AttributeTooltip("PropertyGrid_Config_ButtonMomentary_Pressed"), Order(2)]
    public GExpr Pressed
    {
        get => press;
        set
        {
            press = value;
        }
    }

    [AttributeDisplayName("DisplayName_NotPressed"), AttributeDescription("Description_NotPressed"), AttributeTooltip("PropertyGrid_Config_ButtonMomentary_NotPressed"), Order(3)]
    public GExpr NotPressed
    {
        get => notPress;
        set
        {
            notPress = value;
        }
    }

    #region Members
    /// <summary>
    /// Set by SetNotificationChanges; while it is false, ProcessPropertyChanged puts an '@' prefix
    /// on tag expressions.
    /// </summary>
    bool subscribed;                                    // Tells us if we are subscribed or not to events
    bool updatingTag;                                   // Hack flags to avoid different parts of property updating
    

    /// <summary>
    /// When true, a tag change still gets its '@' rewrite but is not re-raised as a "Tag" change on
    /// this object.
    /// </summary>
    [Browsable ( false )]
    public bool UpdatingTag 
    {
        get => updatingTag;
        set => updatingTag = value;
    }
    #endregion

    #region Constructor
    /// <summary>
    /// Deserialization does not run this constructor, which is why the OnDeserialized hook repeats
    /// most of these steps.
    /// </summary>
    public GButtonMomentaryButton()
    {
        // Create default members
        toggleButton = new GPropBool();
        tag = new GPropEditTag();
        press = new GExpr();
        notPress = new GExpr();

        // Both flags start true here. Deserialized instances skip constructors and field
        // initializers, so they keep both flags false.
        isCommonPropertyEqual = true;

        undoRedoSuport = true;

        tag.PropertyName = "Tag";

        // Set binding name
        press.PropertyName = "Pressed";
        notPress.PropertyName = "NotPressed";

        // Set properties default values
        press.Expression = "1";
        notPress.Expression = "0";

        // The flag is hidden (Collapsed) even though its value still drives whether the other
        // members are enabled.
        toggleButton.IsVisible = Visibility.Collapsed;

        // Update members avaliability
        UpdateIsEnabled(toggleButton.Value);

        // Disable auto complete
        notPress.ShowAutoComplete = false;
        press.ShowAutoComplete = false;
    }

    /// <summary>
    /// The flag itself is not touched here, so it stays editable while it turns the tag and both
    /// expressions on or off.
    /// </summary>
    public void UpdateIsEnabled(bool isEnabled)
    {
        tag.IsEnabled = isEnabled;

        press.IsEnabled = isEnabled;
        notPress.IsEnabled = isEnabled;
    }

    /// <summary>
    /// Records the subscribed state and registers ProcessPropertyChanged on all four members,
    /// whatever the argument. ProcessPropertyChanging is registered only when the argument is
    /// false. The stored value also decides whether tag edits get the '@' prefix in
    /// ProcessPropertyChanged.
    /// </summary>
    public void SetNotificationChanges(bool subscribed)
    {
        this.subscribed = subscribed;

        toggleButton.RegisterOnPropertyChanged(ProcessPropertyChanged);
        tag.RegisterOnPropertyChanged(ProcessPropertyChanged);
        press.RegisterOnPropertyChanged(ProcessPropertyChanged);
        notPress.RegisterOnPropertyChanged(ProcessPropertyChanged);

        if (!subscribed)
        {
            toggleButton.RegisterOnPropertyChanging(ProcessPropertyChanging);
            tag.RegisterOnPropertyChanging(ProcessPropertyChanging);
            press.RegisterOnPropertyChanging(ProcessPropertyChanging);
            notPress.RegisterOnPropertyChanging(ProcessPropertyChanging);
        }
    }

    /// <summary>
    /// Method used to process the events that happend in properties.
    /// </summary>
    protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
    {
        // Check if needed redirect the events
        if (e.PropertyName == "IsCommonPropertyEqual")
            return;

        // Check if the this editor properties changed
        if (e.PropertyName == "Error")
        {
            // Do nothing
            return;
        }
        else
        {
            // Check if this tag
            if (obj == tag)
            {
                // While not subscribed, a plain tag name gets an '@' prefix, so "Motor1" becomes
                // "@Motor1". An empty expression, one already starting with '@', one containing
                // '#', or the literal "?????" is left unchanged.
                if (!subscribed)
                {
                    if (!string.IsNullOrEmpty(tag.Expression))
                    {
                        if (!tag.Expression.StartsWith('@'.ToString()))
                        {
                            if (tag.Expression.IndexOf('#') == -1)
                            {
                                if (tag.Expression != "?????")
                                {
                                    // The rewrite is made with the tag's InUndoRedo raised and
                                    // then lowered. If the assignment makes the tag raise another
                                    // change, that call finds the '@' prefix and does not rewrite
                                    // again.
                                    tag.InUndoRedo = true;
                                    tag.Expression = '@' + tag.Expression;
                                    tag.InUndoRedo = false;
                                }
                            }
                        }
                    }
                }

                if (!updatingTag)
                    SetChanged("Tag");
            }
            else if (obj == toggleButton)
            {
                // A flag change re-applies the enabled state of the other members and reports
                // "Tag" as well as "MomentaryButton".
                UpdateIsEnabled(toggleButton.Value);
                SetChanged("Tag");
                SetChanged("MomentaryButton");
            }
            else if (obj == press)
            {
                SetChanged("Pressed");
            }
            else if (obj == notPress)
            {
                SetChanged("NotPressed");
            }
        }
    }

    /// <summary>
    /// Any of the four members about to change is reported as a single "MomentaryButton" changing,
    /// whichever member it was; events from other senders are ignored.
    /// </summary>
    protected void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
    {
        if ( obj == tag || obj == press || obj == toggleButton || obj == notPress )
            SetChanging("MomentaryButton");
    }

    /// <summary>
    /// DataContract deserialization runs no constructor, so this hook rebuilds any member missing
    /// from the stored data with the constructor's defaults. It then reapplies, to existing and new
    /// members alike, the hidden flag, the property names, the expressions' enabled state taken
    /// from the flag, and the disabled auto complete.
    /// </summary>
    [OnDeserialized()]
    void GButtonMomentaryButtonOnDeserialized(StreamingContext context)
    {
        // Check if there is any problem in the xml that does not have this element,
        // so it will create it.
        if (toggleButton == null)
            toggleButton = new GPropBool();

        toggleButton.IsVisible = Visibility.Collapsed;

        if (tag == null)
            tag = new GPropEditTag();

        tag.PropertyName = "Tag";

        if (press == null)
        {
            press = new GExpr();
            press.Expression = "1";
        }

        press.PropertyName = "Pressed";
        press.IsEnabled = toggleButton.Value;
        press.ShowAutoComplete = false;

        if (notPress == null)
        {
            notPress = new GExpr();
            notPress.Expression = "0";
        }

        notPress.PropertyName = "NotPressed";
        notPress.IsEnabled = toggleButton.Value;
        notPress.ShowAutoComplete = false;
    }
    #endregion

    #region INotifyPropertyChanged Support
    /// <summary>
    /// Backing delegate for PropertyChanged; SetChanged invokes it directly.
    /// </summary>
    PropertyChangedEventHandler PropertyChangedEventManager;
    public event PropertyChangedEventHandler PropertyChanged
    {
        // Adds the handler without a lock: it combines it with a snapshot of the delegate and
        // swaps the result in with CompareExchange. If another thread replaced the delegate in
        // between, the loop retries.
        add
        {
            PropertyChangedEventHandler oldHandler, currentHandler, newHandler;
            oldHandler = PropertyChangedEventManager;
            do
            {
                currentHandler = oldHandler;
                newHandler = (PropertyChangedEventHandler)Delegate.Combine(currentHandler, value);
                oldHandler = System.Threading.Interlocked.CompareExchange(ref PropertyChangedEventManager, newHandler, currentHandler);

            } while (oldHandler != (object)currentHandler);
        }

        // Removal uses the same compare-and-retry loop with Delegate.Remove.
        remove
        {
            PropertyChangedEventHandler oldHandler, currentHandler, newHandler;
            oldHandler = PropertyChangedEventManager;
            do
            {
                currentHandler = oldHandler;
                newHandler = (PropertyChangedEventHandler)Delegate.Remove(currentHandler, value);
                oldHandler = System.Threading.Interlocked.CompareExchange(ref PropertyChangedEventManager, newHandler, currentHandler);
            } while (oldHandler != (object)currentHandler);

        }
    }

    /// <summary>
    /// Raises nothing when no handler is attached.
    /// </summary>
    protected void SetChanged(string name)
    {
        if (PropertyChangedEventManager != null)
        {
            PropertyChangedEventManager(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// Does nothing while LogicalCompiler.ValidatingApplication is set. Otherwise it first removes
    /// any attached handler with the same method, so registering the same method twice leaves one
    /// subscription. The match compares only the method, so a handler of that method bound to
    /// another object is removed as well.
    /// </summary>
    public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
    {
        if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
            return;

        if (PropertyChangedEventManager != null)
            UnregisterOnPropertyChanged(handler);

        PropertyChanged += handler;
    }

    /// <summary>
    /// Walks the array returned by GetInvocationList, which is a copy, so removing entries during
    /// the loop does not disturb it. Every entry whose method matches is removed.
    /// </summary>
    public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
    {
        if (PropertyChangedEventManager != null)
        {
            Delegate[] pDelegates = PropertyChangedEventManager.GetInvocationList();
            for (int i = 0; i < pDelegates.Length; i++)
            {
                PropertyChangedEventHandler mDel = (PropertyChangedEventHandler)pDelegates[i];
                if (mDel.Method == handler.Method)
                {
                    PropertyChanged -= mDel;
                }
            }
        }
    }
    #endregion

    #region INotifyPropertyChanging Support
    /// <summary>
    /// The PropertyChanging side mirrors the PropertyChanged side: the same lock-free accessors and
    /// the same rule of removing same-method handlers before registering. ProcessPropertyChanging
    /// raises it only with the name "MomentaryButton".
    /// </summary>
    PropertyChangingEventHandler PropertyChangingEventManager;
    public event PropertyChangingEventHandler PropertyChanging
    {
        add
        {
            PropertyChangingEventHandler oldHandler, currentHandler, newHandler;
            oldHandler = PropertyChangingEventManager;
            do
            {
                currentHandler = oldHandler;
                newHandler = (PropertyChangingEventHandler)Delegate.Combine(currentHandler, value);
                oldHandler = System.Threading.Interlocked.CompareExchange(ref PropertyChangingEventManager, newHandler, currentHandler);

            } while (oldHandler != (object)currentHandler);
        }

        remove
        {
            PropertyChangingEventHandler oldHandler, currentHandler, newHandler;
            oldHandler = PropertyChangingEventManager;
            do
            {
                currentHandler = oldHandler;
                newHandler = (PropertyChangingEventHandler)Delegate.Remove(currentHandler, value);
                oldHandler = System.Threading.Interlocked.CompareExchange(ref PropertyChangingEventManager, newHandler, currentHandler);
            } while (oldHandler != (object)currentHandler);

        }
    }

    protected void SetChanging(string name)
    {
        if (PropertyChangingEventManager != null)
        {
            PropertyChangingEventManager(this, new PropertyChangingEventArgs(name));
        }
    }

    /// <summary>
    /// Like RegisterOnPropertyChanged, this is skipped while the application is being validated.
    /// </summary>
    public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
    {
        if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
            return;

        if (PropertyChangingEventManager != null)
            UnregisterOnPropertyChanging(handler);

        PropertyChanging += handler;
    }

    public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
    {
        if (PropertyChangingEventManager != null)
        {
            Delegate[] pDelegates = PropertyChangingEventManager.GetInvocationList();
            for (int i = 0; i < pDelegates.Length; i++)
            {
                PropertyChangingEventHandler mDel = (PropertyChangingEventHandler)pDelegates[i];
                if (mDel.Method == handler.Method)
                {
                    PropertyChanging -= mDel;
                }
            }
        }
    }
    #endregion

    #region ICloneable Members

    /// <summary>
    /// The new instance starts from the constructor's defaults and then gets clones of the four
    /// members. The subscribed, updatingTag and common-property flags are not copied, and
    /// SetNotificationChanges has not been called on the clone.
    /// </summary>
    public object Clone()
    {
        GButtonMomentaryButton momentaryButton = new GButtonMomentaryButton();

        momentaryButton.MomentaryButton = toggleButton.Clone() as GPropBool;
        momentaryButton.Tag = tag.Clone() as GPropEditTag;
        momentaryButton.Pressed = press.Clone() as GExpr;
        momentaryButton.NotPressed = notPress.Clone() as GExpr;

        return momentaryButton;
    }
    #endregion

    #region IComparable Members

    /// <summary>
    /// Method to compare current momentary button with another momentary button
    /// </summary>
    /// <param name="obj">momentary button to compare</param>
    /// <returns>If both are the same or not</returns>
    public int CompareTo(object obj)
    {
        // Only tells equal from different: it returns 0 when all four members compare equal and 1
        // otherwise, also for null or another type. It gives no ordering: when a and b differ,
        // a.CompareTo(b) and b.CompareTo(a) are both 1.
        GButtonMomentaryButton compare = obj as GButtonMomentaryButton;

        if (compare == null)
            return 1;

        if (toggleButton.CompareTo(compare.toggleButton) != 0)
            return 1;
        if (tag.CompareTo(compare.tag) != 0)
            return 1;
        if (press.CompareTo(compare.press) != 0)
            return 1;

        if (notPress.CompareTo(compare.notPress) != 0)
            return 1;

        return 0;
    }
    #endregion

    #region IGraphicProperty
    /// <summary>
    /// Copies from another instance only the part named by propertyName and passes the name on.
    /// Null or "" copies the flag and the tag but leaves both expressions. "Pressed" and
    /// "NotPressed" go to their own expression. Any other name, or a value of another type, changes
    /// nothing.
    /// </summary>
    public void SetValue(object newValue, string propertyName)
    {
        GButtonMomentaryButton newProperty = newValue as GButtonMomentaryButton;
        if (newProperty == null)
            return;

        if (propertyName == null ||
            propertyName == "MomentaryButton" ||
            propertyName == "")
            toggleButton.SetValue(newProperty.toggleButton, propertyName);

        // "Tag" and "ContentStyle" are forwarded to the tag alone.
        if(propertyName == null ||
            propertyName == "" ||
            propertyName == "Tag" ||
            propertyName == "ContentStyle")
            tag.SetValue(newProperty.tag, propertyName);

        if (propertyName == "Pressed")
            press.SetValue(newProperty.press, propertyName);

        if (propertyName == "NotPressed")
            notPress.SetValue(newProperty.notPress, propertyName);
    }

    #region Common properties
    /// <summary>
    /// Flag that defines if all items selected are equals in the grid
    /// </summary>
    bool isCommonPropertyEqual = false;
    /// <summary>
    /// Flag that defines if all items selected are equals in the grid
    /// </summary>
    [Browsable(false)]
    public virtual bool IsCommonPropertyEqual
    {
        get { return isCommonPropertyEqual; }
        set
        {
            // Notifies only on a real change. ProcessPropertyChanged drops this name when a member
            // raises it, so members' own flags are not forwarded here.
            if (isCommonPropertyEqual != value)
            {
                isCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }
    }

    /// <summary>
    /// Specifies if the expression has undo redo support, so when it is active all changes does not need to
    /// have anything to recover because it does not exist, it means the only supported is for settings in collection control
    /// </summary>
    bool undoRedoSuport = false;
    /// <summary>
    /// Specifies if the expression has undo redo support, so when it is active all changes does not need to
    /// have anything to recover because it does not exist, it means the only supported is for settings in collection control
    /// </summary>
    [Browsable(false)]
    public bool InUndoRedo
    {
        get { return undoRedoSuport; }
        // A plain store with no change notification.
        set
        {
            if (undoRedoSuport != value)
            {
                undoRedoSuport = value;
            }
        }
    }

    public virtual void CloneValidationEvents(object oTargetObject)
    {
    }
    #endregion
    #endregion

    #region IPropertyError Members

    /// <summary>
    /// Method used to validate the information
    /// </summary>
    /// <param name="text">the text we want to validate (the current property)</param>
    /// <param name="errors">messages or error of validation</param>
    /// <param name="propertyName">the name of the property we want to validate</param>
    public bool Validate(string text, ref System.Collections.Generic.List<Kernel.Messages.MessageData> errors, string propertyName = "", string objectName = "", String fileName = "", string filePath = "")
    {
        // Accepts any text: it returns true and adds nothing to errors, in line with HasError,
        // which is always false.
        return true;
    }

    #region IProperty
    /// <summary>
    /// Used to enable disable errors
    /// </summary>
    [Browsable(false)]
    public bool HasError { get => false; }
    #endregion
    #endregion

    #region IDisposable Support
    /// <summary>
    /// Method used to clear memory used.
    /// </summary>
    public void Dispose()
    {
        // Standard dispose pattern: the bool overload does the work and the finalizer call is
        // suppressed.
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }

    private bool disposedValue = false;

    protected virtual void Dispose(bool disposing)
    {
        // disposedValue makes repeat calls do nothing. Each member has this instance's two
        // handlers unregistered before it is disposed and its field cleared, and the null checks
        // skip members that are already null.
        if (!disposedValue)
        {
            if (disposing)
            {
                // DISPOSE MANAGED STATE (MANAGED OBJECTS).

                if (toggleButton != null)
                {
                    toggleButton.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    toggleButton.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    toggleButton.Dispose();
                    toggleButton = null;
                }

                if (tag != null)
                {
                    tag.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    tag.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    tag.Dispose();
                    tag = null;
                }

                if (press != null)
                {
                    press.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    press.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    press.Dispose();
                    press = null;
                }

                if (notPress != null)
                {
                    notPress.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    notPress.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    notPress.Dispose();
                    notPress = null;
                }
            }

            disposedValue = true;
        }
    }
    #endregion
}
