/*
 * Sets a tag property's value type and property index under a lock on the instance, and fires the
 * events held in the `_events` list. The static `GetEngineNameEvent` adds and removes handlers on
 * `_getEngineName` without a lock, using a compare-and-swap retry loop. `SendEvents` and
 * `SendSystemEvents` both lock the list itself, not the instance. `SendEvents` fires every
 * non-null event, stamped with this property's engine info. `SendSystemEvents` fires only events
 * whose target has an empty engine name.
 */
using Kernel.Engine;

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Kernel.Tag
{
    public partial class TagProperty : ITagProperty, IComparable, IDisposable, ICloneable
    {
        public static event GetEngineName GetEngineNameEvent
        {
            // Reads the current delegate, builds the combined one, and swaps it in only if the
            // field still holds what was read; otherwise it retries, so a concurrent subscribe is
            // not lost.
            add
            {
                GetEngineName oldHandler;
                GetEngineName newHandler;
                do
                {
                    oldHandler = _getEngineName;
                    newHandler = (GetEngineName)Delegate.Combine(oldHandler, value);
                }
                while (Interlocked.CompareExchange(ref _getEngineName, newHandler, oldHandler) != oldHandler);
            }
            remove
            {
                GetEngineName oldHandler;
                GetEngineName newHandler;
                do
                {
                    oldHandler = _getEngineName;
                    // `Delegate.Remove` yields null when the last handler is removed, leaving
                    // `_getEngineName` null.
                    newHandler = (GetEngineName)Delegate.Remove(oldHandler, value);
                }
                while (Interlocked.CompareExchange(ref _getEngineName, newHandler, oldHandler) != oldHandler);
            }
        }

        public void SetType(EnumTagType type)
        {
            lock (this)
            {
                // Each case resets `_value` to that type's default, so a previous value of another
                // type never survives a type change; a type with no case keeps its old `_value`.
                switch (type)
                {
                    case EnumTagType.Integer:
                        this._value = 0;
                        break;
                    case EnumTagType.Float:
                        this._value = 0.0;
                        break;
                    case EnumTagType.Boolean:
                        this._value = false;
                        break;
                    case EnumTagType.DateTime:
                        this._value = DateTime.MinValue;
                        break;
                    case EnumTagType.String:
                        this._value = "";
                        break;
                }
                this._type = type;
            }
        }

        /// <summary>
        /// Change value type to String
        /// </summary>
        public void ChangeTypeToString()
        {
            lock (this)
            {
                // Unlike `SetType`, the stored value is left as it is and only the type tag
                // changes.
                this._type = EnumTagType.String;
            }
        }

        public void Init(EnumTagType type, byte propIndex)
        {
            lock (this)
            {
                this._propIndex = propIndex;
                // `SetType` locks this instance again; the monitor is reentrant for the same
                // thread, so this nested lock does not block.
                SetType(type);
            }
        }

        public void SendEvents()
        {
            // The field is read once into a local, so the null check, the lock and the loop all
            // use the same list.
            List<IEvent> e = this._events;
            if (e == null)
                return;

            lock (e)
            {
                // An exception from any event ends the loop and is discarded, so events after it
                // in the list are not set.
                try
                {
                    for (int i = 0; i < e.Count; i++)
                    {
                        if (e[i] == null)
                        {
                            continue;
                        }

                        // `From` carries this property's engine info only while `Set` runs and is
                        // cleared right after.
                        e[i].From = this._engineInfo;
                        e[i].Set();
                        e[i].From = null;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 发送系统事件
        /// </summary>
        public void SendSystemEvents()
        {
            List<IEvent> e = this._events;
            if (e == null)
                return;

            lock (e)
            {
                // There is no try here, so an exception from `Set` leaves the method after the
                // lock is released.
                for (int i = 0; i < e.Count; i++)
                {
                    IEvent evt = e[i];
                    // Only events whose target engine name is empty count as local system events
                    // here; a null entry or an entry with a null target or engine name is skipped.
                    if (evt == null || evt.To == null || !"".Equals(evt.To.EngineName))
                        continue;

                    evt.Set();
                }
            }
        }
    }
}
