/*
 * Holds the two end points of a line (X1/Y1 and X2/Y2) and keeps each coordinate in two places: a
 * serialized double rounded to two decimals, and a validated editor object that the property grid
 * shows. The underscore setters write into both copies. Edits made in an editor come back through
 * HandlePropertyChanged, which rounds the value into the backing field and reports it with
 * SetChanged. SetNotificationChange must run after the editors exist, and both the constructor and
 * the post-deserialization hook call it. Clone, CompareTo and SetValue work only on the four
 * coordinates, while HasError and Validate defer to the four editors.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Kernel;
using Editors;
using System.Windows.Controls;
using ConfigSuite;
using System.Runtime.Serialization;
using Kernel.Logic;
using Kernel.Validations;
using Kernel.Messages;
using Kernel.Helpers;
using WPFHelpers.ModelViewer;
using Editors.PropertyEditors.Editors;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Property container for a line's start and end point, used through its property, comparison,
    /// cloning and undo interfaces.
    /// </summary>
    public class GLinePosition : AbstractPropertyContainer, ICloneable, ICommonProperty, IComparable, IGraphicProperty
    {
        /// <summary>
        /// The serialized value of the first point's X. The DataMember name fixes the stored key,
        /// so renaming the field keeps old data readable only while Name stays "LineX1".
        /// </summary>
        [DataMember(Name = "LineX1")] private double p_dLineX1;

        [DataMember(Name = "LineY1")] private double p_dLineY1;

        [DataMember(Name = "LineX2")] private double p_dLineX2;

        [DataMember(Name = "LineY2")] private double p_dLineY2;

        /// <summary>
        /// Editor objects are not data members, so they are not restored by serialization and are
        /// rebuilt in the constructor or in GLineeOnDeserialized.
        /// </summary>
        private GValidatedPropEditDouble p_LineX1;

        private GValidatedPropEditDouble p_LineY1;

        private GValidatedPropEditDouble p_LineX2;

        private GValidatedPropEditDouble p_LineY2;

        /// <summary>
        /// Plain flag exposed through MovePoint; it is neither serialized nor copied by Clone.
        /// </summary>
        protected bool m_bMovePoint = false;

        /// <summary>
        /// Starts true and is only changed through IsCommonPropertyEqual, which raises a change
        /// notification.
        /// </summary>
        private bool p_bIsCommonPropertyEqual = true;

        #region helper properties

        [Browsable(false)]
        [HideProperty]
        public double _LineX1
        {
            get { return p_dLineX1; }
            set
            {
                // Rounding happens before the equality check, so 3.14159 and 3.14 count as the
                // same stored value.
                value = Math.Round(value, 2);
                // Returns early only when both the backing field and the editor already hold the
                // rounded value. If only one of them is stale, the setter still brings both into
                // line.
                if (p_dLineX1 == value && p_LineX1.Value == value) return;

                double? d;
                d = p_LineX1.Value;
                // The editor is written before the backing field. Any change handler reacting to
                // this write therefore still sees the old field value in HandlePropertyChanged.
                if (d != value)
                    p_LineX1.Value = value;

                p_dLineX1 = value;
            }
        }

        [Browsable(false)]
        [HideProperty]
        public double _LineY1
        {
            get { return p_dLineY1; }
            set
            {
                double? d;
                value = Math.Round(value, 2);
                if (p_dLineY1 == value && p_LineY1.Value == value) return;

                d = p_LineY1.Value;
                if (d != value)
                    p_LineY1.Value = value;

                p_dLineY1 = value;
            }
        }

        [Browsable(false)]
        [HideProperty]
        public double _LineX2
        {
            get { return p_dLineX2; }
            set
            {
                value = Math.Round(value, 2);
                if (p_dLineX2 == value && p_LineX2.Value == value) return;

                double? d = p_LineX2.Value;
                if (d != value)
                    p_LineX2.Value = value;

                p_dLineX2 = value;
            }
        }

        [Browsable(false)]
        [HideProperty]
        public double _LineY2
        {
            get { return p_dLineY2; }
            set
            {
                value = Math.Round(value, 2);
                if (p_dLineY2 == value && p_LineY2.Value == value) return;

                double? d = p_LineY2.Value;
                if (d != value)
                    p_LineY2.Value = value;

                p_dLineY2 = value;
            }
        }
        #endregion

        #region public properties

        /// <summary>
        /// Exposes the editor object itself rather than the double, so the grid edits it directly
        /// and changes return through HandlePropertyChanged.
        /// </summary>
        [AttributeHelper.Order(0)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Info_LinePosition_X1")] //De linker X locatie van de lijn
        [AttributeHelper.AttributeDisplayName("DisplayName_X1")]
        [AttributeHelper.AttributeDescription("Description_X1")]
        public GValidatedPropEditDouble LineX1
        {
            get
            {
                return p_LineX1;
            }
        }

        [AttributeHelper.Order(1)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Info_LinePosition_Y1")] //De linker Y locatie van de lijn
        [AttributeHelper.AttributeDisplayName("DisplayName_Y1")]
        [AttributeHelper.AttributeDescription("Description_Y1")]
        public GValidatedPropEditDouble LineY1
        {
            get
            {
                return p_LineY1;
            }
        }


        [AttributeHelper.Order(2)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Info_LinePosition_X2")] //De rechter X locatie van de lijn
        [AttributeHelper.AttributeDisplayName("DisplayName_X2")]
        [AttributeHelper.AttributeDescription("Description_X2")]
        public GValidatedPropEditDouble LineX2
        {
            get
            {
                return p_LineX2;
            }
        }

        [AttributeHelper.Order(3)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Info_LinePosition_Y2")] //De rechter Y locatie van de lijn
        [AttributeHelper.AttributeDisplayName("DisplayName_Y2")]
        [AttributeHelper.AttributeDescription("Description_Y2")]
        public GValidatedPropEditDouble LineY2
        {
            get
            {
                return p_LineY2;
            }
        }

        /// <summary>
        /// Hidden from the grid and free of notifications; callers read and write the flag
        /// directly.
        /// </summary>
        [Browsable(false)]
        [HideProperty]
        public virtual bool MovePoint
        {
            get { return m_bMovePoint; }
            set { m_bMovePoint = value; }
        }
        #endregion
        /// <summary>
        /// A new instance starts with every coordinate at 0, since the backing fields are still at
        /// their default when the editors are seeded from them.
        /// </summary>
        public GLinePosition()
        {
            p_LineX1 = new GValidatedPropEditDouble();
            p_LineX1.Value = _LineX1;

            p_LineY1 = new GValidatedPropEditDouble();
            p_LineY1.Value = _LineY1;

            p_LineX2 = new GValidatedPropEditDouble();
            p_LineX2.Value = _LineX2;

            p_LineY2 = new GValidatedPropEditDouble();
            p_LineY2.Value = _LineY2;

            // Must come after all four editors are created, because it registers handlers on each
            // of them.
            SetNotificationChange();
        }

        /// <summary>
        /// Deserialization may skip the constructor, so editors that are still null are created
        /// here before the restored doubles are copied into them.
        /// </summary>
        [OnDeserialized]
        void GLineeOnDeserialized(StreamingContext c)
        {
            if (p_LineX1 == null)
            {
                p_LineX1 = new GValidatedPropEditDouble();
            }

            if (p_LineY1 == null)
            {
                p_LineY1 = new GValidatedPropEditDouble();
            }

            if (p_LineX2 == null)
            {
                p_LineX2 = new GValidatedPropEditDouble();
            }

            if (p_LineY2 == null)
            {
                p_LineY2 = new GValidatedPropEditDouble();
            }

            // Pushes the deserialized coordinates into the editors so the grid shows the stored
            // values and not 0.
            p_LineX1.Value = _LineX1;
            p_LineY1.Value = _LineY1;
            p_LineX2.Value = _LineX2;
            p_LineY2.Value = _LineY2;

            SetNotificationChange();
        }

        #region Notification related methods

        /// <summary>
        /// Matches the sender by reference against the four editors, and ignores events from any
        /// other source.
        /// </summary>
        private void HandlePropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (sender == p_LineX1)
            {
                // Compares the double with the editor's nullable value. A null editor value always
                // counts as different and becomes 0 on the next line.
                if (_LineX1 != p_LineX1.Value)
                {
                    // Goes through the rounding setter. Typing 5.678, for example, stores 5.68,
                    // and because the editor still holds 5.678, the setter writes 5.68 back into
                    // the editor.
                    _LineX1 = p_LineX1.Value == null ? 0 : Convert.ToDouble(p_LineX1.Value);
                    SetChanged("LineX1");
                }
                return;
            }
            else if (sender == p_LineY1)
            {
                if (_LineY1 != p_LineY1.Value)
                {
                    _LineY1 = p_LineY1.Value == null ? 0 : Convert.ToDouble(p_LineY1.Value);
                    SetChanged("LineY1");
                }
                return;
            }
            else if (sender == p_LineX2)
            {
                if (_LineX2 != p_LineX2.Value)
                {
                    _LineX2 = p_LineX2.Value == null ? 0 : Convert.ToDouble(p_LineX2.Value);
                    SetChanged("LineX2");
                }
                return;
            }
            else if (sender == p_LineY2)
            {
                if (_LineY2 != p_LineY2.Value)
                {
                    _LineY2 = p_LineY2.Value == null ? 0 : Convert.ToDouble(p_LineY2.Value);
                    SetChanged("LineY2");
                }
                return;
            }
            return;

        }

        /// <summary>
        /// Forwards an editor's changing event as a changing notification for the matching
        /// coordinate name, with no value checks.
        /// </summary>
        private void HandlePropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (sender == p_LineX1)
            {
                SetChanging("LineX1");
                return;
            }
            else if (sender == p_LineY1)
            {
                SetChanging("LineY1");
                return;
            }
            else if (sender == p_LineX2)
            {
                SetChanging("LineX2");
                return;
            }
            else if (sender == p_LineY2)
            {
                SetChanging("LineY2");
                return;
            }
            return;

        }

        /// <summary>
        /// Returns true on every path. While the application is being validated, it registers no
        /// handlers at all.
        /// </summary>
        public bool SetNotificationChange()
        {
            if (LogicalCompiler.ValidatingApplication)
                return true;

            //setting delegates
            p_LineX1.RegisterOnPropertyChanged(new PropertyChangedEventHandler(HandlePropertyChanged));
            p_LineY1.RegisterOnPropertyChanged(new PropertyChangedEventHandler(HandlePropertyChanged));
            p_LineX2.RegisterOnPropertyChanged(new PropertyChangedEventHandler(HandlePropertyChanged));
            p_LineY2.RegisterOnPropertyChanged(new PropertyChangedEventHandler(HandlePropertyChanged));

            // Changed handlers are already registered at this point. Changing handlers are added
            // only when IsSubscribed is false and the program is not in runtime mode.
            if (IsSubscribed)
                return true;

            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                return true;

            p_LineX1.RegisterOnPropertyChanging(new PropertyChangingEventHandler(HandlePropertyChanging));
            p_LineY1.RegisterOnPropertyChanging(new PropertyChangingEventHandler(HandlePropertyChanging));
            p_LineX2.RegisterOnPropertyChanging(new PropertyChangingEventHandler(HandlePropertyChanging));
            p_LineY2.RegisterOnPropertyChanging(new PropertyChangingEventHandler(HandlePropertyChanging));

            return true;
        }
        #endregion

        #region Clone
        /// <summary>
        /// The new instance gets its own editors and handlers from its constructor. Only the four
        /// coordinates are copied through the setters, so MovePoint and IsCommonPropertyEqual take
        /// their defaults.
        /// </summary>
        public object Clone()
        {
            GLinePosition oLinePosition = new GLinePosition();
            oLinePosition._LineX1 = _LineX1;
            oLinePosition._LineY1 = _LineY1;
            oLinePosition._LineX2 = _LineX2;
            oLinePosition._LineY2 = _LineY2;

            return oLinePosition;
        }
        #endregion

        #region IComparable Members
        /// <summary>
        /// Returns 0 only when obj is a GLinePosition with all four coordinates equal. Any other
        /// object, null, or any differing coordinate gives 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            GLinePosition compareTo = obj as GLinePosition;
            if (compareTo == null)
                return 1;
            if (compareTo._LineX1 == this._LineX1)
            {
                if (compareTo._LineY1 == this._LineY1)
                {
                    if (compareTo._LineX2 == this._LineX2)
                    {
                        if (compareTo._LineY2 == this._LineY2)
                        {
                            return 0;
                        }

                    }
                }
            }
           
            return 1;
        }
        #endregion
        #region Undo - Redo

        /// <summary>
        /// Copies one coordinate, named by propertyName, from another GLinePosition and raises its
        /// change notification. A null or empty name copies all four. An unknown name, or a
        /// newValue that is not a GLinePosition, changes nothing.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GLinePosition value = newValue as GLinePosition;
            if (value != null)
            {
                switch (propertyName)
                {
                    case "LineX1":
                        _LineX1 = value._LineX1;
                        SetChanged("LineX1");
                        break;
                    case "LineY1":
                        _LineY1 = value._LineY1;
                        SetChanged("LineY1");
                        break;
                    case "LineX2":
                        _LineX2 = value._LineX2;
                        SetChanged("LineX2");
                        break;
                    case "LineY2":
                        _LineY2 = value._LineY2;
                        SetChanged("LineY2");
                        break;
                    case null:
                    case "":
                        // All four fields are assigned before any notification is raised, so
                        // listeners never see a half-updated line.
                        _LineX1 = value._LineX1;
                        _LineY1 = value._LineY1;
                        _LineX2 = value._LineX2;
                        _LineY2 = value._LineY2;
                        SetChanged("LineX1");
                        SetChanged("LineY1");
                        SetChanged("LineX2");
                        SetChanged("LineY2");
                        break;
                }

                return;
            }
        }

        #endregion

        #region  Validation

        /// <summary>
        /// The notification fires only when the value actually changes, which keeps repeated
        /// assignments of the same value silent.
        /// </summary>
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return p_bIsCommonPropertyEqual; }
            set
            {
                if (p_bIsCommonPropertyEqual != value)
                {
                    p_bIsCommonPropertyEqual = value;
                    SetChanged("IsCommonPropertyEqual");
                }
            }
        }

        /// <summary>
        /// Does nothing in this class; it is virtual so a subclass can override it.
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        /// <summary>
        /// True as soon as any one of the four editors reports an error, checked in X1, Y1, X2, Y2
        /// order.
        /// </summary>
        [Browsable(false)]
        public bool HasError
        {
            get
            {
                if (p_LineX1.HasError) return true;
                if (p_LineY1.HasError) return true;
                if (p_LineX2.HasError) return true;
                return p_LineY2.HasError;
            }
        }

        /// <summary>
        /// Each editor validates the text form of its own current value. Using &amp;= instead of
        /// short-circuiting means all four run and add their messages to errors even after an
        /// earlier failure.
        /// </summary>
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            bool valid = true;

            valid &= p_LineX1.Validate(p_LineX1.Value.Value.ToString(), ref errors, propertyName, objectName, fileName, "");
            valid &= p_LineY1.Validate(p_LineY1.Value.Value.ToString(), ref errors, propertyName, objectName, fileName, "");
            valid &= p_LineX2.Validate(p_LineX2.Value.Value.ToString(), ref errors, propertyName, objectName, fileName, "");
            valid &= p_LineY2.Validate(p_LineY2.Value.Value.ToString(), ref errors, propertyName, objectName, fileName, "");
            return valid;
        }
        #endregion
    }
}
