/*
 * Wraps an AlarmItem so an alarm editor list can bind to it, raising PropertyChanging before an
 * edit and PropertyChanged after it. Each boolean alarm flag reads and writes one bit of the
 * item's AlarmFields mask. While InUndoRedo is true, setters skip PropertyChanging but still raise
 * PropertyChanged. Setting Tag clears every flag and the days count. The AlarmView reference is
 * used to select and scroll to the row at Index, and IsNumeric uses it to log bad tags.
 */
using ConfigSuite.ProjectSettings;
using Kernel;
using Kernel.Alarm;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Windows.Controls;
using WPFHelpers;
using DataVirtualization = WPFHelpers.DataVirtualization;
using LogLevel = ConfigSuite.ProjectSettings.LogLevel;

namespace AlarmsEditor.Controls
{
    /// <summary>
    /// Represetnt a wrapper for a AlarmItem
    /// </summary>
    public class AlarmItemWrapper : INotifyPropertyChanged, INotifyPropertyChanging
    {
        #region Private Members

        /// <summary>
        /// Real item
        /// </summary>
        private AlarmItem item;

        /// <summary>
        /// Used for undo redo
        /// </summary>
        private bool inUndoRedo;
        /// <summary>
        /// Set only when CloneAlarm gets a non-null clone; while false, every read of TagObject
        /// tries to clone again.
        /// </summary>
        private bool isCloned;
        /// <summary>
        /// True only while CloneAlarm runs, which includes the time the OnCloneAlarm handlers run.
        /// </summary>
        private bool isCloning;
        /// <summary>
        /// Row position in the view's list; the constructor sets it to -1 until a caller assigns a
        /// real position, and all automation ids are built from it.
        /// </summary>
        private int index;
        /// <summary>
        /// May be null; SetSelectedItem checks for that, but IsNumeric's logging path does not.
        /// </summary>
        AlarmView sview;
        /// <summary>
        /// Object stored by setMembers; TagObject and GetTagObject return it as is, never the
        /// clone.
        /// </summary>
        private object memberObject;
        /// <summary>
        /// Holds the clone made by CloneAlarm, exposed through ItemObject; null until a clone
        /// succeeds.
        /// </summary>
        private object itemObject;
        private bool isNew;

        #endregion Private Members

        #region Events

        #region PropertyChanged
        /// <summary>
        /// Altera una propiedade
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion PropertyChanged

        #region PropertyChanging
        /// <summary>
        /// Informa a alteração de uma propiedade
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;
        #endregion PropertyChanging

        #region AlarmEvents

        /// <summary>
        /// Raised with this wrapper and the object that was cloned, not the new clone, even when
        /// Clone returned null.
        /// </summary>
        public event CloneAlarmDelegate OnCloneAlarm;

        #endregion AlarmEvents

        #endregion Events

        #region Construtores

        /// <summary>
        /// Index starts at -1, so an automation id read before Index is assigned looks like
        /// "-1chkHi".
        /// </summary>
        public AlarmItemWrapper(AlarmItem item, AlarmView view)
        {
            this.item = item;
            this.Index = -1;
            this.sview = view;
        }

        #endregion Construtores

        #region Public Members

        internal AlarmView GetView()
        {
            return this.sview;
        }

        public AlarmItem Item
        {
            get { return item; }
        }

        /// <summary>
        /// The change pattern used by every editable property: an unchanged value does nothing, and
        /// PropertyChanging is raised only outside undo/redo.
        /// </summary>
        public bool NeverDeleteHistory
        {
            get { return Item.NeverDeleteHistory; }
            set
            {
                if (value != Item.NeverDeleteHistory)
                {
                    if (!this.InUndoRedo)
                    {
                        SetChanging("NeverDeleteHistory");
                    }
                    Item.NeverDeleteHistory = value;
                    setChanged("NeverDeleteHistory");
                }
            }
        }

        /// <summary>
        /// Input that is not ICloneable, null included, does nothing. IsCloned stays false in that
        /// case, so TagObject will call this again on its next read.
        /// </summary>
        protected void CloneAlarm(object alarm)
        {
            if (alarm is ICloneable)
            {
                this.IsCloning = true;
                // Keeps the source object so the event handlers receive the original and not the
                // clone.
                object tmp_alarm = alarm;
                object newAlarm = ((ICloneable)alarm).Clone();

                if (newAlarm != null)
                {
                    IsCloned = true;
                    this.itemObject = newAlarm;
                }
                // Handlers run while IsCloning is still true, so they can tell they are inside a
                // clone.
                if (OnCloneAlarm != null) OnCloneAlarm.Invoke(this, tmp_alarm);
                this.IsCloning = false;
            }
        }

        public object ItemObject
        {
            get { return this.itemObject; }
        }

        internal object GetTagObject()
        {
            return memberObject;
        }

        protected void setMembers(object alarm)
        {
            memberObject = alarm;
        }

        /// <summary>
        /// The first read clones the stored object into ItemObject as a side effect and then
        /// returns the stored object itself.
        /// </summary>
        public object TagObject
        {
            get
            {
                if (!IsCloned) CloneAlarm(this.memberObject);

                return this.memberObject;
            }
        }

        /// <summary>
        /// Selects the row at the wrapper's own index and scrolls to a DataWrapper built for that
        /// index. Does nothing when there is no view.
        /// </summary>
        public void SetSelectedItem()
        {
            if (sview != null)
            {
                DataVirtualization.DataWrapper<AlarmItemWrapper> list = new DataVirtualization.DataWrapper<AlarmItemWrapper>(index);

                sview.AlarmsListBox.SelectedIndex = index;
                sview.AlarmsListBox.ScrollIntoView(list);
            }
        }

        public bool IsCloned
        {
            get { return isCloned; }
            private set
            {
                isCloned = value;
            }
        }

        public bool IsCloning
        {
            get { return isCloning; }
            private set
            {
                isCloning = value;
            }
        }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        public int Days
        {
            get { return Item.Days; }
            set
            {
                if (value != Item.Days)
                {
                    if (!this.InUndoRedo)
                    {
                        SetChanging("Days");
                    }
                    Item.Days = value;
                    setChanged("Days");
                }
            }
        }

        public string Tag
        {
            get { return Item.Tag; }
            set
            {
                if (value != null && value != Item.Tag)
                {
                    if (value.StartsWith("@"))
                    {
                        value = value.Substring(1);
                        if (value == Item.Tag) return;
                    }

                    // PropertyChanging for Tag comes before ResetMembers, so the flag resets that
                    // follow raise no PropertyChanging of their own, only PropertyChanged.
                    if (!this.InUndoRedo) SetChanging("Tag");

                    Item.Tag = value;
                    // If the tag is not found, the old TagDescription stays.
                    ITag tag = TagManager.GetITag(Item.Tag);

                    if (tag != null)
                    {
                        Item.TagDescription = tag.Description.Value.ToString();
                    }

                    ResetMembers();

                    setChanged("Tag");
                }

                // These two run even for a null or unchanged value, because the numeric and
                // boolean state depends on the current tag.
                setChanged("IsNumeric");
                setChanged("IsBool");
            }

        }

        /// <summary>
        /// Clears all flags, NeverDeleteHistory and Days with InUndoRedo raised, so each setter
        /// skips PropertyChanging but still raises PropertyChanged. Afterwards InUndoRedo is false,
        /// whatever it was before.
        /// </summary>
        private void ResetMembers()
        {
            this.InUndoRedo = true;
            this.Hi = false;
            this.HiHi = false;
            this.Lo = false;
            this.LoLo = false;
            this.Deviation = false;
            this.Freeze = false;
            this.WatchDog = false;
            this.True = false;
            this.False = false;
            this.NeverDeleteHistory = false;
            this.Days = 0;
            this.InUndoRedo = false;
        }

        /// <summary>
        /// Raises only PropertyChanged, never PropertyChanging.
        /// </summary>
        public bool IsNew
        {
            get { return isNew; }
            set
            {
                if (isNew != value)
                {
                    isNew = value;
                    setChanged("IsNew");
                }
            }
        }

        /// <summary>
        /// Writes the mask directly with no events. The flag properties below raise their own
        /// events around each write.
        /// </summary>
        public AlarmFields Fields
        {
            get { return Item.Fields; }
            set
            {
                if (value != Item.Fields)
                {
                    Item.Fields = value;
                }
            }
        }

        /// <summary>
        /// Sets or clears just the HiHi bit. For example, with Fields = Hi|Lo, setting HiHi true
        /// gives Hi|Lo|HiHi and setting it false gives Hi|Lo again. Other bits are untouched.
        /// </summary>
        public bool HiHi
        {
            get { return AlarmUtils.IsChecked(Fields, AlarmFields.HiHi); }
            set
            {
                if (value == HiHi)
                    return;
                if (!InUndoRedo)
                    SetChanging("HiHi");
                if (value)
                    Fields |= AlarmFields.HiHi;
                else
                    Fields &= ~AlarmFields.HiHi;
                setChanged("HiHi");
            }
        }

        /// <summary>
        /// Same pattern as HiHi, applied to the Hi bit.
        /// </summary>
        public bool Hi
        {
            get { return AlarmUtils.IsChecked(Fields, AlarmFields.Hi) ? true : false; }
            set
            {
                if (value == Hi)
                    return;
                if (!InUndoRedo)
                    SetChanging("Hi");
                if (value)
                    Fields |= AlarmFields.Hi;
                else
                    Fields &= ~AlarmFields.Hi;
                setChanged("Hi");
            }
        }

        /// <summary>
        /// Same pattern applied to the Lo bit.
        /// </summary>
        public bool Lo
        {
            get { return AlarmUtils.IsChecked(Fields, AlarmFields.Lo) ? true : false; }
            set
            {
                if (value == Lo)
                    return;
                if (!InUndoRedo)
                    SetChanging("Lo");
                if (value)
                    Fields |= AlarmFields.Lo;
                else
                    Fields &= ~AlarmFields.Lo;
                setChanged("Lo");
            }
        }

        /// <summary>
        /// Same pattern applied to the LoLo bit.
        /// </summary>
        public bool LoLo
        {
            get { return AlarmUtils.IsChecked(Fields, AlarmFields.LoLo) ? true : false; }
            set
            {
                if (value == LoLo)
                    return;
                if (!InUndoRedo)
                    SetChanging("LoLo");
                if (value)
                    Fields |= AlarmFields.LoLo;
                else
                    Fields &= ~AlarmFields.LoLo;
                setChanged("LoLo");
            }
        }

        /// <summary>
        /// Same pattern applied to the Deviation bit.
        /// </summary>
        public bool Deviation
        {
            get { return AlarmUtils.IsChecked(Fields, AlarmFields.Deviation) ? true : false; }
            set
            {
                if (value == Deviation)
                    return;
                if (!InUndoRedo)
                    SetChanging("Deviation");
                if (value)
                    Fields |= AlarmFields.Deviation;
                else
                    Fields &= ~AlarmFields.Deviation;
                setChanged("Deviation");
            }
        }

        /// <summary>
        /// Same bit pattern, written as a nested if on the Freeze bit.
        /// </summary>
        public bool Freeze
        {
            get { return AlarmUtils.IsChecked(Fields, AlarmFields.Freeze) ? true : false; }
            set
            {
                if (value != Freeze)
                {
                    if (!InUndoRedo)
                        SetChanging("Freeze");

                    if (value)
                    {
                        Fields |= AlarmFields.Freeze;
                    }
                    else
                    {
                        Fields &= ~AlarmFields.Freeze;
                    }
                    setChanged("Freeze");
                }
            }
        }

        /// <summary>
        /// Same pattern applied to the WatchDog bit.
        /// </summary>
        public bool WatchDog
        {
            get { return AlarmUtils.IsChecked(Fields, AlarmFields.WatchDog) ? true : false; }
            set
            {
                if (value != WatchDog)
                {
                    if (!this.InUndoRedo)
                    {
                        SetChanging("WatchDog");
                    }

                    if (value)
                    {
                        Fields |= AlarmFields.WatchDog;
                    }
                    else
                    {
                        Fields &= ~AlarmFields.WatchDog;
                    }
                    setChanged("WatchDog");
                }
            }
        }

        /// <summary>
        /// Same pattern applied to the True bit.
        /// </summary>
        public bool True
        {
            get { return AlarmUtils.IsChecked(Fields, AlarmFields.True) ? true : false; }
            set
            {
                if (value != True)
                {
                    if (!InUndoRedo)
                        SetChanging("True");

                    if (value)
                    {
                        Fields |= AlarmFields.True;
                    }
                    else
                    {
                        Fields &= ~AlarmFields.True;
                    }
                    setChanged("True");
                }
            }
        }

        /// <summary>
        /// Same pattern applied to the False bit.
        /// </summary>
        public bool False
        {
            get { return AlarmUtils.IsChecked(Fields, AlarmFields.False) ? true : false; }
            set
            {
                if (value != False)
                {
                    if (!InUndoRedo)
                        SetChanging("False");

                    if (value)
                    {
                        Fields |= AlarmFields.False;
                    }
                    else
                    {
                        Fields &= ~AlarmFields.False;
                    }
                    setChanged("False");
                }
            }
        }

        /// <summary>
        /// Only controls whether setters raise PropertyChanging; PropertyChanged is raised either
        /// way.
        /// </summary>
        public bool InUndoRedo
        {
            get { return inUndoRedo; }
            set
            {
                inUndoRedo = value;
            }
        }

        /// <summary>
        /// Raises PropertyChanged only, so Id changes are never announced through PropertyChanging.
        /// </summary>
        public Guid Id
        {
            get { return Item.Id; }
            set
            {
                if (value != Item.Id)
                {
                    Item.Id = value;
                    setChanged("Id");
                }
            }
        }

        /// <summary>
        /// An empty tag gives false, a numeric tag true, and a boolean tag false. Anything else,
        /// including a tag name that is not found, is logged as an error and gives false.
        /// </summary>
        public bool IsNumeric
        {
            get
            {
                ITag tag = null;
                if (string.IsNullOrEmpty(Tag))
                    return false;
                tag = TagManager.GetITag(Tag);
                if (tag is ITagNumeric)
                    return true;
                else if (tag is ITagBool)
                    return false;

                // The message gets the tag name and its Type, or the raw Tag text and 0 if the tag
                // is not found. It also needs a non-null view whose Document is an ADocument.
                Logger.Log(LogLevel.MessageSeverity.Error, string.Format(ConfigSuite.Internationalization.StringTable.Alarm_ErrorTag, tag == null ? Tag : tag.AtomicName, tag == null ? 0 : tag.Type), ((ADocument)GetView().Document).FullNameDocument, GetView().Document.Path, Id);

                return false;
            }
        }

        /// <summary>
        /// Unlike IsNumeric, an unknown or non-boolean tag gives false without any logging.
        /// </summary>
        public bool IsBool
        {
            get
            {
                if (string.IsNullOrEmpty(Tag))
                    return false;

                ITag tag = TagManager.GetITag(Tag);
                if (tag is ITagBool)
                    return true;

                return false;
            }
        }

        #region Automation ids
        /// <summary>
        /// Each id is the current index plus a fixed suffix, so index 3 gives "3ExpAlarms".
        /// Changing Index raises no event for these ids.
        /// </summary>
        public string ExpAlarmsAutomationId
        {
            get
            {
                return index.ToString() + "ExpAlarms";
            }
        }

        public string TPAlarmAutomationId
        {
            get
            {
                return index.ToString() + "tpAlarm";
            }
        }

        public string TxtDaysAutomationId
        {
            get
            {
                return index.ToString() + "txtDays";
            }
        }

        public string ChkHiAutomationId
        {
            get
            {
                return index.ToString() + "chkHi";
            }
        }

        public string ChkHiHiAutomationId
        {
            get
            {
                return index.ToString() + "chkHiHi";
            }
        }

        public string ChkLoAutomationId
        {
            get
            {
                return index.ToString() + "chkLo";
            }
        }

        public string ChkLoLoAutomationId
        {
            get
            {
                return index.ToString() + "chkLoLo";
            }
        }

        public string ChkDeviationAutomationId
        {
            get
            {
                return index.ToString() + "chkDeviation";
            }
        }

        public string ChkFreezeAutomationId
        {
            get
            {
                return index.ToString() + "chkFreeze";
            }
        }

        public string ChkWatchDogAutomationId
        {
            get
            {
                return index.ToString() + "chkWatchDog";
            }
        }

        public string ChkTrueAutomationId
        {
            get
            {
                return index.ToString() + "chkTrue";
            }
        }

        public string ChkFalseAutomationId
        {
            get
            {
                return index.ToString() + "chkFalse";
            }
        }

        public string ChkNeverDeleteHistoryAutomationId
        {
            get
            {
                return index.ToString() + "chkNeverDeleteHistory";
            }
        }
        #endregion
        #endregion Public Members

        #region Protected Members

        /// <summary>
        /// Altera uma propiedade
        /// </summary>
        /// <param name="prop">Propriedade</param>
        protected void setChanged(string prop)
        {
            // With no subscribers, nothing happens.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        /// <summary>
        /// Informa a alteração de uma propiedade
        /// </summary>
        /// <param name="name">Nome da propiedade</param>
        protected void SetChanging(string name)
        {
            // The event args are built even when there are no PropertyChanging subscribers.
            PropertyChangingEventArgs e = new PropertyChangingEventArgs(name);
            if (PropertyChanging != null)
            {
                this.PropertyChanging(this, e);
            }
        }

        #endregion Protected Members
    }
}
