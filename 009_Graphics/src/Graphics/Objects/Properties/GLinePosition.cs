/*
 * Holds the two endpoints of a line as four doubles and mirrors each one in a validated edit
 * object that the property grid shows in place of the raw values. Values flow both ways: the
 * hidden underscore setters round to two decimals and push into the matching editor, while an edit
 * made in an editor arrives in OnPropertyChanged, is written back through the same setter and
 * reported with SetChanged under the public property name. The doubles are the serialized state;
 * the editors are rebuilt by the constructor or after deserialization and must exist before
 * SetNotificationChange subscribes to them. Clone, CompareTo, SetValue and Validate all work on
 * the four coordinates.
 */
using ConfigSuite.AttributeHelper;
using Editors;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Graphics.Objects.Properties
{
    public class GLinePosition : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        #region Fields

        /// <summary>
        /// Endpoint coordinates serialized under these names; they are the stored state, and the
        /// editor fields below only mirror them.
        /// </summary>
        [DataMember(Name = "LineX1")]
        double line_x1;
        [DataMember(Name = "LineY1")]
        double line_y1;
        [DataMember(Name = "LineX2")]
        double line_x2;
        [DataMember(Name = "LineY2")]
        double line_y2;

        /// <summary>
        /// One grid editor per coordinate; they are not data members, so the constructor creates
        /// them and OnDeserialized recreates any that are missing.
        /// </summary>
        GValidatedPropEditDouble line_x1_pp;
        GValidatedPropEditDouble line_y1_pp;
        GValidatedPropEditDouble line_x2_pp;
        GValidatedPropEditDouble line_y2_pp;

        protected bool m_bMovePoint = false;

        /// <summary>
        /// Backs IsCommonPropertyEqual and starts as true.
        /// </summary>
        bool m_bPropertyEdit = true;

        #endregion

        #region Properties

        [HidePropertyAttribute]
        [Browsable(false)]
        public double _LineX1
        {
            get { return line_x1; }
            set
            {
                // Rounds to two decimals first, so 3.14159 is stored and shown as 3.14 and every
                // comparison below uses the rounded value.
                value = Math.Round(value, 2);
                // Returns early only when both the field and the editor already hold the rounded
                // value; an editor that is empty or holds a different number is still brought in
                // line.
                if (line_x1 == value && line_x1_pp.Value == value)
                    return;
                double? currentVal = line_x1_pp.Value;
                // The editor is written only when it differs, and the field is written after it,
                // so a change handler reached through the editor still sees the old field value.
                // An empty editor compares unequal to any number and gets filled.
                if (currentVal != value)
                    line_x1_pp.Value = value;
                line_x1 = value;
            }
        }

        /// <summary>
        /// Works like _LineX1 for the first endpoint's Y; the X2 and Y2 setters below follow the
        /// same steps.
        /// </summary>
        [HidePropertyAttribute]
        [Browsable(false)]
        public double _LineY1
        {
            get { return line_y1; }
            set
            {
                value = Math.Round(value, 2);
                if (line_y1 == value && line_y1_pp.Value == value)
                    return;
                double? currentVal = line_y1_pp.Value;
                if (currentVal != value)
                    line_y1_pp.Value = value;
                line_y1 = value;
            }
        }

        [HidePropertyAttribute]
        [Browsable(false)]
        public double _LineX2
        {
            get { return line_x2; }
            set
            {
                value = Math.Round(value, 2);
                if (line_x2 == value && line_x2_pp.Value == value)
                    return;
                double? currentVal = line_x2_pp.Value;
                if (currentVal != value)
                    line_x2_pp.Value = value;
                line_x2 = value;
            }
        }

        [HidePropertyAttribute]
        [Browsable(false)]
        public double _LineY2
        {
            get { return line_y2; }
            set
            {
                value = Math.Round(value, 2);
                if (line_y2 == value && line_y2_pp.Value == value)
                    return;
                double? currentVal = line_y2_pp.Value;
                if (currentVal != value)
                    line_y2_pp.Value = value;
                line_y2 = value;
            }
        }


        /// <summary>
        /// Grid-facing coordinates, ordered 0 to 3 as X1, Y1, X2, Y2; they hand out the editor
        /// itself, so grid edits land in OnPropertyChanged rather than in a setter here.
        /// </summary>
        [OrderAttribute(0)]
        [AttributeTooltip("PropertyGrid_Info_LinePosition_X1")]
        [AttributeDescription("Description_X1")]
        [AttributeDisplayName("DisplayName_X1")]
        public GValidatedPropEditDouble LineX1
        {
            get
            {
                return line_x1_pp;
            }
        }

        [OrderAttribute(1)]
        [AttributeTooltip("PropertyGrid_Info_LinePosition_Y1")]
        [AttributeDescription("Description_Y1")]
        [AttributeDisplayName("DisplayName_Y1")]
        public GValidatedPropEditDouble LineY1
        {
            get
            {
                return line_y1_pp;
            }
        }

        [OrderAttribute(2)]
        [AttributeTooltip("PropertyGrid_Info_LinePosition_X2")]
        [AttributeDescription("Description_X2")]
        [AttributeDisplayName("DisplayName_X2")]
        public GValidatedPropEditDouble LineX2
        {
            get
            {
                return line_x2_pp;
            }
        }

        [OrderAttribute(3)]
        [AttributeTooltip("PropertyGrid_Info_LinePosition_Y2")]
        [AttributeDescription("Description_Y2")]
        [AttributeDisplayName("DisplayName_Y2")]
        public GValidatedPropEditDouble LineY2
        {
            get
            {
                return line_y2_pp;
            }
        }

        [HidePropertyAttribute]
        [Browsable(false)]
        public virtual bool MovePoint
        {
            get { return m_bMovePoint; }
            set
            {
                if (m_bMovePoint == value)
                    return;
                m_bMovePoint = value;
            }
        }
        #endregion

        #region Initialization

        public GLinePosition()
        {
            m_bPropertyEdit = true;
            // The coordinate fields are still zero here, so each editor starts at 0, and because
            // the handlers are registered only afterwards, this first fill does not reach
            // OnPropertyChanged.
            line_x1_pp = new GValidatedPropEditDouble();
            line_y1_pp = new GValidatedPropEditDouble();
            line_x2_pp = new GValidatedPropEditDouble();
            line_y2_pp = new GValidatedPropEditDouble();

            line_x1_pp.Value = _LineX1;
            line_y1_pp.Value = _LineY1;
            line_x2_pp.Value = _LineX2;
            line_y2_pp.Value = _LineY2;
            SetNotificationChange();
        }

        /// <summary>
        /// Recreates missing editors, loads them from the deserialized doubles and only then
        /// subscribes, in the same order as the constructor.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext sc)
        {
            if (null == line_x1_pp)
                line_x1_pp = new GValidatedPropEditDouble();
            if (null == line_y1_pp)
                line_y1_pp = new GValidatedPropEditDouble();
            if (null == line_x2_pp)
                line_x2_pp = new GValidatedPropEditDouble();
            if (null == line_y2_pp)
                line_y2_pp = new GValidatedPropEditDouble();

            line_x1_pp.Value = _LineX1;
            line_y1_pp.Value = _LineY1;
            line_x2_pp.Value = _LineX2;
            line_y2_pp.Value = _LineY2;
            SetNotificationChange();

        }
        #endregion
        #region Events
        /// <summary>
        /// Maps an editor's change back to its field and reports it under the public property name,
        /// but only when the editor differs from the field. The setter rounds on the way in, so
        /// typing 1.237 stores 1.24 and pushes 1.24 back to the editor. A cleared editor compares
        /// unequal even to a field of 0, so the field becomes 0 and the setter refills the editor
        /// with 0.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender == line_x1_pp)
            {
                if (line_x1_pp.Value != _LineX1)
                {
                    _LineX1 = line_x1_pp.Value == null ? 0 : Convert.ToDouble(line_x1_pp.Value);
                    base.SetChanged("LineX1");
                }
            }
            else if (sender == line_y1_pp)
            {
                if (line_y1_pp.Value != _LineY1)
                {
                    _LineY1 = line_y1_pp.Value == null ? 0 : Convert.ToDouble(line_y1_pp.Value);
                    base.SetChanged("LineY1");
                }
            }
            else if (sender == line_x2_pp)
            {
                if (line_x2_pp.Value != _LineX2)
                {
                    _LineX2 = line_x2_pp.Value == null ? 0 : Convert.ToDouble(line_x2_pp.Value);
                    base.SetChanged("LineX2");
                }
            }
            else if (sender == line_y2_pp)
            {
                if (line_y2_pp.Value != _LineY2)
                {
                    _LineY2 = line_y2_pp.Value == null ? 0 : Convert.ToDouble(line_y2_pp.Value);
                    base.SetChanged("LineY2");
                }
            }
        }
        /// <summary>
        /// Announces an upcoming change under the same public names that OnPropertyChanged uses;
        /// senders other than the four editors are ignored.
        /// </summary>
        private void OnPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (sender == line_x1_pp)
                base.SetChanging("LineX1");
            else if (sender == line_y1_pp)
                base.SetChanging("LineY1");
            else if (sender == line_x2_pp)
                base.SetChanging("LineX2");
            else if (sender == line_y2_pp)
                base.SetChanging("LineY2");
        }
        #endregion

        #region Methods

        /// <summary>
        /// Declared with new, so it hides the base member and is reached only through references
        /// typed as GLinePosition. Subscription is skipped while the application is being validated
        /// or at runtime, and when IsSubscribed is already set; every path returns true.
        /// </summary>
        public new bool SetNotificationChange()
        {
            if (LogicalCompiler.ValidatingApplication || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                return true;
            if (IsSubscribed)
                return true;
            line_x1_pp.RegisterOnPropertyChanged(OnPropertyChanged);
            line_y1_pp.RegisterOnPropertyChanged(OnPropertyChanged);
            line_x2_pp.RegisterOnPropertyChanged(OnPropertyChanged);
            line_y2_pp.RegisterOnPropertyChanged(OnPropertyChanged);

            line_x1_pp.RegisterOnPropertyChanging(OnPropertyChanging);
            line_y1_pp.RegisterOnPropertyChanging(OnPropertyChanging);
            line_x2_pp.RegisterOnPropertyChanging(OnPropertyChanging);
            line_y2_pp.RegisterOnPropertyChanging(OnPropertyChanging);
            return true;
        }

        #region ICloneable Members
        public object Clone()
        {
            // Going through the constructor gives the copy its own subscribed editors, and copying
            // through the setters keeps field and editor in step. MovePoint and
            // IsCommonPropertyEqual are not copied and keep their defaults.
            GLinePosition lp = new GLinePosition();
            lp._LineX1 = this._LineX1;
            lp._LineY1 = this._LineY1;
            lp._LineX2 = this._LineX2;
            lp._LineY2 = this._LineY2;
            return lp;
        }
        #endregion
        #endregion

        #region IComparable Members
        /// <summary>
        /// Acts as an equality test: returns 0 only when all four rounded coordinates match, and 1
        /// otherwise, including for null or another type; it never returns a negative value.
        /// </summary>
        public int CompareTo(object obj)
        {
            GLinePosition lp = obj as GLinePosition;
            if (null == lp)
                return 1;
            if (lp._LineX1 != this._LineX1)
                return 1;
            if (lp._LineY1 != this._LineY1)
                return 1;
            if (lp._LineX2 != this._LineX2)
                return 1;
            if (lp._LineY2 != this._LineY2)
                return 1;
            return 0;
        }
        #endregion
        #region ICommonProperty Members
        /// <summary>
        /// Copies one named coordinate from another GLinePosition, or all four when the name is
        /// null or empty. Any other name, or a value that is not a GLinePosition, changes nothing.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GLinePosition lp = newValue as GLinePosition;
            if (null == lp)
                return;

            switch (propertyName)
            {
                case "LineX1":
                    _LineX1 = lp._LineX1;
                    base.SetChanged("LineX1");
                    break;
                case "LineY1":
                    _LineY1 = lp._LineY1;
                    base.SetChanged("LineY1");
                    break;
                case "LineX2":
                    _LineX2 = lp._LineX2;
                    base.SetChanged("LineX2");
                    break;
                case "LineY2":
                    _LineY2 = lp._LineY2;
                    base.SetChanged("LineY2");
                    break;
                // The four explicit SetChanged calls come after all the assignments, so by then
                // the whole line holds the new values.
                case null:
                case "":
                    _LineX1 = lp._LineX1;
                    _LineY1 = lp._LineY1;
                    _LineX2 = lp._LineX2;
                    _LineY2 = lp._LineY2;
                    base.SetChanged("LineX1");
                    base.SetChanged("LineY1");
                    base.SetChanged("LineX2");
                    base.SetChanged("LineY2");
                    break;
            }
        }

        /// <summary>
        /// Backed by m_bPropertyEdit; SetChanged is raised only when the value actually changes.
        /// </summary>
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get
            {
                return m_bPropertyEdit;
            }
            set
            {
                if (m_bPropertyEdit == value)
                    return;
                m_bPropertyEdit = value;
                base.SetChanged("IsCommonPropertyEqual");

            }
        }
        #endregion

        #region IPropertyChecker Members
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }
        /// <summary>
        /// True as soon as any of the four editors reports an error, checked in the order X1, Y1,
        /// X2, Y2.
        /// </summary>
        [Browsable(false)]
        public bool HasError
        {
            get
            {
                if (line_x1_pp.HasError)
                    return true;
                if (line_y1_pp.HasError)
                    return true;
                if (line_x2_pp.HasError)
                    return true;
                if (line_y2_pp.HasError)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// The text argument is ignored, and each editor validates its own current value.
        /// An editor that holds no value is validated as empty text.
        /// </summary>
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            // The &= operator does not short-circuit, so all four editors run and add their
            // messages to the same errors list even after one fails; the result is true only if
            // every one passed.
            bool bValid = line_x1_pp.Validate(line_x1_pp.Value.ToString(), ref errors, propertyName, objectName, fileName, "");
            bValid &= line_y1_pp.Validate(line_y1_pp.Value.ToString(), ref errors, propertyName, objectName, fileName, "");
            bValid &= line_x2_pp.Validate(line_x2_pp.Value.ToString(), ref errors, propertyName, objectName, fileName, "");
            bValid &= line_y2_pp.Validate(line_y2_pp.Value.ToString(), ref errors, propertyName, objectName, fileName, "");
            return bValid;
        }

        #endregion
    }
}
