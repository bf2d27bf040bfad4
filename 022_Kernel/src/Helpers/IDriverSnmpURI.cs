namespace Kernel.Helpers
{
    /// <summary>
    /// Communication address of an SNMP tag: OID, data type, version and trap settings (the tag grids of the driver editors read it).
    /// </summary>
    public interface IDriverSnmpURI : ICommURI
    {
        string Oid { get; set; }

        bool Trap { get; set; }

        string Type { get; set; }

        string TypeTrap { get; set; }

        string Version { get; set; }
    }
}
