/*
 * Width and Height hold no state of their own. Reading one asks the RequestSizeEvent subscriber
 * for it, and writing one passes it on through SetSizeEvent, with an ESizeLocation naming the
 * dimension. With no subscriber, reads return 0 and writes are dropped.
 */
namespace Graphics.Objects.ScriptObjects
{
    public class ScriptGSize
    {
        public event RequestSizeLocationValueHandler RequestSizeEvent;
        public event SetSizeLocationValueHandler SetSizeEvent;

        public double Width
        {
            get
            {
                if (RequestSizeEvent != null)
                {
                    // If several handlers are attached, only the value from the last one invoked
                    // is returned.
                    return RequestSizeEvent(ESizeLocation.Width);
                }

                return 0;
            }
            set
            {
                if (SetSizeEvent == null) return;

                SetSizeEvent(ESizeLocation.Width, value);
            }
        }

        public double Height
        {
            get
            {
                if (RequestSizeEvent != null)
                {
                    return RequestSizeEvent(ESizeLocation.Height);
                }

                return 0;
            }
            set
            {
                if (SetSizeEvent != null)
                {
                    SetSizeEvent(ESizeLocation.Height, value);
                }
            }
        }
    }
}
