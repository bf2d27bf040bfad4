namespace Kernel.Helpers
{
    /// <summary>
    /// The kind of a driver document (IDriverDocument.Type). GenericDocProperty picks a driver's help
    /// page by the first seven.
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
        /// The channel document of a device. 002's DriverEditor.CreateDeviceDocument gives it Driver, the kind
        /// whose device properties the view shows when IsDriverDevice is set.
        /// </summary>
        DriverAsDevice,

        // The kinds 002 (DriverDocument, DriverView, DriverUtil) and 029 (DriverEngine) name. 002's other spellings
        // of the kinds above are pointed at them: SNMP -> SNMP_Services, ABEtherNetIP -> AB_Eip, GE -> GEF_Fanuc,
        // SiemensTCP -> S7.

        /// <summary>
        /// A driver defined by its configuration file under Paths.DriverConfigPath (its properties, read/write
        /// options and item columns), whose items are rows of the tags grid: the kind DriverUtil.Create gives and
        /// the view gives a new document and DriverEditor.CreateDeviceDocument a device's channel document (the
        /// view's Unknown, TagsGrid and AnimationGif, and that DriverAsDevice, are pointed here).
        /// </summary>
        Driver,

        /// <summary>A driver described by an XML file (the view's LoadFromXml).</summary>
        Custom,

        /// <summary>A driver whose properties carry expressions compiled with the document (Generic is pointed here).</summary>
        GeneralPurposeDevice,
        Mitsubishi,
        OPCDA,
        OPCUA,
        OPCHDA,
        Server,

        // Kinds of older documents, converted to GeneralPurposeDevice when read (DriverDocument.Deserialized).
        Opc,
        OpcHDA,
        Snmp,
        CanFestival,
        IEC61850,

        // Kinds of older documents the driver engine skips with a warning (029 DriverEngine.TagSync.cs).
        PublisherSubscriber,
        Client,
        Manipulator,
        ClientAndPublisherSubscriber
    }
}
