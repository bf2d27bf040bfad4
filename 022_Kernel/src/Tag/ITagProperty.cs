/*
 * Declares one property of a tag. It holds a value that is read and written through the untyped
 * Value or through typed accessors for int, real, bool, string, DateTime and ScriptVar. It raises
 * the Changing and CanChanging events, and each event has its own register and unregister method.
 * It also keeps a set of engine-event subscriptions that can be added, checked, copied from
 * another property, removed for one viewer and sent.
 */
using System;
using Kernel.Engine;

namespace Kernel.Tag
{
    /// <summary>
    /// One property of a tag (value, description, limit...): a typed value with change events
    /// and subscriptions of engine events. TagProperty and TagNameProperty implement it.
    /// </summary>
    public interface ITagProperty : IComparable, ICloneable, IDisposable
    {
        event PropertyChangingHandler Changing;

        event CanChangingHandler CanChanging;

        EnumTagType Type { get; }

        object Value { get; set; }

        int ValueInt { get; set; }

        double ValueReal { get; set; }

        bool ValueBool { get; set; }

        string ValueString { get; set; }

        DateTime ValueDateTime { get; set; }

        ScriptVar ValueScript { get; set; }

        /// <summary>
        /// Has a setter only, so code cannot read a value back through this member.
        /// </summary>
        object ValueComm { set; }

        /// <summary>
        /// A byte, so a property key lies from 0 to 255; the numeric tag's keys run up to 127.
        /// </summary>
        byte Index { get; set; }

        object Tag { get; set; }

        EngineInfo EngineInfo { get; set; }

        string FromViewerId { get; set; }

        bool NeedsSync { get; set; }

        bool UpdateQuality { get; }

        /// <summary>
        /// The third parameter is optional and defaults to false.
        /// </summary>
        void Subscribe(IEvent ev, bool subscribe, bool forceforceSendProperties = false);

        bool IsSubscribed(IEvent ev);

        bool HasEventsSubscribedByClients();

        void RemoveEvents(string viewerId);

        /// <summary>
        /// Each of these two setters names the source of the write: a client id, or the redundant
        /// server.
        /// </summary>
        void SetValueFromClient(object value, string clientId);

        void SetValueFromRedundantServer(object value);

        void SendEvents();

        void SendSystemEvents();

        void CopyEvents(ITagProperty source);

        void RegisterOnChanging(PropertyChangingHandler handler);

        void UnregisterOnChanging(PropertyChangingHandler handler);

        void RegisterOnCanChanging(CanChangingHandler handler);

        void UnregisterOnCanChanging(CanChangingHandler handler);
    }
}
