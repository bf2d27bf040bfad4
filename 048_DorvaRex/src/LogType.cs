namespace DorvaRex
{
    /// <summary>
    /// Levels of the SendLogEvent lines, as numbers because the host's handler takes an int:
    /// 0 verbose, 1 debug, 2 info, 3 warning, 4 error (the engine logs any other number as error).
    /// </summary>
    public static class LogType
    {
        public const int LOG_DETAILED = 0;
        public const int DEBUG = 1;
        public const int INFO = 2;
        public const int ERROR = 4;
        public const int LOG_CRITICAL = 4;
    }
}
