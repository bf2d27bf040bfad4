/*
 * Forwards events raised by an arbitrary object to a single UniversalEventHandler, passing the
 * event name and its arguments as an object array. For each selected event, Attach emits a
 * DynamicMethod that matches the event's delegate signature, packs the incoming arguments and
 * calls EventReceived. The created delegates are kept per event name so that Dettach can remove
 * exactly those handlers from the source object later.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace Graphics.Objects
{
    public class EventInspector
    {
        /// <summary>
        /// Every delegate Attach has created, keyed by event name. Attaching the same event twice
        /// appends a second delegate, so the handler then runs twice per raise until Dettach clears
        /// that name.
        /// </summary>
        Dictionary<string, List<Delegate>> subscribers = new Dictionary<string, List<Delegate>>();
        UniversalEventHandler handler;
        object srcObject;


        /// <summary>
        /// An empty eventName subscribes to every public event of srcObject.
        /// </summary>
        public EventInspector(object srcObject, UniversalEventHandler eventHandler, string eventName)
        {
            this.handler = eventHandler;
            this.srcObject = srcObject;
            Attach(eventName);
        }
    

        /// <summary>
        /// Generated methods call this through reflection by name with Public and Instance flags,
        /// so it must keep that name, signature and visibility. A null handler drops the event
        /// silently.
        /// </summary>
        public void EventReceived(string eventName, object[] args)
        {
            if (handler != null)
            {
                handler(eventName, args);
            }
        }

        public void Attach(string eventName)
        {
            Type src_type = srcObject.GetType();
            EventInfo[] events;
            // An empty name selects all events from GetEvents; any other name selects just that
            // one event.
            if (eventName == "")
                events = src_type.GetEvents();
            else
            {
                events = new EventInfo[1];
                events[0] = src_type.GetEvent(eventName);
            }

            //Attach to each known event
            for (int i = 0; i < events.Length; i++)
            {
                EventInfo einfo = events[i];
                // The parameters are the inspector type followed by the delegate's own parameters,
                // so the first one can be bound to this when the delegate is created.
                DynamicMethod m = new DynamicMethod("", typeof(void), ProducesELParameterTypes(einfo.EventHandlerType), typeof(EventInspector));

                //Dynamically create a method that calls EventReceived with the event and parameters
                ILGenerator il = m.GetILGenerator();

                //We declare an object, and a string, that will be the arguments to the method call      
                il.DeclareLocal(typeof(object[]));
                il.DeclareLocal(typeof(string));

                //Store string onto stack
                il.Emit(OpCodes.Ldstr, einfo.Name);
                // Local 1 now holds the event name and local 0 will hold the argument array.
                il.Emit(OpCodes.Stloc_1);

                //Construct the argument array
                il.Emit(OpCodes.Ldc_I4, ProducesELParameterTypes(einfo.EventHandlerType).Length - 1);
                il.Emit(OpCodes.Newarr, typeof(object));
                il.Emit(OpCodes.Stloc_0);

                //Push each incoming argument into the args array
                for (int iArg = 0; iArg < (ProducesELParameterTypes(einfo.EventHandlerType).Length - 1); iArg++)
                {
                    //Put onto stack
                    il.Emit(OpCodes.Ldloc_0);
                    il.Emit(OpCodes.Ldc_I4, iArg);
                    // Argument 0 is the bound inspector, so event argument iArg is at iArg + 1.
                    // Value types are boxed because Stelem_Ref stores object references.
                    il.Emit(OpCodes.Ldarg, iArg + 1);
                    Type argType = ProducesELParameterTypes(einfo.EventHandlerType)[iArg + 1];
                    if (argType.IsValueType) il.Emit(OpCodes.Box, argType);

                    //Store as array element
                    il.Emit(OpCodes.Stelem_Ref);
                }

                //Load "this"
                il.Emit(OpCodes.Ldarg_0);
                // The pushes follow EventReceived(string, object[]): the instance first, then the
                // name, then the array.
                il.Emit(OpCodes.Ldloc_1);
                il.Emit(OpCodes.Ldloc_0);

                //call EventReceived
                MethodInfo handler = this.GetType().GetMethod("EventReceived", BindingFlags.Instance | BindingFlags.Public);

                il.EmitCall(OpCodes.Callvirt, handler, null);

                //Method is void, but return anyway
                il.Emit(OpCodes.Ret);

                // Binding this closes the leading parameter, which leaves a delegate of exactly
                // the event's handler type.
                Delegate d = m.CreateDelegate(einfo.EventHandlerType, this);

                if (!subscribers.ContainsKey(einfo.Name))
                {
                    subscribers.Add(einfo.Name, new List<Delegate>());
                }

                subscribers[einfo.Name].Add(d);

                einfo.AddEventHandler(srcObject, d);
            }
        }

        /// <summary>
        /// Removes every stored delegate for the selected events and forgets their names. Events
        /// with no stored delegates are skipped.
        /// </summary>
        public void Dettach(string eventName)
        {
            Type src_type = srcObject.GetType();
            EventInfo[] events;
            if (eventName == "")
                events = src_type.GetEvents();
            else
            {
                events = new EventInfo[1];
                events[0] = src_type.GetEvent(eventName);
            }

            foreach (EventInfo einfo in events)
            {
                if (subscribers.ContainsKey(einfo.Name))
                {
                    foreach (Delegate d in subscribers[einfo.Name])
                    {
                        einfo.RemoveEventHandler(srcObject, d);
                    }
                    subscribers.Remove(einfo.Name);
                }
            }
        }

        /// <summary>
        /// Reads the delegate's Invoke signature and puts the runtime type of this in front of it,
        /// matching the instance bound in Attach.
        /// </summary>
        Type[] ProducesELParameterTypes(Type a)
        {
            ParameterInfo[] paraminfo = a.GetMethod("Invoke").GetParameters();

            Type[] types = new Type[paraminfo.Length + 1];
            types[0] = GetType();

            for (int i = 0; i < paraminfo.Length; i++)
            {
                types[i + 1] = paraminfo[i].ParameterType;
            }
            return types;
        }
    }
}
