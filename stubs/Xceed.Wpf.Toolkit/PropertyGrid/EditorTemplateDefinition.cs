// Stand-in for the Extended WPF Toolkit's editor definitions: a template that edits the properties of
// the given types (or names) in place of the grid's own editor; the editor's DataContext is the PropertyItem.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    public class EditorTemplateDefinition
    {
        /// <summary>The property types (Type) or property names (string) the template edits.</summary>
        public IList TargetProperties { get; } = new List<object>();

        public DataTemplate EditingTemplate { get; set; }

        internal bool Matches(PropertyDescriptor descriptor)
        {
            return TargetProperties.Cast<object>().Any(t => t is Type type
                ? type.IsAssignableFrom(descriptor.PropertyType)
                : Equals(t, descriptor.Name));
        }
    }

    public class EditorDefinitionCollection : Collection<EditorTemplateDefinition>
    {
    }
}
