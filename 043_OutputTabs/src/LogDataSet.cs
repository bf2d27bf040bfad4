using System;
using ConfigSuite.ProjectSettings;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace OutputTabs
{
    /// <summary>
    /// One log row: the display fields are plain strings, and the severity is also kept as an enum
    /// value for filtering.
    /// </summary>
    public class LogDataSet : IDisposable
    {
        /// <summary>
        /// the Description
        /// </summary>
        private string _Description;

        /// <summary>
        /// the Source
        /// </summary>
        private string _Souce;

        /// <summary>
        /// the icon
        /// </summary>
        private string _icon;

        /// <summary>
        /// the severity
        /// </summary>
        private MessageSeverity _severity;

        /// <summary>
        /// The severity
        /// </summary>
        private string _Severity;

        /// <summary>
        /// the timestamp
        /// </summary>
        private string _timestamp;

        /// <summary>
        /// Gets or sets the severity.
        /// </summary>
        /// <value>The severity.</value>
        public string Severity
        {
            get => _Severity;
            set => _Severity = value;
        }

        /// <summary>
        /// Gets or sets the severity.
        /// </summary>
        /// <value>The severity.</value>
        public MessageSeverity ESeverity
        {
            get => _severity;
            set => _severity = value;
        }

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        /// <value>The icon.</value>
        public string Icon
        {
            get => _icon;
            set => _icon = value;
        }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>The source.</value>
        public string Source
        {
            get => _Souce;
            set => _Souce = value;
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get => _Description;
            set => _Description = value;
        }

        /// <summary>
        /// Gets or sets the time stamp.
        /// </summary>
        /// <value>The time stamp.</value>
        public string TimeStamp
        {
            get => _timestamp;
            set => _timestamp = value;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            _Description = null;
            _Souce = null;
            _timestamp = null;
            _Severity = null;
            _icon = null;
        }
    }
}
