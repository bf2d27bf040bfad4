namespace Kernel.Helpers
{
    /// <summary>
    /// A document that works as a device of a driver (database and driver documents): the
    /// names of its read and write status tags, which DriverStatus keeps up to date, and its
    /// channel file.
    /// </summary>
    public interface IDriverAsDeviceDocument
    {
        string FullNameDocument { get; }

        string StatusRead { get; }

        string StatusWrite { get; }

        string GetChannelName(bool isFullPath);
    }
}
