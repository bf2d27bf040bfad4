/*
 * Pairs a tag with a readable flag. Both are plain get/set storage with no checks, so they start
 * as null and false.
 */
using Kernel.Tag;

namespace DriverEditor.Objects
{
    public class AutoReadOnlyOnScreenItem
    {
        private Kernel.Tag.ITag _tag;
        private bool _canRead;

        public Kernel.Tag.ITag Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public bool CanRead
        {
            get { return _canRead; }
            set { _canRead = value; }
        }
    }
}
