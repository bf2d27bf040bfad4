/*
 * Holds a name string paired with a GDocument template; the constructor sets both, and each
 * property reads or replaces its value independently.
 */
using Graphics;

namespace Suite.Dialogs

{
    public class TemplatesSecurityItem
    {
        private string nameValue = null;
        private GDocument templateValue = null;

        /// <summary>
        /// Neither argument is checked, so a null is stored as given.
        /// </summary>
        public TemplatesSecurityItem(string name, GDocument template)
        {
            templateValue = template;
            nameValue = name;
        }

        public string Name { get => nameValue; set => nameValue = value; }
        public GDocument Template { get => templateValue; set => templateValue = value; }
    }
}
