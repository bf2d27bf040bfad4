namespace RuleBasedSystemEditor.Properties
{
    using Kernel.Collections;
    using RuleBasedSystemAdvancedEngine.Classes;
    using ValneNix.PropertyGrid;

    /// <summary>
    /// Defines the typed Property object that provides specific
    /// value for our property.
    /// </summary>
    public class NodeAssertionListProperty : PropertyBase<Goal>
    {
        /// <summary>
        /// Gets or sets the dataNodes.
        /// </summary>
        private PHIObservableCollection<DataNode> dataNodes;


        /// <summary>
        /// Initializes a new instance of the NodeAssertionListProperty class.
        /// </summary>
        public NodeAssertionListProperty(Goal reference)
            : base("AssertionItems", typeof(NodeAssertionCollection),
                   reference, false, null)
        {
            
        }

        /// <summary>
        /// Handles the setting of the local variable dataNodes.
        /// </summary>
        public PHIObservableCollection<DataNode> DataNodes
        {
            get
            {
                return dataNodes;
            }

            set
            {
                // Compares references, so assigning the same collection instance raises nothing.
                if ((dataNodes != value))
                {
                    dataNodes = value;
                    OnPropertyChanged();
                }
            }
        }
    }

    /// <summary>
    /// Defines the NodeAssertionCollection class that represents
    /// a collection containing NodeAssertion classes.
    /// </summary>
    public class NodeAssertionCollection : PHIObservableCollection<NodeAssertion>
    {
	#region "Construction"
        /// <summary>
        /// Initializes a new instance of the NodeAssertionCollection class.
        /// </summary>
        public NodeAssertionCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the NodeAssertionCollection class
        /// that copies the specified NodeAssertionCollection.
        /// </summary>
        public NodeAssertionCollection(NodeAssertionCollection collection)
        {
            // A null source yields an empty collection.
            if ((collection != null))
            {
                foreach (var item in collection)
                {
                    // Adds the same items, not copies, so both collections share the NodeAssertion
                    // instances.
                    this.Add(item);
                }
            }
        }
    	#endregion
    }

    /// <summary>
    /// The type parameter only constrains the property type; the element built does not use it.
    /// </summary>
    public class AssertionParamsListPropertyEditor<TNodeAssertionProperty> : GridPropertyEditor
        where TNodeAssertionProperty : NodeAssertionListProperty
    {
        /// <summary>
        /// Creates and initializes the control used to edit
        /// the property.
        /// </summary>
        protected override System.Windows.FrameworkElement CreateElement(PropertyItem property)
        {
            // The as cast yields null when the value is not a NodeAssertionListProperty, and the
            // control is then built with null.
            NodeAssertionListProperty assertionParamText =
                                property.Value as NodeAssertionListProperty;
            return new NodeAssertionListPropertyEditorControl(assertionParamText);
        }
    }

    /// <summary>
    /// Defines the NodeAssertionListPropertyEditor class.
    /// </summary>
    public class NodeAssertionListPropertyEditor : AssertionParamsListPropertyEditor<NodeAssertionListProperty>
    {
    }
}
