using Kernel.Tag;

namespace Comm5TLK
{
    /// <summary>
    /// Tag of the Comm5TLK devices: AbstractTag names it as one of its serialized subtypes
    /// (ProtoInclude 1006); nothing else in the code uses it.
    /// </summary>
    public abstract class TagTLX : AbstractTag
    {
        protected TagTLX(bool bInit)
            : base(bInit)
        {
        }
    }
}
