
/*
 * Declares, inside the partial GVideoPlayer class, its four text alignment values.
 */
namespace Graphics.Objects
{
    public partial class GVideoPlayer : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler
    {
        public enum VideoPlayerTextAlignment
        {
            Left,Center,Right,Justify,
        }
    }
}
