/*
 * Top and Left store no value; reading one asks the RequestLocationEvent handler for that
 * coordinate, and writing one passes the new value to the SetLocationEvent handler.
 */
namespace Graphics.Objects.ScriptObjects
{
    public class ScriptGLocation
    {
        public event RequestSizeLocationValueHandler RequestLocationEvent;

        public event SetSizeLocationValueHandler SetLocationEvent;

        public double Top
        {
            get
            {
                // With no subscriber the getter returns 0; with several, the last handler's result
                // is used.
                return RequestLocationEvent?.Invoke(ESizeLocation.Top)??0;
            }
            set
            {
                SetLocationEvent?.Invoke(ESizeLocation.Top, value);
            }
        }

        public double Left
        {
            get
            {
                return RequestLocationEvent?.Invoke(ESizeLocation.Left)??0;
            }
            set
            {
                // With no subscriber, the assigned value is dropped without error.
                if (SetLocationEvent != null)
                    SetLocationEvent(ESizeLocation.Left, value);
            }
        }

    }
}
