namespace Kernel.Helpers
{
    /// <summary>
    /// Communication address of an MQTT tag: topic, quality of service and retain flag (the tag grids of the driver editors read it).
    /// </summary>
    public interface IDriverMqttURI : ICommURI
    {
        byte QoS { get; set; }

        bool Retain { get; set; }

        string Topic { get; set; }
    }
}
