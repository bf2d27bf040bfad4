namespace RuleBasedSystemEditor.Properties
{
    using System.ComponentModel;
    using System.Windows;
    using ValneNix.PropertyGrid;

    /// <summary>
    /// Provides utility static methods for performing actions against
    /// properties in the PropertyGrid.
    /// </summary>
    public static class PropertyUtility
    {
	#region "Methods"
        /// <summary>
        /// Finds the PropertyGrid that contains the given item.
        /// </summary>
        public static PropertyGrid FindPropertyGrid(DependencyObject obj)
        {
            // Walks up the visual tree; returns whatever FindVisualParent yields when no grid
            // encloses the element.
            return obj.FindVisualParent<PropertyGrid>();
        }

        /// <summary>
        /// Resets the value of the given property back to its default value as
        /// specified by the <see cref="System.ComponentModel.DefaultValueAttribute"/>
        /// metadata.
        /// </summary>
        public static void ResetPropertyValue(PropertyItem property)
        {
            // Properties without a DefaultValueAttribute are left untouched.
            DefaultValueAttribute attribute =
                     property.Attributes[typeof(DefaultValueAttribute)] as DefaultValueAttribute;
            if (attribute != null)
            {
                // The attribute value is assigned as is, which may itself be null.
                property.Value = attribute?.Value;
            }
        }

	#endregion
    }
}
