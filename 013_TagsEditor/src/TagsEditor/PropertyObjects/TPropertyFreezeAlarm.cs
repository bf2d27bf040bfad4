/*
 * Binds a numeric tag's freeze alarm to a set of property-grid editors and keeps the two in step
 * in both directions. Editor changes come in through OnEditorPropertyChanged and the public
 * setters, and are written into the alarm that GetFreezeAlarm returns. GetFreezeAlarm returns null
 * unless a tag is attached and its freeze alarm is enabled. Changes made on the alarm come back
 * through OnAlarmPropertyChanging and OnAlarmChanged and are copied into the editors.
 * InitializeEditors either builds editors from the alarm's values or pushes existing editor values
 * into the alarm, then hooks all handlers; DetachEditors unhooks the editor handlers and greys the
 * editors out. The dead-band editor's concrete type follows the tag's StringType, so every
 * dead-band read or write branches on Float versus Integer.
 */
namespace TagsEditor.PropertyObjects;

using Editors.PropertyObjects;
using ConfigSuite.AttributeHelper;
using Kernel.Alarm;
using Kernel.Tag;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

public class TPropertyFreezeAlarm : INotifyPropertyChanged, IEnabledProperties, ICloneable, IComparable, ICommonTagProperty, IDisposable
{
  /// <summary>
  /// Tag whose freeze alarm is edited. It stays null with the parameterless constructor, which then
  /// leaves every editor except isFreezeEnabled unset.
  /// </summary>
  private ITagNumeric tag;
  private PropBool isFreezeEnabled;
  /// <summary>
  /// Holds a PropEditDoubleEnabled for Float tags and a PropEditIntEnabled for Integer tags. For
  /// any other StringType, InitializeEditors creates nothing here.
  /// </summary>
  private IPropertyEnabled freezeDeadBand;
  private PropEditIntEnabled freezeTime;
  private PropEditEnabled freezeMessage;
  private PropEditIntEnabled freezePriority;
  /// <summary>
  /// Starts true in both constructors and is changed only through IsCommonPropertyEqual.
  /// </summary>
  private bool isCommonPropertyEqual;
  /// <summary>
  /// Only stored and returned; nothing else in this class reads it.
  /// </summary>
  private bool isSampleProperty;
  private bool disposed;

  [AttributeDisplayName("DisplayName_IsEnabled")]
  [AttributeDescription("Description_IsEnabled")]
  [Order(0)]
  public PropBool IsFreezeEnabled
  {
    get => this.isFreezeEnabled;
    // Assigning replaces the editor object itself, not just its value, and copies its value into
    // an active alarm's IsEnabled. The new PropBool is not subscribed to OnEditorPropertyChanged
    // here; only the one created in the constructor is.
    set
    {
      this.isFreezeEnabled = value;
      IFreezeAlarm alarm;
      if ((alarm = this.GetFreezeAlarm()) != null)
                alarm.IsEnabled.ValueBool = value.Value;
      this.SetChanged(nameof (IsFreezeEnabled));
    }
  }

  [AttributeDisplayName("DisplayName_DeadBand")]
  [AttributeDescription("Description_DeadBand")]
  [Order(1)]
  public IPropertyEnabled FreezeDeadBand
  {
    get => this.freezeDeadBand;
    set
    {
      this.freezeDeadBand = value;
      // With no active alarm, only the change notification is raised.
      if (this.GetFreezeAlarm() == null)
      {
        this.SetChanged(nameof (FreezeDeadBand));
      }
      else
      {
        EnumTagType enumTagType;
        // Float tags expect a PropEditDoubleEnabled, whose nullable Value must hold a number or
        // .Value throws. Integer tags expect a PropEditIntEnabled. For any other tag type nothing
        // is written to the alarm, but the change is still announced.
        if (tag.StringType != (enumTagType = EnumTagType.Float).ToString())
        {
          if (tag.StringType == (enumTagType = EnumTagType.Integer).ToString())
            this.GetFreezeAlarm().DeadBand.ValueInt = ((PropEditIntEnabled)value).Value;
        }
        else
          this.GetFreezeAlarm().DeadBand.ValueReal = ((PropEditDoubleEnabled)value).Value.Value;
        this.SetChanged(nameof (FreezeDeadBand));
      }
    }
  }

  [Order(2)]
  [AttributeDisplayName("DisplayName_Time")]
  [AttributeDescription("Description_Time")]
  public PropEditIntEnabled FreezeTime
  {
    get => this.freezeTime;
    set
    {
      this.freezeTime = value;
      // The freeze alarm is cast to IWatchDogAlarm to reach Time, so the alarm object must
      // implement that interface or the cast throws.
      if (this.GetFreezeAlarm() != null)
        ((IWatchDogAlarm) this.GetFreezeAlarm()).Time.ValueInt = value.Value;
      this.SetChanged(nameof (FreezeTime));
    }
  }

  [AttributeDisplayName("DisplayName_Message")]
  [AttributeDescription("Description_Message")]
  public PropEditEnabled FreezeMessage
  {
    get => this.freezeMessage;
    set
    {
      this.freezeMessage = value;
      if (this.GetFreezeAlarm() != null)
                this.GetFreezeAlarm().Message.ValueString = value.Text;
      this.SetChanged(nameof (FreezeMessage));
    }
  }

  [AttributeDisplayName("DisplayName_Priority")]
  [AttributeDescription("Description_Priority")]
  public PropEditIntEnabled FreezePriority
  {
    get => this.freezePriority;
    set
    {
      this.freezePriority = value;
      // Both branches raise the same notification; only the alarm write depends on an active
      // alarm.
      if (this.GetFreezeAlarm() != null)
      {
                this.GetFreezeAlarm().Priority.ValueInt = value.Value;
        this.SetChanged(nameof (FreezePriority));
      }
      else
        this.SetChanged(nameof (FreezePriority));
    }
  }

  /// <summary>
  /// With no tag, InitializeEditors returns at once, so only isFreezeEnabled exists. Clone creates
  /// this kind of instance before assigning copied editors through the setters.
  /// </summary>
  public TPropertyFreezeAlarm()
  {
    this.isCommonPropertyEqual = true;
    this.isFreezeEnabled = new PropBool();
    this.InitializeEditors();
    this.isFreezeEnabled.PropertyChanged += new PropertyChangedEventHandler(this.OnEditorPropertyChanged);
  }

  public TPropertyFreezeAlarm(ITagNumeric tag)
  {
    this.isCommonPropertyEqual = true;
    if (tag == null)
      throw new ArgumentException(nameof (tag));
    this.tag = tag;
    this.isFreezeEnabled = new PropBool();
    // The enabled flag is read from the alarm before InitializeEditors runs, because that method
    // uses it to enable or disable every other editor.
    if (this.tag != null && this.tag.IsFreezeAlarmEnabled)
      this.isFreezeEnabled.Value = this.GetFreezeAlarm().IsEnabled.ValueBool;
    this.InitializeEditors();
    this.isFreezeEnabled.PropertyChanged += new PropertyChangedEventHandler(this.OnEditorPropertyChanged);
  }

  /// <summary>
  /// Works in two directions for each editor. A null editor is created and loaded from the alarm,
  /// while an existing one has its value pushed into the alarm. Example: the constructor's call
  /// finds freezePriority null and copies Priority.ValueInt into it. A later call from
  /// OnEditorPropertyChanged, after re-enabling, finds it set and writes its Value back to
  /// Priority.
  /// </summary>
  private void InitializeEditors()
  {
    // Without a tag there is no type to choose the dead-band editor from, so nothing is built.
    if (this.tag == null)
      return;
    string tagType = tag.StringType;
    if (this.freezeDeadBand == null)
    {
      if (tagType == EnumTagType.Float.ToString())
        this.freezeDeadBand = new PropEditDoubleEnabled();
      else if (tagType == EnumTagType.Integer.ToString())
        this.freezeDeadBand = new PropEditIntEnabled();
      // The dead band is loaded only when the alarm exists and has one; otherwise the new editor
      // keeps its default value.
      if (this.GetFreezeAlarm() != null && this.GetFreezeAlarm().DeadBand != null)
      {
        if (tagType == EnumTagType.Float.ToString())
          ((PropEditDoubleEnabled)this.freezeDeadBand).Value = new double?(this.GetFreezeAlarm().DeadBand.ValueReal);
        else if (tagType == EnumTagType.Integer.ToString())
          ((PropEditIntEnabled)this.freezeDeadBand).Value = this.GetFreezeAlarm().DeadBand.ValueInt;
      }
    }
    else if (this.GetFreezeAlarm() != null && this.GetFreezeAlarm().DeadBand != null)
    {
      if (tagType == EnumTagType.Float.ToString())
        this.GetFreezeAlarm().DeadBand.ValueReal = ((PropEditDoubleEnabled)this.freezeDeadBand).Value.Value;
      else if (tagType == EnumTagType.Integer.ToString())
        this.GetFreezeAlarm().DeadBand.ValueInt = ((PropEditIntEnabled)this.freezeDeadBand).Value;
    }
    if (this.freezePriority == null)
    {
      this.freezePriority = new PropEditIntEnabled();
      if (this.GetFreezeAlarm() != null && this.GetFreezeAlarm().Priority != null)
                freezePriority.Value = this.GetFreezeAlarm().Priority.ValueInt;
    }
    else if (this.GetFreezeAlarm() != null && this.GetFreezeAlarm().Priority != null)
            this.GetFreezeAlarm().Priority.ValueInt = freezePriority.Value;
    if (this.freezeMessage == null)
    {
      // The message editor accepts reserved words; the else branch sets the same flag on an
      // existing editor.
      this.freezeMessage = new PropEditEnabled()
      {
        AcceptReservedWords = true
      };
      if (this.GetFreezeAlarm() != null && this.GetFreezeAlarm().Message != null)
                freezeMessage.Text = this.GetFreezeAlarm().Message.ValueString;
    }
    else
    {
      this.freezeMessage.AcceptReservedWords = true;
      if (this.GetFreezeAlarm() != null && this.GetFreezeAlarm().Message != null)
                this.GetFreezeAlarm().Message.ValueString = freezeMessage.Text;
    }
    // Time lives on the IWatchDogAlarm view of the freeze alarm, which is why the casts appear
    // here.
    if (this.freezeTime == null)
    {
      this.freezeTime = new PropEditIntEnabled();
      if (this.GetFreezeAlarm() != null && ((IWatchDogAlarm) this.GetFreezeAlarm()).Time != null)
                freezeTime.Value = ((IWatchDogAlarm) this.GetFreezeAlarm()).Time.ValueInt;
    }
    else if (this.GetFreezeAlarm() != null && ((IWatchDogAlarm) this.GetFreezeAlarm()).Time != null)
      ((IWatchDogAlarm) this.GetFreezeAlarm()).Time.ValueInt = freezeTime.Value;
    ((INotifyPropertyChanged) this.freezeDeadBand).PropertyChanged += new PropertyChangedEventHandler(this.OnEditorPropertyChanged);
    this.freezePriority.PropertyChanged += new PropertyChangedEventHandler(this.OnEditorPropertyChanged);
    ((INotifyPropertyChanged) this.freezeTime).PropertyChanged += new PropertyChangedEventHandler(this.OnEditorPropertyChanged);
        freezeMessage.PropertyChanged += new PropertyChangedEventHandler(this.OnEditorPropertyChanged);
    // These alarm-side registrations route changes made on the alarm back into the editors.
    // DeadBand, Time and IsEnabled go through OnAlarmPropertyChanging, and Message and Priority
    // through OnAlarmChanged.
    if (this.GetFreezeAlarm() != null)
    {
      this.GetFreezeAlarm().DeadBand.RegisterOnChanging(new PropertyChangingHandler(this.OnAlarmPropertyChanging));
      ((IWatchDogAlarm) this.GetFreezeAlarm()).Time.RegisterOnChanging(new PropertyChangingHandler(this.OnAlarmPropertyChanging));
            this.GetFreezeAlarm().RegisterOnChanged(new PropertyChangedAlarmHandler(this.OnAlarmChanged));
            this.GetFreezeAlarm().IsEnabled.RegisterOnChanging(new PropertyChangingHandler(this.OnAlarmPropertyChanging));
    }
    // Editor availability follows the enabled flag: all four editors are enabled together or
    // disabled together.
    if (this.isFreezeEnabled.Value)
    {
      this.freezeMessage.IsEnabled = true;
      this.freezePriority.IsEnabled = true;
      this.freezeTime.IsEnabled = true;
      this.freezeDeadBand.IsEnabled = true;
    }
    else
    {
      this.freezeMessage.IsEnabled = false;
      this.freezePriority.IsEnabled = false;
      this.freezeTime.IsEnabled = false;
      this.freezeDeadBand.IsEnabled = false;
    }
    // The four refresh notifications are raised while the alarm's CanPush is false, and CanPush is
    // set back to true afterwards.
    if (this.GetFreezeAlarm() != null)
      ((IWatchDogAlarm) this.GetFreezeAlarm()).CanPush = false;
    this.SetChanged("FreezeDeadBand");
    this.SetChanged("FreezeTime");
    this.SetChanged("FreezeMessage");
    this.SetChanged("FreezePriority");
    if (this.GetFreezeAlarm() != null)
      ((IWatchDogAlarm) this.GetFreezeAlarm()).CanPush = true;
  }

  /// <summary>
  /// Undoes only the editor side of InitializeEditors. The OnEditorPropertyChanged subscriptions
  /// are removed and all four editors are greyed out, while the alarm-side registrations stay in
  /// place.
  /// </summary>
  private void DetachEditors()
  {
    ((INotifyPropertyChanged) this.freezeDeadBand).PropertyChanged -= new PropertyChangedEventHandler(this.OnEditorPropertyChanged);
    this.freezePriority.PropertyChanged -= new PropertyChangedEventHandler(this.OnEditorPropertyChanged);
    ((INotifyPropertyChanged) this.freezeTime).PropertyChanged -= new PropertyChangedEventHandler(this.OnEditorPropertyChanged);
        freezeMessage.PropertyChanged -= new PropertyChangedEventHandler(this.OnEditorPropertyChanged);
    this.freezeDeadBand.IsEnabled = false;
    this.freezePriority.IsEnabled = false;
    this.freezeTime.IsEnabled = false;
    this.freezeMessage.IsEnabled = false;
    // Uses the same CanPush bracket as InitializeEditors around the refresh notifications.
    if (this.GetFreezeAlarm() != null)
      ((IWatchDogAlarm) this.GetFreezeAlarm()).CanPush = false;
    this.SetChanged("FreezeDeadBand");
    this.SetChanged("FreezeTime");
    this.SetChanged("FreezeMessage");
    this.SetChanged("FreezePriority");
    if (this.GetFreezeAlarm() != null)
      ((IWatchDogAlarm) this.GetFreezeAlarm()).CanPush = true;
  }

  /// <summary>
  /// Central handler for editor-side changes. The sender identifies which editor changed, and that
  /// editor's value is written into the active alarm.
  /// </summary>
  private void OnEditorPropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    // Editors also report IsCommonPropertyEqual changes; these carry no alarm value and are
    // ignored.
    if (e.PropertyName == "IsCommonPropertyEqual")
      return;
    if (sender == this.isFreezeEnabled)
    {
      this.SetChanged("IsFreezeEnabled");
      // Enabling switches the tag's freeze alarm on first, so GetFreezeAlarm returns it.
      // InitializeEditors then pushes the existing editor values into the alarm and re-enables the
      // editors.
      if (this.isFreezeEnabled.Value)
      {
        if (this.tag != null)
        {
          this.tag.IsFreezeAlarmEnabled = true;
                    tag.FreezeAlarm.IsEnabled.ValueBool = true;
        }
        this.InitializeEditors();
      }
      else if (this.tag == null || this.tag.IsFreezeAlarmEnabled)
      {
        // Disabling runs only when the tag has the alarm on, or when there is no tag. Editors are
        // detached while GetFreezeAlarm still returns the alarm, so DetachEditors' CanPush bracket
        // reaches it; only then are the alarm's IsEnabled and the tag flag cleared.
        this.DetachEditors();
        if (this.tag != null)
        {
          if (this.tag.FreezeAlarm != null)
                        tag.FreezeAlarm.IsEnabled.ValueBool = false;
          this.tag.IsFreezeAlarmEnabled = false;
        }
      }
    }
    else
    {
      if (sender == this.freezeTime)
      {
        this.SetChanged("FreezeTime");
        if (this.GetFreezeAlarm() != null)
          ((IWatchDogAlarm) this.GetFreezeAlarm()).Time.ValueInt = freezeTime.Value;
      }
      else if (sender == this.freezeMessage)
      {
        this.SetChanged("FreezeMessage");
        if (this.GetFreezeAlarm() != null)
                    this.GetFreezeAlarm().Message.ValueString = freezeMessage.Text;
      }
      else if (sender == this.freezePriority)
      {
        this.SetChanged("FreezePriority");
        if (this.GetFreezeAlarm() != null)
                    this.GetFreezeAlarm().Priority.ValueInt = freezePriority.Value;
      }
      else if (sender == this.freezeDeadBand)
      {
        this.SetChanged("FreezeDeadBand");
        if (this.GetFreezeAlarm() != null)
        {
          // Dead-band writes follow the tag type in the same way as the FreezeDeadBand setter.
          if (tag.StringType == EnumTagType.Float.ToString())
            this.GetFreezeAlarm().DeadBand.ValueReal = ((PropEditDoubleEnabled)this.freezeDeadBand).Value.Value;
          else if (tag.StringType == EnumTagType.Integer.ToString())
            this.GetFreezeAlarm().DeadBand.ValueInt = ((PropEditIntEnabled)this.freezeDeadBand).Value;
        }
      }
    }
  }

  /// <summary>
  /// Called after an alarm property changes. Only Message and Priority are mirrored into their
  /// editors, other names are ignored, and true is returned in every case.
  /// </summary>
  private bool OnAlarmChanged(AbstractAlarm alarm, string propertyName, object value)
  {
    switch (propertyName)
    {
      case "Message":
                freezeMessage.Text = value.ToString();
        break;
      case "Priority":
                freezePriority.Value = Convert.ToInt32(value);
        break;
    }
    return true;
  }

  /// <summary>
  /// Called when Time, DeadBand or IsEnabled on the alarm is about to change. The incoming value is
  /// converted and copied into the matching editor, and true is returned whatever the property.
  /// </summary>
  private bool OnAlarmPropertyChanging(ITagProperty property, int changeKind, object value)
  {
    // Properties are matched by reference against the members of the current freeze alarm.
    if (property == ((IWatchDogAlarm)GetFreezeAlarm()).Time)
            freezeTime.Value = Convert.ToInt32(value);
    else if (property == GetFreezeAlarm().DeadBand)
    {
      EnumTagType enumTagType;
      if (tag.StringType == (enumTagType = EnumTagType.Float).ToString())
        ((PropEditDoubleEnabled)this.freezeDeadBand).Value = new double?(Convert.ToDouble(value));
      else if (tag.StringType == (enumTagType = EnumTagType.Integer).ToString())
        ((PropEditIntEnabled)this.freezeDeadBand).Value = Convert.ToInt32(value);
    }
    else if (property == GetFreezeAlarm().IsEnabled)
      this.isFreezeEnabled.Value = Convert.ToBoolean(value);
    return true;
  }

  /// <summary>
  /// Returns null when there is no tag or the tag's freeze alarm is switched off. Every write
  /// guarded by this check therefore reaches the alarm only while the alarm is enabled.
  /// </summary>
  private IFreezeAlarm GetFreezeAlarm()
  {
    if (this.tag == null)
      return null;
    return !this.tag.IsFreezeAlarmEnabled ? null : this.tag.FreezeAlarm;
  }

  /// <summary>
  /// Always reads null and ignores assignments; it is hidden from the property grid.
  /// </summary>
  [Browsable(false)]
  public string LayoutValue
  {
    get => null;
    set
    {
    }
  }

  public event PropertyChangedEventHandler PropertyChanged;

  /// <summary>
  /// Raises PropertyChanged only when at least one handler is attached.
  /// </summary>
  protected void SetChanged(string prop)
  {
    if (this.PropertyChanged == null)
      return;
    this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
  }

  /// <summary>
  /// Removes every handler whose Method equals the new one, then adds the new one, so registering
  /// the same handler twice leaves a single subscription. Matching ignores the target object, so
  /// the same method bound to another instance is removed too.
  /// </summary>
  public virtual void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
  {
    if (this.PropertyChanged != null)
      this.UnregisterOnPropertyChanged(handler);
    this.PropertyChanged += handler;
  }

  public virtual void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
  {
    if (this.PropertyChanged == null)
      return;
    foreach (Delegate invocation in this.PropertyChanged.GetInvocationList())
    {
      if (invocation.Method == handler.Method)
        this.PropertyChanged -= (PropertyChangedEventHandler) invocation;
    }
  }

  public event PropertyChangingEventHandler PropertyChanging;

  protected void SetChanging(string prop)
  {
    if (this.PropertyChanging == null)
      return;
    this.PropertyChanging(this, new PropertyChangingEventArgs(prop));
  }

  /// <summary>
  /// Unlike RegisterOnPropertyChanged, this removes only the first handler with the same Method
  /// before adding.
  /// </summary>
  public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
  {
    if (this.PropertyChanging != null)
    {
      foreach (Delegate invocation in this.PropertyChanging.GetInvocationList())
      {
        if (invocation.Method == handler.Method)
        {
          this.PropertyChanging -= (PropertyChangingEventHandler) invocation;
          break;
        }
      }
    }
    this.PropertyChanging += handler;
  }

  /// <summary>
  /// Removes every handler whose Method matches, whatever its target object.
  /// </summary>
  public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
  {
    if (this.PropertyChanging == null)
      return;
    foreach (Delegate invocation in this.PropertyChanging.GetInvocationList())
    {
      if (invocation.Method == handler.Method)
        this.PropertyChanging -= (PropertyChangingEventHandler) invocation;
    }
  }

  /// <summary>
  /// Builds a tag-less instance through the parameterless constructor and assigns cloned editors
  /// through the setters. With no tag, those setters raise notifications but write to no alarm, and
  /// the copied editors are not subscribed to the copy's OnEditorPropertyChanged.
  /// </summary>
  public object Clone()
  {
    object obj = Activator.CreateInstance(this.GetType());
    ((TPropertyFreezeAlarm) obj).IsFreezeEnabled = ((System.ICloneable) this.IsFreezeEnabled).Clone() as PropBool;
    ((TPropertyFreezeAlarm)obj).FreezeDeadBand = ((System.ICloneable) this.FreezeDeadBand).Clone() as IPropertyEnabled;
    ((TPropertyFreezeAlarm) obj).FreezeTime = ((System.ICloneable) ((PropEditInt) this.FreezeTime)).Clone() as PropEditIntEnabled;
    ((TPropertyFreezeAlarm)obj).FreezeMessage = ((System.ICloneable) ((PropEdit) this.FreezeMessage)).Clone() as PropEditEnabled;
    ((TPropertyFreezeAlarm) obj).FreezePriority = ((System.ICloneable) ((PropEditInt) this.FreezePriority)).Clone() as PropEditIntEnabled;
    return obj;
  }

  /// <summary>
  /// Returns only 0 or 1. It is 0 when the enabled flag, time, dead band, message and priority all
  /// compare equal, and 1 otherwise, including when obj is not this type. It works as an equality
  /// test rather than an ordering.
  /// </summary>
  public int CompareTo(object obj)
  {
    if (!(obj is TPropertyFreezeAlarm a))
      return 1;
    return ((System.IComparable) a.IsFreezeEnabled).CompareTo(IsFreezeEnabled) != 0 ? 1 : (((System.IComparable) ((PropEditInt) a.FreezeTime)).CompareTo(FreezeTime) != 0 ? 1 : (((System.IComparable) a.FreezeDeadBand).CompareTo(FreezeDeadBand) != 0 ? 1 : (((System.IComparable) ((PropEdit) a.FreezeMessage)).CompareTo(FreezeMessage) != 0 ? 1 : (((System.IComparable) ((PropEditInt) a.FreezePriority)).CompareTo(FreezePriority) != 0 ? 1 : 0))));
  }

  /// <summary>
  /// Copies one named sub-value from another instance into this instance's editor, using the
  /// editor's own SetValue. Unknown names and other object types are ignored. The dead-band case
  /// picks the editor cast from this tag's type.
  /// </summary>
  public virtual void SetValue(object newValue, string propertyName)
  {
    if (!(newValue is TPropertyFreezeAlarm y))
      return;
    switch (propertyName)
    {
      case "IsFreezeEnabled":
        this.isFreezeEnabled.SetValue(y.isFreezeEnabled, "Value");
        break;
      case "FreezeTime":
                freezeTime.SetValue(y.freezeTime, "Value");
        break;
      case "FreezeDeadBand":
        if (tag.StringType == EnumTagType.Float.ToString())
          ((PropEditDoubleEnabled)this.freezeDeadBand).SetValue(y.freezeDeadBand, "Value");
        else if (tag.StringType == EnumTagType.Integer.ToString())
          ((PropEditIntEnabled)this.freezeDeadBand).SetValue(y.freezeDeadBand, "Value");
        break;
      case "FreezeMessage":
                freezeMessage.SetValue(y.freezeMessage, "Text");
        break;
      case "FreezePriority":
                freezePriority.SetValue(y.freezePriority, "Value");
        break;
    }
  }

  /// <summary>
  /// Raises a change notification only when the value actually changes.
  /// </summary>
  [Browsable(false)]
  public virtual bool IsCommonPropertyEqual
  {
    get => this.isCommonPropertyEqual;
    set
    {
      if (this.isCommonPropertyEqual == value)
        return;
      this.isCommonPropertyEqual = value;
      this.SetChanged(nameof (IsCommonPropertyEqual));
    }
  }

  [Browsable(false)]
  public virtual bool IsSampleProperty
  {
    get => this.isSampleProperty;
    set => this.isSampleProperty = value;
  }

  /// <summary>
  /// Uses reflection on the runtime type. A property counts when its declared type is
  /// IPropertyEnabled or implements that interface.
  /// </summary>
  public List<string> GetPropertiesNamesToEnabled()
  {
    return this.GetType().GetProperties().Cast<PropertyInfo>()
      .Where<PropertyInfo>(oProperty => oProperty.PropertyType.Equals(typeof(IPropertyEnabled)) || ((IEnumerable<System.Type>)oProperty.PropertyType.GetInterfaces()).Contains<System.Type>(typeof(IPropertyEnabled)))
      .Select<PropertyInfo, string>(oProperty => oProperty.Name)
      .ToList<string>();
  }

  /// <summary>
  /// Returns the name of the single PropBool-typed property, which in this class is
  /// IsFreezeEnabled. With zero or several such properties, an empty string is returned.
  /// </summary>
  public virtual string GetIsEnabledPropertyName()
  {
    List<string> stringList = this.GetType().GetProperties().Cast<PropertyInfo>()
      .Where<PropertyInfo>(oProperty => oProperty.PropertyType == typeof(PropBool))
      .Select<PropertyInfo, string>(oProperty => oProperty.Name)
      .ToList<string>();
    return stringList.Count != 1 ? "" : stringList[0];
  }

  /// <summary>
  /// Sets the enabled flag, and in the same call sets the four editors' IsEnabled directly.
  /// </summary>
  [Browsable(false)]
  public bool IsEnabled
  {
    get => this.isFreezeEnabled.Value;
    set
    {
      this.isFreezeEnabled.Value = value;
      if (value)
      {
        this.freezeDeadBand.IsEnabled = true;
        this.freezeTime.IsEnabled = true;
        this.freezeMessage.IsEnabled = true;
        this.freezePriority.IsEnabled = true;
      }
      else
      {
        this.freezeTime.IsEnabled = false;
        this.freezeDeadBand.IsEnabled = false;
        this.freezeMessage.IsEnabled = false;
        this.freezePriority.IsEnabled = false;
      }
    }
  }

  /// <summary>
  /// Follows the standard dispose pattern; the disposed flag makes a second call do nothing.
  /// </summary>
  public virtual void Dispose()
  {
    this.Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing)
  {
    if (this.disposed)
      return;
    // Managed cleanup removes the editor subscriptions and the alarm registrations, then disposes
    // the owned editors and clears their fields. The instance must not be used afterwards.
    if (disposing)
    {
      ((INotifyPropertyChanged) this.freezeDeadBand).PropertyChanged -= new PropertyChangedEventHandler(this.OnEditorPropertyChanged);
      this.freezePriority.PropertyChanged -= new PropertyChangedEventHandler(this.OnEditorPropertyChanged);
      ((INotifyPropertyChanged) this.freezeTime).PropertyChanged -= new PropertyChangedEventHandler(this.OnEditorPropertyChanged);
            freezeMessage.PropertyChanged -= new PropertyChangedEventHandler(this.OnEditorPropertyChanged);
      // Alarm handlers are removed from the tag's freeze alarm whether or not it is enabled.
      IFreezeAlarm freezeAlarm = this.tag?.FreezeAlarm;
      if (freezeAlarm != null)
      {
        ((IWatchDogAlarm) freezeAlarm).Time.UnregisterOnChanging(new PropertyChangingHandler(this.OnAlarmPropertyChanging));
        freezeAlarm.DeadBand.UnregisterOnChanging(new PropertyChangingHandler(this.OnAlarmPropertyChanging));
                freezeAlarm.IsEnabled.UnregisterOnChanging(new PropertyChangingHandler(this.OnAlarmPropertyChanging));
                freezeAlarm.UnregisterOnChanged(new PropertyChangedAlarmHandler(this.OnAlarmChanged));
      }
      this.isFreezeEnabled.Dispose();
      this.isFreezeEnabled = null;
      ((IDisposable) this.freezeDeadBand).Dispose();
      this.freezeDeadBand = null;
      this.freezePriority.Dispose();
      this.freezePriority = null;
      this.freezeMessage.Dispose();
      this.freezeMessage = null;
    }
    this.disposed = true;
  }
}
