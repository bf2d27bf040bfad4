using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

namespace Suite.Diagnostics
{
    /// <summary>
    /// The dialog style check's view, built in code (no XAML was there): the cases on the left, the selected case's
    /// title, metrics and details on the right, and the buttons of the handlers the other pieces hold. Also the
    /// helpers its pieces call: the run on load, the visual tree walk and the wait for a shown dialog's layout.
    /// </summary>
    public partial class DialogStyleSmokeWindow
    {
        private ListBox CasesList;

        private void InitializeComponent()
        {
            Title = "Dialog style check";
            Width = 900;
            Height = 600;
            CasesList = new ListBox { DisplayMemberPath = "DisplayName", Width = 300 };
            CasesList.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Cases"));
            CasesList.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding("SelectedCase") { Mode = BindingMode.TwoWay });

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal };
            AddButton(buttons, "Run all", RunAll_Click);
            AddButton(buttons, "Run selected", RunSelected_Click);
            AddButton(buttons, "Open", OnOpenDialog);
            AddButton(buttons, "Next", OnNextCase);
            AddButton(buttons, "Refresh", OnRefresh);
            AddButton(buttons, "Reset", OnResetClick);

            StackPanel details = new StackPanel { Margin = new Thickness(8) };
            foreach (string path in new[] { "Summary", "SelectedCaseTitle", "SelectedCaseSubtitle", "SelectedMetrics", "SelectedDetails" })
            {
                TextBlock text = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 6) };
                text.SetBinding(TextBlock.TextProperty, new Binding(path));
                details.Children.Add(text);
            }

            DockPanel root = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Top);
            DockPanel.SetDock(CasesList, Dock.Left);
            root.Children.Add(buttons);
            root.Children.Add(CasesList);
            root.Children.Add(details);
            Content = root;
        }

        private static void AddButton(Panel panel, string text, RoutedEventHandler click)
        {
            Button button = new Button { Content = text, Margin = new Thickness(4), Padding = new Thickness(8, 2, 8, 2) };
            button.Click += click;
            panel.Children.Add(button);
        }

        private async void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            if (runOnLoad)
                await RunSmokeCasesAsync(Cases);
        }

        private static IEnumerable<FrameworkElement> EnumerateVisualTree(DependencyObject root)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(root, i);
                if (child is FrameworkElement element)
                    yield return element;
                foreach (FrameworkElement descendant in EnumerateVisualTree(child))
                    yield return descendant;
            }
        }

        /// <summary>Waits until the shown dialog has been laid out and rendered.</summary>
        private static async Task ShowDialogAsync(Window dialog)
        {
            dialog.UpdateLayout();
            await dialog.Dispatcher.InvokeAsync(() => { }, DispatcherPriority.ApplicationIdle);
        }
    }
}
