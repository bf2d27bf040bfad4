/*
 * Routes find-tag diagnostic messages into the shared Logger pipeline. Each overload wraps its
 * input, together with the caller that GetCaller captures, in a MessageData, and every path ends
 * in the MessageData overload, which forwards it with this class's message type and LogFlag.
 */
using System;
using Kernel.Engine;
using Kernel.Messages;

namespace Kernel.Helpers;

public class FindTagLogger : Logger
{
    internal static MessageType LogMessageType = MessageType.FindTag;

    internal static bool LogFlag = false;
        public static void Log(Exception e)
    {
        Log(new MessageData(e, GetCaller()));
    }

    public static void Log(string prefix, Exception e)
    {
        Log(new MessageData(prefix, e, GetCaller()));
    }

    /// <summary>
    /// Hides the base overload. The format string receives the engine's module name, the message
    /// and the data as arguments 0, 1 and 2.
    /// </summary>
    public static new void Log(IEngine engine, object data, string msg)
    {
        Log(new MessageData(string.Format(global::ConfigSuite.Internationalization.StringTable.Logger_Format1,
            engine.GetType().Module.Name,
            msg,
            data), GetCaller()));
    }

    public static void Log(string msg)
    {
        Log(new MessageData(msg, GetCaller()));
    }

    public static new void Log(MessageData msg)
    {
        Log(msg, LogMessageType, LogFlag);
    }
}
