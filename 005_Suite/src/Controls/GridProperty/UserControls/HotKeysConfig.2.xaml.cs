/*
 * Backs a user control that edits a hot-key setting, holding a GHotKeys object as a dependency
 * property, a text field that records one key press, and three modifier checkboxes whose labels
 * show localized true/false text. KeyDown filters key presses and writes a readable key name or
 * character into the field only while no modifier is held. Copy, cut and paste are blocked at both
 * the command and the data-object level, so the field changes only through a key press or the
 * erase button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConfigSuite.Internationalization;
using Graphics.Objects.Design;
using Graphics.Objects.Properties;
using WPFHelpers.Controls;
using WPFHelpers.Helpers;


namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Interaction logic for HotKeysConfig.xaml
    /// </summary>
    public partial class HotKeysConfig : UserControl
    {
        #region Atributos / Propriedades 
        /// <summary> 
        /// Identifica a propriedade HotKeyConfiguration da Interface.
        /// </summary> 
        public static readonly DependencyProperty HotKeyConfigurationProperty = DependencyProperty.Register(nameof(HotKeyConfiguration), typeof(GHotKeys), typeof(HotKeysConfig), new PropertyMetadata(null, OnPropertyChangedCallBack));

        /// <summary>
        /// Configuração de teclas de atalho associada ao uicontrol.
        /// </summary>
        public GHotKeys HotKeyConfiguration
        {
            get { return (GHotKeys)GetValue(HotKeyConfigurationProperty); }
            set
            {
                SetValue(HotKeyConfigurationProperty, value);
            }
        }
        #endregion

        #region Constructors
        public HotKeysConfig()
        {
            InitializeComponent();
        }
        #endregion

        #region Events Handlers
        /// <summary>
        /// Acts only when Ctrl, Alt and Shift are all released; with any of them held the event
        /// passes on unhandled. Otherwise every press is marked handled, so the text box never
        /// inserts typed text itself and only accepted keys change Valor.
        /// </summary>
        private void KeyDown(object d, KeyEventArgs e)
        {
            // The direct cast throws unless the sender is a PhiTextBox.
            PhiTextBox textBox = (PhiTextBox)d;
            if (!(((e.KeyboardDevice.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) || ((e.KeyboardDevice.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt) || ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)))
            {
                // Key orders D0–D9 directly before A–Z, so this one range accepts both digits and
                // letters; Key.G, for example, falls inside it and stores "G".
                var Num = (e.Key >= Key.D0 && e.Key <= Key.Z);
                // F1–F24, plus F10 pressed alone, which arrives as Key.System with the real key in
                // SystemKey.
                var Letter = ((e.Key >= Key.F1 && e.Key <= Key.F24) || (e.Key == Key.System && e.SystemKey == Key.F10));
                var LetterNumeric = (e.Key == Key.NumPad0 || e.Key == Key.NumPad1 || e.Key == Key.NumPad2 || e.Key == Key.NumPad3 || e.Key == Key.NumPad4 || e.Key == Key.NumPad5 || e.Key == Key.NumPad6 || e.Key == Key.NumPad7 || e.Key == Key.NumPad8 || e.Key == Key.NumPad9 || e.Key == Key.Add || e.Key == Key.Multiply || e.Key == Key.Subtract || e.Key == Key.Divide);
                var KeyFuction = (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down);
                var KeyCharacter = (e.Key == Key.OemComma || e.Key == Key.OemPeriod || e.Key == Key.OemQuestion || e.Key == Key.AbntC1 || e.Key == Key.OemQuotes || e.Key == Key.Oem5 || e.Key == Key.OemOpenBrackets || e.Key == Key.Oem6 || e.Key == Key.OemPlus || e.Key == Key.OemMinus || e.Key == Key.Oem3);
                var KeyNavigation = (e.Key == Key.End || e.Key == Key.Home || e.Key == Key.Delete || e.Key == Key.Space || e.Key == Key.Insert || e.Key == Key.PageUp || e.Key == Key.PageDown || e.Key == Key.Escape || e.Key == Key.Back || e.Key == Key.Return);
                if (Num || Letter || LetterNumeric || KeyFuction || KeyCharacter || KeyNavigation)
                {
                    // Non-symbol keys are stored by enum name; NumPad5 gives "NumPad5" and Left
                    // gives "Left".
                    string value = e.Key.ToString();
                    // In the F10 case the name comes from SystemKey, giving "F10" instead of
                    // "System".
                    if (e.Key == Key.System)
                    {
                        value = e.SystemKey.ToString();
                    }
                    // Key.PageDown shares its numeric value with another Key name, so ToString may
                    // not return "PageDown"; the name is set explicitly.
                    if (e.Key == Key.PageDown)
                    {
                        value = "PageDown";
                    }
                    if (!KeyCharacter)
                    {
                        textBox.Valor = value;
                    }
                    else
                    {
                        // Symbol keys are stored as the character this mapping assigns; OemComma,
                        // for example, becomes ",".
                        switch (e.Key.ToString())
                        {
                            case "OemComma":
                                textBox.Valor = ",";
                                break;
                            case "OemPeriod":
                                textBox.Valor = ".";
                                break;
                            case "OemQuestion":
                                textBox.Valor = ";";
                                break;
                            case "AbntC1":
                                textBox.Valor = "/";
                                break;
                            case "OemQuotes":
                                textBox.Valor = "~";
                                break;
                            case "Oem5":
                                textBox.Valor = "]";
                                break;
                            case "OemOpenBrackets":
                                textBox.Valor = "´";
                                break;
                            case "Oem6":
                                textBox.Valor = "[";
                                break;
                            case "OemPlus":
                                textBox.Valor = "=";
                                break;
                            case "OemMinus":
                                textBox.Valor = "-";
                                break;
                            case "Oem3":
                                textBox.Valor = "'";
                                break;
                        }
                    }
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Clears the recorded key, leaving an already null or empty value untouched.
        /// </summary>
        private void btnEraseKey_Click(object d, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbKey.Valor))
            {
                return;
            }
            tbKey.Valor = "";
        }

        /// <summary>
        /// Marking clipboard commands handled stops the text box from running them.
        /// </summary>
        private void KeyExecutedHander(object d, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Copy || e.Command == ApplicationCommands.Cut || e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Cancels copying at the data-object stage, a second barrier beside KeyExecutedHander.
        /// </summary>
        private void OnCopy(object d, DataObjectCopyingEventArgs e)
        {
            e.CancelCommand();
        }

        /// <summary>
        /// Likewise cancels pasting, so text reaches the field only through KeyDown or the erase
        /// button.
        /// </summary>
        private void OnPaste(object d, DataObjectPastingEventArgs e)
        {
            e.CancelCommand();
        }

        /// <summary>
        /// Compares IsChecked with true, so an unchecked or indeterminate (null) box shows the
        /// False text, letting one method serve both check and uncheck events.
        /// </summary>
        private void cbHasAltMod_Checked(object d, RoutedEventArgs e)
        {
            if (cbHasAltMod.IsChecked == true)
            {
                TextblockAlt.Text = StringTable.HotKeysConfig_True;
                return;
            }
            TextblockAlt.Text = StringTable.HotKeysConfig_False;
        }

        /// <summary>
        /// Same pattern for the Ctrl label.
        /// </summary>
        private void cbHasCtrlMod_Checked(object d, RoutedEventArgs e)
        {
            if (cbHasCtrlMod.IsChecked == true)
            {
                TextblockCtrl.Text = StringTable.HotKeysConfig_True;
                return;
            }
            TextblockCtrl.Text = StringTable.HotKeysConfig_False;
        }

        /// <summary>
        /// Same pattern for the Shift label.
        /// </summary>
        private void cbHasShiftMod_Checked(object d, RoutedEventArgs e)
        {
            if (cbHasShiftMod.IsChecked == true)
            {
                TextblockShift.Text = StringTable.HotKeysConfig_True;
                return;
            }
            TextblockShift.Text = StringTable.HotKeysConfig_False;
        }
        #endregion

        #region Overridables Event Methods
        /// <summary>
        /// Called on each HotKeyConfiguration change, but the body is empty, so a new GHotKeys
        /// value is not pushed into the child controls here.
        /// </summary>
        private static void OnPropertyChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion
    }
}
