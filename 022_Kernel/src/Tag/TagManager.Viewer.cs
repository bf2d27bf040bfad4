namespace Kernel.Tag
{
    public partial class TagManager
    {
        /// <summary>
        /// Makes the placeholder of unresolved screen tags (ScreenTagDummy) before the screens are
        /// loaded (085 MainWindow.Connect).
        /// </summary>
        public static void CreateDummyTag()
        {
            screenTagDummy = TagFactory.CreateTag(EnumTagType.String) as ITag;
        }

        /// <summary>
        /// Drops the placeholder when the viewer disconnects; the next use makes a new one.
        /// </summary>
        public static void FinalizeDummyTag()
        {
            screenTagDummy = null;
        }
    }
}
