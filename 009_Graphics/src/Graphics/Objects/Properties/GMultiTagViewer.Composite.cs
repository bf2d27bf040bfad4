using System.Collections.Generic;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Gives a multi-tag viewer's configuration the screen tags of the screen the viewer stands on.
    /// </summary>
    public delegate Dictionary<string, string> GetScreenTagsHandler();

    /// <summary>
    /// The viewer hands its configuration a callback that reads the screen tags of its screen each time
    /// (MultiTagViewer.LoadContainer registers it, Dispose removes it); ScreenTagDic falls back to it
    /// while no dictionary was set.
    /// </summary>
    public partial class GMultiTagViewer
    {
        private GetScreenTagsHandler getScreenTags;

        public void RegisterOnGetScreenTag(GetScreenTagsHandler handler)
        {
            getScreenTags = handler;
        }

        public void UnregisterOnGetScreenTag(GetScreenTagsHandler handler)
        {
            if (getScreenTags == handler)
                getScreenTags = null;
        }
    }
}
