namespace DatabaseEditor
{
    /// <summary>
    /// One piece of an SQL command split at its "$$" markers (DBCmdEnumerator): the marker's
    /// parameter and the text that follows it.
    /// </summary>
    public interface ICmdItem
    {
        string CmdFraction { get; }

        DBParamType Type { get; }
    }
}
