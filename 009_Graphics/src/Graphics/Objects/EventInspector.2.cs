/*
 * Relays events raised by an arbitrary object to a single callback that receives the event name
 * and its arguments as an object array. For each requested event, Attach emits a small dynamic
 * method that matches the event's delegate signature, packs the arguments into an array and calls
 * EventReceived, which forwards them to the stored handler. Each generated delegate is also
 * recorded under its event name in a dictionary, so Dettach can later unhook exactly those
 * instances from the same source object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;


namespace Graphics.Objects
{
    /// <summary>
    /// Receives the raised event's name plus every argument of that event, with value types boxed.
    /// </summary>
    public delegate void UniversalEventHandler(String eventName, object[] args);
    public class EventInspector
    {
        /// <summary>
        /// Holds, per event name, each delegate this inspector subscribed; calling Attach twice for
        /// one event subscribes twice and keeps both entries here.
        /// </summary>
        private Dictionary<string, List<Delegate>> _delegates = new Dictionary<string, List<Delegate>>();
        private UniversalEventHandler _eventHandler = null;
        private object _srcObject = null;
        
        public EventInspector(object srcObject, UniversalEventHandler eventHandler, string eventName)
        {
            _eventHandler = eventHandler;
            _srcObject = srcObject;
            Attach(eventName);
        }
        
        public void EventReceived(string eventName, object[] args)
        {
            if (_eventHandler != null)
                _eventHandler(eventName, args);
        }
        
        public void Attach(string eventName)
        {
            Type objType = _srcObject.GetType();
            EventInfo[] einfo;
            // An empty name selects every public event of the source's runtime type.
            if (eventName == "")
                einfo = objType.GetEvents();
            else
            {
                einfo = new EventInfo[1];
                einfo[0] = objType.GetEvent(eventName);
            }

            for (int i = 0; i < einfo.Length; i++)
            {
                EventInfo ei = einfo[i];
                Type[] paramTypes = GetDelegateParams(ei.EventHandlerType);
                // The first parameter has the inspector's type, so CreateDelegate below can bind
                // this instance into it.
                DynamicMethod m = new DynamicMethod(string.Empty, typeof(void), paramTypes, typeof(EventInspector));
                ILGenerator il = m.GetILGenerator();
                il.DeclareLocal(typeof(object[]));
                il.DeclareLocal(typeof(string));
                il.Emit(OpCodes.Ldstr, ei.Name);
                il.Emit(OpCodes.Stloc_1);
                // The array holds only the event's own arguments; for EventHandler(object sender,
                // EventArgs e), paramTypes has 3 entries, so the array has 2 slots.
                il.Emit(OpCodes.Ldc_I4, paramTypes.Length - 1);
                il.Emit(OpCodes.Newarr, typeof(object));
                il.Emit(OpCodes.Stloc_0);
                for (int x = 0; x < paramTypes.Length - 1; x++)
                {
                    il.Emit(OpCodes.Ldloc_0);
                    il.Emit(OpCodes.Ldc_I4, x);
                    // Ldarg starts at 1 because argument 0 is the bound inspector. Value-type event
                    // arguments are boxed before Stelem_Ref.
                    il.Emit(OpCodes.Ldarg, x + 1);
                    if (paramTypes[x + 1].IsValueType)
                        il.Emit(OpCodes.Box, paramTypes[x + 1]);
                    il.Emit(OpCodes.Stelem_Ref);
                }
                // Calls this.EventReceived(name, array), which does nothing if no handler was
                // given.
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldloc_1);
                il.Emit(OpCodes.Ldloc_0);
                MethodInfo mi = GetType().GetMethod("EventReceived", BindingFlags.Instance | BindingFlags.Public);
                il.EmitCall(OpCodes.Callvirt, mi, null);
                il.Emit(OpCodes.Ret);
                // Binding to this fills the inspector parameter, leaving a delegate with exactly
                // the event's signature.
                Delegate d = m.CreateDelegate(ei.EventHandlerType, this);
                if (!_delegates.ContainsKey(ei.Name))
                    _delegates.Add(ei.Name, new List<Delegate>());
                _delegates[ei.Name].Add(d);
                ei.AddEventHandler(_srcObject, d);
            }

        }

        public void Dettach(string eventName)
        {
            Type objType = _srcObject.GetType();
            EventInfo[] einfo;
            // an empty eventName detaches the listener from all events
            if (eventName == "")
                einfo = objType.GetEvents();
            else
            {
                einfo = new EventInfo[1];
                einfo[0] = objType.GetEvent(eventName);
            }
            for (int i = 0; i < einfo.Length; i++)
            {
                EventInfo einfo_ = einfo[i];

                if (!_delegates.ContainsKey(einfo_.Name))
                    continue;
                foreach (Delegate del in _delegates[einfo_.Name])
                    einfo_.RemoveEventHandler(_srcObject, del);
                // Dropping the entry after unhooking lets a later Attach start a fresh list.
                _delegates.Remove(einfo_.Name);
            }
        }

        /// <summary>
        /// Builds the dynamic method's signature: the inspector type first, then the delegate's
        /// Invoke parameter types in order.
        /// </summary>
        private Type[] GetDelegateParams(Type delegateType)
        {
            ParameterInfo[] ps = delegateType.GetMethod("Invoke").GetParameters();
            Type[] t = new Type[ps.Length + 1];
            t[0] = this.GetType();
            for (int i = 0; i < ps.Length; i++)
                t[i + 1] = ps[i].ParameterType;
            return t;
        }
    }
}
