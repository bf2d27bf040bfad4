using System.Collections.Generic;
using System.Windows;

namespace WPFHelpers.Controls
{
    /// <summary>
    /// The tag/expression text box of the editors: a TagAutoCompleteBox whose committed text is
    /// Valor. Valor takes the typed text when a suggestion is chosen or the box loses the focus
    /// (UpdateValue); setting Valor (or binding it) puts it in the box. Every change of Valor
    /// raises ValorChangedEvent.
    /// </summary>
    public partial class PhiTextBox : TagAutoCompleteBox
    {
        public delegate void ValorChanged(object sender);

        public event ValorChanged ValorChangedEvent;

        public static readonly DependencyProperty ValorProperty =
            DependencyProperty.Register(
                "Valor",
                typeof(string),
                typeof(PhiTextBox),
                new FrameworkPropertyMetadata(null, ValorPropertyChanged)
                {
                    BindsTwoWayByDefault = true
                });

        /// <summary>Whether the suggestion popup opens (ShowPopup), settable from a style or template.</summary>
        public static readonly DependencyProperty PtbShowPopupProperty =
            DependencyProperty.Register(
                "PtbShowPopup",
                typeof(bool),
                typeof(PhiTextBox),
                new FrameworkPropertyMetadata(true, PtbShowPopupPropertyChanged));

        public PhiTextBox()
        {
            LostFocus += (sender, e) => UpdateValue();
        }

        public string Valor
        {
            get { return (string)GetValue(ValorProperty); }
            set { SetValue(ValorProperty, value); }
        }

        public bool PtbShowPopup
        {
            get { return (bool)GetValue(PtbShowPopupProperty); }
            set { SetValue(PtbShowPopupProperty, value); }
        }

        /// <summary>
        /// Set while a rename is being cancelled: the caller keeps the old name instead of taking
        /// the text.
        /// </summary>
        public bool KeepOldName { get; set; }

        /// <summary>
        /// Tag documents (paths upper-cased, with backslashes) whose tags the box does not offer
        /// or accept; set by TagPicker.
        /// </summary>
        public List<string> BlockedTagDocuments { get; set; } = new List<string>();

        /// <summary>
        /// Selects all the text of the box.
        /// </summary>
        public void SelectAll()
        {
            TextBox?.SelectAll();
        }

        /// <summary>
        /// Commits the text of the box to Valor.
        /// </summary>
        public void UpdateValue()
        {
            string text = ACBox != null ? ACBox.Text : Text;
            if (Valor != text)
                Valor = text;
        }

        private static void ValorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (PhiTextBox)d;
            if (box.Text != (string)e.NewValue)
                box.Text = (string)e.NewValue;
            box.ValorChangedEvent?.Invoke(box);
        }

        private static void PtbShowPopupPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PhiTextBox)d).ShowPopup = (bool)e.NewValue;
        }
    }
}
