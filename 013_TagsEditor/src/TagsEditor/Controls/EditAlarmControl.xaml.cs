/*
 * Holds the editable alarm settings of one tag as a bindable item, grouped into LoLo, Lo, Hi,
 * HiHi, Deviation, Freeze, WatchDog, True, False, Enumeration and alarm history. Each group has a
 * bool enable flag plus string-backed limits, messages and priorities. Every setter follows the
 * same sequence: return early when the value is unchanged or fails IsValid, raise PropertyChanging
 * with the group name, store the field, then raise PropertyChanged with the property name. IsFloat
 * decides whether numeric text must parse as an integer or as a double. Subscribers attach through
 * the Register methods, which remove an existing entry with the same method before adding the new
 * one.
 */
namespace TagsEditor.Controls {
  using ConfigSuite.AttributeHelper;
  using ConfigSuite.ProjectSettings;
  using Kernel.Alarm;
  using Microsoft.Win32;
  using OPCHDAClientEditor;
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;

  /// <summary>
  /// IsFloat, IsNumeric and IsBoolean are only read inside this class. IsFloat chooses integer or
  /// double parsing for limits, hysteresis, Variance, DeadBand and FreezeTime, while the other two
  /// flags only feed HasAlarm.
  /// </summary>
  public class TagAlarmItem : INotifyPropertyChanged {

    /// <summary>
    /// These identity and type properties are plain auto-properties that raise no change events, so
    /// a binding will not refresh if they are reassigned after it is attached.
    /// </summary>
    public string TagName { get; set; }
    public int WrapperIndex { get; set; }
    public int RowIndex { get; set; }
    #region Tag properties

    public string TagType { get; set; }
    public bool IsNumeric { get; set; }

    public bool IsFloat { get; set; }

    public bool IsBoolean { get; set; }
    #endregion

    #region Properties

    /// <summary>
    /// Computed on every read and never announced through PropertyChanged. For example, IsBoolean
    /// false and IsNumeric true gives true, and both false gives false. The alarm history
    /// attributes below name this property as their dependency.
    /// </summary>
    public bool HasAlarm {
      get {
        if(IsBoolean)
          return true;
        else if(IsNumeric)
          return true;
        else
          return false;
      }
    }

    #region LoLo
    bool loLoIsEnabled = false;
    /// <summary>
    /// Enable flags pass null as the fourth attribute argument. Every other member of the group
    /// passes the name of this flag, "LoLoIsEnabled".
    /// </summary>
    [AlarmProperty("LoLo", true, false, null, true)]
    public bool LoLoIsEnabled {
      get { return loLoIsEnabled; }
      set {
        if(loLoIsEnabled != value) {
          // This runs before the field is assigned, so a PropertyChanging handler still reads the
          // old value. The argument is the group name, not the property name, so one handler sees
          // every LoLo member change reported as "LoLo".
          SetChanging("LoLo");
          loLoIsEnabled = value;
          NotifyPropertyChanged("LoLoIsEnabled");
        }
      }
    }

    string loLoLimit = "0";
    [AlarmProperty("LoLo", true, false, "LoLoIsEnabled", true)]
    public string LoLoLimit {
      get { return loLoLimit; }
      set {
        // Invalid text is dropped silently: the old value stays and no event fires. With IsFloat
        // false, "12.5" fails int parsing and is ignored, but "12.5%" is accepted because a
        // percent sign forces double parsing. "1%%" is always rejected.
        if(loLoLimit != value && IsValid(IsFloat, value, true)) {
          SetChanging("LoLo");
          loLoLimit = value;
          NotifyPropertyChanged("LoLoLimit");
        }
      }
    }

    string loLoMessage;
    [AlarmProperty("LoLo", true, false, "LoLoIsEnabled", false)]
    public string LoLoMessage {
      get { return loLoMessage; }
      set {
        // Messages are not validated, so null, empty or any other text is stored as given.
        if(loLoMessage != value) {
          SetChanging("LoLo");
          loLoMessage = value;
          NotifyPropertyChanged("LoLoMessage");
        }
      }
    }

    /// <summary>
    /// Starts null, while the Deviation, Freeze, WatchDog, True and False priorities start at "0".
    /// The constructor does not set the LoLo to HiHi priorities either.
    /// </summary>
    string loLoPriority;
    [AlarmProperty("LoLo", true, false, "LoLoIsEnabled", true)]
    public string LoLoPriority {
      get { return loLoPriority; }
      set {
        // Priorities must parse as an int whatever IsFloat is: "3" is accepted, while "3.0" and
        // "3%" are rejected because percent is not allowed here.
        if(loLoPriority != value && IsValid(false, value)) {
          SetChanging("LoLo");
          loLoPriority = value;
          NotifyPropertyChanged("LoLoPriority");
        }
      }
    }

    /// <summary>
    /// Unlike the other LoLo members, hysteresis carries no AlarmProperty attribute. It is
    /// validated exactly like the limit, percent included.
    /// </summary>
    string loLoHysteresis = "0";
    public string LoLoHysteresis {
      get { return loLoHysteresis; }
      set {
        if(loLoHysteresis != value && IsValid(IsFloat, value, true)) {
          SetChanging("LoLo");
          loLoHysteresis = value;
          NotifyPropertyChanged("LoLoHysteresis");
        }
      }
    }
    #endregion

    #region Lo

    bool loIsEnabled = false;
    /// <summary>
    /// The Lo, Hi and HiHi groups repeat the LoLo pattern member for member. Only the group name
    /// passed to SetChanging and to the attributes differs.
    /// </summary>
    [AlarmProperty("Lo", true, false, null, true)]
    public bool LoIsEnabled {
      get { return loIsEnabled; }
      set {
        if(loIsEnabled != value) {
          SetChanging("Lo");
          loIsEnabled = value;
          NotifyPropertyChanged("LoIsEnabled");
        }
      }
    }

    string loLimit = "0";
    [AlarmProperty("Lo", true, false, "LoIsEnabled", true)]
    public string LoLimit {
      get { return loLimit; }
      set {
        if(loLimit != value && IsValid(IsFloat, value, true)) {
          SetChanging("Lo");
          loLimit = value;
          NotifyPropertyChanged("LoLimit");
        }
      }
    }

    string loMessage;
    [AlarmProperty("Lo", true, false, "LoIsEnabled", false)]
    public string LoMessage {
      get { return loMessage; }
      set {
        if(loMessage != value) {
          SetChanging("Lo");
          loMessage = value;
          NotifyPropertyChanged("LoMessage");
        }
      }
    }

    string loPriority;
    [AlarmProperty("Lo", true, false, "LoIsEnabled", true)]
    public string LoPriority {
      get { return loPriority; }
      set {
        if(loPriority != value && IsValid(false, value)) {
          SetChanging("Lo");
          loPriority = value;
          NotifyPropertyChanged("LoPriority");
        }
      }
    }

    string loHysteresis = "0";
    public string LoHysteresis {
      get { return loHysteresis; }
      set {
        if(loHysteresis != value && IsValid(IsFloat, value, true)) {
          SetChanging("Lo");
          loHysteresis = value;
          NotifyPropertyChanged("LoHysteresis");
        }
      }
    }
    #endregion

    #region Hi

    bool hiIsEnabled = false;
    [AlarmProperty("Hi", true, false, null, true)]
    public bool HiIsEnabled {
      get { return hiIsEnabled; }
      set {
        if(hiIsEnabled != value) {
          SetChanging("Hi");
          hiIsEnabled = value;
          NotifyPropertyChanged("HiIsEnabled");
        }
      }
    }
    string hiLimit = "0";
    [AlarmProperty("Hi", true, false, "HiIsEnabled", true)]
    public string HiLimit {
      get { return hiLimit; }
      set {
        if(hiLimit != value && IsValid(IsFloat, value, true)) {
          SetChanging("Hi");
          hiLimit = value;
          NotifyPropertyChanged("HiLimit");
        }
      }
    }

    string hiMessage;
    [AlarmProperty("Hi", true, false, "HiIsEnabled", false)]
    public string HiMessage {
      get { return hiMessage; }
      set {
        if(hiMessage != value) {
          SetChanging("Hi");
          hiMessage = value;
          NotifyPropertyChanged("HiMessage");
        }
      }
    }

    string hiPriority;
    [AlarmProperty("Hi", true, false, "HiIsEnabled", true)]
    public string HiPriority {
      get { return hiPriority; }
      set {
        if(hiPriority != value && IsValid(false, value)) {
          SetChanging("Hi");
          hiPriority = value;
          NotifyPropertyChanged("HiPriority");
        }
      }
    }

    string hiHysteresis = "0";
    public string HiHysteresis {
      get { return hiHysteresis; }
      set {
        if(hiHysteresis != value && IsValid(IsFloat, value, true)) {
          SetChanging("Hi");
          hiHysteresis = value;
          NotifyPropertyChanged("HiHysteresis");
        }
      }
    }
    #endregion

    #region HiHi

    bool hiHiIsEnabled = false;
    [AlarmProperty("HiHi", true, false, null, true)]
    public bool HiHiIsEnabled {
      get { return hiHiIsEnabled; }
      set {
        if(hiHiIsEnabled != value) {
          SetChanging("HiHi");
          hiHiIsEnabled = value;
          NotifyPropertyChanged("HiHiIsEnabled");
        }
      }
    }

    string hiHiLimit = "0";
    [AlarmProperty("HiHi", true, false, "HiHiIsEnabled", true)]
    public string HiHiLimit {
      get { return hiHiLimit; }
      set {
        if(hiHiLimit != value && IsValid(IsFloat, value, true)) {
          SetChanging("HiHi");
          hiHiLimit = value;
          NotifyPropertyChanged("HiHiLimit");
        }
      }
    }

    string hiHiMessage;
    [AlarmProperty("HiHi", true, false, "HiHiIsEnabled", false)]
    public string HiHiMessage {
      get { return hiHiMessage; }
      set {
        if(hiHiMessage != value) {
          SetChanging("HiHi");
          hiHiMessage = value;
          NotifyPropertyChanged("HiHiMessage");
        }
      }
    }

    string hiHiPriority;
    [AlarmProperty("HiHi", true, false, "HiHiIsEnabled", true)]
    public string HiHiPriority {
      get { return hiHiPriority; }
      set {
        if(hiHiPriority != value && IsValid(false, value)) {
          SetChanging("HiHi");
          hiHiPriority = value;
          NotifyPropertyChanged("HiHiPriority");
        }
      }
    }

    string hiHiHysteresis = "0";
    public string HiHiHysteresis {
      get { return hiHiHysteresis; }
      set {
        if(hiHiHysteresis != value && IsValid(IsFloat, value, true)) {
          SetChanging("HiHi");
          hiHiHysteresis = value;
          NotifyPropertyChanged("HiHiHysteresis");
        }
      }
    }
    #endregion

    #region Deviation

    bool deviationIsEnabled = false;
    [AlarmProperty("Deviation", true, false, null, true)]
    public bool DeviationIsEnabled {
      get { return deviationIsEnabled; }
      set {
        if(deviationIsEnabled != value) {
          SetChanging("Deviation");
          deviationIsEnabled = value;
          NotifyPropertyChanged("DeviationIsEnabled");
        }
      }
    }

    string variance = "0";
    [AlarmProperty("Deviation", true, false, "DeviationIsEnabled", true)]
    public string Variance {
      get { return variance; }
      set {
        // Follows IsFloat but does not allow percent, so "5%" is rejected even though the level
        // limits accept it.
        if(variance != value && IsValid(IsFloat, value)) {
          SetChanging("Deviation");
          variance = value;
          NotifyPropertyChanged("Variance");
        }
      }
    }

    string timeToLevelUp = "0";
    [AlarmProperty("Deviation", true, false, "DeviationIsEnabled", true)]
    public string TimeToLevelUp {
      get { return timeToLevelUp; }
      set {
        // Integer only, whatever IsFloat is.
        if(timeToLevelUp != value && IsValid(false, value)) {
          SetChanging("Deviation");
          timeToLevelUp = value;
          NotifyPropertyChanged("TimeToLevelUp");
        }
      }
    }

    string deviationMessage;
    [AlarmProperty("Deviation", true, false, "DeviationIsEnabled", false)]
    public string DeviationMessage {
      get { return deviationMessage; }
      set {
        if(deviationMessage != value) {
          SetChanging("Deviation");
          deviationMessage = value;
          NotifyPropertyChanged("DeviationMessage");
        }
      }
    }

    /// <summary>
    /// Defaults to "0" both here and in the constructor.
    /// </summary>
    string deviationPriority = "0";
    [AlarmProperty("Deviation", true, false, "DeviationIsEnabled", true)]
    public string DeviationPriority {
      get { return deviationPriority; }
      set {
        if(deviationPriority != value && IsValid(false, value)) {
          SetChanging("Deviation");
          deviationPriority = value;
          NotifyPropertyChanged("DeviationPriority");
        }
      }
    }
    #endregion

    #region Freeze

    bool freezeIsEnabled = false;
    [AlarmProperty("Freeze", true, false, null, true)]
    public bool FreezeIsEnabled {
      get { return freezeIsEnabled; }
      set {
        if(freezeIsEnabled != value) {
          SetChanging("Freeze");
          freezeIsEnabled = value;
          NotifyPropertyChanged("FreezeIsEnabled");
        }
      }
    }

    string deadBand = "0";
    [AlarmProperty("Freeze", true, false, "FreezeIsEnabled", true)]
    public string DeadBand {
      get { return deadBand; }
      set {
        // Same rule as Variance: float or integer depending on IsFloat, and no percent sign.
        if(deadBand != value && IsValid(IsFloat, value)) {
          SetChanging("Freeze");
          deadBand = value;
          NotifyPropertyChanged("DeadBand");
        }
      }
    }
    string freezeTime = "0";
    [AlarmProperty("Freeze", true, false, "FreezeIsEnabled", true)]
    public string FreezeTime {
      get { return freezeTime; }
      set {
        // Uses IsFloat, so "1.5" is accepted for a float tag, whereas the WatchDog Time below
        // always requires an integer.
        if(freezeTime != value && IsValid(IsFloat, value)) {
          SetChanging("Freeze");
          freezeTime = value;
          NotifyPropertyChanged("FreezeTime");
        }
      }
    }
    string freezeMessage;
    [AlarmProperty("Freeze", true, false, "FreezeIsEnabled", false)]
    public string FreezeMessage {
      get { return freezeMessage; }
      set {
        if(freezeMessage != value) {
          SetChanging("Freeze");
          freezeMessage = value;
          NotifyPropertyChanged("FreezeMessage");
        }
      }
    }

    string freezePriority = "0";
    [AlarmProperty("Freeze", true, false, "FreezeIsEnabled", true)]
    public string FreezePriority {
      get { return freezePriority; }
      set {
        if(freezePriority != value && IsValid(false, value)) {
          SetChanging("Freeze");
          freezePriority = value;
          NotifyPropertyChanged("FreezePriority");
        }
      }
    }

    #endregion

    #region WatchDog

    bool watchDogIsEnabled = false;
    [AlarmProperty("WatchDog", true, false, null, true)]
    public bool WatchDogIsEnabled {
      get { return watchDogIsEnabled; }
      set {
        if(watchDogIsEnabled != value) {
          SetChanging("WatchDog");
          watchDogIsEnabled = value;
          NotifyPropertyChanged("WatchDogIsEnabled");
        }
      }
    }

    string time = "0";
    [AlarmProperty("WatchDog", true, false, "WatchDogIsEnabled", true)]
    public string Time {
      get { return time; }
      set {
        // Integer only, so "2.5" is ignored regardless of the tag type.
        if(time != value && IsValid(false, value)) {
          SetChanging("WatchDog");
          time = value;
          NotifyPropertyChanged("Time");
        }
      }
    }

    string watchDogMessage;
    [AlarmProperty("WatchDog", true, false, "WatchDogIsEnabled", false)]
    public string WatchDogMessage {
      get { return watchDogMessage; }
      set {
        if(watchDogMessage != value) {
          SetChanging("WatchDog");
          watchDogMessage = value;
          NotifyPropertyChanged("WatchDogMessage");
        }
      }
    }

    string watchDogPriority = "0";
    [AlarmProperty("WatchDog", true, false, "WatchDogIsEnabled", true)]
    public string WatchDogPriority {
      get { return watchDogPriority; }
      set {
        if(watchDogPriority != value && IsValid(false, value)) {
          SetChanging("WatchDog");
          watchDogPriority = value;
          NotifyPropertyChanged("WatchDogPriority");
        }
      }
    }
    #endregion

    #region True
    bool trueIsEnabled = false;
    /// <summary>
    /// The True and False groups pass false, true as the two bool attribute arguments, where LoLo
    /// through WatchDog pass true, false.
    /// </summary>
    [AlarmProperty("True", false, true, null, true)]
    public bool TrueIsEnabled {
      get { return trueIsEnabled; }
      set {
        if(trueIsEnabled != value) {
          SetChanging("True");
          trueIsEnabled = value;
          NotifyPropertyChanged("TrueIsEnabled");
        }
      }
    }

    string trueMessage;
    [AlarmProperty("True", false, true, "TrueIsEnabled", false)]
    public string TrueMessage {
      get { return trueMessage; }
      set {
        if(trueMessage != value) {
          SetChanging("True");
          trueMessage = value;
          NotifyPropertyChanged("TrueMessage");
        }
      }
    }

    string truePriority = "0";
    [AlarmProperty("True", false, true, "TrueIsEnabled", true)]
    public string TruePriority {
      get { return truePriority; }
      set {
        if(truePriority != value && IsValid(false, value)) {
          SetChanging("True");
          truePriority = value;
          NotifyPropertyChanged("TruePriority");
        }
      }
    }
    #endregion

    #region False
    bool falseIsEnabled = false;
    [AlarmProperty("False", false, true, null, true)]
    public bool FalseIsEnabled {
      get { return falseIsEnabled; }
      set {
        if(falseIsEnabled != value) {
          SetChanging("False");
          falseIsEnabled = value;
          NotifyPropertyChanged("FalseIsEnabled");
        }
      }
    }

    string falseMessage;
    [AlarmProperty("False", false, true, "FalseIsEnabled", false)]
    public string FalseMessage {
      get { return falseMessage; }
      set {
        if(falseMessage != value) {
          SetChanging("False");
          falseMessage = value;
          NotifyPropertyChanged("FalseMessage");
        }
      }
    }

    string falsePriority = "0";
    [AlarmProperty("False", false, true, "FalseIsEnabled", true)]
    public string FalsePriority {
      get { return falsePriority; }
      set {
        if(falsePriority != value && IsValid(false, value)) {
          SetChanging("False");
          falsePriority = value;
          NotifyPropertyChanged("FalsePriority");
        }
      }
    }
    #endregion

    bool enumerationIsEnabled = false;
    [AlarmProperty("Enumeration", false, false, null, true)]
    public bool EnumerationIsEnabled {
      get { return enumerationIsEnabled; }
      set {
        if(enumerationIsEnabled != value) {
          SetChanging("Enumeration");
          enumerationIsEnabled = value;
          NotifyPropertyChanged("EnumerationIsEnabled");
        }
      }
    }

    string enumerationName = "";
    /// <summary>
    /// Not checked against Enumerations, so a name missing from that list is still stored and
    /// announced.
    /// </summary>
    [AlarmProperty("Enumeration", false, false, "EnumerationIsEnabled", false)]
    public string EnumerationName {
      get { return enumerationName; }
      set {
        if(enumerationName != value) {
          SetChanging("Enumeration");
          enumerationName = value;
          NotifyPropertyChanged("EnumerationName");
        }
      }
    }

    List<string> enumerations = null;
    /// <summary>
    /// Built lazily on the first read and then cached. Later changes to
    /// ProjectSettingsHandler.AlarmEnumerationConfig are not picked up unless the list is reset
    /// through the setter.
    /// </summary>
    public List<string> Enumerations {
      get {
        if(enumerations is null) {
          // The list always begins with an empty entry ahead of the configured names, matching the
          // empty default of EnumerationName.
          enumerations = new List<string>() { "" };
          foreach(string enumValue in ProjectSettingsHandler.AlarmEnumerationConfig) {
            // Config strings for which Deserialize returns null are skipped, so the list can be
            // shorter than the config.
            AlarmEnumeration? alm = AlarmEnumeration.Deserialize(enumValue);
            if(alm != null) {
              enumerations.Add(alm.Name);
            }
          }
        }
        return enumerations;
      }
      // There is no equality check, so every assignment raises PropertyChanged. Assigning null
      // makes the next read rebuild the list from settings.
      set {
        enumerations = value;
        NotifyPropertyChanged("Enumerations");
      }
    }

    bool saveAlarmHistory = false;
    /// <summary>
    /// Both history members name "HasAlarm" as their dependency instead of an enable flag.
    /// </summary>
    [AlarmProperty("AlarmHistoryDocument", false, false, "HasAlarm", true)]
    public bool SaveAlarmHistory {
      get { return saveAlarmHistory; }
      set {
        if(saveAlarmHistory != value) {
          // The changing notification uses "AlarmHistoryProperty", which differs from the
          // "AlarmHistoryDocument" group given in the attribute.
          SetChanging("AlarmHistoryProperty");
          saveAlarmHistory = value;
          NotifyPropertyChanged("SaveAlarmHistory");
        }
      }
    }

    string daysToKeep = "0";
    [AlarmProperty("AlarmHistoryDocument", false, false, "HasAlarm", true)]
    public string DaysToKeep {
      get { return daysToKeep; }
      set {
        // Integer only. int.TryParse accepts a leading sign, so "-3" passes this check.
        if(daysToKeep != value && IsValid(false, value)) {
          SetChanging("AlarmHistoryProperty");
          daysToKeep = value;
          NotifyPropertyChanged("DaysToKeep");
        }
      }
    }
    #endregion
    #region Helper functions
    /// <summary>
    /// Returns true when the text parses as a double (floatOnly, or a single percent sign present)
    /// or as an int otherwise. Both parses use the current culture, so the decimal separator
    /// accepted follows that culture.
    /// </summary>
    static bool IsValid(bool floatOnly, string value, bool isPercentAllowed = false) {
      bool isPercent = false;

      // Percent is only looked for when the caller allows it. Otherwise a "%" reaches the parser
      // unchanged and makes it fail.
      if(isPercentAllowed && value.Contains("%")) {
        // More than one percent sign is rejected outright. For example, "50%%" returns false
        // before any parsing is tried.
        if((value.Count(f => f == '%')) > 1)
          return false;
        // After the sign is stripped, "50%" is parsed as "50". The sign is only removed for the
        // check, and the setter still stores the text with "%".
        value = value.Replace("%", "");
        isPercent = true;
      }

      // A percent value always goes through double parsing, so "0.5%" passes even when floatOnly
      // is false.
      if(floatOnly || isPercent)
        return double.TryParse(value, out double result);
      else
        return int.TryParse(value, out int intValue);
    }

    #endregion
    #region PropertyChanging
    public event PropertyChangingEventHandler? PropertyChanging;

    /// <summary>
    /// Raised with a group name rather than a property name, and always before the backing field is
    /// written.
    /// </summary>
    protected void SetChanging(string prop) {
      if(PropertyChanging != null) {
        PropertyChanging(this, new PropertyChangingEventArgs(prop));
      }
    }

    /// <summary>
    /// Registers a handler for PropertyChanging.
    /// </summary>
    /// <remarks>The handler can be removed by calling <see cref="UnregisterOnPropertyChanging"/></remarks>
    public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler) {
      // With no subscribers the handler is simply added. Otherwise any entry with the same method
      // is removed first, so registering one method twice leaves a single entry at the end of the
      // invocation list.
      if(PropertyChanging == null)
        PropertyChanging += handler;
      else {
        UnregisterOnPropertyChanging(handler);
        PropertyChanging += handler;
      }
    }

    /// <summary>
    /// Removes a handler for PropertyChanging that was registered by calling <see cref="RegisterOnPropertyChanging"/>
    /// </summary>
    public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler) {
      if(PropertyChanging != null) {
        // GetInvocationList returns an array copy, so removing entries inside this loop does not
        // disturb the iteration.
        foreach(Delegate d in PropertyChanging.GetInvocationList()) {
          // Matching compares only the target method, not the target object. Handlers of the same
          // method bound to different instances are all removed.
          if(d.Method == handler.Method) {
            // The matched delegate itself is removed, so each matching entry goes regardless of
            // which instance it targets.
            PropertyChanging -= (PropertyChangingEventHandler)d;
          }
        }
      }
    }
    #endregion
    #region INotifyPropertyChanged impl

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Registers a handler for PropertyChanged.
    /// </summary>
    /// <remarks>The handler can be removed by calling <see cref="UnregisterOnPropertyChanged"/></remarks>
    public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler) {
      // Same re-register logic as RegisterOnPropertyChanging: existing entries with the handler's
      // method are removed before the handler is added.
      if(PropertyChanged == null)
        PropertyChanged += handler;
      else {
        UnregisterOnPropertyChanged(handler);
        PropertyChanged += handler;
      }
    }

    /// <summary>
    /// Removes a handler for PropertyChanged that was registered by calling <see cref="RegisterOnPropertyChanged"/>
    /// </summary>
    public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler) {
      if(PropertyChanged != null) {
        foreach(Delegate d in PropertyChanged.GetInvocationList()) {
          if(d.Method == handler.Method) {
            // Unlike the PropertyChanging version, this removes the passed handler once for each
            // entry whose method matches, rather than the matched entry.
            PropertyChanged -= handler;
          }
        }
      }
    }

    /// <summary>
    /// Called by every setter after its field is written, so listeners read the new value. It does
    /// nothing when nobody is subscribed.
    /// </summary>
    private void NotifyPropertyChanged(string propertyName) {
      if(PropertyChanged != null) {
        PropertyChangedEventArgs ea = new PropertyChangedEventArgs(propertyName);
        PropertyChanged(this, ea);
      }
    }
    #endregion

    /// <summary>
    /// These assignments repeat the field initializer values. Changing a default means updating
    /// both places, or the constructor will overwrite the initializer.
    /// </summary>
    public TagAlarmItem() {
      loLoLimit = "0";
      loLoHysteresis = "0";
      loLimit = "0";
      loHysteresis = "0";
      hiLimit = "0";
      hiHysteresis = "0";
      hiHiLimit = "0";
      hiHiHysteresis = "0";
      variance = "0";
      timeToLevelUp = "0";
      deviationPriority = "0";
      deadBand = "0";
      freezeTime = "0";
      freezePriority = "0";
      time = "0";
      watchDogPriority = "0";
      truePriority = "0";
      falsePriority = "0";
      enumerationName = "";
      daysToKeep = "0";
    }
  }
}
