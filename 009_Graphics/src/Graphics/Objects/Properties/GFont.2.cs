/*
 * Holds the font settings (family, size, style, weight, underline, colour) of a graphic object and
 * keeps them in step with WPF controls and editor widgets. Each setter records an undo step with
 * SetChanging("Font") unless InUndoRedo is set, stores the value and raises SetChanged. The Load
 * overloads work both ways: a setting that is unset is read from the control, and a setting that
 * is set is written to it. Config routes edits from named editor widgets into the same fields.
 * Values captured after deserialization serve as the reset target for UpdateInitialValues, and the
 * CSS and HTML members turn the current settings into style text.
 */
using ConfigSuite.Configuration;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using static Graphics.Messages.MsgGraphics;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Font to be used by graphic object
    /// </summary>
    [DataContract(Name = "GFont", Namespace = "Graphics.Objects.Properties")]
    public class GFont : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        #region Members

        /// <summary>
        /// Serialized under the contract name "SystemStyle"; the initializer matters because the
        /// constructors compare against it.
        /// </summary>
        [DataMember(Name = "SystemStyle")]
        private string _systemStyle = "Default";
        [DataMember(Name = "Family")]
        private string _family;
        /// <summary>
        /// A negative stored size is reported as 12 by the Size getter, but 0 is reported as 0; the
        /// Load overloads treat zero or less as unset and read the size from the control.
        /// </summary>
        [DataMember(Name = "Size")]
        private double _size = 12;
        [DataMember(Name = "Style")]
        private string _style;
        /// <summary>
        /// Zero means unset: the Weight getter then reports 400, and the Load overloads read the
        /// control's weight.
        /// </summary>
        [DataMember(Name = "Weight")]
        private int _weight;
        [DataMember(Name = "TextDecorations")]
        private string _textDecorations;
        [DataMember(Name = "TextColorDesc")]
        private string _colorDesc;
        /// <summary>
        /// The brush is serialized as is, while ColorDesc keeps its string form, updated by the
        /// FontColor setter.
        /// </summary>
        [DataMember(Name = "TextColor")]
        private Brush _textColor;
        
        /// <summary>
        /// The fields from here down are not data members, so they reset to their defaults after
        /// deserialization.
        /// </summary>
        private bool _horizontalLayout;
        private bool _isTextBlock;
        /// <summary>
        /// Holds the last control passed to a Load overload and is exposed through Control; Dispose
        /// clears it.
        /// </summary>
        private object _object;
        /// <summary>
        /// Caches the last index found by the FamilyIndex getter so the setter can fall back to it
        /// when given a negative index.
        /// </summary>
        private int _familyIndex;
        /// <summary>
        /// The five initial fields are filled only by OnDeserialized; on an instance built in code
        /// they keep their defaults (null, 0, false).
        /// </summary>
        private string _initialFamily;
        private double _initialSize;
        private int _initialWeight;
        private bool _initialBold;
        private bool _initialItalic;
        private bool _isCommonPropertyEqual = true;
        private bool _disposed;


        #endregion

        #region Overriding Properties

        /// <summary>
        /// Null until one of the Load overloads has run.
        /// </summary>
        public object Control => _object;
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor to initialize the font object
        /// </summary>
        public GFont()
        {
            // The field initializers already hold "Default" and 12, so both setters return at
            // their equality check, and no undo step or change notice is raised here.
            SystemStyle = "Default";
            Size = 12;
        }

        /// <summary>
        /// Constructor to initialize the font object
        /// </summary>
        public GFont(bool textBlock)
        {
            // Same as the parameterless constructor, and it also sets whether the font targets a
            // TextBlock, which controls UnderlineVisibility.
            SystemStyle = "Default";
            Size = 12;
            _isTextBlock = textBlock;
        }

        #endregion

        #region UI Helper Properties

        /// <summary>
        /// A new list is built on each access, so changes made by callers are not kept.
        /// </summary>
        [HideProperty]
        public List<double> CommonlyUsedFontSizes => new double [] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 }.ToList();

        /// <summary>
        /// Lists the fonts installed on the machine; FamilyIndex and GetFontFamily search this
        /// collection.
        /// </summary>
        public ICollection<FontFamily> FontFamilyCollection => Fonts.SystemFontFamilies;

        #endregion

        #region Public Properties

        [HideProperty]
        public bool HorizontalLayout
        {
            get => _horizontalLayout;
            set => _horizontalLayout = value;
        }

        [HideProperty]
        public bool IsTextBlock
        {
            get => _isTextBlock;
            set => _isTextBlock = value;
        }

        /// <summary>
        /// Raises no change notice of its own, so a binding sees a new IsTextBlock value only after
        /// something else refreshes it.
        /// </summary>
        [HideProperty]
        public Visibility UnderlineVisibility => IsTextBlock ? Visibility.Visible : Visibility.Collapsed;

        [HideProperty]
        public string Family
        {
            // A null family is reported as "Segoe UI", so readers never get null, although the
            // field itself can stay null until Load or a setter fills it.
            get => _family?.ToString() ?? "Segoe UI";
            set
            {
                // While the property item editor is switching, every assignment is dropped,
                // including one that would change the value.
                if (ConfigHelper.ChangingPropertyItemEditor)
                    return;

                // Compares against the raw field, not the getter, so assigning "Segoe UI" to an
                // unset family still stores it and raises a change.
                if (_family == value) return;
                if (!InUndoRedo)
                {
                    SetChanging("Font");
                }

                _family = value;
                SetChanged(nameof(Family));
            }
        }

        [HideProperty]
        public int FamilyIndex
        {
            get
            {
                // Matches on the FontFamily string, which is exact and case-sensitive; an unknown
                // family gives -1, which is also cached in _familyIndex.
                var families = FontFamilyCollection.ToList();
                _familyIndex = families.FindIndex(a => a.ToString() == Family);
                return _familyIndex;
            }
            set
            {
                // A negative index, such as -1 from a cleared selection, falls back to the last
                // index computed by the getter. If that cached index is also -1, Family is left as it is.
                if (value < 0)
                {
                    // ElementAt walks the collection in enumeration order, which is assumed to
                    // match the order the getter indexed.
                    if (_familyIndex >= 0)
                        Family = FontFamilyCollection.ElementAt(_familyIndex).ToString();
                }
                else
                    Family = FontFamilyCollection.ElementAt(value).ToString();
            }
        }

        [HideProperty]
        public double Size
        {
            get
            {
                // Only negative values are replaced; for example a stored -3 reads as 12, while 0
                // reads as 0.
                if (_size < 0) return 12d;
                return _size;
            }
            set
            {
                // Compares against the getter: with _size at -3, assigning 12 equals the reported
                // 12, so the field keeps -3.
                if (Size == value) return;
                if (!InUndoRedo)
                {
                    SetChanging("Font");
                }

                _size = value;
                SetChanged(nameof(Size));
            }
        }

        [HideProperty]
        public string TextDecorations
        {
            get => _textDecorations;
            set
            {
                if (_textDecorations == value) return;
                if (!InUndoRedo)
                {
                    SetChanging("Font");
                }

                _textDecorations = value;
                // The change is announced under the name Underline, not TextDecorations, so
                // listeners watching TextDecorations get no notice.
                SetChanged(nameof(Underline));
            }
        }

        
        public bool? Underline
        {
            // True only for the exact string "Underline"; any other decoration text, including a
            // combined one, reads as false.
            get => TextDecorations == "Underline";
            set
            {
                // A null value, from an indeterminate check box, leaves the decorations as they
                // are; false writes an empty string rather than null.
                if (value == true)
                    TextDecorations = "Underline";
                else if (value == false)
                    TextDecorations = "";
            }
        }

        [HideProperty]
        public string Style
        {
            get => _style;
            set
            {
                if (Style == value) return;
                if (!InUndoRedo)
                {
                    SetChanging("Font");

                }

                _style = value;
                // The change is announced under the name Italic, not Style.
                SetChanged(nameof(Italic));
            }
        }

        [HideProperty]
        public bool? Italic
        {
            get => Style == "Italic";
            set
            {
                // Unlike Bold and Underline, null is treated like false here and sets "Normal".
                if (value == true)
                    Style = "Italic";
                else Style = "Normal";
            }
        }

        [HideProperty]
        public int Weight
        {
            // A stored 0 or negative weight reads as the normal weight 400.
            get => _weight > 0 ? _weight : 400;
            set
            {
                if (Weight == value) return;
                if (!InUndoRedo)
                {
                    SetChanging("Font");
                }

                _weight = value;
                // The change is announced under the name Bold, not Weight.
                SetChanged(nameof(Bold));
            }
        }

        [HideProperty]
        public bool? Bold
        {
            // True only at exactly 700; for example 600 reads as not bold, and setting Bold to
            // false then replaces it with 400.
            get => Weight == 700;
            set
            {
                if (value == true)
                    Weight = 700;
                else if (value == false)
                    Weight = 400;
            }
        }

        [HideProperty]
        public string SystemStyle
        {
            get => _systemStyle;
            set
            {
                if (SystemStyle == value) return;
                if (!InUndoRedo)
                {
                    SetChanging("Font");
                }

                _systemStyle = value;
                SetChanged(nameof(SystemStyle));
            }
        }

        [HideProperty]
        public string ColorDesc
        {
            get => _colorDesc;
            set
            {
                // Stores the text only, with no undo step and no change notice, so it can fall out
                // of step with the brush if set alone.
                _colorDesc = value;
            }
        }

        [HideProperty]
        public Brush FontColor
        {
            get => _textColor;
            set
            {
                if (_textColor == value)
                    return;
                if (!InUndoRedo)
                {
                    SetChanging("Font");
                }

                _textColor = value;
                // Keeps the serialized string form of the colour in step with the brush.
                ColorDesc = _textColor.ToString();
                SetChanged(nameof(FontColor));
            }
        }
        #endregion

        #region Load Method
        /// <summary>
        /// Loads the settings of this objects to a given control.
        /// </summary>
        /// <param name="ctr">Control object to be set according to this configurations.</param>
        public void Load(Control ctr)
        {
            // An unset family is taken from the control. A set family is pushed to the control
            // only at runtime and only when no scaling modifier is in use, so at design time the
            // control keeps its own family.
            if (_family == null)
                _family = ctr.FontFamily.ToString();
            else if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime
                     && !ProjectSettingsHandler.UsingScalingModifier
                     && ProjectSettingsHandler.AuxScalingModifierWidth == 0
                     && ProjectSettingsHandler.AuxScalingModifierHeight == 0)
                ctr.FontFamily = new FontFamily(_family);

            // Size, style and weight follow the same pattern without conditions: an unset field is
            // read from the control, and a set field overwrites the control.
            if (_size <= 0)
                _size = ctr.FontSize;
            else
                ctr.FontSize = _size;

            // FontStyleConverter turns the stored string into a FontStyle and back, so _style
            // holds names such as "Italic" or "Normal".
            if (_style == null)
                _style = (new FontStyleConverter()).ConvertToString(ctr.FontStyle);
            else
                ctr.FontStyle = (System.Windows.FontStyle)(new FontStyleConverter()).ConvertFrom(_style);

            // The weight is exchanged as an OpenType number, for example 700 for bold and 400 for
            // normal.
            if (_weight > 0)
                ctr.FontWeight = FontWeight.FromOpenTypeWeight(_weight);
            else
                _weight = ctr.FontWeight.ToOpenTypeWeight();

            // Recorded last, so Control points at the control only after every property has been
            // synced.
            _object = ctr;
        }

        /// <summary>
        /// Returns a FontFamily object referring to the current <see cref="Family"/> which this property refers to.
        /// If there's no <see cref="FontFamily"/> returned by <see cref="Family"/>, this method
        /// provides the user with the default font.
        /// </summary>
        public FontFamily GetFontFamily()
        {
            FontFamily result = null;

            if (FontFamilyCollection != null)
            {
                if (!string.IsNullOrEmpty(Family))
                {
                    // Matches on FontFamily.Source without regard to case, unlike the FamilyIndex
                    // getter, which compares exact strings.
                    result = FontFamilyCollection.FirstOrDefault(a => a.Source.ToUpper() == Family.ToUpper());
                }
            }

            // Both an empty family and a name that is not installed end here with a new "Segoe UI"
            // family.
            if (result == null)
            {
                result = new FontFamily("Segoe UI");
            }

            return result;
        }

        /// <summary>
        /// Loads the settings of this objects to a given <see cref="TextBlock"/> control.
        /// </summary>
        /// <param name="ctr">Control object to be set according to this configurations.</param>
        public void Load(TextBlock ctr)
        {
            // Unlike the Control overload, a set family is always pushed to the TextBlock,
            // whatever the runtime and scaling settings.
            if (_family == null)
                _family = ctr.FontFamily.ToString();
            else
                ctr.FontFamily = new FontFamily(_family);

            if (_size <= 0)
                _size = ctr.FontSize;
            else
                ctr.FontSize = _size;

            if (_style != null)
                ctr.FontStyle = (System.Windows.FontStyle)(new FontStyleConverter()).ConvertFrom(_style);
            else
                _style = (new FontStyleConverter()).ConvertToString(ctr.FontStyle);

            if (_weight > 0)
                ctr.FontWeight = FontWeight.FromOpenTypeWeight(_weight);
            else
                _weight = ctr.FontWeight.ToOpenTypeWeight();

            // Null decorations are applied as an empty collection, so any underline already on the
            // TextBlock is removed.
            if (_textDecorations != null)
            {
                ctr.TextDecorations = TextDecorationCollectionConverter.ConvertFromString(_textDecorations);
            }
            else 
            {
                ctr.TextDecorations = TextDecorationCollectionConverter.ConvertFromString("");
            }
            // Freezing makes the decoration collection immutable; the converter's result is
            // replaced on each Load.
            ctr.TextDecorations.Freeze();

            _object = ctr;
        }
        #endregion

        #region Overriden Methods
        /// <summary>
        /// Configures the object represented by this property.
        /// </summary>
        /// <param name="sender">Control to apply the changes to.</param>
        public override void Config(object sender, RoutedEventArgs e)
        {
            // Dispatches on the Name of the sending element, and each case casts the sender to the
            // widget type it expects: ComboBox for family and size, ToggleButton for the styles.
            string name = ((FrameworkElement)sender).Name;
            switch (name)
            {
                case "FontFamily":
                    if (((ComboBox)sender).SelectedItem == null) return;
                    // Writes the field directly, which skips the ChangingPropertyItemEditor check
                    // in the Family setter, then announces "Family".
                    if (_family == ((ComboBox)sender).SelectedItem.ToString())
                        return;
                    if (!InUndoRedo)
                    {
                        SetChanging("Font");


                    }
                    _family = ((ComboBox)sender).SelectedItem.ToString();
                    SetChanged("Family");
                    return;
                case "FontSize":
                    double newValue;
                    // Text that does not parse as a number is ignored, so a half-typed size leaves
                    // the stored value alone.
                    if (!double.TryParse(((ComboBox)sender).Text, out newValue)) return;
                    if (Size == newValue) return;
                    if (!InUndoRedo)
                    {
                        SetChanging("Font");
                    }

                    _size = newValue;
                    SetChanged(nameof(Size));
                    return;
                case "Italic":
                    // An undo step is recorded here, and the Style setter records another when the
                    // value really changes. If IsChecked is null, Style is untouched but the undo
                    // step and the change notice still happen.
                    if (!InUndoRedo)
                    {
                        SetChanging("Font");
                    }

                    if (((ToggleButton)sender).IsChecked == true)
                        Style = "Italic";
                    else if (((ToggleButton)sender).IsChecked == false)
                        Style = "Normal";
                    SetChanged("Italic");
                    return;
                case "Bold":
                    if (!InUndoRedo)
                    {
                        SetChanging("Font");
                    }

                    // The same applies to Bold: checked maps to 700, unchecked to 400, and
                    // indeterminate leaves the weight as it is.
                    if (((ToggleButton)sender).IsChecked == true)
                        Weight = 700;
                    else if (((ToggleButton)sender).IsChecked == false)
                        Weight = 400;
                    SetChanged("Bold");
                    return;
                case "Underline":
                    if (!InUndoRedo)
                    {
                        SetChanging("Font");
                    }

                    // Checked stores "Underline", unchecked stores an empty string, and
                    // indeterminate leaves the decorations unchanged.
                    if (((ToggleButton)sender).IsChecked == true)
                        TextDecorations = "Underline";
                    else if (((ToggleButton)sender).IsChecked == false)
                        TextDecorations = "";
                    SetChanged("Underline");
                    return;
                // Widgets with any other name are ignored.
                default:
                    return;

            }
        }
        #endregion

        #region Initial Values

        /// <summary>
        /// Gets the initial <see cref="Family"/> value, in cases it has been defined.
        /// </summary>
        [Browsable(false)]
        public string InitialFamily => _initialFamily;

        /// <summary>
        /// Gets the initial <see cref="Size"/> value, in cases it has been defined.
        /// </summary>
        [Browsable(false)]
        public double InitialSize => _initialSize;

        /// <summary>
        /// Gets the initial <see cref="Weight"/> value, in cases it has been defined.
        /// </summary>
        [Browsable(false)]
        public int InitialWeight => _initialWeight;

        /// <summary>
        /// Gets the initial <see cref="Bold"/> value, in cases it has been defined.
        /// </summary>
        [Browsable(false)]
        public bool InitialBold => _initialBold;

        /// <summary>
        /// Gets the initial <see cref="Italic"/> value, in cases it has been defined.
        /// </summary>
        [Browsable(false)]
        public bool InitialItalic => _initialItalic;

        /// <summary>
        /// Sets the font properties back to their initial values.
        /// This code is intended to be used by controls that have a reset feature,
        /// where the user can reset the value of this font property to its default value.
        /// </summary>
        /// <returns> Returns <c>true</c> if any value has been updated.</returns>
        /// <remarks>
        /// This method can be used by any object, but usually it is applied in graphic objects, and also others that use fonts like graphic lists and projects
        /// </remarks>
        public bool UpdateInitialValues()
        {
            // Each setting is compared with its captured initial value through the getters and, if
            // it differs, reset through its setter, so undo steps and notices fire only for the
            // values that change.
            bool result = false;
            if (Family != _initialFamily)
            {
                Family = _initialFamily;
                result = true;
            }
            if (Size != _initialSize)
            {
                Size = _initialSize;
                result = true;
            }
            if (Weight != _initialWeight)
            {
                Weight = _initialWeight;
                result = true;
            }
            // Bold is checked after Weight: with initial weight 400 and initial bold false, a
            // current weight of 700 is reset by the Weight step, and the Bold step then finds
            // nothing to change.
            var isBold = _initialBold;
            if (Bold != isBold)
            {
                Bold = _initialBold;
                result = true;
            }
            isBold = _initialItalic;
            if (Italic != isBold)
            {
                // Resetting Italic goes through the Style setter, so false becomes "Normal" rather
                // than the null a never-styled font holds.
                Italic = _initialItalic;
                result = true;
            }
            return result;
        }
        #endregion

        #region Serialization

        /// <summary>
        /// Stores the current values as the initial values after finishing 
        /// the deserialization of this object.
        /// </summary>
        /// <param name="context">The Streaming Context.</param>
        [OnDeserialized()]
        void OnDeserialized(StreamingContext context)
        {
            // Captured through the getters, so defaults are applied: a missing family is stored as
            // "Segoe UI", a weight of 0 as 400, and a negative size as 12.
            _initialFamily = Family;
            _initialSize = Size;
            _initialWeight = Weight;
            // Bold and Italic getters always yield a value, so the HasValue checks only guard the
            // conversion to bool.
            _initialBold = Bold.HasValue ? Bold.Value : false;
            _initialItalic = Italic.HasValue ? Italic.Value : false;
        }
        #endregion

        #region ICloneable

        /// <summary>
        /// Clones the current object and returns a new instance with the same
        /// properties.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Each value is copied through the new instance's setters, so an unset family arrives
            // as the explicit string "Segoe UI". The brush and the initial values are not copied,
            // and IsTextBlock starts false.
            GFont newobj = new();

            newobj.SystemStyle = this.SystemStyle;
            newobj.Family = this.Family;
            newobj.Size = this.Size;
            newobj.Style = this.Style;
            newobj.Weight = this.Weight;
            newobj.TextDecorations = this.TextDecorations;
            newobj.ColorDesc = this.ColorDesc;
            return newobj;
        }

        public object Clone(object obj)
        {
            // Anything that is not a GFont, including null, gives null.
            if (!(obj is GFont))
                return null;

            // Keeps only the settings the two fonts share; the rest stay at constructor defaults.
            // For example, with equal sizes of 14 and different families, the result has size 14
            // and an unset family that reads as "Segoe UI".
            GFont res = new GFont();
            if (SystemStyle == ((GFont)obj).SystemStyle)
                res.SystemStyle = SystemStyle;
            if (Family == ((GFont)obj).Family)
                res.Family = Family;
            if (Size == ((GFont)obj).Size)
                res.Size = Size;
            if (Style == ((GFont)obj).Style)
                res.Style = Style;
            if (Weight == ((GFont)obj).Weight)
                res.Weight = Weight;
            if (TextDecorations == ((GFont)obj).TextDecorations)
                res.TextDecorations = TextDecorations;
            if (ColorDesc == ((GFont)obj).ColorDesc)
                res.ColorDesc = ColorDesc;
            return res;
        }


        #endregion

        #region IComparable
        /// <summary>
        /// Compares with another font object to see whether or not they are identical.
        /// The comparison is made between the values that are visible to the user 
        /// (<see cref="Family"/>,<see cref="Bold"/> and <see cref="Italic"/>, <see cref="Size"/>, and <see cref="Underline"/>).
        /// </summary>
        /// <param name="obj">An instance of <see cref="GFont"/> to compare with the current one.</param>
        /// <returns>Returns 0 if they have the same value, 1 otherwise.</returns>
        public int CompareTo(object obj)
        {
            // The result is either 0 or 1 and never negative, so it states equality of the visible
            // settings, not an order; anything that is not a GFont gives 1.
            var font = obj as GFont;
            if (font == null)
                return 1;

            // Compares through the getters, so an unset family equals "Segoe UI" and a weight of 0
            // equals 400; colour, SystemStyle and the raw Style string other than Italic are
            // ignored.
            if (font.Bold.Equals(Bold) && font.Underline.Equals(Underline) && font.Italic.Equals(Italic) && font.Family.Equals(this.Family) && font.Size.Equals(this.Size))
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
        #endregion

        #region ISet
        /// <summary>
        /// Sets the value of a given property of <see cref="GFont"/> to a new value.
        /// </summary>
        /// <param name="newValue"> New <see cref="GFont"/> property value.</param>
        /// <param name="propertyName">Property name.</param>
        public void SetValue(object newValue, string propertyName)
        {
            // Copies one named aspect from another GFont, and values that are not a GFont are
            // ignored. Names are paired, so "Bold" and "Weight" both copy the weight, and after
            // the setter an extra notice is raised under the name editors bind to, such as
            // FamilyIndex for the family.
            var font = newValue as GFont;
            if (font != null)
            {
                if (propertyName == "Family")
                {
                    Family = font.Family;
                    SetChanged("FamilyIndex");
                    return;
                }

                if (propertyName == "Size")
                {
                    Size = font.Size;
                    SetChanged("Size");
                    return;
                }

                if (propertyName == "Bold" || propertyName == "Weight")
                {
                    Weight = font.Weight;
                    SetChanged("Bold");
                    return;
                }

                if (propertyName == "Italic" || propertyName == "Style")
                {
                    Style = font.Style;
                    SetChanged("Italic");
                    return;
                }

                if (propertyName == "Underline" || propertyName == "TextDecorations")
                {
                    TextDecorations = font.TextDecorations;
                    SetChanged("Underline");
                    return;
                }

                // An empty or null name copies all five settings; a non-empty name that matches no
                // case does nothing.
                if (string.IsNullOrEmpty(propertyName))
                {
                    Weight = font.Weight;
                    TextDecorations = font.TextDecorations;
                    Style = font.Style;
                    Family = font.Family;
                    Size = font.Size;
                    SetChanged("Bold");
                    SetChanged("Underline");
                    SetChanged("Italic");
                    // This notice names ForegroundColor, although no colour value is copied in
                    // this branch.
                    SetChanged("ForegroundColor");
                    SetChanged("FamilyIndex");
                    SetChanged("Size");
                }
            }
        }
        #endregion

        #region IISIncommon
        /// <summary>
        /// Gets or sets a value indicating whether the current object has the
        /// same value as the other object of the same type. 
        /// </summary>
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get => _isCommonPropertyEqual;
            set
            {
                // The notice is raised only when the value actually flips.
                if (_isCommonPropertyEqual == value)
                    return;

                _isCommonPropertyEqual = value;
                SetChanged(nameof(IsCommonPropertyEqual));
            }
        }
        #endregion

        #region ICloneProperty
        /// <summary>
        /// Not currently in use.
        /// </summary>
        /// <param name="oTargetObject"></param>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }
        #endregion

        #region IValidation


        /// <summary>
        /// This font reports no errors, and Validate accepts any text without adding to the error
        /// list.
        /// </summary>
        [Browsable(false)]
        public bool HasError => false;


        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }
        #endregion

        #region CSS Code
        public string CSSFontCode
        {
            get
            {
                StringBuilder css = new StringBuilder();

                // Reads the raw fields rather than the getters, so the "Segoe UI" and size-12
                // defaults are not applied; a null family is formatted as empty text.
                css.AppendFormat("font-family: {0}, sans; font-size: {1}px;", _family, _size.ToString());

                // For example, Arial at 14 and bold gives "font-family: Arial, sans; font-size:
                // 14px; font-weight: bold;".
                bool? bold = Bold;
                if (Bold.HasValue)
                {
                    if (bold.Value)
                        css.Append(" font-weight: bold;");
                }

                bool? italic = Italic;
                if (Italic.HasValue)
                {
                    if (italic.Value)
                        css.Append(" font-style:italic;");
                }

                return css.ToString();
            }
        }

        public string GetHTMLFontStyle(bool isCheckbox)
        {
            string font = "";

            bool its_italic = false;
            string its_family = "";
            double its_size = 0.0;

            // Uses the getters, unlike CSSFontCode, so defaults such as "Segoe UI" do apply; Bold
            // and Italic always have values here.
            bool? controlBold = Bold;

            its_italic = Italic.Value;
            its_family = Family;
            its_size = Size;

            font = "";
            // Check boxes also get capitalized text.
            if (isCheckbox)
            {
                font += "text-transform:capitalize; ";
            }

            if (controlBold.Value)
            {
                font += "font-weight:bold; ";
            }

            // Italic adds font-style:italic, and bold without italic adds no font-style. For
            // example, bold Arial 12 that is not a check box gives "font-weight:bold;
            // font-family:Arial, sans;  font-size:12px; ".
            if (its_italic)
            {
                font += "font-style:italic; ";
            }
            else if (!controlBold.Value)
                font += "font-style:normal; ";

                
            font += " font-family:" + its_family + ", sans; ";

            font += " font-size:" + its_size.ToString() + "px; ";

            return font;
        }
        #endregion



        #region IDispose Members

        /// <summary>
        /// Dispose method to prevent memory leaks
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // A second call returns at once, so references are cleared and the base class is
            // disposed only once.
            if (_disposed)
                return;

            if (disposing)
            {
                // References are dropped only on an explicit dispose; the base class is still
                // called on both paths before the object is marked disposed.
                _systemStyle = null;
                _family = null;
                _style = null;
                _textDecorations = null;
                _colorDesc = null;
                _textColor = null;
                _object = null;
            }
            base.Dispose(disposing);

            _disposed = true;
        }
        #endregion

    }
}
