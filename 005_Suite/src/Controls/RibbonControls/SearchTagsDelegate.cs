#region

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using FunctionLibrary;
using Kernel.Messages;

#endregion

namespace Suite.Controls.RibbonControls
{
    /// <summary>
    /// Takes the messages a tag search found (one batch), as the searches hand them to the find pane.
    /// </summary>
    public delegate void SearchTagsDelegate(List<MessageData> messages);
}
