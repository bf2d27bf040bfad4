namespace RuleBasedSystemEditor.Properties
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Controls.Primitives;
    using ValneNix.PropertyGrid;


    /// <summary>
    /// Provides interaction logic for editing
    /// a NodeAssertionListProperty object.
    /// </summary>
    public partial class NodeAssertionListPropertyEditorControl : UserControl
    {
	#region "Constructors"
        /// <summary>
        /// Initializes a new instance of the
        /// NodeAssertionListPropertyEditorControl class.
        /// </summary>
        public NodeAssertionListPropertyEditorControl(NodeAssertionListProperty objectAssertion)
        {
            // Unlike the parameterless constructor, this one leaves the grid's selected object and
            // view mode alone.
            this.InitializeComponent();
            this.ObjectAssertionEditor =
                objectAssertion;
        }
    	#endregion
        /// <summary>
        /// Gets the ArePropertyGridCommandsRegistered.
        /// </summary>
        public static bool ArePropertyGridCommandsRegistered
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether to disable initialization of this class instance.
        /// </summary>
        public static bool DisableInitialization
        {
            get;
            set;
        }

        /// <summary>
        /// Class-level binding is registered once per type, so every instance resets values through
        /// the enclosing PropertyItem.
        /// </summary>
        static NodeAssertionListPropertyEditorControl()
        {
            CommandManager.RegisterClassCommandBinding(
                 typeof(NodeAssertionListPropertyEditorControl),
                 new CommandBinding(
                    PropertyItem.ResetValueCommand,
                    ((o, ea) => PropertyUtility.ResetPropertyValue(((DependencyObject)o).FindVisualParent<PropertyItem>())),
                    ((o, ea) => ea.CanExecute = true)
                 )
             );
        }
    }
}
