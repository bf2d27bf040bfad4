namespace DriverEditor.Util
{
    // The events DriverUtil raises when the driver functions of the scripts (DorvaRex.*) change driver documents;
    // written from the calls that raise them (DriverUtil.TagsAndCreate.cs, .Delete.cs, .Headers.cs, .TriggerOnRead.cs,
    // .RefreshTimeOnRead.cs, .TriggerOnWrite.cs, .TagChangedIntegration.cs).

    /// <summary>
    /// A read or write setting of a driver document changed: its path below the driver folder, the driver type,
    /// read (true) or write (false), the setting enabled, the trigger/applied flag its caller passes and the value
    /// (the trigger tag or the refresh time).
    /// </summary>
    public delegate void UpdateReadWrite(string driver, string type, bool isRead, bool enable, bool isTrigger, string value);

    /// <summary>A driver document was created (DriverUtil.Create).</summary>
    public delegate void InitDriver(string docName, string type);

    /// <summary>A driver document was deleted (DriverUtil.Delete).</summary>
    public delegate void FinishDriver(string driverName, string type);

    /// <summary>The header properties of a driver document were set (DriverUtil.SetDriverHeaders).</summary>
    public delegate void UpdateDocumentProperty(string docName, string type, System.Collections.Generic.Dictionary<string, string> properties);
}
