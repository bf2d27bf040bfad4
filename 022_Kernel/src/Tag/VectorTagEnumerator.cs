/*
 * Creates a vector-aware item for each tag the enumerator finds, a VectorTagItem that is handed
 * this enumerator's AllowTagInIndex and ValidateDynamicTagIndex values. Because the flags are read
 * when each item is built, set them before enumerating.
 */
using System.Collections.Generic;

namespace Kernel.Tag
{
    public class VectorTagEnumerator : TagEnumerator
    {
        public VectorTagEnumerator(string code, Dictionary<string, string> screenTagsDic) : base(code, screenTagsDic)
        {
        }

        public VectorTagEnumerator(string code, TagManager tm, Dictionary<string, string> screenTagsDic) : base(code, tm, screenTagsDic)
        {
        }

        protected override ITagItem CreateTagItem(string tag, int pos, TagManager tm, Dictionary<string, string> screenTagsDic)
        {
            return new VectorTagItem(tag, pos, tm, _allowTagInIndex, _validateDynamicTagIndex, screenTagsDic);
        }

        /// <summary>
        /// Passed into every VectorTagItem at creation, so a change only reaches items created
        /// after it.
        /// </summary>
        bool _allowTagInIndex;
        public bool AllowTagInIndex
        {
            get { return _allowTagInIndex; }
            set { _allowTagInIndex = value; }
        }

        bool _validateDynamicTagIndex;
        public bool ValidateDynamicTagIndex
        {
            get { return _validateDynamicTagIndex; }
            set { _validateDynamicTagIndex = value; }
        }
    }
}
