using System;
using Kernel.Messages;
using ConfigSuite;
using ProjectSettings = ConfigSuite.ProjectSettings;

namespace Kernel.Helpers
{
	/// <summary>
	/// Used to log build output messages
	/// </summary>
	public class BuildLogger : Logger
	{
		/// <summary>
		/// All build messages go out with this single message type and bypass file logging; both
		/// are static, so any change affects every caller.
		/// </summary>
		internal static MessageType m_MsgType = MessageType.BuildOutput;
		internal static Boolean m_LogToFile = false;
		private static BuildLogger _instance = null;

		/// <summary>
		/// Logs a message based upon the current log level
		/// </summary>
		public static void Log(ProjectSettings.LogLevel.MessageSeverity severity, String msg)
		{
			// The caller name is captured here, so wrapping this call in another helper would
			// change the recorded source.
			BuildLogger.Log(severity, new MessageData(msg, GetCurrentMethodName()));
		}

		/// <summary>
		/// Logs a message based upon the current log level
		/// </summary>
		public static void Log(ProjectSettings.LogLevel.MessageSeverity severity, MessageData msg)
		{
			// The given severity replaces any severity already set on msg.
			msg.m_Severity = severity;

			Log(msg);
		}

		/// <summary>
		/// Logs a message based upon the current log level
		/// </summary>
		public static void Log(MessageData msg)
		{
			Logger.Log(msg, m_MsgType, m_LogToFile);
		}
	}
}
