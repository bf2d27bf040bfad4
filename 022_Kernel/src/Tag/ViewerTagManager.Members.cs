using System;
using System.Collections.Generic;
using Kernel.Clients;
using ServiceCommonTypes.Tags;
using TagTypes;

namespace Kernel.Tag
{
    /// <summary>
    /// The members the pieces of ViewerTagManager use and none declares. The pieces name the
    /// client, the property cache and the cached sample tags under the fields of
    /// ViewerTagManager.cs and under scrambled names; the scrambled names are bound here to those
    /// fields.
    /// </summary>
    public partial class ViewerTagManager
    {
        // The counter GetId draws the ids of the multithreaded reads from.
        private static long LLtuu3uJKZ;

        // CurrentUserName, CurrentUserProfileName, LastActivatedTime, LastUserInteraction.
        private static string p14uHaUa5B;
        private static string QbtujTypO2;
        private static DateTime Tvdu8Ar277;
        private static DateTime w9Wu5x1UL8;

        // Sample tags GetFakeTag hands out, one a type.
        private static TagInteger cEDuInKU29;
        private static TagString atgulNwKYF;

        private static TagsClientEngine hGVJz3qZMs
        {
            get { return m_oTagClient; }
            set { m_oTagClient = value; }
        }

        private static Dictionary<TagKey, ITagProperty> yGWutOvA6e
        {
            get { return TagList; }
        }

        private static Dictionary<long, List<ChangedItemWithTypeServer>> XWyudsA3Pn
        {
            get { return CacheTagChanged; }
        }

        private static TagBool CXeuLxbTDK
        {
            get { return newTag; }
            set { newTag = value; }
        }

        private static TagDateTime mecu2J66ty
        {
            get { return newDateTimeTag; }
            set { newDateTimeTag = value; }
        }

        private static TagFloat cdCupk8B0q
        {
            get { return newFloatTag; }
            set { newFloatTag = value; }
        }

        private static long TlpJEpRLM6()
        {
            return GetId();
        }
    }
}
