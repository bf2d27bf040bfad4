/*
 * Presents positions 1 to 3 of the inherited Item string as a topic, a byte QoS and a retain flag,
 * through StringLine with the 0xa8 argument. Each setter writes only its own position, and only
 * when the value differs from what the getter reads, then raises SetChanged.
 */
namespace Kernel.Helpers
{
    public class DriverMqttURI : CommURI, Kernel.Helpers.IDriverMqttURI
    {

        public DriverMqttURI(string uri) : base(uri)
        {

        }

        public string Topic
        {
            get
            {
                return StringLine.GetElement(this.Item, 1, 0xa8);
            }

            set
            {
                if (Topic != value)
                {
                    this.Item = StringLine.SetElement(this.Item, 1, value, 0xa8);
                    SetChanged("Topic");
                }
            }
        }

        public byte QoS
        {
            get
            {
                // Read with the byte helper, so QoS stays within 0 to 255 as the byte type
                // requires.
                return StringLine.GetElementByte(this.Item, 2, 0xa8);
            }

            set
            {
                if (QoS != value)
                {
                    this.Item = StringLine.SetElementByte(this.Item, 2, value, 0xa8);
                    SetChanged("QoS");
                }
            }
        }

        public bool Retain
        {
            get
            {
                return StringLine.GetElementBool(this.Item, 3, 0xa8);
            }

            set
            {
                // An equal value leaves Item untouched and raises no SetChanged.
                if (Retain != value)
                {
                    this.Item = StringLine.SetElementBool(this.Item, 3, value, 0xa8);
                    SetChanged("Retain");
                }
            }
        }
    }
}
