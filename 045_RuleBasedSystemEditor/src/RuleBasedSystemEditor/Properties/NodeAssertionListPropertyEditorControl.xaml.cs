namespace RuleBasedSystemEditor.Properties
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Kernel.Collections;
    using RuleBasedSystemAdvancedEngine.Classes;
    using Microsoft.CodeAnalysis.CSharp;
    using ValneNix.PropertyGrid;


    /// <summary>
    /// Provides interaction logic for working with
    /// a collection of NodeAssertions
    /// </summary>
    public partial class NodeAssertionListPropertyEditorControl : UserControl
    {
        private void GridPropertyEditor_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Gets or sets the DataNodes
        /// </summary>
        public PHIObservableCollection<DataNode> DataNodes
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the ObjectAssertionEditor.
        /// </summary>
        public NodeAssertionListProperty ObjectAssertionEditor
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the PropertyEditorTest.
        /// </summary>
        public NodeAssertion PropertyEditorTest
        {
            get
            {
                // Always returns null, since NodeAssertion is used here as a reference type.
                return default;
            }
        }

        public NodeAssertionListPropertyEditorControl()
        {
            this.InitializeComponent();
            PropertyGridControl.ViewMode = PropertyGridViewMode.Alphabetical;
            // Built with a null goal, so the grid shows whatever value the base class holds for a
            // null reference.
            ObjectAssertionEditor = new NodeAssertionListProperty(null);
            // PropertyGridControl comes from the XAML and exists only after InitializeComponent.
            PropertyGridControl.SelectedObject = ObjectAssertionEditor.Value;
        }

    }
}
