namespace RuleBasedSystemEditor
{
    public partial class RBSEditor
    {
        /// <summary>
        /// The tree's rule set that is not open (005 StudioTreeView.ContextCommands.cs OpenRuleSets_Click, given the folder's path and
        /// name without ".rbs"): its rule set document is created when absent, type 0 and status 0 as the tree creates
        /// a rule set (StudioTreeView.MenuCommands.cs), and shown in its view by the studio (Container).
        /// </summary>
        public void CreateRbsDocument(string path)
        {
            CreateRbsDocument(path + ".rbs", 0, 0);
            Container?.OpenView(path + ".rbs", this);
        }
    }
}
