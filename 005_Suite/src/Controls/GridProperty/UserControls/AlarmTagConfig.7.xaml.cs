/*
 * Focuses the alarm item list and selects the entry whose text matches a given name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Graphics.Objects.Properties;
using Editors.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace Suite.Controls.GridProperty.UserControls
{
    public partial class AlarmTagConfig : UserControl, WPFHelpers.InterfacesWpf.IPGUserControl
    {
        public FrameworkElement FocusTag(Guid id, string aux)
        {
            lsbItems.Focus();

                // Only the first case-insensitive text match is selected and scrolled to; a null
                // aux throws, as does any list item that is not a GAlarmItem.
                foreach (GAlarmItem i in lsbItems.Items)
                {
                    if (i.ToString().ToUpper() == aux.ToUpper())
                    {
                        lsbItems.SelectedItem = i;
                        lsbItems.ScrollIntoView(i);
                        break;
                    }
                }
            return null;
        }
    }
}
