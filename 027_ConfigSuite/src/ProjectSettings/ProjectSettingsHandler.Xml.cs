namespace ConfigSuite.ProjectSettings
{
    public abstract partial class ProjectSettingsHandler
    {
        /// <summary>
        /// True when the XML text holds an element of exactly that name.
        /// </summary>
        private static bool ElementExist(string name, ref string c)
        {
            if (string.IsNullOrEmpty(c))
                return false;
            return c.Contains("<" + name + ">") || c.Contains("<" + name + " ") || c.Contains("<" + name + "/>");
        }
    }
}
