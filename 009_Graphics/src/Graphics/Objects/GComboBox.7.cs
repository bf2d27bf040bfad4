/*
 * Configures a WPF combo box object: its editable flag, selection-changed logic and corner radius
 * as designer properties, plus default brushes and constant rules for the selected index and text.
 * CreateComponent builds a Grid holding a ComboBox and a header Label once, then on each call
 * reapplies brushes and the style through UpdateComboBoxStyle. LoadContainer and CleanContainer
 * attach and detach this object as the container of its expressions and child items, and
 * CreateComponent returns null once the object is disposed.
 */
using Graphics.Functions;
using ConfigSuite.AttributeHelper;
using ConfigSuite.TypeConverters;
using Graphics.Collections;
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GraphicsKernel.Functions;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        [AttributeTooltip("PropertyGrid_Config_InputEnabled"), AttributeCategory("Category_Configuration"), OrderCategory(4), AttributeDisplayName("DisplayName_InputEnabled"), AttributeDescription("Description_InputEnabled")]
        public GBool InputEnabled
        {
            get { return inputEnabled; }
            set { inputEnabled = value; }
        }

        [AttributeCategory("Category_Script"), AttributeDescription("Description_SelectionChanged"), AttributeDisplayName("DisplayName_SelectionChanged"), AttributeTooltip("PropertyGrid_Script_SelectionChanged"), OrderCategory(5)]
        public GLogic SelectionChanged
        {
            // The logic is looked up by a name built from the object's name, e.g. an object named
            // "Combo1" uses "Combo1_SelectionChanged".
            get { return RetrieveLogic(ref selectionChanged, Name.Text + "_SelectionChanged");}
            set { selectionChanged = value; }
        }

        [AttributeCategory("Category_Configuration"), AttributeDisplayName("DisplayName_ButtonCornerRadius"), AttributeDescription("Description_ButtonCornerRadius"), AttributeTooltip("PropertyGrid_Config_CornerRadius"), OrderCategory(6)]
        public GCornerRadius CornerRadius
        {
            get { return cornerRadius; }
            set { cornerRadius = value; }
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public GComboBox()
        {
            itemsList.ParentType = "ComboBox";
            itemsList.Text.Expression = "";

            // CreateComponent reads this expression through ExpressionBool to set IsEditable, so
            // by default the drop-down is created non-editable.
            InputEnabled.Expression = "FALSE";

            foreground.SelectedBrush = Brushes.Black;
            foreground.ShowImage = Visibility.Collapsed;
            background.SelectedBrush = Brushes.White;
            highlightItem.SelectedBrush = Brushes.Blue;
            highlightItem.ShowImage = Visibility.Collapsed;

            cornerRadius.CornerRadius = 0;

            // The index accepts numeric constants only and the text string constants only, so each
            // binding takes the constant kind that fits it.
            selectedIndex.AcceptNumericConstants = true;
            selectedIndex.AcceptStringConstants = false;
            selectedIndex.PropertyName = "Selected Index";

            selectedText.AcceptStringConstants = true;
            selectedText.AcceptNumericConstants = false;
            selectedText.PropertyName = "Selected Text";

            esign.HasEsign = false;
        }

        /// <summary>
        /// Create a framework element associated with this object
        /// </summary>
        protected override FrameworkElement CreateComponent()
        {
            if (disposed)
                return null;

            // The visual tree is built only on the first call; later calls reuse the same grid and
            // combo box, so IsEditable is set only once and later InputEnabled changes do not
            // reach an existing control.
            if (grid == null)
            {
                grid = new Grid();
                comboBox = new ComboBox();
                comboBox.IsEditable = inputEnabled.ExpressionBool;
                headerLabel = new Label();

                grid.Children.Add(comboBox);
                // Added after the combo box, the label is drawn above it in the grid.
                grid.Children.Add(headerLabel);
            }

            if (Foreground != null)
                comboBox.Foreground = Foreground.SelectedBrush;
            if (Background != null)
                comboBox.Background = Background.SelectedBrush;

            // Runs on every call so a reused combo box also picks up style and corner radius
            // changes.
            UpdateComboBoxStyle();

            return grid;
        }

        public void UpdateComboBoxStyle()
        {
            if (comboBox != null)
            {
                comboBox.Style = new Style(typeof(ComboBox), GetObjectStyle("ComboBoxStyle"));
                // Applying the template first makes its named parts exist, so FindName can locate
                // the toggle button; otherwise it would return nothing before the control is
                // shown.
                comboBox.ApplyTemplate();
                var toggle = (System.Windows.Controls.Primitives.ToggleButton)comboBox.Template.FindName("toggleButton", comboBox);

                if (toggle != null)
                {
                    toggle.ApplyTemplate();
                    var templateRoot = toggle.Template.FindName("templateRoot", toggle) as Border;

                    if (templateRoot != null)
                    {
                        // Null or negative radii fall back to 0, e.g. -3 gives square corners
                        // while 5 gives a uniform radius of 5.
                        templateRoot.CornerRadius = new CornerRadius((cornerRadius == null || cornerRadius.CornerRadius < 0) ? 0 : cornerRadius.CornerRadius);
                    }
                }
            }
        }

        /// <summary>
        /// Load the container information and recursively
        /// call the LoadContainer for all the AbstractGObjet associated.
        /// </summary>
        public override void LoadContainer()
        {
            // On the thread named "SaveHTMLThread" nothing is wired, so expressions keep whatever
            // container they already had.
            var saveHtmlThread = System.Threading.Thread.CurrentThread.Name == "SaveHTMLThread";

            if (saveHtmlThread)
                return;

            base.LoadContainer();

            foreground.Expression.Container = this;
            background.Expression.Container = this;
            highlightItem.Expression.Container = this;
            InputEnabled.Container = this;

            // At design time both selection bindings always get this container; at runtime they
            // are skipped when the index expression is non-empty and equals the text expression,
            // e.g. both "Tag1".
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime
                || string.IsNullOrEmpty(selectedIndex.Expression.Trim())
                || selectedIndex.Expression.Trim() != selectedText.Expression.Trim())
            {
                selectedText.Container = this;
                selectedIndex.Container = this;
            }

            foreach (var txtObj in comboItems)
            {
                txtObj.LoadContainer(this);
            }

            foreach (var item in itemsList.Items)
            {
                item.Header.Container = this;
            }
        }

        /// <summary>
        /// Detaches the brush, selection and input expressions and each combo item from this
        /// object.
        /// </summary>
        public override void CleanContainer()
        {
            base.CleanContainer();

            foreground.Expression.Container = null;
            background.Expression.Container = null;
            highlightItem.Expression.Container = null;
            selectedText.Container = null;
            selectedIndex.Container = null;
            inputEnabled.Container = null;

            foreach (var txtObj in comboItems)
            {
                txtObj.CleanContainer();
            }
        }
    }
}
