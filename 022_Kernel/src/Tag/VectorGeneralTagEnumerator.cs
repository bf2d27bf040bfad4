/*
 * Enumerates general tags whose items are vector tag items, handing each new item the enumerator's
 * index-tag and dynamic-vector settings as they stand when that item is created.
 */
using System.Collections.Generic;

namespace Kernel.Tag
{
	public class VectorGeneralTagEnumerator : GeneralTagEnumerator
	{
		public VectorGeneralTagEnumerator(string code, Dictionary<string, string>? screenTagsDic) : base(code, screenTagsDic)
		{
            // Dynamic vectors are accepted by default, while tags in indexes stay off until
            // AllowTagInIndex is set.
            _acceptsDynamicVector = true;
        }

        public VectorGeneralTagEnumerator(string code, TagManager tm, Dictionary<string, string>? screenTagsDic) : base(code, tm, screenTagsDic)
		{
			_acceptsDynamicVector = true;
		}

        /// <summary>
        /// Changing either setting affects only items created afterwards.
        /// </summary>
        protected override ITagItem CreateTagItem(string tag, int pos, TagManager tm, Dictionary<string, string>? screenTagsDic)
        {
            return new VectorGeneralTagItem(tag, pos, tm, _allowTagInIndex, _acceptsDynamicVector, screenTagsDic);
        }

		private bool _allowTagInIndex;
		public bool AllowTagInIndex
		{
			get { return _allowTagInIndex; }
			set { _allowTagInIndex = value; }
		}

		private bool _acceptsDynamicVector;
		public bool AcceptsDynamicVector
		{
			get { return _acceptsDynamicVector; }
			set { _acceptsDynamicVector = value; }
		}
	}
}
