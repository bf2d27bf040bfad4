/*
 * Finds the name to use for alarm settings from TagObject. TagObject may be a tag, a tag manager,
 * or a vector whose sample is a tag or a tag manager. A tag gives its atomic name. A manager gives
 * the name of its first flattened tag. Any other case gives null.
 */
using Kernel.Alarm;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using Kernel.Helpers;

namespace TagsEditor.PropertyObjects
{
    public partial class TPropertySampleTag : TProperty, ICommonObject
    {
        public string GetAlarmsSettingsName()
        {
            ITag orgitag;
            AbstractVector itagvector;
            object sample;
            ITag tag;
            TagManager manager;
            IList<ITag> tagsForManager;
            string tAtomicName;
            TagManager tmanager;

            // A direct tag is checked first, and its atomic name is returned unchanged.
            orgitag = TagObject as ITag;
            if (orgitag != null)
            {
                return orgitag.AtomicName;
            }

            itagvector = TagObject as AbstractVector;
            // When TagObject is not a vector, only a tag manager can still give a name.
            if (itagvector == null)
            {
                tmanager = TagObject as TagManager;
                if (tmanager != null)
                {
                    var tagsForTagManager = tmanager.FlatTags;
                    if (tagsForTagManager.Count > 0)
                    {
                        // Only the first flattened tag is used. For "Pump/Level" the result is
                        // "Level", and for "A/B/C" it is "B", the second segment.
                        tAtomicName = tagsForTagManager[0].Name.ValueString;
                        if (tAtomicName.Contains('/'))
                        {
                            tAtomicName = tAtomicName.Split('/')[1];
                        }
                        return tAtomicName;
                    }
                }
                return null;
            }
            // The vector's sample goes through the same checks as TagObject: first as a tag, then
            // as a tag manager.
            sample = itagvector.getSample();

            tag = sample as ITag;
            if (tag != null)
            {
                return tag.AtomicName;
            }

            manager = sample as TagManager;
            if (manager != null)
            {
                tagsForManager = manager.FlatTags;
                if (tagsForManager.Count > 0)
                {
                    tAtomicName = tagsForManager[0].Name.ValueString;
                    if (tAtomicName.Contains('/'))
                    {
                        tAtomicName = tAtomicName.Split('/')[1];
                    }
                    return tAtomicName;
                }
            }

            // An empty manager or any other sample type returns null.
            return null;
        }
    }
}
