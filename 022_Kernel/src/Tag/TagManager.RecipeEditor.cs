using System.Collections.Generic;

namespace Kernel.Tag
{
    /// <summary>
    /// The documents a recipe load grew: loading a recipe adds the members of dynamic vectors one by
    /// one (AddTagToDynamicVectorFromRecipe), and their documents are written once, at the end of
    /// the load (SaveLateManagersList; 063 RecipeDocument.LoadRecipe).
    /// </summary>
    public partial class TagManager
    {
        private static readonly List<TagManager> lateManagers = new List<TagManager>();

        private static void AddLateManager(TagManager manager)
        {
            if (manager == null)
                return;
            lock (lateManagers)
            {
                if (!lateManagers.Contains(manager))
                    lateManagers.Add(manager);
            }
        }

        /// <summary>
        /// Writes each document a recipe load grew, once, and empties the list.
        /// </summary>
        public static void SaveLateManagersList()
        {
            List<TagManager> managers;
            lock (lateManagers)
            {
                managers = new List<TagManager>(lateManagers);
                lateManagers.Clear();
            }
            foreach (TagManager manager in managers)
                manager.Save();
        }
    }
}
