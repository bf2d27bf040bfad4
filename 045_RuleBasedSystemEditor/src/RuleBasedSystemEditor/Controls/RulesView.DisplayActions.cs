/*
 * Builds and maintains the WPF tiles that show a rule configuration's actions in this partial
 * RulesView. DisplayAction makes one grid per action, holding a bound label and a strip of async,
 * edit and delete icons, and appends it to wpAllActions. AddActions and AddNewAction feed it, and
 * AddNewAction then has the configuration update rule status. The delete icon asks for
 * confirmation, removes the tile and the action, and updates status again. The modifier label
 * opens the operator dialog for the rule stored in its Tag.
 */
using ConfigSuite.Internationalization;
using RuleBasedSystemEditor.Dialogs;
using RuleBasedSystemEditor.Properties;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WPFHelpers;

namespace RuleBasedSystemEditor.Controls
{
    public partial class RulesView : UserControl
    {
        #region Events

        private void Btn_Modifier_Click(object sender, RoutedEventArgs e)
        {
            // The context keeps the view, label and rule together so its OnOperatorCleared handler
            // can act on them once the dialog closes.
            ActionContext context = new ActionContext();
            context.View = this;
            context.OperatorLabel = sender as Label;
            if (context.OperatorLabel == null)
                return;

            context.Rule = context.OperatorLabel.Tag as Rule;
            if (context.Rule == null)
                return;

            this.ShowOperatorDialog(false, true, context.Rule.NextOperator);

            // The Closed handler is attached only if ShowOperatorDialog left a dialog in
            // editOperatorDialog.
            if (editOperatorDialog != null)
            {
                editOperatorDialog.Closed += context.OnOperatorCleared;
            }
        }

        #endregion Events

        #region Methods

        /// <summary>
        /// Without a configuration, the rule panel is left as it is, neither cleared nor refreshed.
        /// </summary>
        public void RestoreRules()
        {
            if (RulesConfiguration == null)
                return;

            spRules.Children.Clear();

            this.RefreshRules();
        }

        /// <summary>
        /// AddActions indexes RulesConfiguration without a null check, so it relies on this guard;
        /// a configuration with zero actions adds nothing.
        /// </summary>
        private void DisplayRuleConditions()
        {
            if (RulesConfiguration == null)
                return;
            if (RulesConfiguration.Actions.Count <= 0)
                return;

            this.AddActions();
        }

        /// <summary>
        /// The tile is drawn even when no configuration is set; only the status update is skipped
        /// then.
        /// </summary>
        public void AddNewAction(Properties.Action action)
        {
            if (action == null)
                return;

            this.DisplayAction(action);

            RulesConfig conf = RulesConfiguration;
            if (conf == null)
                return;

            conf.UpdateRuleStatus();
        }

        private void AddActions()
        {
            for (int i = 0; i < RulesConfiguration.Actions.Count; i++)
            {
                Properties.Action action = RulesConfiguration.Actions[i];
                this.DisplayAction(action);
            }
        }

        /// <summary>
        /// The action is both the grid's Tag and the label's DataContext, so the label's border,
        /// text and tooltip follow the action's StatusColor, Name and ActionTooltip.
        /// </summary>
        private void DisplayAction(Properties.Action a)
        {
            Grid gridAction = new()
            {
                Margin = new Thickness(10),
                Tag = a
            };

            Label labelAction = new()
            {
                Background = a.GetActionColor(),
                Width = 100,
                Height = 50,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                DataContext = a,
                BorderThickness = new Thickness(1),
                Cursor = Cursors.Hand,
            };

            labelAction.SetBinding(Control.BorderBrushProperty, new Binding("StatusColor") { Mode = BindingMode.OneWay });
            labelAction.SetBinding(ContentControl.ContentProperty, "Name");
            labelAction.SetBinding(FrameworkElement.ToolTipProperty, "ActionTooltip");

            gridAction.Children.Add(labelAction);

            // The negative top and right margins pull the icon strip slightly past the tile's
            // upper-right corner.
            StackPanel stackTrashEdit = new()
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, -5, -8, 0),
                Background = Brushes.White,
            };

            Image async = CreateImageFromBitmap("Async");
            async.DataContext = a;
            stackTrashEdit.Children.Add(async);

            // One converter is created lazily and shared by every tile; Async false gives
            // Collapsed, so the icon takes no space.
            if (visibilityConverter == null)
            {
                visibilityConverter = new BooleanToVisibilityConverter();
            }
            Binding binding = new Binding("Async");
            binding.Converter = visibilityConverter;
            async.SetBinding(VisibilityProperty, binding);

            Image editImage = CreateImageFromBitmap("Edit");
            // The edit and delete icons carry the action in Tag rather than DataContext, and the
            // delete handler reads it from there.
            editImage.Tag = a;
            stackTrashEdit.Children.Add(editImage);

            Image trashImage = CreateImageFromBitmap("Delete");
            trashImage.Tag = a;
            stackTrashEdit.Children.Add(trashImage);

            gridAction.Children.Add(stackTrashEdit);
            wpAllActions.Children.Add(gridAction);
        }

        private Image CreateImageFromBitmap(string bitmapName)
        {
            // UriSource must be set between BeginInit and EndInit; for example "Edit" resolves to
            // /images/Edit.png in the RuleBasedSystemEditor assembly.
            BitmapImage bitmap = new();
            bitmap.BeginInit();
            bitmap.UriSource = Res.GetBmpPackedImageUri($"/images/{bitmapName}.png", "RuleBasedSystemEditor");
            bitmap.EndInit();

            Image image = new(){Source = bitmap, Height = 15, Width = 15 };
            // Only "Delete" and "Edit" get a mouse handler; the "Async" icon is inert.
            if (bitmapName == "Delete")
            {
                image.PreviewMouseDown += Image_PreviewMouseDown;
                return image;
            }

            if (bitmapName == "Edit")
            {
                image.PreviewMouseDown += Image_Edit_PreviewMouseDown;
                return image;
            }

            return image;
        }

        private void Image_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if ((sender as Image) == null)
                return;

            Image trashImage = sender as Image;

            Properties.Action action = trashImage.Tag as Properties.Action;
            if (action == null)
                return;

            if (MessageBox.Show(StringTable.RBS_Question_Delete, StringTable.Question, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;

            // The icon sits in a StackPanel inside the tile grid, so the grid found here is the
            // one to remove.
            Grid gridHostingAction = WPFHelper.GetVisualParent<Grid>(trashImage);
            if (gridHostingAction == null)
                return;

            action.IsSelected = true;

            // The tile is removed even when no configuration is set, since the collection removal
            // below is null-conditional.
            wpAllActions.Children.Remove(gridHostingAction);

            this.RulesConfiguration?.Actions.Remove(action);

            RulesConfig rulesConfig = this.RulesConfiguration;
            if (rulesConfig != null)
                rulesConfig.UpdateRuleStatus();

            action.IsSelected = false;
        }
        #endregion Methods
    }
}
