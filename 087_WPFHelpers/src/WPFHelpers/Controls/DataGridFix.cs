/*
 * DataGrid that creates no automation peer and numbers each row container it creates.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace WPFHelpers.Controls
{
    public class DataGridFix : DataGrid
    {
        private int rowCounter;

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return null;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // The counter is never reset, so the first row gets 1 and every later container gets
            // the next number.
            rowCounter++;
            return new DataGridRowFix(rowCounter);
        }
    }
}
