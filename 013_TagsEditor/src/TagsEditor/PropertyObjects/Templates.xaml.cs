/*
 * Code-behind for a resource dictionary. Its constructor and all four event handlers have empty
 * bodies, so popup-type, data-binding and load events routed to them cause no action.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Editors;
using WPFHelpers;

namespace TagsEditor.PropertyObjects
{
    public partial class Templates : ResourceDictionary
    {
        public Templates()
        {
        }

        private void ExecutePopupTypeChanged(object sender, RoutedEventArgs routedEventArgs)
        {
        }

        private void ExecuteComboBoxDataBindingChanged(object sender, RoutedEventArgs routedEventArgs)
        {
        }

        private void InitLoadedPopupTypes(object sender, EventArgs e)
        {
        }

        private void InitLoadedDataBindings(object sender, DataTransferEventArgs e)
        {
        }
    }
}
