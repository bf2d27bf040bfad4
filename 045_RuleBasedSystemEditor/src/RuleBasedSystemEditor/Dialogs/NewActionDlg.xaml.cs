/*
 * Shows a modal editor for one rule action and, on OK, builds a new action from the controls. The
 * constructor fills the type list and copies the given action's fields into the controls. It then
 * picks the type, and the type decides through ShowTypeSettings which settings panel is visible.
 * Callers register a name validator before showing the dialog. OnOk asks the validator about the
 * trimmed name and the old name, and only then clones the original, writes every field into the
 * clone and stores it in NewAction with DialogResult true. The action passed in is never changed
 * here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;
using Kernel.Collections;
using RuleBasedSystemEditor.Properties;
using RuleBasedSystemEditor.Properties.ConditionExpression;
using Action = RuleBasedSystemEditor.Properties.Action;

namespace RuleBasedSystemEditor.Dialogs
{
    /// <summary>
    /// The dialog of a rule's action, written from its callers (RulesConfig.AddNewAction: a new
    /// action; RulesView: an action edited): the action is built in NewAction when OK is pressed
    /// and the name is given and free (ValidateActionEvent); the caller adds it or copies it into
    /// the action edited. The "Assertion" type (advanced rule sets, hasAssertion) keeps the
    /// assertions the action already has.
    /// </summary>
    public partial class NewActionDlg : Window
    {
        /// <summary>True when the new name may be used (the old one is the action's own, empty for a new action).</summary>
        public delegate bool ValidateActionHandler(string newName, string oldName);

        /// <summary>
        /// The action being edited, or null for a new one. OnOk clones it, so the properties this
        /// dialog does not edit are kept, and its name is the old name passed to the validator.
        /// </summary>
        private readonly Action original;
        /// <summary>
        /// Working copies of the tags shown in gTags. The constructor fills it with clones, so grid
        /// edits never reach the original action's tags, and a cancelled dialog leaves them as they
        /// were.
        /// </summary>
        private readonly ObservableCollection<TagToSet> tags = new ObservableCollection<TagToSet>();
        /// <summary>
        /// Multicast: OnOk invokes every registered handler, and the combined call returns only the
        /// last handler's result.
        /// </summary>
        private ValidateActionHandler validateAction;

        public NewActionDlg(Action action, string sectionName, string sectionId, List<AssertionConditionalExpression> assertions, bool hasAssertion)
        {
            InitializeComponent();
            original = action;

            foreach (string type in new[] { "None", "Tag", "Script", "Email", "Event" })
                cbType.Items.Add(type);
            // An action whose type is already Assertion gets that choice even without
            // hasAssertion, so its type can still be selected when it loads.
            if (hasAssertion || action?.Type == "Assertion")
                cbType.Items.Add("Assertion");
            gTags.ItemsSource = tags;

            if (action != null)
            {
                tbName.Text = action.Name;
                tbDescription.Text = action.Description;
                ckbAsync.IsChecked = action.Async;
                // A null tag list is treated as empty.
                foreach (TagToSet tag in action.TagsToSet ?? new PHIObservableCollection<TagToSet>())
                    tags.Add(tag.Clone());
                tbScript.Text = action.Script;
                tbEmails.Text = string.Join(",", action.Emails ?? new List<string>());
                tbSubject.Text = action.Subject;
                tbBody.Text = action.Body;
                tbEventGroup.Text = action.EventGroup;
                tbEventPriority.Text = action.EventPriority;
                tbEventMessage.Text = action.EventMessage;
            }
            // Falls back to "Tag" for a new action or for a type not in the list. Example: with
            // action null the lookup of "" finds nothing, so "Tag" is selected.
            cbType.SelectedItem = cbType.Items.Contains(action?.Type ?? "") ? action.Type : "Tag";
            ShowTypeSettings();
        }

        public Action NewAction { get; private set; }

        public void RegisterValidateActionEvent(ValidateActionHandler handler)
        {
            // Removing first means that registering the same handler twice still leaves it once,
            // so OnOk does not call it twice.
            UnregisterValidateActionEvent(handler);
            validateAction += handler;
        }

        public void UnregisterValidateActionEvent(ValidateActionHandler handler)
        {
            if (validateAction == null)
                return;
            // Matches on the target method only, not on the instance, so every registered handler
            // that runs the same method is removed, whichever object it was bound to.
            foreach (Delegate registered in validateAction.GetInvocationList())
                if (registered.Method == handler.Method)
                    validateAction -= (ValidateActionHandler)registered;
        }

        /// <summary>
        /// A null or non-string selection counts as "None".
        /// </summary>
        private string SelectedType => cbType.SelectedItem as string ?? "None";

        private void OnTypeChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowTypeSettings();
        }

        private void ShowTypeSettings()
        {
            // Returns while the named controls are still unset, as when the selection changes
            // before InitializeComponent has assigned them.
            if (gTags == null)
                return;
            // At most one panel shows at a time; "None" and "Assertion" show none of them.
            gTags.Visibility = SelectedType == "Tag" ? Visibility.Visible : Visibility.Collapsed;
            tbScript.Visibility = SelectedType == "Script" ? Visibility.Visible : Visibility.Collapsed;
            gEmail.Visibility = SelectedType == "Email" ? Visibility.Visible : Visibility.Collapsed;
            gEvent.Visibility = SelectedType == "Event" ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            string name = tbName.Text.Trim();
            string oldName = original?.Name ?? "";
            // A name that is empty or only whitespace is refused before the validator is asked.
            // With no validator registered, any non-empty name passes.
            if (string.IsNullOrEmpty(name) || (validateAction != null && !validateAction(name, oldName)))
            {
                MessageBox.Show(string.Format(StringTable.Rbs_Action_InvalidName, name), StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Cloning keeps every property this dialog does not edit, and the original stays
            // untouched until the caller uses NewAction.
            Action action = original != null ? original.Clone() : new Action();
            action.Name = name;
            action.Description = tbDescription.Text;
            action.Type = SelectedType;
            action.Async = ckbAsync.IsChecked == true;
            // Every type's fields are written whatever type is chosen, so hidden panels still pass
            // on their values. Rows with an empty tag name are dropped.
            action.TagsToSet = new PHIObservableCollection<TagToSet>(tags.Where(t => !string.IsNullOrEmpty(t.Tag)).ToList());
            action.Script = tbScript.Text;
            // Example: "a, b,," gives the two trimmed entries "a" and "b"; the empty entries after
            // the trailing commas are removed.
            action.Emails = tbEmails.Text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()).ToList();
            action.Subject = tbSubject.Text;
            action.Body = tbBody.Text;
            action.EventGroup = tbEventGroup.Text;
            action.EventPriority = tbEventPriority.Text;
            action.EventMessage = tbEventMessage.Text;
            action.UpdateStatus();

            // NewAction is set before DialogResult, so the caller can read it as soon as
            // ShowDialog returns true.
            NewAction = action;
            // Setting DialogResult on the modal window closes it.
            DialogResult = true;
        }
    }
}
