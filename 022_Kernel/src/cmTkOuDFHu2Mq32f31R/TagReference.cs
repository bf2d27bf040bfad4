/*
 * Holds a tag by its full-path name and looks it up again through TagManager when
 * TagManager.SavedVersion has changed since the last lookup. Setting TagName records the current
 * version and looks up the tag without creating it. It also sets NeedsSubscription when a dummy
 * tag is replaced by a non-dummy one. Reading Tag does this lookup only when it is needed.
 */
using System;
using Kernel.Tag;

namespace cmTkOuDFHu2Mq32f31R
{
    class TagReference : ITagReference
    {
        int savedVersion;
        object tag; // ITag
        object tagName; // string
        bool needsSubscription;

        public TagReference(string c)
        {
            TagName = c;
        }

        public TagReference(ITag c)
        {
            tag = c;
            // savedVersion stays at its default of 0, so the first Tag read looks the tag up again
            // by name unless SavedVersion is also 0.
            tagName = c.Name.ValueString;
        }

        public string TagName
        {
            get
            {
                string r;
                try
                {
                    r = (string)tagName;
                }
                catch (Exception ex)
                {
                    // A failed cast is logged, and the getter returns an empty string.
                    Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex);
                    r = "";
                }
                return r;
            }
            set
            {
                savedVersion = TagManager.SavedVersion;
                bool wasDummy = false;
                // This checks the previous tag, before the lookup below replaces it.
                if (tag != null && TagManager.IsDummyTag((ITypeString)tag))
                {
                    wasDummy = true;
                }
                tag = TagManager.GetFromFullPath(value, create:false);
                if (wasDummy && !TagManager.IsDummyTag((ITypeString)tag))
                {
                    needsSubscription = true;
                }
                tagName = value;
            }
        }

        public ITag Tag
        {
            // Runs the TagName setter again with the stored name, which refreshes both the tag and
            // savedVersion.
            get { if (savedVersion != TagManager.SavedVersion || tag == null) TagName = (string)tagName; return (ITag)tag; }
        }

        public bool NeedsSubscription { get { return needsSubscription; } set { needsSubscription = value; } }
        public bool NeedsReload { get { return savedVersion != TagManager.SavedVersion; } }
    }
}
