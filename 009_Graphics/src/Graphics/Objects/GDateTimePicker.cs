using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using DateTimePicker = Xceed.Wpf.Toolkit.DateTimePicker;

namespace Graphics.Objects
{
    /// <summary>
    /// A date (and time) picker on the screen: declared nowhere in the first commit, written from its
    /// callers (GOCreateTool places it, its undo steps set TimePicker and TextAlign, ScriptDateTimePicker
    /// reads and sets the picker's value, saved screens name it as a KnownType). The control is the
    /// Extended WPF Toolkit's DateTimePicker.
    /// </summary>
    [DataContract(Name = "GDateTimePicker", Namespace = "Graphics.Objects")]
    public partial class GDateTimePicker : AbstractGObjectWithAction, ICloneable
    {
        [DataMember(Name = "TimePicker")]
        private GPropBool _TimePicker;

        [DataMember(Name = "TextAlign")]
        private GPropCombo _TextAlign;

        private DateTimePicker _Picker;

        public GDateTimePicker()
        {
            _TimePicker = new GPropBool();
            _TextAlign = new GPropCombo();
            // The options follow TextAlignment: Left, Right, Center.
            _TextAlign.Options = new List<string>() { "Left", "Right", "Center" };
            _TextAlign.SelectedIndex = 0;

            Size._Height = 25d;
            Size._Width = 160d;
        }

        /// <summary>
        /// True: the picker shows and edits the time of day with the date.
        /// </summary>
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [ConfigSuite.AttributeHelper.OrderCategory((short)1)]
        [AttributeHelper.AttributeDisplayName("DisplayName_Time")]
        [AttributeHelper.AttributeDescription("Description_Time")]
        public GPropBool TimePicker { get { return _TimePicker; } set { _TimePicker = value; } }

        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [ConfigSuite.AttributeHelper.OrderCategory((short)2)]
        [AttributeHelper.AttributeDisplayName("DisplayName_HorizontalAlignment")]
        [AttributeHelper.AttributeDescription("Description_HorizontallAlignment")]
        public GPropCombo TextAlign { get { return _TextAlign; } set { _TextAlign = value; } }

        /// <summary>
        /// The control drawn while the picker is placed.
        /// </summary>
        public FrameworkElement GetPreviewObject()
        {
            return new DateTimePicker { Value = DateTime.Now, IsEnabled = false };
        }

        protected override FrameworkElement CreateComponent()
        {
            if (disposed) return null;
            if (_Picker == null)
                _Picker = new DateTimePicker { Value = DateTime.Now };
            return _Picker;
        }

        protected override void LoadComponentData()
        {
            if (!base.CheckViability()) return;
            base.LoadComponentData();

            // Date alone, or date and time in the culture's general format.
            _Picker.FormatString = TimePicker.Value ? "g" : "d";
            _Picker.HorizontalContentAlignment = TextAlign.SelectedIndex == 1 ? HorizontalAlignment.Right
                : TextAlign.SelectedIndex == 2 ? HorizontalAlignment.Center : HorizontalAlignment.Left;
        }

        public override Type getScriptWrapper()
        {
            return typeof(IDateTimePicker);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new ScriptDateTimePicker(this);
        }

        public override string getIndex() { return "datetimepicker"; }

        public override object Clone()
        {
            GDateTimePicker clone = (GDateTimePicker)base.Clone();
            clone.TimePicker = TimePicker.Clone() as GPropBool;
            clone.TextAlign = TextAlign.Clone() as GPropCombo;
            clone._Picker = null;
            return clone;
        }
    }
}
