/*
 * A small popup window that lets the user pick a logical operator ("Or", "And", and optionally "Or
 * (", "And (", ")") with one click. The constructor places it at the given point, fills one of two
 * XAML list boxes with the operator items, selects the item matching the initial value and sets
 * the height. A click on an item stores its text in SelectedOperator and closes the window, while
 * Escape closes it and clears SelectedOperator. The caller reads SelectedOperator once the window
 * has closed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RuleBasedSystemEditor.Dialogs
    {
    /// <summary>
    /// Interaction logic for EditOperatorDlg.xaml
    /// </summary>
    public partial class EditOperatorDlg : Window
        {
        /// <summary>
        /// Starts as initialValue and keeps it if the window is closed by other means; a click
        /// replaces it, and Escape sets it to "".
        /// </summary>
        public string SelectedOperator = "";
        public EditOperatorDlg(bool showAllOps, bool isOperatorColor, string initialValue, Point p)
            {
            InitializeComponent();
            SelectedOperator = initialValue;

            //Populate the selection boxes.
            InitializeItems(showAllOps, isOperatorColor, initialValue);

            // Hooked at window level through the preview event, so Escape is seen even when a list
            // box has keyboard focus.
            PreviewKeyDown += CheckForEscape;

            Left = p.X; 
            Top = p.Y;
            // The taller height leaves room for the three extra parenthesis items that are added
            // only when showAllOps is true.
            if (showAllOps)
                Height = 110D;
            else
                Height = 45D;
            }

        private void InitializeItems(bool showAllOps, bool isOperatorColor, string initialValue)
            {
            ListBoxItem lbOr = new() { Content = "Or" };
            ListBoxItem lbAnd = new() { Content = "And" };
            // These stay null unless showAllOps is true, which is why the matching below checks
            // them for null.
            ListBoxItem lbOpenParen = null;
            ListBoxItem lbAndParan = null;
            ListBoxItem lbCloseParen = null;

            if (showAllOps)
                {
                lbOpenParen = new() { Content = "Or (" };
                lbAndParan = new() { Content = "And (" };
                lbCloseParen = new() { Content = ")" };
                lbOpenParen.MouseUp += LbColor_MouseUp;
                lbAndParan.MouseUp += LbColor_MouseUp;
                lbCloseParen.MouseUp += LbColor_MouseUp;
                }

            lbOr.MouseUp += LbColor_MouseUp;
            lbAnd.MouseUp += LbColor_MouseUp;

            // Matching ignores case, so "and" selects the "And" item. "Or (" selects nothing when
            // showAllOps is false, and a value that matches no item leaves the list unselected.
            if (!string.IsNullOrEmpty(initialValue))
                {
                if (lbOr.Content.ToString().ToUpper() == initialValue.ToUpper())
                    lbOr.IsSelected = true;
                else if (lbAnd.Content.ToString().ToUpper() == initialValue.ToUpper())
                    lbAnd.IsSelected = true;
                else if (lbOpenParen != null && lbOpenParen.Content.ToString().ToUpper() == initialValue.ToUpper())
                    lbOpenParen.IsSelected = true;
                else if (lbAndParan != null && lbAndParan.Content.ToString().ToUpper() == initialValue.ToUpper())
                    lbAndParan.IsSelected = true;
                else if (lbCloseParen != null && lbCloseParen.Content.ToString().ToUpper() == initialValue.ToUpper())
                    lbCloseParen.IsSelected = true;
                }

            // Only one of the two list boxes is shown and filled. The same item objects cannot be
            // placed in both.
            if (isOperatorColor)
                { //These are all ordering operators ()'s, and's, or's
                lbOperatorColor.Visibility = Visibility.Visible;
                lbOperatorColor.Items.Add(lbOr);
                lbOperatorColor.Items.Add(lbAnd);
                if (showAllOps)
                    {
                    lbOperatorColor.Items.Add(lbOpenParen);
                    lbOperatorColor.Items.Add(lbAndParan);
                    lbOperatorColor.Items.Add(lbCloseParen);
                    }
                }
            else
                {
                lbWhenColor.Visibility = Visibility.Visible;
                lbWhenColor.Items.Add(lbOr);
                lbWhenColor.Items.Add(lbAnd);
                if (showAllOps)
                    {
                    lbWhenColor.Items.Add(lbOpenParen);
                    lbWhenColor.Items.Add(lbAndParan);
                    lbWhenColor.Items.Add(lbCloseParen);
                    }
                }
            }

        /// <summary>
        /// Handled on MouseUp rather than on a selection change, so clicking the item that is
        /// already selected still picks it and closes the window.
        /// </summary>
        private void LbColor_MouseUp(object sender, MouseButtonEventArgs e)
            {
            if (sender is ListBoxItem lb)
                if (lb.Content != null)
                    {
                    SelectedOperator = lb.Content.ToString();
                    CloseDlg(false);
                    }
            }

        /// <summary>
        /// Removing the Escape handler before Close stops a later key press from reaching this
        /// window again.
        /// </summary>
        public void CloseDlg(bool isCanceled)
            {
            PreviewKeyDown -= CheckForEscape;
            if (isCanceled)
                SelectedOperator = "";
            Close();
            }

        private void CheckForEscape(object sender, KeyEventArgs e)
            {
            if(e.Key == Key.Escape)
                {
                CloseDlg(true);
                }
            }
        }
    }
