/*
 * Adds the tag-browser button and the text-box clipboard commands to the TagPicker control. The
 * button handler raises the optional click and showing hooks, then shows a TagBrowser as a modal
 * dialog through MockHelper.Mock.notification. If the dialog returns true, it writes the chosen
 * tag into ptbTagName before raising the closing hook. The copy, cut and paste handlers work on
 * ptbTagName.TextBox and the system clipboard. PropertyChanged is backed by m_propertyChanged, and
 * the register helper drops earlier delegates that have the same method.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WPFHelpers;
using WPFHelpers.Controls;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Kernel.Tag;

namespace Editors.Controls
{
    /// <summary>
    /// Interaction logic for TagPicker.xaml
    /// </summary>
    public partial class TagPicker : UserControl, IDataErrorInfo, INotifyPropertyChanged
    {
        #region Delegates
        public delegate void TagBrowserButtonClick(UIElement element);

        public delegate void TagBrowserClose(TagPicker element);

        public delegate void TagBrowserShow();

        #endregion

        /// <summary>
        /// It sets a error for the UI. Normally it is used for validation in binding in the moment of the set value.
        /// </summary>
        /// <param name="msg"></param>
        public void SetError(string msg)
        {
            // Sets both the private flag and TPHasError, so the error state can be seen through
            // the property as well as the field.
            m_hasValidationError = true;
            TPHasError = true;
            m_validationMessage = msg;
            return;
        }

        #region Events

        private void ButtonOpenTagWindowClick(object sender, RoutedEventArgs e)
        {
            if (EditorButtonClick != null)
                EditorButtonClick(this);

            if (EditorButtonShowing != null)
                EditorButtonShowing();

            // The browser gets the current type filter and blocked-document fields of this picker.
            var browser = new TagBrowser(m_tagsTypeFilter, m_blockedTagDocuments);

            // If the owner window can't be found or assigned, the failure is ignored and the
            // dialog still opens, just not centred on an owner.
            try
            {
                browser.Owner = WPFHelper.GetVisualParent<Window>(sender as Visual);
                browser.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            catch
            {
                /* Ignored */
            }

            // The dialog is shown through the notification object, and the result and selected tag
            // are read back from that same object. These steps must stay in this order.
            MockHelper.Mock.notification.genericWindow = browser;

            MockHelper.Mock.notification.GenericShowDialog();

            var t = "";

            var r = MockHelper.Mock.notification.genericDialogResult;
            // A null result counts as a cancel, so the text is left as it was.
            if (r ?? false)
            {
                t = MockHelper.Mock.notification.tagSelected;

                // For example, "Motor1" becomes "@Motor1", while "@Motor1" is kept as it is.
                if (!t.StartsWith("@"))
                    t = $"@{t}";

                // Only if the first parsed token has no error is the tag looked up; otherwise vec
                // stays null and the text is written with no suffix.
                var tagEnm = new GeneralTagEnumerator(t, null);

                ITypeString vec = null;

                if (tagEnm.MoveNext())
                {
                    if (tagEnm.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
                        vec = tagEnm.FindTag(tagEnm.Current);
                }

                // When AdressesITag is set, a vector tag gets "[" and a manager tag gets "."
                // appended. For example, "@Vec" becomes "@Vec[".
                if ((vec != null) && (AdressesITag))
                {
                    switch (vec)
                    {
                        case AbstractVector vt:
                            t += "[";
                            break;
                        case TagManager m:
                            t += ".";
                            break;
                    }
                }

                ptbTagName.Valor = t;
            }

            // Focus goes back to the text box whether the dialog was accepted or cancelled.
            ptbTagName.Focus();

            if (EditorButtonClosing != null)
                EditorButtonClosing(this);
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { m_propertyChanged += value; }
            remove { m_propertyChanged -= value; }
        }

        /// <summary>
        /// Delegates with the same method as the handler are removed before adding it, so
        /// registering again doesn't stack calls. This compares the method only, so delegates with
        /// the same method on other targets are removed too.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (m_propertyChanged != null)
                UnregisterOnPropertyChanged(handler);

            PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (m_propertyChanged != null)
                foreach (var deleg in m_propertyChanged.GetInvocationList())
                    if (deleg.Method == handler.Method)
                    {
                        PropertyChanged -= (PropertyChangedEventHandler)deleg;
                    }
        }

        private void InformarMudanca(string nomePropriedade)
        {
            // Copying the delegate to a local before the null check keeps an unsubscribe between
            // the check and the call from nulling it.
            PropertyChangedEventHandler handler = m_propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(nomePropriedade));
            }
        }

        private void tbxTags_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

            ((PhiTextBox)sender).ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Puts the selected text on the clipboard and then clears the selection from the text box.
        /// </summary>
        private void CopyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var strB = new System.Text.StringBuilder();
            var tb = ptbTagName;
            strB.Append(tb.TextBox.SelectedText);
#pragma warning disable CA1416 // Validate platform compatibility
            Clipboard.SetData(DataFormats.Text, strB);
#pragma warning restore CA1416 // Validate platform compatibility
            // Removes only the selection after the selected text is put on the clipboard.
            tb.TextBox.SelectedText = "";

        }

        /// <summary>
        /// Copies the selection to the clipboard without changing the text.
        /// </summary>
        private void CopyCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var strB = new System.Text.StringBuilder();
            var tb = ptbTagName;

            strB.Append(tb.TextBox.SelectedText);

#pragma warning disable CA1416 // Validate platform compatibility
            Clipboard.SetData(DataFormats.Text, strB);
#pragma warning restore CA1416 // Validate platform compatibility
        }

        /// <summary>
        /// Inserts the clipboard text at the caret and does not replace any selection. For example,
        /// with text "AB", caret 1 and clipboard "xy", the result is "AxyB" with the caret at 3.
        /// </summary>
        private void PasteCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var strB = new System.Text.StringBuilder();

            var t = "";

            t = Clipboard.GetText();

            var tb = ptbTagName;

#pragma warning disable CA1416 // Validate platform compatibility
            strB.Append(tb.TextBox.Text, 0, tb.TextBox.Text.Length);
#pragma warning restore CA1416 // Validate platform compatibility

            // The caret is saved before Text is replaced, because the new position is worked out
            // from the old one.
            var caret = tb.TextBox.CaretIndex;

#pragma warning disable CA1416 // Validate platform compatibility
            strB.Insert(tb.TextBox.CaretIndex, t);
#pragma warning restore CA1416 // Validate platform compatibility

            tb.TextBox.Text = strB.ToString();

            tb.TextBox.CaretIndex = caret + t.Length;

        }

        /// <summary>
        /// Cut is enabled only when the inner TextBox exists and has a non-empty selection.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void CutCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var tb = ptbTagName;
            if (null != tb.TextBox)
            {
                if (tb.TextBox.SelectedText != null)
                {
                    if (tb.TextBox.SelectedText.Length > 0)
                    {
                        e.CanExecute = true;
                        return;
                    }
                }
            }

            e.CanExecute = false;
        }

        /// <summary>
        /// Copy is always enabled, even when nothing is selected.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void CopyCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Paste is always enabled, whatever the clipboard holds.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void PasteCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
    }
}
