/*
 * Holds two process-wide flags, PauseOutPut and PauseLog, both false at start, which other code
 * sets and reads through static properties.
 */
using ConfigSuite.Configuration;

namespace ConfigSuite.Log
{
    public class LogHelper
    {
        private static bool _pauseOutPut = false;
        private static bool _pauseLog = false;
		
        public static bool PauseOutPut
        {
            set { _pauseOutPut = value; }
            get { return _pauseOutPut; }
        }

        public static bool PauseLog
        {
            set { _pauseLog = value; }
            get { return _pauseLog; }
        }

        
    }
}
