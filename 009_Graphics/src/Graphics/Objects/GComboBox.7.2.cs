using ConfigSuite.AttributeHelper;
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.Properties;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Objects
{
    /// <summary>
    /// Represents a combo box control derived from <see cref="AbstractGObjectWithActionRotatable"/> with added functionality for text selection and input.
    /// <br/> 
    /// It supports internationalization, tooltips, and various configuration options including selected text, input enabling, and selection changed event logic.
    /// </summary>
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, Kernel.Tag.IEventHandler, Properties.INumberOfDecimals
    {
        #region Constructor
        /// <summary>
        /// Constructor of my GComboBox
        /// </summary>
        public GComboBox()
        {
            // The list starts empty and ParentType tags the items as belonging to a combo box.
            itemsList.Text.Expression = "";
            itemsList.ParentType = "ComboBox";
            selectedIndex.PropertyName = "Selected Index";
            // Selected Index takes only numeric constants and Selected Text takes only string
            // constants.
            selectedIndex.AcceptNumericConstants = true;
            selectedIndex.AcceptStringConstants = false;
            selectedTextExpr.PropertyName = "Selected Text";
            selectedTextExpr.AcceptNumericConstants = false;
            selectedTextExpr.AcceptStringConstants = true;
            cornerRadius.CornerRadius = 0.0;
            foregroundBrush.SelectedBrush = Brushes.Black;
            backgroundBrush.SelectedBrush = Brushes.White;
            highlightItem.SelectedBrush = Brushes.Blue;
            highlightItem.ShowImage = Visibility.Hidden;
            foregroundBrush.ShowImage = Visibility.Hidden;
            // Input is off by default, so the list starts read-only.
            InputEnabled.Expression = "FALSE";
            esignConfig.HasEsign = false;
        }
        #endregion

        #region Design elements
        [OrderCategory(3)] [AttributeTooltip("PropertyGrid_Config_SelectedText")]
        [AttributeDisplayName("DisplayName_SelectedText")]
        [AttributeCategory("Category_Configuration")]
        [AttributeDescription("Description_SelectedText")]
        public GExpr SelectedText
        {
            get { return selectedTextExpr; }
            set { selectedTextExpr = value; }
        }
        /// <summary>
        /// Boolean value allowing for edit mode.
        /// </summary>
        [AttributeDescription("Description_InputEnabled")]
        [AttributeCategory("Category_Configuration")]
        [AttributeDisplayName("DisplayName_InputEnabled")]
        [AttributeTooltip("PropertyGrid_Config_InputEnabled")]
        [OrderCategory(4)] public GBool InputEnabled { get { return inputEnabled; } set { inputEnabled = value; } }
        /// <summary>
        /// Event to implement while changing the selection.
        /// </summary>
        [AttributeCategory("Category_Script")]
        [AttributeDescription("Description_SelectionChanged")]
        [AttributeDisplayName("DisplayName_SelectionChanged")]
        [AttributeTooltip("PropertyGrid_Script_SelectionChanged")]
        [OrderCategory(5)] public GLogic SelectionChanged
        {
            get
            {
                // The logic is fetched under the name "<element name>_SelectionChanged", so
                // renaming the element changes which logic is looked up.
                return RetrieveLogic(ref selectionChanged, $"{Name.Text}_SelectionChanged");
            }
            set
            {
                selectionChanged = value;
            }
        }
        /// <summary>
        /// Value of the corner radius of the object.
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [AttributeDisplayName("DisplayName_ButtonCornerRadius")]
        [AttributeTooltip("PropertyGrid_Config_CornerRadius")]
        [OrderCategory(6)]
        [AttributeDescription("Description_ButtonCornerRadius")]
        public GCornerRadius CornerRadius { get { return cornerRadius; } set { cornerRadius = value; } }
        #endregion

        /// <summary>
        /// Creates the component for this GComboBox 
        /// </summary>
        /// <returns></returns>
        protected override FrameworkElement CreateComponent()
        {
            // Once disposed, no control is built and null is returned; callers must allow for
            // that.
            if (disposed) return null;
            // The grid, combo box and label are made only on the first call; later calls reuse
            // them and just refresh brushes and style.
            if (layoutGrid == null)
            {
                layoutGrid = new Grid();
                comboBox = new ComboBox();
                // Editability is read once, when the control is first created, so later changes to
                // InputEnabled do not reach an existing control.
                comboBox.IsEditable = inputEnabled.ExpressionBool;
                templabel = new Label();
                layoutGrid.Children.Add(comboBox);
                layoutGrid.Children.Add(templabel);
            }
            // Brushes are applied on every call so that colour changes reach a control that
            // already exists.
            if (Foreground != null) comboBox.Foreground = Foreground.SelectedBrush;
            if (Background != null) comboBox.Background = Background.SelectedBrush;
            UpdateComboBoxStyle();
            return layoutGrid;
        }

        /// <summary>
        /// Method that updates the combobox style that is within the grid and the design.
        /// </summary>
        public void UpdateComboBoxStyle()
        {
            if (comboBox != null)
            {
                // Each call assigns a new style based on the shared "ComboBoxStyle", which
                // replaces any style set on this control before.
                comboBox.Style = new Style(typeof(ComboBox), GetObjectStyle("ComboBoxStyle"));

                // Apply the style
                comboBox.ApplyTemplate();
                // FindName only finds template parts after the template has been applied, which is
                // why ApplyTemplate runs first. If the template has no "toggleButton" part, the
                // corner radius is left as it is.
                var toggleButton = (System.Windows.Controls.Primitives.ToggleButton)comboBox.Template.FindName("toggleButton", comboBox);
                if (toggleButton == null) return;

                toggleButton.ApplyTemplate();

                var templateRoot = toggleButton.Template.FindName("templateRoot", toggleButton) as Border;
                if (templateRoot != null)
                {
                    // A missing or negative radius becomes 0, so a value such as -3 gives square
                    // corners.
                    templateRoot.CornerRadius = new CornerRadius(cornerRadius == null || cornerRadius.CornerRadius < 0 ? 0 : cornerRadius.CornerRadius);
                }
            }
        }

        /// <summary>  
        /// Loads all the elements in the container: the brushes, the input flag, the selected index and text, and the items.
        /// </summary>  
        public override void LoadContainer()
        {
            // On the thread named "SaveHTMLThread" nothing is linked to this element, not even by
            // the base class.
            if (Thread.CurrentThread.Name == "SaveHTMLThread") return;
            base.LoadContainer();
            foregroundBrush.Expression.Container = this;
            backgroundBrush.Expression.Container = this;
            highlightItem.Expression.Container = this;
            inputEnabled.Container = this;
            // In the designer both expressions are always linked. At runtime they are linked when
            // both are blank or when they differ. When both hold the same non-blank expression
            // they are not linked, for example "Tag1" in both, so that two bindings do not compete
            // for one value.
            if (!Program.IsRuntime
                || (string.IsNullOrEmpty(selectedIndex.Expression.Trim()) && string.IsNullOrEmpty(selectedTextExpr.Expression.Trim()))
                || selectedIndex.Expression.Trim() != selectedTextExpr.Expression.Trim())
            {
                selectedTextExpr.Container = this;
                selectedIndex.Container = this;
            }
            foreach (GText item in comboItems) item.LoadContainer(this);
            // Item headers are linked here, but CleanContainer does not unlink them.
            foreach (GItem item in itemsList.Items) item.Header.Container = this;
        }

        /// <summary>
        /// Cleans all the element in the container and clean the container.
        /// </summary>
        public override void CleanContainer()
        {
            base.CleanContainer();
            foregroundBrush.Expression.Container = null;
            backgroundBrush.Expression.Container = null;
            highlightItem.Expression.Container = null;
            selectedIndex.Container = null;
            selectedTextExpr.Container = null;
            inputEnabled.Container = null;
            // Only entries linked in LoadContainer are cleared here; InputEnabled is unlinked like
            // the brushes.
            foreach (GText item in comboItems) item.CleanContainer();
        }
    }
}
