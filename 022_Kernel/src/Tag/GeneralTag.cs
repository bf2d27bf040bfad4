/*
 * Validates parsed tag references and resolves them to live tag objects. GeneralTagItem decides
 * which kinds of object a reference may name (tag managers, tags and vectors) and when an indexed
 * vector reference is acceptable. GeneralTagEnumerator builds GeneralTagItem instances and
 * resolves them. FindTag looks up the root name either in the enumerator's own TagManager or in
 * the shared TagManager.TagsMap, then applies up to three indexes to the matching vector type.
 * FindMember then walks the chain of members through nested TagManagers. With createIfDynamic set,
 * an index equal to a DynamicVector's size appends a new element instead of reading one.
 */
using System;
using System.Text.RegularExpressions;
using ConfigSuite;
using System.Collections.Generic;

namespace Kernel.Tag
{
    public class GeneralTagItem : TagItem
    {
        public GeneralTagItem(String tag, int pos, Dictionary<string, string> screenTagsDic) : base(tag, pos, screenTagsDic) { }
        public GeneralTagItem(String tag, int pos, TagManager td, Dictionary<string, string> screenTagsDic) : base(tag, pos, td, screenTagsDic) { }
        public GeneralTagItem(String tag, int pos, TagManager td, bool allowTagInIndex,
            bool acceptsDynamicVetcor, Dictionary<string, string> screenTagsDic)
            : base(tag, pos, td, allowTagInIndex, acceptsDynamicVetcor, screenTagsDic)
        { }

        /// <summary>
        /// Returns a GeneralTagItem, so member items built through this override are checked by the
        /// same ValidateItem and ValidateArray rules as the outer item.
        /// </summary>
        public override TagItem CreateMember(String tag, int pos, TagManager tm, Dictionary<string, string> screenTagsDic)
        {
            return new GeneralTagItem(tag, pos, tm, screenTagsDic);
        }

        /// <summary>
        /// Accepts a TagManager, an ITag or an AbstractVector and rejects any other ITypeString.
        /// </summary>
        protected override bool ValidateItem(ITypeString tag)
        {

            if (tag is TagManager)
            {
                return true;
            }

            if (tag is ITag)
            {
                return true;
            }

            if (tag is AbstractVector)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only ITag objects have their properties filled by the base logic. TagManager and vector
        /// objects pass ValidateItem but are skipped here.
        /// </summary>
        protected override void FillProp(ITypeString tag, int propPos, String tagName)
        {
            if (tag is ITag)
            {
                base.FillProp(tag, propPos, tagName);
            }
        }

        /// <summary>
        /// Accepts a vector reference early under three cases and otherwise leaves the decision to
        /// the base check. At runtime any AbstractVector with no indexes passes. Outside runtime,
        /// an unindexed vector passes if TagName has no dot. A dotted TagName passes if it contains
        /// MainTag followed by a bracketed number. For example, with MainTag "Arr", the name
        /// "Arr[3].Field" matches the pattern Arr\[[0-9]*[0-9]\]. The pattern needs at least one
        /// digit, so "Arr[]" does not match.
        /// </summary>
        protected override bool ValidateArray(ITypeString tag)
        {
            bool validated = false;

            if (tag is AbstractVector)
            {

                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    if (_indexes.Length == 0)
                    {
                        validated = true;
                    }
                }
                else if (_indexes.Length == 0 && TagName.IndexOf(".") < 0)
                {
                    validated = true;
                }
                else if (TagName.IndexOf(".") >= 0 && new Regex(MainTag + "\\[[0-9]*[0-9]\\]").IsMatch(TagName))
                {
                    validated = true;
                }
            }

            if (!validated)
            {
                validated = base.ValidateArray(tag);
            }
            return validated;
        }

        /// <summary>
        /// MainTag, Indexes and Member expose the base fields unchanged. FindTag and FindMember
        /// read them as the root name, the index texts and the next item in the member chain.
        /// </summary>
        public override string MainTag
        {
            get
            {
                return _mainTag;
            }
        }
        public override string[] Indexes
        {
            get
            {
                return _indexes;
            }
        }

        public override ITagItem Member
        {
            get
            {
                return _member;
            }
        }
    }

    public partial class GeneralTagEnumerator : TagEnumerator
    {
        public GeneralTagEnumerator(String code, Dictionary<string, string> screenTagsDic) : base(code, screenTagsDic) { }
        public GeneralTagEnumerator(String code, TagManager tm, Dictionary<string, string> screenTagsDic) : base(code, tm, screenTagsDic) { }

        /// <summary>
        /// Makes the enumerator yield GeneralTagItem instances, so each tag found in the code text
        /// gets the general validation rules.
        /// </summary>
        protected override ITagItem CreateTagItem(string tag, int pos, TagManager tm, Dictionary<string, string> screenTagsDic)
        {
            return new GeneralTagItem(tag, pos, tm, screenTagsDic);
        }

        /// <summary>
        /// Plain lookup that never grows a dynamic vector and searches the shared TagsMap.
        /// </summary>
        public ITypeString FindTag(ITagItem tagItem)
        {
            return FindTag(tagItem, false, false);
        }

        /// <summary>
        /// Looks the root up in the enumerator's own TagManager when isUDT is true and one is set,
        /// and never grows a dynamic vector.
        /// </summary>
        public ITypeString FindTag(ITagItem tagItem, bool isUDT)
        {
            return FindTag(tagItem, false, isUDT);
        }

        /// <summary>
        /// Returns null when the root name is not found, or when indexing yields null. Otherwise it
        /// returns whatever FindMember reaches along the member chain.
        /// </summary>
        public ITypeString FindTag(ITagItem tagItem, bool createIfDynamic, bool isUDT)
        {
            Object o = null;
            ITypeString t = null;
            bool extended = false;
            if (tagItem == null)
            {
                throw new ArgumentException();
            }
            // The root name is uppercased for both lookups.
            if (isUDT && _tm != null)
            {
                o = _tm.Get(tagItem.MainTag.ToUpper());
            }
            else
            {
                TagManager.TagsMap.TryGetValue(tagItem.MainTag.ToUpper(), out o);
            }
            if (o == null)
            {
                return null;
            }

            t = o as ITypeString;

            // The index count chooses which vector type to index. If the object is not of that
            // type, t stays the unindexed object. Counts of zero or above three also leave t
            // unchanged.
            switch (tagItem.Indexes.Length)
            {
                case 1:
                    {
                        extended = false;
                        // An index equal to the current Size1 names the slot just past the end, so
                        // with createIfDynamic the vector grows by one through AddFromRecipe and
                        // that new element is returned. With Size1 at 4, index "4" adds a fifth
                        // element, while "3" reads the existing last one. The index text is
                        // resolved through ParseIndex, the same as for a plain read.
                        if (createIfDynamic && (t is DynamicVector) && (ParseIndex(tagItem, 0) == ((DynamicVector)t).Size1.ValueInt))
                        {
                            t = ((DynamicVector)t).AddFromRecipe();
                            extended = true;
                        }
                        if (!extended)
                        {
                            Vector1Dim v1 = t as Vector1Dim;
                            if (v1 != null)
                            {
                                int index = ParseIndex(tagItem, 0);
                                t = v1[index];
                            }
                        }
                        break;
                    }
                case 2:
                    {
                        Vector2Dim v2 = t as Vector2Dim;
                        if (v2 != null)
                        {
                            int index0 = ParseIndex(tagItem, 0);
                            int index1 = ParseIndex(tagItem, 1);
                            t = v2[index0, index1];
                        }
                        break;
                    }
                case 3:
                    {
                        Vector3Dim v = t as Vector3Dim;
                        if (v != null)
                        {
                            int index0 = ParseIndex(tagItem, 0);
                            int index1 = ParseIndex(tagItem, 1);
                            int index2 = ParseIndex(tagItem, 2);
                            t = v[index0, index1, index2];
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            if (t == null)
            {
                o = null;
                return null;
            }
            ITypeString ret = FindMember(tagItem.Member, t, createIfDynamic);
            o = null;
            return ret;
         }

        /// <summary>
        /// Turns the index text at the given position into an int. Null or empty text gives 0.
        /// Plain text that int.TryParse rejects also gives 0, because TryParse sets its out value
        /// to 0 when it fails.
        /// </summary>
        private int ParseIndex(ITagItem tagItem, int index)
        {
            GeneralTagEnumerator enumerator = null;
            int result = 0;
            if (string.IsNullOrEmpty(tagItem.Indexes[index]))
            {
                return result;
            }

            if (tagItem.Indexes[index].Contains('#') || tagItem.Indexes[index].Contains('@'))
            {
                enumerator = new GeneralTagEnumerator(tagItem.Indexes[index], ScreenTagsDic);
                if (enumerator.MoveNext())
                {
                    if (enumerator.Current.IsValid)
                    {
                        result = 0;
                    }
                }
                enumerator.Dispose();
                enumerator = null;
            }
            else
            {
                int.TryParse(tagItem.Indexes[index], out result);
            }

            return result;
        }

        /// <summary>
        /// Recursive descent through members. Each step looks up the member name in the parent, but
        /// only when the parent is a TagManager. That name is passed to Get as written, without the
        /// uppercasing used for the root. When the member is absent, the parent is not a
        /// TagManager, or the lookup or indexing gives null, the current parent is returned. So a
        /// partly resolvable chain yields its deepest resolved object rather than null.
        /// </summary>
        private ITypeString FindMember(ITagItem tagItem, ITypeString parent, bool createIfDynamic)
        {
            if (tagItem == null)
            {
                return parent;
            }

            TagManager tm = parent as TagManager;
            if (tm == null)
            {
                return parent;
            }

            ITypeString o = tm.Get(tagItem.MainTag) as ITypeString;
            bool extended = false;
            // Indexing and the growth of a dynamic vector follow the same rules as in FindTag. For
            // example, a member "Items[2]" on a DynamicVector of size 2 appends a third element
            // when createIfDynamic is set.
            switch (tagItem.Indexes.Length)
            {
                case 1:
                    {
                        extended = false;
                        if (createIfDynamic && (o is DynamicVector) && (ParseIndex(tagItem, 0) == ((DynamicVector)o).Size1.ValueInt))
                        {
                            o = ((DynamicVector)o).AddFromRecipe();
                            extended = true;
                        }
                        if (!extended)
                        {
                            Vector1Dim v = o as Vector1Dim;
                            if (v != null)
                            {
                                int index = ParseIndex(tagItem, 0);
                                o = v[index];
                            }
                        }
                        break;
                    }
                case 2:
                    {
                        Vector2Dim v = o as Vector2Dim;
                        if (v != null)
                        {
                            int index0 = ParseIndex(tagItem, 0);
                            int index1 = ParseIndex(tagItem, 1);
                            o = v[index0, index1];
                        }
                        break;
                    }
                case 3:
                    {
                        Vector3Dim v = o as Vector3Dim;
                        if (v != null)
                        {
                            int index0 = ParseIndex(tagItem, 0);
                            int index1 = ParseIndex(tagItem, 1);
                            int index2 = ParseIndex(tagItem, 2);
                            o = v[index0, index1, index2];
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            if (o == null)
            {
                return parent;
            }

            // Continues with the next member from the object just resolved. The chain ends when
            // tagItem.Member is null.
            return FindMember(tagItem.Member, o, createIfDynamic);
        }
    }
}
