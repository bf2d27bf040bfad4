#region

using System.Windows;
using System.Windows.Controls;
using FunctionLibrary;

#endregion

namespace Suite.Controls.RibbonControls
{
    /// <summary>
    /// Takes and returns nothing, so any search input must come from state the handler already
    /// holds.
    /// </summary>
    public delegate void SearchTagsDelegate();
}
