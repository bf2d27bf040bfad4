using System.Windows;

namespace RuleBasedSystemEditor
{
    public partial class RBSView
    {
        /// <summary>
        /// The view is built in code (InitializeComponent): each of its four views gets the
        /// document's configuration it edits and the view itself as DataContext (the views and the
        /// diagram read the document through it), and only the view of the document's type is shown:
        /// 0 the rule set, 1 the rules, 2 the facts, 3 the assertions.
        /// </summary>
        private void ShowDocumentViews()
        {
            DataContext = this;
            RuleSetsView.RuleSetsConfiguration = document.RuleSetsConfig;
            RulesView.RulesConfiguration = document.RulesConfig;
            FactsView.FactsConfiguration = document.FactsConfig;
            AssertionsView.AssertionsConfiguration = document.AssertionsConfig;

            RuleSetsView.Visibility = document.Type == 0 ? Visibility.Visible : Visibility.Collapsed;
            RulesView.Visibility = document.Type == 1 ? Visibility.Visible : Visibility.Collapsed;
            FactsView.Visibility = document.Type == 2 ? Visibility.Visible : Visibility.Collapsed;
            AssertionsView.Visibility = document.Type == 3 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
