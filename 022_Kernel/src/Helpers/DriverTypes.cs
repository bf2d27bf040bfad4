namespace Kernel.Helpers
{
    /// <summary>
    /// The kind of a driver document (IDriverDocument.Type). Only the kinds that the files in the
    /// build name are declared: GenericDocProperty picks a driver's help page by them.
    /// </summary>
    public enum DriverTypes
    {
        AB_Eip,
        Bacnet,
        GEF_Fanuc,
        ModbusTcp,
        Mqtt,
        S7,
        SNMP_Services,

        /// <summary>
        /// The channel document of a device (DriverEditor.CreateDeviceDocument, the driver-as-device migration).
        /// </summary>
        DriverAsDevice
    }
}
