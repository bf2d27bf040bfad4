/*
 * GFont holds a text font setting made of family, size, style, weight, decorations, a system style
 * name and a colour, and persists it through data-contract serialization. Each property setter
 * compares against the current value and, when it differs, calls SetChanging("Font") unless
 * InUndoRedo is set, stores the value and then calls SetChanged with the name of the affected
 * editor property. The two Load overloads sync with a WPF Control or TextBlock: unset fields are
 * filled from the control and set fields are pushed onto it. Config applies edits from named
 * editor controls, and values captured after deserialization can later be restored with
 * UpdateInitialValues. The class also offers cloning, an equality-style CompareTo and CSS/HTML
 * style strings.
 */
using ConfigSuite.Configuration;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Editors;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Only the fields marked DataMember belong to the contract; layout flags, the control
    /// reference, the cached index and the snapshot fields are not written.
    /// </summary>
    [DataContract(Name = "GFont", Namespace = "Graphics.Objects.Properties")]
    public class GFont : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        [DataMember(Name = "SystemStyle")]
        private string _systemStyle;
        [DataMember(Name = "Family")]
        private string _fontFamily;
        /// <summary>
        /// A value of 0 or below means unset to both Load overloads, which then take the size from
        /// the control.
        /// </summary>
        [DataMember(Name = "Size")]
        private double _fontSize;
        [DataMember(Name = "Style")]
        private string _fontStyle;
        /// <summary>
        /// OpenType weight: 400 is normal and 700 is bold. A value of 0 or below means unset.
        /// </summary>
        [DataMember(Name = "Weight")]
        private int _fontWeight;
        /// <summary>
        /// Stored as text for TextDecorationCollectionConverter. "Underline" means underlined and
        /// "" means no decoration.
        /// </summary>
        [DataMember(Name = "TextDecorations")]
        private string _textDecorations;
        /// <summary>
        /// Text form of _textColor, refreshed by the FontColor setter. Clone copies only this text
        /// and not the brush.
        /// </summary>
        [DataMember(Name = "TextColorDesc")]
        private string _textColorDesc;
        [DataMember(Name = "TextColor")]
        private Brush _textColor;

        private bool _horizontalLayout;
        private bool _textBlock;

        /// <summary>
        /// Last control passed to either Load overload.
        /// </summary>
        private object _control = null;
        /// <summary>
        /// Written by the FamilyIndex getter and read back by its setter.
        /// </summary>
        private int _fontFamilyIndex;
        private bool _isCommonPropertyEqual;
        private bool _disposed;

        public object Control { get { return _control; } }

        /// <summary>
        /// Only SystemStyle and size get defaults, so family, style and weight stay unset until
        /// Load fills them from a control.
        /// </summary>
        public GFont()
        {
            _systemStyle = "Default";
            _fontSize = 12;
            _isCommonPropertyEqual = true;
        }

        public GFont(bool textBlock)
        {
            _systemStyle = "Default";
            _fontSize = 12;
            _isCommonPropertyEqual = true;
            _textBlock = textBlock;
        }

        /// <summary>
        /// A new list is built on every read, so a caller that edits it does not change later
        /// results.
        /// </summary>
        [HideProperty] public List<double> CommonlyUsedFontSizes { get { return new double[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 }.ToList(); } }
        public ICollection<FontFamily> FontFamilyCollection { get { return Fonts.SystemFontFamilies; } }

        [HideProperty] public bool HorizontalLayout { get { return _horizontalLayout; } set { _horizontalLayout = value; } }
        [HideProperty] public bool IsTextBlock { get { return _textBlock; } set { _textBlock = value; } }
        /// <summary>
        /// Visible only when this font belongs to a text block.
        /// </summary>
        [HideProperty] public Visibility UnderlineVisibility { get { if (IsTextBlock) return Visibility.Visible; return Visibility.Collapsed; } }

        [HideProperty]
        public string Family
        {
            // Falls back to "Segoe UI" when unset, so the getter never returns null even though
            // the field can be null.
            get { return _fontFamily == null ? "Segoe UI" : _fontFamily.ToString(); }

            set
            {
                // The whole setter is ignored while the editor-change flag is on. Config's
                // FontFamily case writes the field directly, so it is not blocked by this flag.
                if (ConfigHelper.ChangingPropertyItemEditor)
                    return;

                // Compares the raw field, not the getter, so assigning "Segoe UI" to an unset
                // family still counts as a change.
                if (_fontFamily != value)
                {
                    if (!InUndoRedo)
                        SetChanging("Font");
                    _fontFamily = value;
                    SetChanged("Family");
                }
            }
        }
        /// <summary>
        /// The getter caches the found index, or -1 when Family is not a system font. A set value
        /// of 0 or below reuses that cached index, so index 0 cannot be chosen here; with -1 cached,
        /// Family is left as it is.
        /// </summary>
        [HideProperty] public int FamilyIndex { get { List<FontFamily> fontFamilies = FontFamilyCollection.ToList(); return _fontFamilyIndex = fontFamilies.FindIndex(a => a.ToString() == Family); } set { if (value > 0) Family = FontFamilyCollection.ElementAt(value).ToString(); else if (_fontFamilyIndex >= 0) Family = FontFamilyCollection.ElementAt(_fontFamilyIndex).ToString(); } }
        /// <summary>
        /// The setter compares against the getter, which maps negative sizes to 12 but leaves 0 as
        /// 0. Example: with _fontSize at -1, setting 12 is skipped and the field stays -1.
        /// </summary>
        [HideProperty] public double Size { get { return _fontSize >= 0 ? _fontSize : 12; } set { if (Size != value) { if (!InUndoRedo) SetChanging("Font"); _fontSize = value; SetChanged("Size"); } } }
        [HideProperty]
        public string TextDecorations
        {
            // The setter raises "Underline" rather than "TextDecorations", so the toggle bound to
            // Underline refreshes.
            get => _textDecorations;
            set
            {
                if (TextDecorations != value)
                {
                    if (!InUndoRedo)
                        SetChanging("Font");
                    _textDecorations = value;
                    SetChanged("Underline");
                }
            }
        }
        public bool? Underline
        {
            // True only for the exact string "Underline". Null decorations read as false.
            get { return _textDecorations == "Underline"; }
            // Null leaves the decorations unchanged, false clears them to "".
            set { if (value == true) TextDecorations = "Underline"; else if (value == false) TextDecorations = ""; }
        }

        [HideProperty]
        public string Style
        {
            get { return _fontStyle; }
            set
            {
                // The setter raises "Italic" because Italic is derived from this string.
                if (Style != value)
                {
                    if (!InUndoRedo)
                        SetChanging("Font");
                    _fontStyle = value;
                    SetChanged("Italic");
                }
            }
        }
        /// <summary>
        /// Unlike Bold and Underline, any value that is not true, including null, sets "Normal".
        /// </summary>
        [HideProperty] public bool? Italic { get { return _fontStyle == "Italic"; } set { if (value == true) Style = "Italic"; else Style = "Normal"; } }

        [HideProperty]
        public int Weight
        {
            // Unset weight reads as 400. Because the setter compares against this getter, setting
            // 400 on an unset weight is skipped and the field stays 0.
            get { return _fontWeight <= 0 ? 400 : _fontWeight; }
            set
            {
                if (Weight != value)
                {
                    if (!InUndoRedo)
                        SetChanging("Font");
                    _fontWeight = value;
                    SetChanged("Bold");
                }
            }
        }
        /// <summary>
        /// Reads the raw field, so only exactly 700 is bold. Example: 800 or an unset 0 reads as
        /// false.
        /// </summary>
        [HideProperty] public bool? Bold { get { return (_fontWeight == 700); } set { if (value == true) Weight = 700; else if (value == false) Weight = 400; } }
        [HideProperty]
        public string SystemStyle
        {
            get { return _systemStyle; }
            set
            {
                if (SystemStyle != value)
                {
                    if (!InUndoRedo)
                        SetChanging("Font");
                    _systemStyle = value;
                    SetChanged("SystemStyle");
                }
            }
        }
        /// <summary>
        /// Raises no change notification, unlike the other setters.
        /// </summary>
        [HideProperty] public string ColorDesc { get { return _textColorDesc; } set { _textColorDesc = value; } }
        [HideProperty]
        public Brush FontColor
        {
            get
            {
                return _textColor;
            }
            set
            {
                // Brush compares by reference here, so a new brush with the same colour still
                // counts as a change.
                if (_textColor != value)
                {
                    if (!InUndoRedo)
                        SetChanging("Font");

                    _textColor = value;
                    // Keeps the serialized text description in step with the brush.
                    ColorDesc = _textColor.ToString();

                    SetChanged("FontColor");
                }
            }
        }
        /// <summary>
        /// Family is pushed to the control only at runtime with no scaling modifier in use.
        /// Otherwise the control keeps its own family while the stored value is left as it is.
        /// </summary>
        public void Load(Control ctr)
        {
            if (_fontFamily == null)
            {
                _fontFamily = ctr.FontFamily.ToString();
            }
            else if (Program.IsRuntime && !ProjectSettingsHandler.UsingScalingModifier
                && ProjectSettingsHandler.AuxScalingModifierWidth == 0
                && ProjectSettingsHandler.AuxScalingModifierHeight == 0)
            {
                ctr.FontFamily = new FontFamily(_fontFamily);
            }

            if (_fontSize <= 0)
            {
                // An unset size is taken from the control, so later loads push it back.
                _fontSize = ctr.FontSize;
            }
            else
            {
                ctr.FontSize = _fontSize;
            }

            if (_fontStyle == null)
            {
                // Stores the converter's text form, such as "Normal" or "Italic", which the Style
                // and Italic properties read.
                _fontStyle = new FontStyleConverter().ConvertToString(ctr.FontStyle);
            }
            else
            {
                ctr.FontStyle = (FontStyle)new FontStyleConverter().ConvertFrom(_fontStyle);
            }

            if (_fontWeight <= 0)
                _fontWeight = ctr.FontWeight.ToOpenTypeWeight();
            else
                ctr.FontWeight = FontWeight.FromOpenTypeWeight(_fontWeight);

            _control = ctr;
        }

        /// <summary>
        /// Returns the system font family whose Source matches Family, ignoring case, falling back
        /// to Segoe UI. Example: Family "arial" finds "Arial", and an uninstalled name returns
        /// Segoe UI.
        /// </summary>
        public FontFamily GetFontFamily()
        {
            FontFamily ff = null;

            if (FontFamilyCollection != null && !string.IsNullOrEmpty(Family))
            {
                ff = FontFamilyCollection.FirstOrDefault(file => file.Source.ToUpper() == Family.ToUpper());
            }

            if (ff == null)
                ff = new FontFamily("Segoe UI");

            return ff;
        }

        /// <summary>
        /// Same two-way sync as the Control overload, except that the family is always pushed and
        /// decorations are also applied.
        /// </summary>
        public void Load(TextBlock ctr)
        {
            if (_fontFamily != null)
            {
                ctr.FontFamily = new FontFamily(_fontFamily);
            }
            else
            {
                _fontFamily = ctr.FontFamily.ToString();
            }

            if (_fontSize > 0)
                ctr.FontSize = _fontSize;
            else
                _fontSize = ctr.FontSize;

            if (_fontStyle != null)
            {
                ctr.FontStyle = (FontStyle)new FontStyleConverter().ConvertFrom(_fontStyle);
            }
            else
            {
                _fontStyle = new FontStyleConverter().ConvertToString(ctr.FontStyle);
            }

            if (_fontWeight > 0)
                ctr.FontWeight = FontWeight.FromOpenTypeWeight(_fontWeight);
            else
                _fontWeight = ctr.FontWeight.ToOpenTypeWeight();

            // Null decorations become an empty collection, which clears any underline already on
            // the TextBlock.
            if (_textDecorations != null)
                ctr.TextDecorations = TextDecorationCollectionConverter.ConvertFromString(_textDecorations);
            else
                ctr.TextDecorations = TextDecorationCollectionConverter.ConvertFromString("");
            // Freezing makes the collection read-only, so it cannot be changed in place
            // afterwards.
            ctr.TextDecorations.Freeze();

            _control = ctr;
        }

        /// <summary>
        /// Dispatches by the sender's Name. FontFamily and FontSize expect a ComboBox and the rest
        /// expect a ToggleButton. Any other name does nothing.
        /// </summary>
        public override void Config(object sender, RoutedEventArgs e)
        {
            string field = ((FrameworkElement)sender).Name;

            switch (field)
            {
                case "FontFamily":
                    if (((ComboBox)sender).SelectedItem != null)
                    {
                        if (_fontFamily != ((ComboBox)sender).SelectedItem.ToString())
                        {
                            if (!InUndoRedo)
                                SetChanging("Font");
                            // Writes the field directly, bypassing the Family setter and its
                            // editor-change check.
                            _fontFamily = ((ComboBox)sender).SelectedItem.ToString();
                            SetChanged("Family");
                        }
                    }
                    break;

                case "FontSize":
                    double val;
                    // Text that does not parse leaves the size unchanged. Example: "14" sets 14,
                    // while "abc" does nothing.
                    if (double.TryParse(((ComboBox)sender).Text, out val))
                    {
                        if (Size != val)
                        {
                            if (!InUndoRedo)
                                SetChanging("Font");
                            _fontSize = val;
                            SetChanged("Size");
                        }
                    }
                    break;

                case "Bold":
                    {
                        // SetChanging and SetChanged run here even when the weight does not
                        // change. The Weight setter raises its own pair when it does change.
                        if (!InUndoRedo)
                            SetChanging("Font");

                        bool? checkeds = ((ToggleButton)sender).IsChecked;

                        // An indeterminate (null) toggle leaves the weight as it is.
                        if (checkeds == true)
                            Weight = 700;
                        else if (checkeds == false)
                            Weight = 400;

                        SetChanged("Bold");
                        break;
                    }
                case "Italic":
                    {
                        if (!InUndoRedo)
                            SetChanging("Font");

                        bool? isChecked = ((ToggleButton)sender).IsChecked;

                        // Only an explicit true or false changes the style. Null keeps it.
                        if (isChecked == true)
                            Style = "Italic";
                        else if (isChecked == false)
                            Style = "Normal";

                        SetChanged("Italic");
                        break;
                    }
                case "Underline":
                    {
                        if (!InUndoRedo)
                            SetChanging("Font");

                        bool? teste1 = ((ToggleButton)sender).IsChecked;

                        // Null leaves the decorations unchanged, false clears them.
                        if (teste1 == true)
                            TextDecorations = "Underline";
                        else if (teste1 == false)
                            TextDecorations = "";

                        SetChanged("Underline");
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Snapshot fields are filled only by SetInitialValuesAfterDeserialization and read by
        /// UpdateInitialValues.
        /// </summary>
        [Browsable(false)]
        public string InitialFamily { get { return _initialFamily; } }
        private string _initialFamily;

        [Browsable(false)]
        public double InitialSize { get { return _initialSize; } }
        private double _initialSize;

        [Browsable(false)]
        public int InitialWeight { get { return _initialWeight; } }
        private int _initialWeight;

        [Browsable(false)]
        public bool InitialBold { get { return _initValueBold; } }
        private bool _initValueBold;

        [Browsable(false)]
        public bool InitialItalic { get { return _initValueItalic; } }
        private bool _initValueItalic;

        /// <summary>
        /// Restores each snapshot value through the public setters and returns true if any of them
        /// differed. Because the Family setter is skipped while the editor-change flag is on, true
        /// can be returned without the family actually changing.
        /// </summary>
        public bool UpdateInitialValues()
        {
            bool propertyChanged = false;

            if (Family != _initialFamily)
            {
                Family = _initialFamily;
                propertyChanged = true;
            }

            if (Size != _initialSize)
            {
                Size = _initialSize;
                propertyChanged = true;
            }

            if (Weight != _initialWeight)
            {
                Weight = _initialWeight;
                propertyChanged = true;
            }

            // The nullable Bold is compared with the plain snapshot bool through lifted equality.
            bool? boldVal = Bold;

            if (boldVal != _initValueBold)
            {
                // Runs after Weight is restored, so setting Bold to true or false overwrites that
                // weight with 700 or 400.
                Bold = new bool?(_initValueBold);
                propertyChanged = true;
            }

            bool? italicVal = Italic;

            if (italicVal != _initValueItalic)
            {
                // Restoring false sets Style to "Normal", not back to any earlier style string.
                Italic = new bool?(_initValueItalic);
                propertyChanged = true;
            }

            return propertyChanged;
        }

        /// <summary>
        /// Captures values through the getters, so unset fields are snapshotted as their defaults.
        /// Example: a null family becomes "Segoe UI" and weight 0 becomes 400.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void SetInitialValuesAfterDeserialization(StreamingContext c)
        {
            _initialFamily = Family;
            _initialSize = Size;
            _initialWeight = Weight;

            // Bold and Italic never return null, so HasValue is always true here.
            bool bold = _initValueBold = Bold.HasValue ? Bold.Value : false;
            bool italic = _initValueItalic = Italic.HasValue ? Italic.Value : false;
        }

        /// <summary>
        /// Copies through the setters. The brush, layout flags and control are not copied, and an
        /// unset family is copied as "Segoe UI".
        /// </summary>
        public object Clone()
        {
            return new GFont
            {
                SystemStyle = this.SystemStyle,
                Family = this.Family,
                Size = this.Size,
                Style = this.Style,
                Weight = this.Weight,
                TextDecorations = this.TextDecorations,
                ColorDesc = this.ColorDesc,
            };
        }

        /// <summary>
        /// Copies only the values that are equal in this and obj. Differing values stay at
        /// constructor defaults: SystemStyle "Default", size 12, and the rest unset. Returns null
        /// when obj is not a GFont.
        /// </summary>
        public object Clone(object obj)
        {
            if (obj is GFont)
            {
                GFont clone = new GFont();
                if (SystemStyle == ((GFont)obj).SystemStyle)
                    clone.SystemStyle = SystemStyle;
                if (Family == ((GFont)obj).Family)
                    clone.Family = Family;
                if (Size == ((GFont)obj).Size)
                    clone.Size = Size;
                if (Style == ((GFont)obj).Style)
                    clone.Style = Style;
                if (Weight == ((GFont)obj).Weight)
                    clone.Weight = Weight;
                if (TextDecorations == ((GFont)obj).TextDecorations)
                    clone.TextDecorations = TextDecorations;
                if (ColorDesc == ((GFont)obj).ColorDesc)
                    clone.ColorDesc = ColorDesc;
                return clone;
            }
            return null;
        }

        /// <summary>
        /// Returns 0 only when underline, italic, bold, family (case-sensitive) and size all match,
        /// and 1 otherwise. It never returns -1, so it cannot order fonts. Weights 300 and 400
        /// compare equal because only Bold is checked.
        /// </summary>
        public int CompareTo(object obj)
        {
            GFont font = obj as GFont;
            if (font != null)
            {
                bool? test = font.Underline;
                if (test.Equals(Underline))
                {
                    test = font.Italic;
                    if (test.Equals(Italic))
                    {
                        test = font.Bold;
                        if (test.Equals(Bold))
                        {
                            if (font.Family.Equals(Family))
                            {
                                double test2 = font.Size;
                                if (test2.Equals(Size))
                                {
                                    return 0;
                                }
                            }
                        }
                    }
                }
                return 1;
            }
            return 1;
        }

        /// <summary>
        /// Copies one named property from another GFont. A non-GFont value or an unknown name does
        /// nothing.
        /// </summary>
        public void SetValue(Object newValue, string propertyName)
        {
            GFont font = newValue as GFont;
            if (font == null)
                return;

            switch (propertyName)
            {
                case "Bold":
                case "Weight":
                    Weight = font.Weight;
                    // This raises "Bold" even when the weight was already equal and the setter
                    // raised nothing.
                    base.SetChanged("Bold");
                    break;

                case "Underline":
                case "TextDecorations":
                    TextDecorations = font.TextDecorations;
                    base.SetChanged("Underline");
                    break;

                case "Italic":
                case "Style":
                    Style = font.Style;
                    base.SetChanged("Italic");
                    break;

                case "Family":
                    Family = font.Family;
                    // Raises FamilyIndex so a bound index re-reads its value from the new family.
                    base.SetChanged("FamilyIndex");
                    break;

                case "Size":
                    Size = font.Size;
                    base.SetChanged("Size");
                    break;

                // Null or empty copies all five font values. FontColor and ColorDesc are not
                // copied, although "ForegroundColor" is raised.
                case null:
                case "":
                    Weight = font.Weight;
                    TextDecorations = font.TextDecorations;
                    Style = font.Style;
                    Family = font.Family;
                    Size = font.Size;
                    base.SetChanged("Bold");
                    base.SetChanged("Underline");
                    base.SetChanged("Italic");
                    base.SetChanged("ForegroundColor");
                    base.SetChanged("FamilyIndex");
                    base.SetChanged("Size");
                    break;
            }
        }

        /// <summary>
        /// Used in CommonProperty
        /// </summary>
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return _isCommonPropertyEqual; }
            set
            {
                // Raises a notification only on an actual change.
                if (_isCommonPropertyEqual != value)
                {
                    _isCommonPropertyEqual = value;
                    SetChanged("IsCommonPropertyEqual");
                }
            }
        }

        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        /// <summary>
        /// Does this property has a errors
        /// </summary>
        [Browsable(false)]
        public bool HasError { get { return false; } }

        /// <summary>
        /// Validates the input in the Property window
        /// </summary>
        /// <param name="text">The value of the property</param>
        /// <returns>returns false if any errors are raised</returns>
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            // Always returns true and leaves errors untouched.
            return true;
        }

        /// <summary>
        /// Reads the raw fields instead of the getters, so an unset family yields an empty name and
        /// an unset size stays 0. Example: Arial, 14, bold gives "font-family: Arial, sans;
        /// font-size: 14px; font-weight: bold;".
        /// </summary>
        public string CSSFontCode
        {
            get
            {
                bool? checkbox;

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("font-family: {0}, sans; font-size: {1}px;", _fontFamily, _fontSize.ToString());
                checkbox = Bold;

                // Bold and Italic never return null, so only the inner check decides.
                if (checkbox.HasValue)
                {
                    if (checkbox.Value)
                    {
                        sb.Append(" font-weight: bold;");
                    }
                }

                checkbox = Italic;
                if (checkbox.HasValue)
                {
                    if (checkbox.Value)
                    {
                        sb.Append(" font-style:italic;");
                    }
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Uses the getters, so the defaults apply. Example: bold Arial 12 with isCheckbox false
        /// gives "font-weight:bold;  font-family:Arial, sans;  font-size:12px; ".
        /// </summary>
        public string GetHTMLFontStyle(bool isCheckbox)
        {
            // Value cannot throw here because Bold and Italic always have a value.
            bool bold = Bold.Value;
            bool italic = Italic.Value;
            string fontFamily = Family;
            double fontSize = Size;
            string str = "";
            if (isCheckbox)
            {
                str += "text-transform:capitalize; ";
            }
            if (bold)
            {
                str += "font-weight:bold; ";
            }
            if (italic)
            {
                str += "font-style:italic; ";
            }
            // "font-style:normal" is added only when neither bold nor italic is set.
            if (!bold && !italic)
            {
                str += "font-style:normal; ";
            }
            str += " font-family:" + fontFamily + ", sans; ";
            str += " font-size:" + fontSize.ToString() + "px; ";
            return str;
        }

        /// <summary>
        /// Clears references once. _disposed makes later calls do nothing, and the base class
        /// disposes before the flag is set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    this._systemStyle = null;
                    this._fontFamily = null;
                    this._fontStyle = null;
                    this._textDecorations = null;
                    this._textColorDesc = null;
                    this._textColor = null;
                    this._control = null;
                }
                base.Dispose(disposing);
                this._disposed = true;
            }
        }
    }
}
