/*
 * Lets the user choose a hot key. A key-down handler turns each accepted key press into display
 * text and writes it to the text box's Valor, while three check boxes set the Alt, Ctrl and Shift
 * choices and their labels show localized true/false strings. A key press with any modifier held
 * gets default handling, and every other press is marked handled, so typed characters never reach
 * the box. Clipboard commands and data-object copy and paste are blocked, so the text changes only
 * through key capture or the clear menu item. The configuration is exposed as a bindable
 * dependency property.
 */
using Graphics.Objects.Properties;
using ConfigSuite.Internationalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers.Controls;
using System.Windows.Markup;

namespace Suite.Controls.GridProperty.UserControls;

/// <summary>
/// Interaction logic for HotKeysConfig.xaml
/// </summary>
public partial class HotKeysConfig : UserControl
{
    public GHotKeys HotKeyConfiguration
    {
        // The value is read through the dependency-property system, so bindings and code share one
        // stored value; it defaults to null until something sets it.
        get { return (GHotKeys) GetValue(HotKeyConfigurationProperty); }
        set { SetValue(HotKeyConfigurationProperty, value); }
    }

    /// <summary>
    /// Define a DependencyProperty para ser possível o binding
    /// </summary>
    public static readonly DependencyProperty HotKeyConfigurationProperty = DependencyProperty.Register("HotKeyConfiguration", typeof(GHotKeys), typeof(HotKeysConfig), new PropertyMetadata(null, OnHotKeyConfigurationChanged));

    private static void OnHotKeyConfigurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }

    public HotKeysConfig()
    {
        InitializeComponent();
    }

    #region "Funções exclusivas do UserControl"

    private void tbKey_OnKeyDown(object src, KeyEventArgs e)
    {
        // The cast assumes the handler is attached only to a PhiTextBox; any other sender throws
        // InvalidCastException.
        var txtBox = (PhiTextBox) src;
        // com modificadores pressionados o evento segue o processamento padrão
        if (((e.KeyboardDevice.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
            || ((e.KeyboardDevice.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            || ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift))
        {
            // Returning leaves e.Handled false, so a shortcut such as Ctrl+C goes on to the
            // command handlers further down.
            return;
        }

        // This relies on the Key enum placing D0 to D9 and then A to Z in one continuous run, so a
        // single range covers digits and letters.
        var isAlphaNumeric = e.Key >= Key.D0 && e.Key <= Key.Z;
        // Windows reports F10 as Key.System, with the real key in SystemKey, so it needs this
        // separate test.
        var isFunction = (e.Key >= Key.F1 && e.Key <= Key.F24) || (e.Key == Key.System && e.SystemKey == Key.F10);
        var isNumPad = (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
                       || e.Key == Key.Add || e.Key == Key.Multiply || e.Key == Key.Subtract || e.Key == Key.Divide;
        var isArrow = e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down;
        var isOem = e.Key == Key.OemComma || e.Key == Key.OemPeriod || e.Key == Key.OemQuestion || e.Key == Key.AbntC1
                    || e.Key == Key.OemQuotes || e.Key == Key.Oem5 || e.Key == Key.OemOpenBrackets || e.Key == Key.Oem6
                    || e.Key == Key.OemPlus || e.Key == Key.OemMinus || e.Key == Key.Oem3;
        var isNavigation = e.Key == Key.Insert || e.Key == Key.Delete || e.Key == Key.Home || e.Key == Key.End
                           || e.Key == Key.PageUp || e.Key == Key.PageDown || e.Key == Key.Back || e.Key == Key.Enter
                           || e.Key == Key.Space || e.Key == Key.Escape;

        if (isAlphaNumeric || isFunction || isNumPad || isArrow || isNavigation || isOem)
        {
            var inputKey = e.Key;
            var result = inputKey.ToString(); // converte no tipo de enumerador Key para string
            // For F10 this makes the stored text "F10" instead of "System".
            if (e.Key == Key.System)
            {
                inputKey = e.SystemKey;
                result = inputKey.ToString();
            }

            // Key.PageDown shares its numeric value with Key.Next, so ToString may give "Next";
            // fixing the text keeps it as "PageDown".
            if (e.Key == Key.PageDown)
            {
                result = "PageDown";
            }

            // Non-OEM keys store their enum name, so Key.NumPad5 becomes "NumPad5" and Key.A
            // becomes "A".
            if (!isOem)
            {
                txtBox.Valor = result;
            }
            else
            {
                // Each OEM key maps to one literal character from this table instead of its enum
                // name.
                switch (e.Key.ToString())
                {
                    case "OemComma":
                        txtBox.Valor = ",";
                        break;
                    case "OemPeriod":
                        txtBox.Valor = ".";
                        break;
                    case "OemMinus":
                        txtBox.Valor = "-";
                        break;
                    case "OemPlus":
                        txtBox.Valor = "=";
                        break;
                    case "OemQuotes":
                        txtBox.Valor = "~";
                        break;
                    case "OemQuestion":
                        txtBox.Valor = ";";
                        break;
                    case "OemOpenBrackets":
                        txtBox.Valor = "´";
                        break;
                    case "AbntC1":
                        txtBox.Valor = "/";
                        break;
                    case "Oem3":
                        txtBox.Valor = "'";
                        break;
                    case "Oem5":
                        txtBox.Valor = "]";
                        break;
                    case "Oem6":
                        txtBox.Valor = "[";
                        break;
                }
            }
        }

        // This is set for every unmodified key, including unlisted ones such as CapsLock, so no
        // key types into the box; unlisted keys leave Valor unchanged.
        e.Handled = true;
    }

    private void MenuItem_ClearText(object src, RoutedEventArgs e)
    {
        // The text is cleared only when there is some, so null or empty text gets no assignment.
        if (!string.IsNullOrEmpty(tbKey.Valor))
        {
            tbKey.Valor = "";
        }
    }

    #endregion

    // validação da caixa de texto 
    // Impede a aplicação do atalho de ações padão do TextBox. ou seja, impede copy cut paste 

    private void TextBox_CommandPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        // impede ctrl+x(cut) ctrl+c (copy)e ctrl+v (paste) o comportamento default do texbox
        if ((e.Command == ApplicationCommands.Copy) || (e.Command == ApplicationCommands.Cut)
            || (e.Command == ApplicationCommands.Paste))
        {
            // Marking these commands handled stops them from running, so the captured key text
            // cannot be copied, cut or replaced from the clipboard.
            e.Handled = true;
        }
    }

    // impede clipboard via copy
    private void CopySelected(object sender, DataObjectCopyingEventArgs args)
    {
        // Cancelling the data-object copy also blocks copy paths that do not go through the
        // command check above.
        args.CancelCommand();
    }

    // impede clipboard via paste
    private void PasteChanged(object sender, DataObjectPastingEventArgs args)
    {
        args.CancelCommand();
    }


    // valida as check boxes dos modificadores 
    private void CbHasAltMod_OnChecked(object sender, RoutedEventArgs e)
    {
        // IsChecked is a nullable bool, so a null (indeterminate) state shows the false text, as
        // in the Ctrl and Shift handlers below.
        if (cbHasAltMod.IsChecked == true)
        {
            TextblockAlt.Text = StringTable.HotKeysConfig_True;
        }
        else
        {
            TextblockAlt.Text = StringTable.HotKeysConfig_False;
        }
    }

    private void CbHasCtrlMod_OnChecked(object sender, RoutedEventArgs e)
    {
        if (cbHasCtrlMod.IsChecked == true)
        {
            TextblockCtrl.Text = StringTable.HotKeysConfig_True;
        }
        else
        {
            TextblockCtrl.Text = StringTable.HotKeysConfig_False;
        }
    }

    private void CbHasShiftMod_OnChecked(object sender, RoutedEventArgs e)
    {
        if (cbHasShiftMod.IsChecked == true)
        {
            TextblockShift.Text = StringTable.HotKeysConfig_True;
        }
        else
        {
            TextblockShift.Text = StringTable.HotKeysConfig_False;
        }
    }
}
