/*
 * Keeps one log message together with the local time it was created, and turns both into a single
 * text line whose timestamp uses the project's configured date and millisecond time formats.
 */
using System;

namespace Kernel.Helpers
{
    public class RedundancyLoggerItem
    {
        string _message;
        DateTime _timestamp;

        public RedundancyLoggerItem(string msg)
        {
            Message = msg;                        
            // The timestamp is local time taken at construction, so it records when the entry was
            // created rather than when it is serialized.
            Timestamp = DateTime.Now;
        }
        
        public string Message
        {
            get => _message;
            set => _message = value;
        }

        public DateTime Timestamp
        {
            get => _timestamp;
            set => _timestamp = value;
        }

        public string Serialize()
        {
            // The date format and the time format are joined with one space and applied with the
            // current thread's culture, and the message follows after a second space.
            string time = _timestamp.ToString(ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateFormat + " " + ConfigSuite.ProjectSettings.ProjectSettingsHandler.TimeFormatWithMillisecond, System.Threading.Thread.CurrentThread.CurrentCulture);
            return string.Format("{0} {1}", time, _message);
        }       
    }
}
