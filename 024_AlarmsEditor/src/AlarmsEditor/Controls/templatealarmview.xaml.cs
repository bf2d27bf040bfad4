/*
 * These are code-behind handlers for a template dictionary: an expander opens itself once enabled,
 * and a tag picker stores its typed text as its tag name when it loses focus.
 */
using System.Windows;
using Editors.Controls;

namespace AlarmsEditor.Controls
{
    public partial class TemplateAlarmView : ResourceDictionary
    {
        void Expander_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            
            if(!(sender is System.Windows.Controls.Expander))
                return;

            // The handler fires on disable too; only the enabled case expands.
            if(!((System.Windows.Controls.Expander)sender).IsEnabled)return;
            if (!((System.Windows.Controls.Expander)sender).IsExpanded)
                ((System.Windows.Controls.Expander) sender).IsExpanded = true;

        }

        void OnLostFocusBox(object sender, RoutedEventArgs e)
        {
            TagPicker tp = sender as TagPicker;
            if (tp == null)
                return;
            tp.TPNameTag = tp.GetText();
        }

    }
}
