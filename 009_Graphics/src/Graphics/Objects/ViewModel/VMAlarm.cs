/*
 * Wraps one alarm source for an alarm grid: a configured alarm item (GAlarmItem plus a type
 * index), an alarm model (IAlarm) or a user event (IUserEvent), with each constructor filling
 * exactly one of them. Every display property checks which source is present and reads or writes
 * the matching field. updateProperties raises PropertyChanged so bindings refresh after the values
 * underneath change. Messages are read as templates through OriginalMessage, and
 * UpdateMessageTagValue writes the tag-expanded text into Message. For historic alarms and event
 * items, SetData subscribes a removal callback and may start a one-second timer that raises
 * RemoveFromGrid once OrderTime leaves the chosen date range. Dispose releases that timer, the
 * wrapped sources and the callbacks.
 */
using AlarmsEditor.Util;
using ConfigSuite.ProjectSettings;
using Kernel.Alarm;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Timers;

namespace Graphics.Objects.ViewModel
{
    /// <summary>
    /// Encapsule une alarme pour le ViewModel
    /// </summary>
    public partial class VMAlarm : Graphics.Objects.Properties.IAlarmEvent, IOrderedAlarmEvent, IExportToCsv, INotifyPropertyChanged, IComparable, IEquatable<VMAlarm>
    {
        #region Declarations

        /// <summary>
        /// Alarme model
        /// </summary>
        private IAlarm m_alarm;

        /// <summary>
        /// Alarme Item correspondant à l'alarme
        /// </summary>
        private Graphics.Objects.Properties.GAlarmItem m_alarmItem;

        /// <summary>
        /// Get the type of the alarm derived from the Item or the Alarm.
        /// From AlarmFields
        /// </summary>
        private int m_alarmTypeIndex;

        /// <summary>
        /// User Event associated to alarm
        /// </summary>
        private IUserEvent m_event;

        /// <summary>
        /// Enumeration
        /// </summary>
        private AlarmEnumeration m_enumeration;

        #region flags and variables

        /// <summary>
        /// Contains if the item is disposed or not
        /// </summary>
        private bool m_isDisposed;

        #endregion

        /// <summary>
        /// Evènement déclenché lorsque l'alarme doit être retirée de la grille
        /// </summary>
        public event AlarmHandler RemoveFromGrid;

        /// <summary>
        /// Delegate definition
        /// </summary>
        /// <param name="alarm"></param>
        public delegate void AlarmHandler(VMAlarm alarm);


        /// <summary>
        /// Timer to remove
        /// </summary>
        private System.Timers.Timer m_timerToRemove;

        /// <summary>
        /// Dates of alarm to display now
        /// </summary>
        private Graphics.Objects.Properties.GPropEditDateTime m_alarmDates;

        /// <summary>
        /// Original name
        /// </summary>
        private string m_originalName;

        /// <summary>
        /// Message associé à l'alarme
        /// </summary>
        private ITagProperty _Message;

        /// <summary>
        /// Evènement de modification d'une propriété
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region interface

        /// <summary>
        /// Retour l'alarme model
        /// </summary>
        public IAlarm Alarm
        {
            get { return m_alarm; }
        }

        /// <summary>
        /// Retour l'alarm item
        /// </summary>
        public Graphics.Objects.Properties.GAlarmItem AlarmItem
        {
            get { return m_alarmItem; }
        }

        /// <summary>
        /// Retour le type de l'alarme tel que défini dans l'enumeration AlarmFields
        /// </summary>
        public int AlarmTypeIndex
        {
            get { return m_alarmTypeIndex; }
        }

        /// <summary>
        /// Retour l'evenement
        /// </summary>
        public IUserEvent Event
        {
            get { return m_event; }
        }
      
        /// <summary>
        /// Return the type of the alarm as a string
        /// </summary>
        public string TypeAlarm
        {
            // For enumeration-type alarms this resolves a state-specific type label from the alarm
            // enumeration configuration. Every other case falls back to Type, and so does any case
            // where no label can be resolved.
            get
            {
                #region Type Alarme Enumeration
                // AlarmType decides the branch. For an alarm item it comes from the stored type
                // index, and for a model from the model itself.
                if (AlarmType == AlarmFields.Enumeration)
                {
                    #region Recherche de l'énumération de l'équipement
                    // The matching enumeration is cached in m_enumeration after the first
                    // successful lookup, and the search repeats on every read until one is found.
                    // Only the alarm-item case performs the lookup, so for other sources the
                    // enumeration stays null.
                    if (m_enumeration == null && m_alarmItem != null)
                    {
                        // Reads a property of the item's tag, selected by a numeric id. Its string
                        // value names the enumeration to look for.
                        var etat = Kernel.Tag.ViewerTagManager.GetTagProperty(m_alarmItem.TagFullName, 117, false);
                        if (etat != null)
                        {
                            string state = etat.ValueString;
                            // An empty state string cannot name an enumeration, so the plain Type
                            // is returned without searching the configuration.
                            if (String.IsNullOrEmpty(state))
                            {
                                return Type;
                            }

                            #region Find enumeration value
                            var list_enums = ConfigSuite.ProjectSettings.ProjectSettingsHandler.AlarmEnumerationConfig;
                            // Each configuration entry is deserialized and compared by Name with
                            // the state string. The first exact, case-sensitive match wins and
                            // ends the loop, and entries that deserialize to null are skipped.
                            foreach (var enumt in list_enums)
                            {
                                var en = AlarmEnumeration.Deserialize(enumt);
                                if (en != null && en.Name == state)
                                {
                                    m_enumeration = en;
                                    break;
                                }
                            }

                            #endregion
                        }
                    }
                    #endregion

                    // Maps the current tag value through the enumeration, which may still be null,
                    // to a type label. A null result falls through to Type.
                    string type = AlarmsUtil.GetEnumerationType(m_enumeration, TagValue);
                    if (type != null)
                    {
                        return type;
                    }
                }

                #endregion

                return Type;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructeur à partir d'un alarm item et des dates d'affichage, pour initialiser le model identifié par son type
        /// </summary>
        /// <param name="oAlarm"></param>
        /// <param name="iAlarmType"></param>
        /// <param name="handler"></param>
        /// <param name="alarmDates"></param>
        public VMAlarm(Graphics.Objects.Properties.GAlarmItem oAlarm, int iAlarmType, AlarmHandler handler, Graphics.Objects.Properties.GPropEditDateTime alarmDates)
        {
            // The item and the type index must be assigned before OriginalMessage is read, because
            // that getter fetches the message property from AlarmItem using m_alarmTypeIndex.
            m_alarmItem = oAlarm;
            m_alarmTypeIndex = iAlarmType;

            if (OriginalMessage != null)
            {
                // Message refers to the object returned by Clone. UpdateMessageTagValue writes
                // into Message while it keeps reading its template from OriginalMessage.
                _Message = (ITagProperty)OriginalMessage.Clone();
            }

            SetData(handler, alarmDates);
        }

        /// <summary>
        /// Constructeur à partir d'un model d'alarm
        /// </summary>
        /// <param name="oAlarm"></param>
        public VMAlarm(IAlarm oAlarm, AlarmHandler handler, Graphics.Objects.Properties.GPropEditDateTime alarmDates)
        {
            // Only m_alarm is set here, so every property reads through its alarm-model branch.
            m_alarm = oAlarm;
            // The alarm's own Message property is copied, so substituted text is written into the
            // copy and the alarm's message keeps the template.
            if (oAlarm.Message != null)
                _Message = (ITagProperty)oAlarm.Message.Clone();
            else if (OriginalMessage != null)
                _Message = (ITagProperty)OriginalMessage.Clone();
            else
                _Message = null;
            SetData(handler, alarmDates);
        }

        /// <summary>
        /// Constructeur à partir d'un evènement
        /// </summary>
        /// <param name="oEvent"></param>
        public VMAlarm(IUserEvent oEvent, AlarmHandler handler, Graphics.Objects.Properties.GPropEditDateTime alarmDates)
        {
            // Only m_event is set, and _Message stays null. Message is therefore null and
            // UpdateMessageTagValue writes nothing for this source, while MessageString still
            // reads the event's own message.
            m_event = oEvent;
            SetData(handler, alarmDates);
        }

        /// <summary>
        /// Constructeur à partir de l'enum
        /// </summary>
        /// <param name="state"></param>
        public VMAlarm(EnumAlarmState state, AlarmHandler handler, Graphics.Objects.Properties.GPropEditDateTime alarmDates)
        {
            #region Creation of the LimitAlarm model
            // Fills a new LimitAlarm with fixed text, priority 0 and the current start time, in
            // the requested state.
            m_alarm = new LimitAlarm();
            #endregion

            #region Initialize Alarm Instance
            // Each property is written only when the new model exposes it, so a missing property
            // is skipped rather than dereferenced.
            if (m_alarm.AlarmState != null) { m_alarm.AlarmState.ValueInt = (int)state; }
            if (m_alarm.Message != null) { m_alarm.Message.ValueString = "Alarm Message"; }
            if (m_alarm.Priority != null) { m_alarm.Priority.ValueInt = 0; }
            if (m_alarm.StartTime != null) { m_alarm.StartTime.ValueDateTime = DateTime.Now; }
            if (m_alarm.Group != null) { m_alarm.Group.ValueString = "Group"; }
            #endregion

            #region Affect which time to save
            // Besides the start time, ReturnedUnack also stamps the return time and ActiveAck the
            // acknowledgement time with the current time. Other states leave both untouched.
            if (state == EnumAlarmState.ReturnedUnack)
            {
                if (m_alarm.ReturnTime != null) { m_alarm.ReturnTime.ValueDateTime = DateTime.Now; }
            }
            else if (state == EnumAlarmState.ActiveAck)
            {
                if (m_alarm.AckTime != null) { m_alarm.AckTime.ValueDateTime = DateTime.Now; }
            }
            #endregion

            SetData(handler, alarmDates);
        }

        /// <summary>
        /// Méthode d'initialisation de VMAlarm
        /// </summary>
        /// <param name="handler"></param>
        /// <param name="alarmDates"></param>
        private void SetData(AlarmHandler handler, Graphics.Objects.Properties.GPropEditDateTime alarmDates)
        {
            // Without a handler there is nothing to notify. No subscription or removal timer is
            // set up, and m_alarmDates stays null.
            if (handler == null)
            {
                return;
            }

            // Only historic alarm entries (AlarmHistItem) and event items (EventItem) take part in
            // automatic removal. Alarm items and other alarm models return here without
            // subscribing.
            if (!(Alarm is AlarmHistItem) && !(Event is EventItem))
            {
                return;
            }

            // Subscribes the handler, first removing an earlier subscription of the same method.
            AddToHandlers(handler);

            // The timer callback reads this range, so it must be assigned before the timer starts.
            m_alarmDates = alarmDates;

            GAlarm gAlarm = handler.Target as GAlarm;
            // When the handler's target is a GAlarm whose alarm-type selection is at index 2, no
            // timer is created and entries are never removed by time. Handlers whose target is not
            // a GAlarm, or has no configuration, still get the timer.
            if (gAlarm != null && gAlarm.AlarmConfiguration != null && gAlarm.AlarmConfiguration.AlarmType.SelectedIndex == 2)
            {
                return;
            }

            // Checks the date range every 1000 ms. System.Timers.Timer raises Elapsed on a
            // thread-pool thread, so RemoveFromGrid is raised off the UI thread.
            m_timerToRemove = new System.Timers.Timer(1000);
            m_timerToRemove.Elapsed += timerToRemove_Tick;
            m_timerToRemove.Start();
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Standard dispose pattern: managed resources are released once, and the finalizer call is
        /// suppressed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// IDispose implementation
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            // The flag turns repeated Dispose calls into no-ops.
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    if (m_timerToRemove != null)
                    {
                        // Disposing and nulling the timer makes the tick handler's null checks
                        // skip restarting it.
                        m_timerToRemove.Dispose();
                        m_timerToRemove = null;
                    }

                    // Each wrapped source is disposed and nulled, so after Dispose every property
                    // falls through to its null or default result.
                    if (m_alarm != null)
                    {
                        ((IDisposable)m_alarm).Dispose();
                        m_alarm = null;
                    }

                    if (m_alarmItem != null)
                    {
                        m_alarmItem.Dispose();
                        m_alarmItem = null;
                    }

                    if (m_event != null)
                    {
                        ((IDisposable)m_event).Dispose();
                        m_event = null;
                    }

                    // Hands the current RemoveFromGrid list to RemoveFromHandlers to detach the
                    // subscribed callbacks.
                    RemoveFromHandlers(RemoveFromGrid);
                }
                m_isDisposed = true;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Méthode permettant de savoir si l'alarme possède une date dans la plage des dates choisies
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timerToRemove_Tick(object sender, ElapsedEventArgs e)
        {
            // The timer is stopped while the range is checked so ticks cannot overlap. It is
            // restarted at the end unless the alarm was removed.
            if (m_timerToRemove != null)
            {
                m_timerToRemove.Stop();
            }

            // Removal is considered only when both StartDate and EndDate are set and IsAbsolut is
            // false. Otherwise the timer simply restarts.
            DateTime? endDate = m_alarmDates.StartDate;
            if (endDate.HasValue)
            {
                endDate = m_alarmDates.EndDate;
                if (endDate.HasValue && !m_alarmDates.IsAbsolut)
                {
                    // Condition to leave the grid
                    if (OrderTime <= m_alarmDates.StartDate.Value || OrderTime >= m_alarmDates.EndDate.Value)
                    {
                        // Example: with a range from 08:00 to 12:00, an OrderTime of 12:30 lies
                        // outside, so the grid is told to remove the alarm. The bounds themselves
                        // also count as outside, so exactly 08:00 or 12:00 triggers removal as
                        // well.
                        if (RemoveFromGrid != null)
                        {
                            RemoveFromGrid(this);
                            // After notifying, the handlers are detached so this instance cannot
                            // request removal a second time.
                            RemoveFromHandlers(RemoveFromGrid);
                        }

                        if (m_timerToRemove != null)
                        {
                            // The timer is disposed instead of restarted, which ends the periodic
                            // check for this alarm.
                            m_timerToRemove.Dispose();
                            m_timerToRemove = null;
                        }
                        return;
                    }
                }
            }

            // Relaunch timer if needed
            if (m_timerToRemove != null)
            {
                m_timerToRemove.Start();
            }
        }

        /// <summary>
        /// Inscription d'un objet avec la méthode mise en paramètre (en retirant d'abord celle déjà abonnée)
        /// </summary>
        /// <param name="a"></param>
        private void AddToHandlers(AlarmHandler a)
        {
            // Retrait de l'handler s'il est déjà dans la liste d'appel
            if (RemoveFromGrid != null)
            {
                // Removing first means subscribing the same handler again does not add a second
                // copy of it to RemoveFromGrid.
                RemoveFromHandlers(a);
            }

            // Ajout de l'handler à la liste d'appel
            RemoveFromGrid += a;
        }

        /// <summary>
        /// Méthode permettant de désinscrire une méthode de la liste des abonnés
        /// </summary>
        /// <param name="a"></param>
        private void RemoveFromHandlers(AlarmHandler a)
        {
            Delegate[] invocationList;
            int index;

            // With no subscribers there is nothing to remove. The check also keeps a.Method from
            // being read when a is the empty event itself.
            if (RemoveFromGrid != null)
            {
                invocationList = RemoveFromGrid.GetInvocationList();

                // For each invocation-list entry whose Method equals a.Method, RemoveFromGrid -= a
                // runs once. Delegate subtraction removes the last occurrence of a and does
                // nothing when a is absent, so a list holding a twice loses both copies.
                for (index = 0; index < invocationList.Length; index++)
                {
                    if (invocationList[index].Method == a.Method)
                    {
                        RemoveFromGrid -= a;
                    }
                }
            }
        }

        /// <summary>
        /// Message à mettre à jour
        /// </summary>
        /// <param name="propertyName"></param>
        public void updateProperties(string propertyName = "")
        {
            // An empty or omitted name refreshes everything. The message is re-expanded with tag
            // values first, then PropertyChanged is raised for each displayed property, so
            // bindings read the updated text.
            if (string.IsNullOrEmpty(propertyName))
            {
                UpdateMessageTagValue(false);
                OnPropertyChanged("TagName");
                OnPropertyChanged("TagValue");
                OnPropertyChanged("TagDescription");
                OnPropertyChanged("TagValue");
                OnPropertyChanged("Type");
                OnPropertyChanged("TypeAlarm");
                OnPropertyChanged("Ack");
                OnPropertyChanged("EventTime");
                OnPropertyChanged("Group");
                OnPropertyChanged("GroupString");
                OnPropertyChanged("AlarmState");
                OnPropertyChanged("AlarmStateEnum");
                OnPropertyChanged("LastAlarmState");
                OnPropertyChanged("LastAlarmStateEnum");
                OnPropertyChanged("Message");
                OnPropertyChanged("MessageString");
                OnPropertyChanged("Priority");
                OnPropertyChanged("PriorityInt");
                OnPropertyChanged("StartTime");
                OnPropertyChanged("StartTimeDate");
                OnPropertyChanged("ReturnTime");
                OnPropertyChanged("ReturnTimeDate");
                OnPropertyChanged("AckTime");
                OnPropertyChanged("AckTimeDate");
                OnPropertyChanged("Commentary");
                return;
            }

            #region Group
            // A named property also refreshes its derived counterpart, for example Group with
            // GroupString and StartTime with StartTimeDate. Names not listed here raise nothing.
            if (propertyName == "Group")
            {
                OnPropertyChanged("Group");
                OnPropertyChanged("GroupString");
                return;
            }
            #endregion

            #region StartTime
            if (propertyName == "StartTime")
            {
                OnPropertyChanged("StartTime");
                OnPropertyChanged("StartTimeDate");
                return;
            }
            #endregion

            #region ReturnTime
            if (propertyName == "ReturnTime")
            {
                OnPropertyChanged("ReturnTime");
                OnPropertyChanged("ReturnTimeDate");
                return;
            }
            #endregion

            #region AckTime
            if (propertyName == "AckTime")
            {
                OnPropertyChanged("AckTime");
                OnPropertyChanged("AckTimeDate");
                return;
            }
            #endregion

            #region Ack
            if (propertyName == "Ack")
            {
                OnPropertyChanged("Ack");
            }
            #endregion
        }

        /// <summary>
        /// Remplace les noms de tags du message par leurs valeurs
        /// </summary>
        /// <param name="reset"></param>
        public void UpdateMessageTagValue(bool reset = false)
        {
            // The template comes from OriginalMessage when one exists and falls back to
            // MessageString. An empty template leaves the message unchanged.
            string message = OriginalMessage != null ? OriginalMessage.ValueString : MessageString;
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            // Each '#' in the template is replaced by '@', this alarm's tag name and a dot.
            // Example: the template '#Temp too high' with OriginalName 'Pump1' becomes
            // '@Pump1.Temp too high'.
            if (message.Contains('#'))
            {
                string name = OriginalName;
                // An original name starting with '#' is replaced by TagName, whose leading '@' is
                // already stripped. A missing '@' prefix is then added to whichever name is used.
                if (name.StartsWith('#'))
                {
                    name = TagName;
                }
                if (!name.StartsWith('@'))
                {
                    name = "@" + name;
                }
                message = message.Replace('#'.ToString(), name + ".");
            }

            // Only '@'-prefixed names are tag references. A template without any is left as it is,
            // and nothing is written.
            if (!message.Contains('@'))
            {
                return;
            }

            // With reset true, the expanded template is written with the names still in place.
            // Otherwise TagManager.ChangeTagsNameToValue swaps the names for current values. The
            // text goes to Message when it exists, or else to the alarm model through SetAlarm.
            if (Message != null)
            {
                Message.ValueString = reset ? message : TagManager.ChangeTagsNameToValue(message);
            }
            else if (Alarm != null)
            {
                SetAlarm(a => a.MessageString = reset ? message : TagManager.ChangeTagsNameToValue(message), h => h.MessageString = reset ? message : TagManager.ChangeTagsNameToValue(message));
            }
        }

        #endregion

        #region Valeurs fixes associées à l'alarme

        #region Valeurs fixes
        /// <summary>
        /// Retour la priorité du tag
        /// </summary>
        public ITagProperty Priority
        {
            // Each fixed-value getter picks the source that is present. It takes the alarm item's
            // property for the current type index, then the alarm model's, then, where events have
            // one, the user event's, and returns null when none applies.
            get
            {
                // Alarm item case
                if (AlarmItem != null)
                {
                    // GetAlarmProperty selects a property by type index and field name. This class
                    // uses the names Priority, Message, Group, StartTime, ReturnTime, AckTime,
                    // State, LastState and Ack.
                    return AlarmItem.GetAlarmProperty(m_alarmTypeIndex, "Priority");
                }

                // Alarm case
                if (Alarm != null)
                {
                    return Alarm.Priority;
                }

                // Event case
                if (Event != null)
                {
                    return Event.Priority;
                }

                return null;
            }
        }

        /// <summary>
        /// Retour La propriété du message original
        /// </summary>
        public ITagProperty OriginalMessage
        {
            get
            {
                // Alarm item case
                if (AlarmItem != null)
                {
                    // This is the unexpanded template. Message is the object that receives the
                    // expanded text.
                    return AlarmItem.GetAlarmProperty(m_alarmTypeIndex, "Message");
                }

                // Alarm case
                if (Alarm != null)
                {
                    return Alarm.Message;
                }

                // Event case
                if (Event != null)
                {
                    return Event.Message;
                }

                return null;
            }
        }

        /// <summary>
        /// Retour le nom du groupe
        /// </summary>
        public ITagProperty Group
        {
            get
            {
                // Alarm item case
                if (AlarmItem != null)
                {
                    return AlarmItem.GetAlarmProperty(m_alarmTypeIndex, "Group");
                }

                // Alarm case
                if (Alarm != null)
                {
                    return Alarm.Group;
                }
                
                // Event case
                if (Event != null)
                {
                    return Event.Group;
                }

                return null;
            }
        }

        /// <summary>
        /// Retour le temps de départ
        /// </summary>
        public ITagProperty StartTime
        {
            // Events have no start, return or acknowledgement time property, so these time getters
            // return null for an event source.
            get
            {
                // Alarm item case
                if (AlarmItem != null)
                {
                    return AlarmItem.GetAlarmProperty(m_alarmTypeIndex, "StartTime");
                }

                // Alarm case
                if (Alarm != null)
                {
                    return Alarm.StartTime;
                }

                return null;
            }
        }

        /// <summary>
        /// Retour le temps de retour
        /// </summary>
        public ITagProperty ReturnTime
        {
            get
            {
                // Alarm item case
                if (AlarmItem != null)
                {
                    return AlarmItem.GetAlarmProperty(m_alarmTypeIndex, "ReturnTime");
                }
                
                // Alarm case
                if (Alarm != null)
                {
                    return Alarm.ReturnTime;
                }

                return null;
            }
        }

        /// <summary>
        /// Retour le temps d'acquittement
        /// </summary>
        public ITagProperty AckTime
        {
            get
            {
                // Alarm item case
                if (AlarmItem != null)
                {
                    return AlarmItem.GetAlarmProperty(m_alarmTypeIndex, "AckTime");
                }
                
                // Alarm case
                if (Alarm != null)
                {
                    return Alarm.AckTime;
                }

                return null;
            }
        }

        /// <summary>
        /// Retour l'état de l'alarme
        /// </summary>
        public ITagProperty AlarmState
        {
            get
            {
                // Alarm item case
                if (AlarmItem != null)
                {
                    // The item exposes the current state under the field name 'State'.
                    return AlarmItem.GetAlarmProperty(m_alarmTypeIndex, "State");
                }

                // Alarm case
                if (Alarm != null)
                {
                    return Alarm.AlarmState;
                }

                return null;
            }
        }

        /// <summary>
        /// Retour l'état précédent de l'alarme
        /// </summary>
        public ITagProperty LastAlarmState
        {
            get
            {
                // Alarm item case
                if (AlarmItem != null)
                {
                    return AlarmItem.GetAlarmProperty(m_alarmTypeIndex, "LastState");
                }

                // Alarm case
                if(Alarm != null)
                {
                    return Alarm.LastAlarmState;
                }

                return null;
            }
        }

        /// <summary>
        /// Retour l'acquittement
        /// </summary>
        public ITagProperty Ack
        {
            get
            {
                // Alarm item case
                if (AlarmItem != null)
                {
                    return AlarmItem.GetAlarmProperty(m_alarmTypeIndex, "Ack");
                }

                // Alarm case
                if (Alarm != null)
                {
                    return Alarm.Ack;
                }

                return null;
            }

        }
        #endregion

        #region Type
        /// <summary>
        /// Retour le type de l'alarme
        /// </summary>
        public string Type
        {
            // For an alarm item the name comes from AlarmFields formatted with 'g'. This gives the
            // member name, or the number when the index matches no member. Events have no type and
            // yield null.
            get
            {
                // Alarm item case
                if (AlarmItem != null)
                {
                    return Enum.Format(typeof(AlarmFields), AlarmType, "g");
                }

                // Alarm case
                if (Alarm != null)
                {
                    return Alarm.Type;
                }

                return null;
            }
        }

        /// <summary>
        /// Retour si l'alarme est de type enumeration
        /// </summary>
        public bool IsEnumeration
        {
            get { return AlarmType == AlarmFields.Enumeration; }
        }
        #endregion

        #region GTagName

        /// <summary>
        /// GTagName de l'alarme
        /// </summary>
        public string TagName
        {
            // Events have no tag name, so the result is null for them.
            get
            {
                string tagName = null;

                // Alarm item case
                if (AlarmItem != null)
                {
                    tagName = AlarmItem.TagName;
                }
                // Alarm case
                else if (Alarm != null)
                {
                    tagName = Alarm.TagName;
                }

                // A leading '@' is removed for display, so '@Pump1' becomes 'Pump1'.
                if (!string.IsNullOrEmpty(tagName) && tagName.StartsWith('@'))
                {
                    tagName = tagName.Substring(1);
                }

                return tagName;
            }
        }
        #endregion

        /// <summary>
        /// Retour le gtagname original
        /// Si original name n'a pas été renseigné, retourne une chaine vide (Undefined)
        /// </summary>
        public string OriginalName
        {
            // The alarm item's own original name wins over the stored value. Without an item, an
            // unset or empty stored name yields an empty string, never null.
            get 
            {
                if (AlarmItem != null)
                    return AlarmItem.OriginalName;
                else if (!string.IsNullOrEmpty(m_originalName))
                    return m_originalName;
                else
                    return "";
            }
            set 
            {
                // Only stored here. While an alarm item is wrapped, the getter ignores this value.
                m_originalName = value;
            }
        }

        #region Description

        /// <summary>
        /// Description de l'alarme
        /// </summary>
        public string TagDescription
        {
            get
            {
                // Alarm item case
                if (AlarmItem != null)
                {
                    return AlarmItem.TagDescription;
                }

                // Alarm case
                if (Alarm != null)
                {
                    return Alarm.TagDescription;
                }

                return null;
            }
        }
        #endregion

        #region Commentaire
        /// <summary>
        /// Return the commentary of acknowledge
        /// </summary>
        public string Commentary
        {
            // The acknowledgement comment is returned only in the ActiveAck and ReturnedAck
            // states. Any other state, or an event source, gives an empty string.
            get
            {
                // Alarm item case
                if (AlarmItem != null)
                {
                    if (AlarmStateEnum == EnumAlarmState.ActiveAck || AlarmStateEnum == EnumAlarmState.ReturnedAck)
                    {
                        return AlarmItem.AckCommentary;
                    }
                }
                else if (Alarm != null)
                {
                    if (Alarm.AlarmStateEnum == EnumAlarmState.ActiveAck || Alarm.AlarmStateEnum == EnumAlarmState.ReturnedAck)
                    {
                        return Alarm.Commentary;
                    }
                }
                return "";
            }
        }
        #endregion

        #region TagValue

        /// <summary>
        /// Retour la valeur du Tag
        /// </summary>
        public string TagValue
        {
            // An event source has no tag value and reads as an empty string.
            get
            {
                // Alarm item case
                if (AlarmItem != null)
                {
                    return AlarmItem.TagValue;
                }

                // Alarm case
                if (Alarm != null)
                {
                    return Alarm.TagValue;
                }

                return "";
            }
            // PropertyChanged for TagValue is raised after every assignment, even when no source
            // took the value.
            set
            {
                // Item case
                if (AlarmItem != null)
                {
                    AlarmItem.TagValue = value;
                }
                else if (Alarm != null)
                {
                    SetAlarm(a => a.TagValue = value, h => h.TagValue = value);
                }
                OnPropertyChanged("TagValue");
            }
        }
        #endregion

        #region Alarme Type
        /// <summary>
        /// Type de l'alarme = AlarmFields
        /// </summary>
        public AlarmFields AlarmType
        {
            // The item case converts the stored index with Enum.ToObject, which accepts values
            // outside the defined members. An event source gives 0.
            get
            {
                // Alarm item case
                if (AlarmItem != null)
                {
                    return (AlarmFields)Enum.ToObject(typeof(AlarmFields), m_alarmTypeIndex);
                }

                // Alarm case
                if (Alarm != null)
                {
                    return Alarm.AlarmType;
                }

                return 0;
            }
            set
            {
            }
        }
        #endregion

        /// <summary>
        /// Retour la date de départ de l'alarme
        /// </summary>
        public DateTime? StartTimeDate
        {
            // DateTime.MinValue marks an unset time and maps to null. Only the alarm-model branch
            // converts through TimeZoneHelper.GetDateFromTimeZone; the item branch returns the
            // stored value unchanged.
            get
            {
                // Alarm case
                if (Alarm != null)
                {
                    if (Alarm.StartTimeDate != DateTime.MinValue)
                    {
                        return TimeZoneHelper.GetDateFromTimeZone(Alarm.StartTimeDate);
                    }
                    return null;
                }

                // Alarm item case
                if (AlarmItem != null)
                {
                    if (StartTime != null && StartTime.ValueDateTime != DateTime.MinValue)
                    {
                        return StartTime.ValueDateTime;
                    }
                }
                return null;
            }
            // value.Value throws InvalidOperationException for null, so callers must pass a date.
            // An event source ignores the assignment.
            set 
            {
                // Item case
                if (AlarmItem != null)
                {
                    if (StartTime != null)
                    {
                        StartTime.ValueDateTime = value.Value;
                    }
                }
                // Alarm case
                else if (Alarm != null)
                {
                    SetAlarm(a => a.StartTimeDate = value.Value, h => h.StartTimeDate = value.Value);
                }
            }
        }

        /// <summary>
        /// Retour la date de retour de l'alarme
        /// </summary>
        public DateTime? ReturnTimeDate
        {
            // Follows the same rules as StartTimeDate. In addition, the model's nullable
            // ReturnTimeDate counts as unset when it is null.
            get
            {
                // Alarm case
                if (Alarm != null)
                {
                    if (Alarm.ReturnTimeDate != null && Alarm.ReturnTimeDate.Value != DateTime.MinValue)
                    {
                        return TimeZoneHelper.GetDateFromTimeZone(Alarm.ReturnTimeDate.Value);
                    }
                    return null;
                }

                // Alarm item case
                if (AlarmItem != null)
                {
                    if (ReturnTime != null && ReturnTime.ValueDateTime != DateTime.MinValue)
                    {
                        return ReturnTime.ValueDateTime;
                    }
                }
                return null;
            }
            set 
            {
                // Item case
                if (AlarmItem != null)
                {
                    if (ReturnTime != null)
                    {
                        ReturnTime.ValueDateTime = value.Value;
                    }
                }
                // Alarm case
                else if (Alarm != null)
                {
                    SetAlarm(a => a.ReturnTimeDate = value.Value, h => h.ReturnTimeDate = value.Value);
                }
            }
        }

        /// <summary>
        /// Retour la date d'acquittement de l'alarme
        /// </summary>
        public DateTime? AckTimeDate 
        {
            get
            {
                // Alarm case
                if (Alarm != null)
                {
                    // The model's acknowledgement time counts as unset when its date part equals
                    // the date of DateTime.MinValue, so any time on that first day reads as null.
                    // The item branch compares the full value instead.
                    if (Alarm.AckTimeDate != null && Alarm.AckTimeDate.Value.Date != DateTime.MinValue.Date)
                    {
                        return TimeZoneHelper.GetDateFromTimeZone(Alarm.AckTimeDate.Value);
                    }
                    return null;
                }

                // Alarm item case
                if (AlarmItem != null)
                {
                    if (AckTime != null && AckTime.ValueDateTime != DateTime.MinValue)
                    {
                        return AckTime.ValueDateTime;
                    }
                }
                return null;
            }
            set 
            {
                // Item case
                if (AlarmItem != null)
                {
                    if (AckTime != null)
                    {
                        AckTime.ValueDateTime = value.Value;
                    }
                }
                // Alarm case
                else if (Alarm != null)
                {
                    SetAlarm(a => a.AckTimeDate = value.Value, h => h.AckTimeDate = value.Value);
                }
            }
        }

        /// <summary>
        /// Retour la priorité de l'alarme
        /// </summary>
        public int PriorityInt
        {
            // The item case reads the Priority property and gives 0 when that property is missing.
            // Model and event sources report their own integer priority.
            get
            {
                // Alarm item case
                if (AlarmItem != null)
                {
                    if (Priority != null)
                    {
                        return Priority.ValueInt;
                    }
                    return 0;
                }

                // Alarm case
                if (Alarm != null)
                {
                    return Alarm.PriorityInt;
                }

                // Event case
                if (Event != null)
                {
                    return Event.PriorityInt;
                }

                return 0;
            }
            // Writes go to the item property, to the model through SetAlarm, or to an event only
            // when it is an EventItem. Other events ignore the value.
            set 
            {
                // Item case
                if (AlarmItem != null)
                {
                    if (Priority != null)
                    {
                        Priority.ValueInt = value;
                    }
                }
                // Alarm case
                else if (Alarm != null)
                {
                    SetAlarm(a => a.PriorityInt = value, h => h.PriorityInt = value);
                }
                // Event case
                else if (Event != null)
                {
                    if (Event is EventItem e) e.PriorityInt = value;
                }
            }
        }

        /// <summary>
        /// Retour le message associé à l'alarme
        /// </summary>
        public ITagProperty Message
        {
            // Set once in the constructor and possibly null. In that case message expansion writes
            // to the alarm model instead.
            get { return _Message; }
        }

        /// <summary>
        /// Retour la chaine de caractère du message associé à l'alarme
        /// </summary>
        public string MessageString
        {
            // For an item the text comes from Message, so after UpdateMessageTagValue it shows
            // expanded values rather than the template.
            get 
            {
                // Alarm item case
                if (AlarmItem != null)
                {
                    if (Message != null)
                    {
                        return Message.ValueString;
                    }
                    return "";
                }

                // Alarm case
                if (Alarm != null)
                {
                    return Alarm.MessageString;
                }

                // Event case
                if (Event != null)
                {
                    return Event.MessageString;
                }
                return "";
            }
            set
            {
                // Item case
                if (AlarmItem != null)
                {
                    if (Message != null)
                    {
                        Message.ValueString = value;
                    }
                }
                // Alarm case
                else if (Alarm != null)
                {
                    SetAlarm(a => a.MessageString = value, h => h.MessageString = value);
                }
                // Event case
                else if (Event != null)
                {
                    if (Event is EventItem e) e.MessageString = value;
                }
            }
        }

        /// <summary>
        /// Retour la chaine de caratère du groupe de l'alarme
        /// </summary>
        public string GroupString
        {
            // An item without a Group property reads as an empty string. Model and event sources
            // return their own group text.
            get
            {
                // Item case
                if (AlarmItem != null)
                {
                    if (Group != null)
                    {
                        return Group.ValueString;
                    }
                    return "";
                }
                
                // Alarm case
                if (Alarm != null)
                {
                    return Alarm.GroupString;
                }

                // Event case
                if (Event != null)
                {
                    return Event.GroupString;
                }

                return "";
            }
            set 
            {
                // Item case
                if (AlarmItem != null)
                {
                    if (Group != null)
                    {
                        Group.ValueString = value;
                    }
                }
                // Alarm case
                else if (Alarm != null)
                {
                    SetAlarm(a => a.GroupString = value, h => h.GroupString = value);
                }
                // Event case
                else if (Event != null)
                {
                    if (Event is EventItem e) e.GroupString = value;
                }
            }
        }

        /// <summary>
        /// Retour l'état de l'alarme
        /// </summary>
        public EnumAlarmState AlarmStateEnum
        {
            // The item stores the state as an integer cast to EnumAlarmState. A missing property
            // or an event source reports None.
            get
            {
                // Item case
                if (AlarmItem != null)
                {
                    if (AlarmState != null)
                    {
                        return (EnumAlarmState)AlarmState.ValueInt;
                    }
                    return EnumAlarmState.None;
                }

                // Alarm case
                if (Alarm != null)
                {
                    return Alarm.AlarmStateEnum;
                }

                return EnumAlarmState.None;
            }
            set
            {
                // Item case
                if (AlarmItem != null)
                {
                    if (AlarmState != null)
                    {
                        AlarmState.ValueInt = (int)value;
                    }
                }
                // Alarm case
                else if (Alarm != null)
                {
                    SetAlarm(a => a.AlarmStateEnum = value, h => h.AlarmStateEnum = value);
                }
            }
        }

        /// <summary>
        /// Retour l'état précédent de l'alarme
        /// </summary>
        public EnumAlarmState LastAlarmStateEnum
        {
            // Same pattern as AlarmStateEnum, read from the item's 'LastState' property.
            get
            {
                // Alarm item case
                if (AlarmItem != null)
                {
                    if (LastAlarmState != null)
                    {
                        return (EnumAlarmState)LastAlarmState.ValueInt;
                    }
                    return EnumAlarmState.None;
                }
                
                // Alarm case
                if (Alarm != null)
                {
                    return Alarm.LastAlarmStateEnum;
                }
                return EnumAlarmState.None;
            }
            set
            {
                // Item case
                if (AlarmItem != null)
                {
                    if (LastAlarmState != null)
                    {
                        LastAlarmState.ValueInt = (int)value;
                    }
                }
                // Alarm case
                else if (Alarm != null)
                {
                    SetAlarm(a => a.LastAlarmStateEnum = value, h => h.LastAlarmStateEnum = value);
                }
            }
        }

        /// <summary>
        /// Method to modify ack
        /// </summary>
        /// <param name="commentary"></param>
        public void doAck(string commentary)
        {
            // Alarm item case only
            if (AlarmItem == null)
            {
                // Acknowledgement is handled only for alarm items. Other sources return without
                // any change.
                return;
            }

            // The comment is stored whatever the state, even when no toggle follows.
            AlarmItem.AckCommentary = commentary;

            // Reads the raw state when available. Otherwise it uses AlarmStateEnum, which for an
            // item without a State property yields None and so blocks the toggle.
            EnumAlarmState eInitState = AlarmState != null ? (EnumAlarmState)AlarmState.ValueInt : AlarmStateEnum;

            // Only the unacknowledged states Active and ReturnedUnack change the Ack flag. The
            // flag is inverted rather than set, so a second call in the same state flips it back.
            if (eInitState == EnumAlarmState.Active || eInitState == EnumAlarmState.ReturnedUnack)
            {
                if (Ack == null)
                {
                    return;
                }
                Ack.ValueBool = !Ack.ValueBool;
            }
        }

        /// <summary>
        /// Clone de l'alarme
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            return null;
        }
        #endregion

        #region Notification

        /// <summary>
        /// Notifie la modification d'une propriété
        /// </summary>
        /// <param name="propertyName"></param>
        private void OnPropertyChanged(string propertyName)
        {
            // Without subscribers, no event is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Tri
        /// <summary>
        /// Implementation of compareTo
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // Compares by reference: 0 when obj is this instance, its wrapped alarm item or its
            // wrapped event. Everything else gives 1, including null and other VMAlarm instances.
            if (obj is VMAlarm)
            {
                if (obj == this)
                {
                    return 0;
                }
                return 1;
            }

            if (obj is Graphics.Objects.Properties.GAlarmItem)
            {
                if(obj == AlarmItem)
                {
                    return 0;
                }
                return 1;
            }

            // Case of equals in another order
            if(obj is IUserEvent)
            {
                if(obj == Event)
                {
                    return 0;
                }
                return 1;
            }

            return 1;
        }
        #endregion

        #region Tri en ligne

        #region Propriété OrderTime

        /// <summary>
        /// Calcul de l'order time de l'alarme
        /// </summary>
        public DateTime OrderTime
        {
            // The sort key is the latest known time. For an alarm item or model it is the greatest
            // of the start, return and acknowledgement times; for an event it is the event time;
            // and it is DateTime.MinValue when none is known. Example: start 10:00, return 10:05
            // and no acknowledgement give 10:05.
            get
            {
                // Calcul de l'ordertime en fonction des dates alarmes
                DateTime? dReturnDate = default(DateTime?);
                DateTime? dAckDate = default(DateTime?);
                DateTime? dEventDate = default(DateTime?);
                DateTime? dStartDate = default(DateTime?);
                DateTime dDate = DateTime.MinValue;

                if (AlarmItem != null || Alarm != null)
                {
                    dStartDate = StartTimeDate;
                    if (dStartDate.HasValue)
                    {
                        dDate = dStartDate.Value;
                    }

                    dReturnDate = ReturnTimeDate;
                    // A later time replaces the current key only when it is strictly greater.
                    if (dReturnDate.HasValue && dReturnDate.Value > dDate)
                    {
                        dDate = dReturnDate.Value;
                    }

                    dAckDate = AckTimeDate;
                    if (dAckDate.HasValue && dAckDate.Value > dDate)
                    {
                        dDate = dAckDate.Value;
                    }
                }
                else if (Event != null)
                {
                    dEventDate = EventTime;
                    if (dEventDate.HasValue)
                    {
                        dDate = dEventDate.Value;
                    }
                }

                return dDate;
            }
        }

        /// <summary>
        /// Getter OnlineOrderTime
        /// </summary>
        public DateTime OnlineOrderTime
        {
            // Unlike OrderTime, this uses only the start time, so return and acknowledgement do
            // not move the entry. It is MinValue when no start time is known, which is every event
            // source.
            get
            {
                DateTime dDateTime;
                DateTime? dAlarmDate;

                dDateTime = DateTime.MinValue;
                dAlarmDate = StartTimeDate;
                if (dAlarmDate != null)
                {
                    dDateTime = dAlarmDate.Value;
                }

                return dDateTime;
            }
        }

        #endregion

        #region Implementation IExportToCsv

        /// <summary>
        /// Conversion en tableau d'objet
        /// </summary>
        /// <returns></returns>
        public object[] ConvertToCsvLineFields(List<string> lHeaders)
        {
            // A null header list yields an empty row rather than an exception.
            if(lHeaders == null)
            {
                return new object[0];
            }
            // The row has one cell per header, in header order. Header names are matched exactly
            // and case-sensitively.
            var tab = new object[lHeaders.Count];

            for (int i = 0; i < lHeaders.Count; i++)
            {
                string sHeader = lHeaders[i];
                
                if (sHeader == "TAGNAME")
                {
                    tab[i] = TagName;
                }

                else if (sHeader == "MESSAGE")
                {
                    tab[i] = MessageString;
                }
                else if (sHeader == "PRIORITY")
                {
                    tab[i] = PriorityInt;
                }

                else if (sHeader == "GROUP")
                {
                    tab[i] = GroupString;
                }

                else if (sHeader == "STARTTIME")
                {
                    // Dates use the project's historics format with the invariant culture, so the
                    // text does not depend on regional settings. An unknown time gives an empty
                    // cell.
                    var date = StartTimeDate.HasValue ? StartTimeDate.Value.ToString(ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, CultureInfo.InvariantCulture) : "";
                    tab[i] = date;
                }

                else if (sHeader == "RETURNTIME")
                {
                    var date = ReturnTimeDate.HasValue ? ReturnTimeDate.Value.ToString(ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, CultureInfo.InvariantCulture) : "";
                    tab[i] = date;
                }

                else if (sHeader == "ACKTIME")
                {
                    var date = AckTimeDate.HasValue ? AckTimeDate.Value.ToString(ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, CultureInfo.InvariantCulture) : "";
                    tab[i] = date;
                }

                else if (sHeader == "TYPE")
                {
                    // TYPE and STATE store the enum value itself rather than a formatted string.
                    tab[i] = AlarmType;
                }

                else if (sHeader == "EVENTTIME")
                {
                    var date = EventTime.HasValue ? EventTime.Value.ToString(ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, CultureInfo.InvariantCulture) : "";
                    tab[i] = date;
                }

                else if (sHeader == "TAGVALUE")
                {
                    tab[i] = TagValue;
                }

                else if (sHeader == "TAGDESCRIPTION")
                {
                    tab[i] = TagDescription;
                }

                else if (sHeader == "COMMENTARY")
                {
                    tab[i] = Commentary;
                }

                else if (sHeader == "STATE")
                {
                    tab[i] = AlarmStateEnum;
                }

                else
                {
                    // An unrecognised header gives an empty cell, so the columns stay aligned with
                    // the headers.
                    tab[i] = "";
                }
            }

            return tab;
        }

        #endregion

        #endregion

        #region Callbacks

        /// <summary>
        /// Register callback to modification of Alarm
        /// </summary>
        /// <param name="handler"></param>
        public void RegisterOnChanged(PropertyChangedAlarmHandler handler)
        {
        }

        /// <summary>
        /// Unregister callback to modification of Alarm
        /// </summary>
        /// <param name="handler"></param>
        public void UnregisterOnChanged(PropertyChangedAlarmHandler handler)
        {
        }
        #endregion

        /// <summary>
        /// Retour le timedate de l'evenement
        /// </summary>
        public DateTime? EventTime 
        {
            get 
            {
                // Only events have an event time. It is converted through TimeZoneHelper, like the
                // model's alarm times.
                if (m_event == null)
                {
                    return null;
                }
                return TimeZoneHelper.GetDateFromTimeZone(m_event.EventTime);
            }
            set 
            {
                if (m_event != null)
                {
                    // Only an EventItem accepts the new time, and value.Value requires a non-null
                    // value.
                    if (m_event is EventItem e) e.EventTime = value.Value;
                }
            }
        }

        /// <summary>
        /// Determine if two VMAlarms are equals
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(VMAlarm other)
        {
            // Two wrappers are equal when every displayed field matches, whatever their source
            // type. Nullable times match when both are unset or both hold the same value. other
            // must not be null, because its properties are read directly.
            return
                TagName == other.TagName &&
                MessageString == other.MessageString &&
                PriorityInt == other.PriorityInt &&
                GroupString == other.GroupString &&
                (StartTimeDate.HasValue == other.StartTimeDate.HasValue && (!StartTimeDate.HasValue || StartTimeDate.Value == other.StartTimeDate.Value)) &&
                (ReturnTimeDate.HasValue == other.ReturnTimeDate.HasValue && (!ReturnTimeDate.HasValue || ReturnTimeDate.Value == other.ReturnTimeDate.Value)) &&
                (AckTimeDate.HasValue == other.AckTimeDate.HasValue && (!AckTimeDate.HasValue || AckTimeDate.Value == other.AckTimeDate.Value)) &&
                (EventTime.HasValue == other.EventTime.HasValue && (!EventTime.HasValue || EventTime.Value == other.EventTime.Value)) &&
                AlarmStateEnum == other.AlarmStateEnum &&
                LastAlarmStateEnum == other.LastAlarmStateEnum &&
                Type == other.Type &&
                TagValue == other.TagValue &&
                TagDescription == other.TagDescription &&
                Commentary == other.Commentary;
        }
    }
}
