/*
 * Wraps a boolean tag for a property grid and adds two alarm sub-objects, one for the false state
 * and one for the true state. The constructor builds both from the tag and then subscribes to
 * their change events. ProcessPropertyChanged reports a change in either one under a single name
 * ("AlarmFalse" or "AlarmTrue") and passes every other event to the base class. Dispose
 * unsubscribes from both alarm objects and releases them.
 */
using Alarms.Alarm;
using ConfigSuite;
using EditorTransferManager;
using Microsoft.Windows.Controls.PropertyGrid;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;
using System;
using Kernel;
using static ConfigSuite.AttributeHelper;
using System.ComponentModel;
using OPCClientDriverEditor;
using Memento;
using System.Windows.Media;
using System.Windows;
using System.Drawing;
using Size = System.Drawing.Size;
using Image = System.Drawing.Image;
using System.Drawing.Imaging;
using System.Windows.Controls;
using Kernel.Tag;

namespace TagsEditor.PropertyObjects
{
    public class TPropertyBool : TPropertyTag
    {
        #region Atributtes
        [AttributeCategory("Category_Alarm")]
        [AttributeDisplayName("DisplayName_AlarmFalse")]
        [AttributeDescription("Description_AlarmFalse")]
        [OrderCategory(AttributeHelper.CategoryIndex.AlarmConfiguration)]
        [Order(10)]
        [IsChildCategorized(false)] 
        [Browsable(false)]
        [Microsoft.Windows.Controls.PropertyGrid.Attributes.ExpandableObject()]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public TPropertyBooleanAlarm False
        {           
            // The grid reads the false-state alarm object here; the setter ignores the value, so
            // the object is edited in place and never replaced.
            get { return prop_label_false; }
            set {  }
        }
        [Browsable(false)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Microsoft.Windows.Controls.PropertyGrid.Attributes.ExpandableObject()]
        [AttributeDisplayName("DisplayName_AlarmTrue")]
        [AttributeDescription("Description_AlarmTrue")]
        [AttributeCategory("Category_Alarm")]
        [IsChildCategorized(false)]
        [Order(20)]
        [OrderCategory(AttributeHelper.CategoryIndex.AlarmConfiguration)]
        public TPropertyBooleanAlarm True
        {
            get { return prop_label_True; }
            set {  }
        }
        #endregion
        private TPropertyBooleanAlarmFalse prop_label_false;
        private TPropertyBooleanAlarmTrue prop_label_True;
        public TPropertyBool(String sTagName, ITagBool tagBool, bool IsUDT) : base(sTagName, tagBool, IsUDT)
        {
            // The type is tested on m_Tag from the base class, not on the parameter. Both alarms
            // are built only when it is an ITagBool; otherwise both fields stay null, and later
            // code checks for that.
            ITagBool tagB = null;
            if (m_Tag is ITagBool)
            {
                tagB = (ITagBool)m_Tag;
            }
            if (tagB != null)
            {
                prop_label_false = new TPropertyBooleanAlarmFalse(tagB, Kernel.Alarm.AlarmFields.FALSE_ALARM);
                prop_label_True = new TPropertyBooleanAlarmTrue(tagB, Kernel.Alarm.AlarmFields.TRUE_ALARM);
            }
            // Subscribing after both alarm objects exist lets the handlers attach to them; run any
            // earlier, the null checks would skip both.
            SetNotificationChanges();
        }

        override public void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // This property name is dropped first, whether or not notifications are on.
            if (e.PropertyName == "IsCommonPropertyEqual")
                return;
            if (!m_bNotifyPropertyChanges)
                return;
            // The sender is matched to each alarm by reference. Any change inside an alarm is then
            // reported under one fixed name, not the inner property's name.
            if (sender == prop_label_false)
            {
                SetChanged("AlarmFalse");
                return;
            }
            if (sender == prop_label_True)
            {
                SetChanged("AlarmTrue");
                return;
            }
            base.ProcessPropertyChanged(sender, e);
        }

        public override void SetNotificationChanges()
        {
            base.SetNotificationChanges();
            // Each check covers the non-boolean tag case, where no alarm objects were built.
            if (prop_label_false != null)
                prop_label_false.PropertyChanged += new PropertyChangedEventHandler(ProcessPropertyChanged);
            if (prop_label_True != null)
                prop_label_True.PropertyChanged += new PropertyChangedEventHandler(ProcessPropertyChanged);
        }


        public override void copiaDados(TProperty tProp)
        {
            base.copiaDados(tProp);
            if (tProp is TPropertyBool)
            {
                base.m_bNotifyPropertyChanges = false;
                TPropertyBool tAnalogic = (TPropertyBool)tProp;
                base.m_bNotifyPropertyChanges = true;
            }
        }

        public override string getIndex()
        {
            // Fixed key that marks this property object as the boolean kind.
            return "boolean";
        }


        protected override void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    // Free other state (managed objects).
                    if (prop_label_false != null)
                    {
                        // The handlers are removed before the alarm is disposed, so it no longer
                        // calls back into this object. The field is then cleared, and later null
                        // checks skip it.
                        prop_label_false.UnregisterOnPropertyChanged(this.ProcessPropertyChanged);
                        prop_label_false.UnregisterOnPropertyChanging(this.ProcessPropertyChanging);
                        prop_label_false.Dispose();
                        prop_label_false = null;
                    }
                    if (prop_label_True != null)
                    {
                        prop_label_True.UnregisterOnPropertyChanged(this.ProcessPropertyChanged);
                        prop_label_True.UnregisterOnPropertyChanging(this.ProcessPropertyChanging);
                        prop_label_True.Dispose();
                        prop_label_True = null;
                    }
                }

                // Base cleanup runs only inside the _disposed check.
                base.Dispose(disposing); // Call base class Dispose().
            }
        }
    }
}
