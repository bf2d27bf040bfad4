using System.Collections.Generic;

namespace Editors.Controls
{
    /// <summary>
    /// The screen tags a screen hands to the tag pickers when its list of screen tags changes (009's
    /// DictionaryOfScreenTags and GDictionaryOfObjectTags), written from those callers: the
    /// pickers registered with RegisterOnUpdateScreenTags are told and find the names here.
    /// </summary>
    public partial class TagPicker
    {
        /// <summary>
        /// The screen tags (name, tag) last handed in.
        /// </summary>
        public static Dictionary<string, string> CurrentScreenTags { get; private set; }

        public static void RaiseEvent(Dictionary<string, string> screenTags)
        {
            CurrentScreenTags = screenTags;
            UpdateScreenTagsDicEvent?.Invoke();
        }
    }
}
