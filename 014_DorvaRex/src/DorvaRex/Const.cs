namespace DorvaRex
{
    /// <summary>
    /// The MELSEC driver's log levels (as LogType's numbers) and its success code.
    /// </summary>
    public static class Const
    {
        public const int INFO = LogType.INFO;
        public const int ERROR = LogType.ERROR;
        public const int RES_OK = 0;
    }
}
