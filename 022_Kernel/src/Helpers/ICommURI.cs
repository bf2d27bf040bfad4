using System;
using System.ComponentModel;

namespace Kernel.Helpers
{
    /// <summary>
    /// Communication address of a tag: server (the engine that serves it), group and item, joined
    /// in <see cref="Uri"/> (see <see cref="CommURI"/>).
    /// </summary>
    public interface ICommURI : IDisposable, ICloneable
    {
        string Server { get; set; }

        string Group { get; set; }

        string Item { get; set; }

        string Uri { get; set; }

        void RegisterOnPropertyChanged(PropertyChangedEventHandler handler);

        void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler);
    }
}
