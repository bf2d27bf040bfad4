/*
 * Loads TunView.xaml into this view once and passes each element to its field or handler as the
 * XAML loader reports it by connection id. InitializeComponent sets _contentLoaded before loading,
 * so any later call returns at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Editors.Controls;
using WPFHelpers.Controls;

namespace TunnelingEditor
{
    /// <summary>
    /// The view's InitializeComponent and Connect, which no piece holds (TunView.g.cs names the
    /// interface, TunView.cs the elements' fields): TunView.xaml is loaded and its elements are handed
    /// to the fields and handlers, in the order of their ids there.
    /// </summary>
    public partial class TunView
    {
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            Application.LoadComponent(this, new Uri("/TunnelingEditor;component/tunview.xaml", UriKind.Relative));
        }

        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            // Each known id stores its field or subscribes handlers and returns; id 1 is the view
            // itself.
            switch (connectionId)
            {
                case 1:
                    ((TunView)target).ScrollChanged += new ScrollChangedEventHandler(OnScrollChanged);
                    return;
                case 2:
                    BControl = (BoolControl)target;
                    return;
                case 3:
                    m_oComboBoxFrom = (ComboBox)target;
                    return;
                case 4:
                    m_oComboBoxGroupFrom = (ComboBox)target;
                    return;
                case 5:
                    m_oComboBoxTo = (ComboBox)target;
                    return;
                case 6:
                    m_oComboBoxGroupTo = (ComboBox)target;
                    return;
                case 7:
                    dgTunItem = (DataGridFix)target;
                    // PreviewKeyDown lets the handler see keys before the grid processes them.
                    dgTunItem.PreviewKeyDown += new KeyEventHandler(dgTunItem_KeyDown);
                    dgTunItem.CurrentCellChanged += new EventHandler<EventArgs>(OnCurrentCellChanged);
                    dgTunItem.SelectedCellsChanged += new SelectedCellsChangedEventHandler(OnSelectedCellsChanged);
                    return;
            }
            // Reached only for an id outside 1 to 7, which also marks the content as loaded.
            _contentLoaded = true;
        }
    }
}
