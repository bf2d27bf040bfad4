/*
 * Presents a boolean tag as an editable property object with two alarm sub-objects, one for the
 * tag's false state and one for its true state. The constructor builds both from the tag and then
 * subscribes to their change events. ProcessPropertyChanged reports a change in either sub-object
 * under its own alarm name and passes all other changes to the base class. Dispose unsubscribes
 * and releases both sub-objects before the base class cleans up.
 */
using ConfigSuite.AttributeHelper;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;
using System.ComponentModel;

namespace TagsEditor.PropertyObjects
{
    public class TPropertyBool : TPropertyTag
    {

        TPropertyBooleanAlarmFalse _False;
        TPropertyBooleanAlarmTrue _True;

        [AttributeCategory("Category_Alarm")]
        [AttributeDisplayName("DisplayName_AlarmFalse")]
        [AttributeDescription("Description_AlarmFalse")]
        [Browsable(false)]
        [OrderAttribute(10)]
        [OrderCategory(CategoryIndex._03Alarm)]
        [IsChildCategorized(false)]
        [ExpandableObject]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public TPropertyBooleanAlarm False
        {
            get { return _False; }
            set
            {

            }
        }

        [AttributeCategory("Category_Alarm")]
        [AttributeDisplayName("DisplayName_AlarmTrue")]
        [AttributeDescription("Description_AlarmTrue")]
        [IsChildCategorized(false)]
        [Browsable(false)]
        [OrderAttribute(20)]
        [OrderCategory(CategoryIndex._03Alarm)]
        [ExpandableObject]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public TPropertyBooleanAlarm True
        {
            get { return _True; }
            set
            {

            }
        }

        public TPropertyBool(string sTagName, Kernel.Tag.ITagBool tagBool, bool IsUDT) :
            base(sTagName, tagBool, IsUDT)
        {
            // Casts the inherited m_Tag, not the tagBool parameter; if the cast fails, both alarm
            // fields stay null, and the null checks below cover that case.
            Kernel.Tag.ITagBool tagBool1 = m_Tag as Kernel.Tag.ITagBool;

            if (tagBool1 != null)
            {
                _False = new TPropertyBooleanAlarmFalse(tagBool1, Kernel.Alarm.AlarmFields.False);

                _True = new TPropertyBooleanAlarmTrue(tagBool1, Kernel.Alarm.AlarmFields.True);
            }

            // Runs after the alarm objects exist, so their events get subscribed; if it ran
            // earlier, the fields would still be null and would be skipped.
            SetNotificationChanges();
        }


        public override void ProcessPropertyChanged(object sender,
            PropertyChangedEventArgs e)
        {
            // Ignored before the notification flag is checked, so this name never reaches
            // SetChanged or the base handler.
            if (e.PropertyName == "IsCommonPropertyEqual")
                return;

            // While notifications are off, every change is dropped here, including changes the
            // base handler would otherwise process.
            if (m_bNotifyPropertyChanges == false)
                return;

            else if (sender == _False)
            {
                // Any property change inside the false-state alarm is reported under this one name
                // and does not reach the base handler.
                SetChanged("AlarmFalse");
                return;

            }

            else if (sender == _True)
            {
                SetChanged("AlarmTrue");
                return;
            }

            base.ProcessPropertyChanged(sender, e);
        }

        public override void SetNotificationChanges()
        {
            // Base subscriptions are made first; the alarm objects are added only if the
            // constructor created them.
            base.SetNotificationChanges();

            if (_False != null)
            {
                _False.PropertyChanged +=
                    new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged);
            }

            if (_True != null)
            {
                _True.PropertyChanged +=
                   new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged);
            }
        }

        public override void copiaDados(TProperty tProp)
        {
            base.copiaDados(tProp);

#pragma warning disable CS0252
            // Notifications are turned on only when the source is also a TPropertyBool; otherwise
            // the flag keeps its current value.
            if (tProp is TPropertyBool)
#pragma warning restore CS0252
                m_bNotifyPropertyChanges = true;

        }

        public override string getIndex()
        {
            // A fixed key, the same for every instance of this class.
            return ("boolean");
        }

        protected override void Dispose(bool disposing)
        {
            // The _disposed guard skips the alarm cleanup on a repeated call, but base.Dispose
            // still runs each time.
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_False != null)
                    {
                        _False.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                        _False.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                        _False.Dispose();
                        // Nulling the field stops ProcessPropertyChanged from matching the
                        // disposed object as a sender.
                        _False = null;
                    }

                    if (_True != null)
                    {
                        _True.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                        _True.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                        _True.Dispose();
                        _True = null;
                    }
                }
            }

            base.Dispose(disposing);
        }
    }
}
