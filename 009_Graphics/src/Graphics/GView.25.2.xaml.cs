/*
 * Gives the Grid-derived view a mouse-button event for selection notifications.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Editors;
using WpfHelpers;
using System.ComponentModel;
using System.Timers;

namespace Graphics
{
    public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Subscribers receive the sender and MouseButtonEventArgs, the standard WPF mouse-button
        /// handler signature.
        /// </summary>
        public event MouseButtonEventHandler Selected;
    }
}
