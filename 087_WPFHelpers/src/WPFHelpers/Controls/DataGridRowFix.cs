/*
 * Row whose automation id is fixed when it is created, while its text form follows its current
 * position.
 */
using System.Windows.Automation;
using System.Windows.Controls;

namespace WPFHelpers.Controls
{
    public class DataGridRowFix : DataGridRow
    {
        public DataGridRowFix(int index)
        {
            // For example, index 3 gives the id "3DGRow".
            SetValue(AutomationProperties.AutomationIdProperty, index.ToString() + "DGRow");
        }

        public override string ToString()
        {
            return GetIndex().ToString() + "DGRow";
        }
    }
}
