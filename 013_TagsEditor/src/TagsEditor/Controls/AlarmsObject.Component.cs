using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Markup;
using WPFHelpers.Controls;

namespace TagsEditor.Controls
{
    public partial class AlarmsObject
    {
        /// <summary>
        /// The elements InitializeComponent creates: the filter box and the alarms grid.
        /// </summary>
        private TextBox txtFilter;

        internal DataGridFix gridTags;

        private bool isContentLoaded;

        /// <summary>
        /// The attribute T of the property of the type, as the tag viewer reads it.
        /// </summary>
        private static T GetCustomAttribute<T>(Type type, PropertyInfo property, bool inherit) where T : Attribute
        {
            return property.GetCustomAttribute<T>(inherit);
        }

        /// <summary>
        /// The control has no markup: InitializeComponent (AlarmsObject.InitAndDispose.cs) builds it in
        /// code, sets its elements and attaches its handlers itself, so there is no connection to
        /// make.
        /// </summary>
        void IComponentConnector.Connect(int connectionId, object target)
        {
        }

        void IStyleConnector.Connect(int connectionId, object target)
        {
        }
    }
}
