/*
 * Filters a collection view of logical tree nodes by the text in a search box. The constructor
 * fills a FilterState with the box, the view and the current text, and installs its IsMatch as the
 * view's filter. It also subscribes the state to TextChanged. A text change copies the new text
 * and refreshes the view, which re-runs IsMatch on each item, but only while the static
 * LogicalTreeView.EnableFilter flag is true.
 */
namespace LogicalTreeFiltering
{
    using System.Windows.Controls;
    using System.ComponentModel;
    using System;

    internal class FilterApplier
    {
        
        public FilterApplier(System.ComponentModel.ICollectionView d, System.Windows.Controls.TextBox e)
        {
            FilterState state = new FilterState();
            state.SearchBox = e;
            state.View = d;
            state.LastFilterText = state.SearchBox.Text;
            state.View.Filter = new System.Predicate<object>(state.IsMatch);
            state.SearchBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(state.OnSearchTextChanged);
        }
        
        private sealed class FilterState
        {
            
            public System.Windows.Controls.TextBox SearchBox;
            
            public System.ComponentModel.ICollectionView View;
            
            public string LastFilterText;
            
            internal bool IsMatch(object obj)
            {
                // Clears the shared flag on every evaluation, so later text changes skip the
                // refresh until other code sets it true again.
                Suite.Controls.LogicalTreeView.EnableFilter = false;
                if ((obj is Suite.Controls.LogicalTreeNodeBase))
                {
                    string nodename = ((Suite.Controls.LogicalTreeNodeBase)(obj)).NodeName;
                    if (string.IsNullOrEmpty(nodename))
                    {
                        return false;
                    }
                    // Case-insensitive substring test: the filter "tree" matches "LogicalTreeNode"
                    // at index 7. An empty filter returns 0 for any non-empty name, so every named
                    // node passes.
                    return (nodename.IndexOf(this.LastFilterText, 0, System.StringComparison.InvariantCultureIgnoreCase) > -1);
                }
                return false;
            }
            
            internal void OnSearchTextChanged(object d, System.Windows.Controls.TextChangedEventArgs e)
            {
                if (Suite.Controls.LogicalTreeView.EnableFilter)
                {
                    this.LastFilterText = this.SearchBox.Text;
                    this.View.Refresh();
                }
            }
        }
    }
}
