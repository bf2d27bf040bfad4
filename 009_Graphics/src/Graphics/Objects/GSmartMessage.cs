/*
 * Shows one row of a configuration table, picked by the current value of an expression, as a
 * bordered text block whose text, background and border colours come from that row. SelectedRow
 * compares the expression's text with each row's Value column, UpdateMessage keeps the chosen row
 * in shownRow, and ApplyRow paints it. A 500 ms DispatcherTimer flips blinkShown, so the parts
 * marked to blink alternate with transparent. CreateComponent must build the Border and TextBlock
 * before anything can paint; until then UpdateMessage does nothing. At run time, changes to the
 * expression or the table are queued to the element's dispatcher before the box is repainted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Engine;
using Kernel.Logic;
using Newtonsoft.Json;

namespace Graphics.Objects
{
    /// <summary>
    /// A smart message: a box whose text and colours follow the value of a tag. Declared nowhere in the
    /// first commit; written from its callers: GOCreateTool places it, saved screens name it
    /// as a KnownType, ScriptSmartMessage reads its message and text colour, the web export passes its
    /// expression and its table (GetEncodedConfigJson). Its table (GPropSmartMessageSettings) holds a row
    /// a state: the value of the tag, the message, the text, background and border colours and whether
    /// each blinks; the first row ("----") is shown while the value matches no row.
    /// </summary>
    [DataContract(Name = "GSmartMessage", Namespace = "Graphics.Objects")]
    public class GSmartMessage : AbstractGObjectWithActionRotatable, ICloneable
    {
        /// <summary>
        /// Only its Expression string is read here: it is the value compared with each row's Value
        /// cell.
        /// </summary>
        [DataMember(Name = "Expression")]
        private GExpr expression;

        [DataMember(Name = "Settings")]
        private GPropSmartMessageSettings settings;

        [DataMember(Name = "Format")]
        private GFont format;

        /// <summary>
        /// Created once by CreateComponent and null until then; Clone clears them so that a copy
        /// builds its own element.
        /// </summary>
        private Border box;
        private TextBlock messageText;
        /// <summary>
        /// Created only the first time a shown row blinks while the object is subscribed, then
        /// reused.
        /// </summary>
        private DispatcherTimer blinkTimer;
        /// <summary>
        /// The blink phase: true shows every part in its colours, and false makes the blinking
        /// parts transparent. UpdateMessage resets it to true so that a newly chosen row starts out
        /// visible.
        /// </summary>
        private bool blinkShown = true;
        /// <summary>
        /// Cached so that each blink tick repaints the same row without running the row selection
        /// again.
        /// </summary>
        private DataRow shownRow;

        /// <summary>
        /// One converter shared by every instance turns colour strings such as "Red" or "#FF0000"
        /// into brushes.
        /// </summary>
        private static readonly BrushConverter brushConverter = new BrushConverter();

        public GSmartMessage()
        {
            expression = new GExpr();
            settings = new GPropSmartMessageSettings();
            format = new GFont();
            expression.PropertyName = "Expression";
            expression.AcceptDoubleTagIdentifier = true;
        }

        /// <summary>
        /// DataContract deserialization runs no constructor, so members missing from a saved screen
        /// would stay null; this supplies them before any code dereferences them.
        /// </summary>
        [OnDeserialized]
        private void OnSmartMessageDeserialized(StreamingContext context)
        {
            expression ??= new GExpr();
            settings ??= new GPropSmartMessageSettings();
            format ??= new GFont();
            expression.PropertyName = "Expression";
        }

        #region Properties

        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [ConfigSuite.AttributeHelper.OrderCategory((short)1)]
        [AttributeHelper.AttributeDisplayName("DisplayName_Tag")]
        [AttributeHelper.AttributeDescription("Description_Tag")]
        public GExpr Expression
        {
            get { return expression; }
            set { expression = value; }
        }

        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [ConfigSuite.AttributeHelper.OrderCategory((short)2)]
        [AttributeHelper.AttributeDisplayName("DisplayName_SmartConfig")]
        [AttributeHelper.AttributeDescription("Description_SmartConfig")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_SmartMessageConfig")]
        public GPropSmartMessageSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [ConfigSuite.AttributeHelper.OrderCategory((short)3)]
        [AttributeHelper.AttributeDisplayName("DisplayName_Font")]
        [AttributeHelper.AttributeDescription("Description_Font")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_Font")]
        public GFont Format
        {
            get { return format; }
            set { format = value; }
        }

        /// <summary>
        /// The message shown (of the row the tag's value picks).
        /// </summary>
        [Browsable(false)]
        public string SelectedMessage
        {
            // Empty when there is no table, the table has no rows, or the Message cell is not a
            // string (for example DBNull).
            get { return SelectedRow()?["Message"] as string ?? string.Empty; }
        }

        /// <summary>
        /// The colour of the message shown.
        /// </summary>
        [Browsable(false)]
        public Brush SelectedTextColor
        {
            get { return ToBrush(SelectedRow()?["TextColor"], Brushes.Black); }
        }

        #endregion

        #region Message

        /// <summary>
        /// The row whose value is the expression's: the same text (in any case) or the same number; the
        /// first row when none is.
        /// </summary>
        private DataRow SelectedRow()
        {
            // With no table or no rows, there is no row to choose, and callers fall back to empty
            // text and default colours.
            DataTable table = settings?.ConfigurationTable;
            if (table == null || table.Rows.Count == 0)
                return null;

            // Both sides are parsed with the current culture. For example, "2.0" and a row valued
            // "2" differ as text but both parse to 2, so the row matches; "ON" matches a row
            // valued "on" by the case-insensitive text test.
            string value = (expression?.Expression ?? string.Empty).Trim();
            bool isNumber = double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out double number);
            // The first row is the default: it is never matched by value and is returned only when
            // no later row matches. When two rows share a value, the earlier one wins.
            foreach (DataRow row in table.Rows.Cast<DataRow>().Skip(1))
            {
                string rowValue = (row["Value"] as string ?? string.Empty).Trim();
                // A row with a blank Value can never be chosen.
                if (rowValue.Length == 0)
                    continue;
                if (string.Equals(rowValue, value, StringComparison.OrdinalIgnoreCase))
                    return row;
                if (isNumber && double.TryParse(rowValue, NumberStyles.Float, CultureInfo.CurrentCulture, out double rowNumber) && rowNumber == number)
                    return row;
            }
            return table.Rows[0];
        }

        /// <summary>
        /// A null, DBNull, non-string or empty value gives the fallback, and so does a string whose
        /// conversion throws FormatException; callers therefore always get a brush.
        /// </summary>
        private static Brush ToBrush(object color, Brush fallback)
        {
            if (color is string text && text.Length > 0)
            {
                try
                {
                    return brushConverter.ConvertFromString(text) as Brush ?? fallback;
                }
                catch (FormatException)
                {
                }
            }
            return fallback;
        }

        private static bool IsSet(DataRow row, string column)
        {
            // Only a real bool true counts; DBNull or any value of another type reads as not set.
            return row != null && row[column] is bool flag && flag;
        }

        /// <summary>
        /// Shows the message and colours of the row the value picks; the parts that blink blink.
        /// </summary>
        private void UpdateMessage()
        {
            // With no element yet there is nothing to paint; LoadComponentData calls this again
            // once CreateComponent has built the box.
            if (box == null)
                return;
            shownRow = SelectedRow();
            blinkShown = true;
            ApplyRow();

            bool blinks = IsSet(shownRow, "TextBlink") || IsSet(shownRow, "RectangleBlink") || IsSet(shownRow, "BorderBlink");
            // Rows blink only while the object is subscribed; in the designer a blinking row is
            // shown steady. The timer is bound to the box's dispatcher, so OnBlink runs on the
            // element's thread.
            if (blinks && IsSubscribed)
            {
                if (blinkTimer == null)
                {
                    blinkTimer = new DispatcherTimer(DispatcherPriority.Background, box.Dispatcher) { Interval = TimeSpan.FromMilliseconds(500) };
                    blinkTimer.Tick += OnBlink;
                }
                blinkTimer.Start();
            }
            else
            {
                // Stopping the timer leaves the state ApplyRow has just painted with blinkShown
                // true, so every part stays visible.
                blinkTimer?.Stop();
            }
        }

        private void ApplyRow()
        {
            messageText.Text = shownRow?["Message"] as string ?? string.Empty;
            // A part turns transparent only in the hidden phase and only when its own blink flag
            // is set. The defaults are black text, a white background and a black border.
            messageText.Foreground = blinkShown || !IsSet(shownRow, "TextBlink") ? ToBrush(shownRow?["TextColor"], Brushes.Black) : Brushes.Transparent;
            box.Background = blinkShown || !IsSet(shownRow, "RectangleBlink") ? ToBrush(shownRow?["BackgroundColor"], Brushes.White) : Brushes.Transparent;
            box.BorderBrush = blinkShown || !IsSet(shownRow, "BorderBlink") ? ToBrush(shownRow?["BorderColor"], Brushes.Black) : Brushes.Transparent;
        }

        private void OnBlink(object sender, EventArgs e)
        {
            // Each tick toggles the phase, so a full on/off cycle takes 1000 ms.
            blinkShown = !blinkShown;
            ApplyRow();
        }

        /// <summary>
        /// The table as the web page's smart message takes it: its rows as JSON, escaped for a quoted
        /// script string (the page decodes it with decodeURIComponent).
        /// </summary>
        public string GetEncodedConfigJson()
        {
            // Each row becomes a dictionary keyed by column name. With no table the result is an
            // empty list, which is escaped to "%5B%5D".
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            DataTable table = settings?.ConfigurationTable;
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    Dictionary<string, object> entry = new Dictionary<string, object>();
                    foreach (DataColumn column in table.Columns)
                        entry[column.ColumnName] = row[column] == DBNull.Value ? null : row[column];
                    rows.Add(entry);
                }
            }
            return Uri.EscapeDataString(JsonConvert.SerializeObject(rows));
        }

        #endregion

        #region Component

        protected override FrameworkElement CreateComponent()
        {
            // A disposed object builds no element.
            if (disposed)
                return null;
            // The element is built only once; later calls return the same Border, which keeps
            // messageText valid for ApplyRow.
            if (box == null)
            {
                messageText = new TextBlock
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    TextWrapping = TextWrapping.Wrap,
                    TextAlignment = TextAlignment.Center
                };
                box = new Border { BorderThickness = new Thickness(1), Child = messageText };
            }
            return box;
        }

        protected override void LoadComponentData()
        {
            // When CheckViability fails, nothing is loaded, and the box keeps whatever it last
            // showed.
            if (!CheckViability())
                return;
            base.LoadComponentData();
            messageText.FontFamily = format.GetFontFamily();
            format.Load(messageText);
            UpdateMessage();
        }

        public FrameworkElement GetPreviewObject()
        {
            // The Component getter is read only for its effect before ContentControlComponent is
            // returned.
            _ = Component;
            return ContentControlComponent;
        }

        #endregion

        #region Run time

        public override bool SetNotificationChange()
        {
            base.SetNotificationChange();
            // No handlers are registered while the application is being validated.
            if (!LogicalCompiler.ValidatingApplication)
            {
                expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                settings.RegisterOnPropertyChanged(ProcessPropertyChanged);
                format.RegisterOnPropertyChanged(ProcessPropertyChanged);
                // Changing handlers are registered only in the designer: when the object is
                // neither subscribed nor running.
                if (!IsSubscribed && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    settings.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    format.RegisterOnPropertyChanging(ProcessPropertyChanging);
                }
            }
            return true;
        }

        /// <summary>
        /// At run time the tag's value changes on the engine's thread: the message is shown on the box's
        /// own thread.
        /// </summary>
        protected override void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // BeginInvoke queues the repaint, so it runs on the element's thread after the
            // engine's call returns; with no DispatcherObject, the change is dropped.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                DispatcherObject?.BeginInvoke(new Action(() => ApplyPropertyChanged(sender, e)));
            else
                ApplyPropertyChanged(sender, e);
        }

        private void ApplyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes that arrive before the element exists, and IsCommonPropertyEqual
            // notifications, are ignored.
            if (_component == null || e.PropertyName == "IsCommonPropertyEqual")
                return;
            // Senders are matched by reference, so a value assigned through the Expression or
            // Settings setter is followed only once handlers are registered on the new object.
            if (sender == expression || sender == settings)
            {
                UpdateMessage();
                SetChanged(sender == expression ? "Expression" : "Settings");
            }
            else if (sender == format)
            {
                messageText.FontFamily = format.GetFontFamily();
                format.Load(messageText);
                SetChanged("Format");
            }
            else
                base.ProcessPropertyChanged(sender, e);
        }

        public override void LoadContainer()
        {
            base.LoadContainer();
            // Pairs with CleanContainer, which clears the same link.
            expression.Container = this;
        }

        public override void CleanContainer()
        {
            base.CleanContainer();
            expression.Container = null;
        }

        public override void Subscribe(IEngine eng, bool activate)
        {
            base.Subscribe(eng, activate);
            expression.SubscribeQualities(eng, activate);
            // Deactivation stops blinking without repainting. Activation repaints, which starts
            // the timer again if the chosen row blinks.
            if (!activate)
                blinkTimer?.Stop();
            else if (_component != null)
                UpdateMessage();
        }

        #endregion

        #region Object

        public override Type getScriptWrapper()
        {
            return typeof(ISmartMessage);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new global::SmartMessages.ScriptSmartMessage(this);
        }

        public override Size getDefaultSize()
        {
            return new Size(150, 40);
        }

        public override string getIndex()
        {
            return "smartmessage";
        }

        public override object Clone()
        {
            // The expression, table and font are cloned so that edits to the copy do not reach
            // this object. The element, timer and cached row are cleared so that the copy builds
            // and chooses its own.
            GSmartMessage clone = (GSmartMessage)base.Clone();
            clone.expression = expression.Clone() as GExpr;
            clone.settings = settings.Clone() as GPropSmartMessageSettings;
            clone.format = format.Clone() as GFont;
            clone.box = null;
            clone.messageText = null;
            clone.blinkTimer = null;
            clone.shownRow = null;
            return clone;
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is stopped and unhooked only on the first disposing call, so a later
            // Dispose does not touch it again.
            if (!disposed && disposing && blinkTimer != null)
            {
                blinkTimer.Stop();
                blinkTimer.Tick -= OnBlink;
                blinkTimer = null;
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
