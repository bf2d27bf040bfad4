using System;
using System.Collections.Generic;
using Kernel.Engine;

namespace Kernel.Tag
{
    /// <summary>
    /// An event subscribed to a tag property: set when the property changes, delivered to the
    /// engine To (and its Handler).
    /// </summary>
    public interface IEvent : IDisposable
    {
        object Info { get; set; }

        int Id { get; set; }

        string Aux { get; set; }

        EngineInfo From { get; set; }

        IEngine To { get; set; }

        IEventHandler Handler { get; set; }

        int ServerEventHashCode { get; set; }

        List<string> ViewerIds { get; set; }

        void Set();

        bool IsSet();

        void Clear();
    }
}
