/*
 * Keeps a set of static multicast events that document views subscribe to, and supplies an
 * assembly resolve handler that loads helper assemblies from configured folders. For each event
 * kind, a register method stores the latest handler for a document key in a dictionary and adds it
 * to the shared static event, first removing from the event any earlier subscription whose method
 * matches. The matching unregister method removes those subscriptions and, when told it is
 * disposing, drops the document key. Raise methods invoke the shared event, so one raise reaches
 * every handler still subscribed, whichever document registered it. The selected instance event
 * has no dictionary and removes duplicates by method on its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ConfigSuite;
using ConfigSuite.RuntimeConfiguration;
using Kernel;
using Kernel.Clients;
using Kernel.Logic;
using Kernel.Helpers;
using Kernel.AppClient;

using System.Windows.Automation.Peers;

using Kernel.Messages;

namespace WPFHelpers.Utils
{
    public partial class Events
    {
        // Begin Compound handler
        public static event Events.GViewBeginCompoundDoHandler GViewBeginCompoundDoEvent;

        // Dictionary to store BeginCompoundDoEvents per opened SmarTview document
        public static Dictionary<string, Events.GViewBeginCompoundDoHandler> GViewBeginDic = new Dictionary<string, Events.GViewBeginCompoundDoHandler>();

        // End Compound handler
        public static event Events.GViewEndCompoundDoHandler GViewEndCompoundDoEvent;


        // Dictionary to store EngCompoundDoEvents per opened SmarTview document
        public static Dictionary<string, Events.GViewEndCompoundDoHandler> GViewEndDic = new Dictionary<string, Events.GViewEndCompoundDoHandler>();

        // SetAnchorColor handler
        public static event Events.SetAnchorColors SetAnchorColorsEvent;
        // Dictionary to store SetAnchorColors per opened SmarTview document
        public static Dictionary<string, Events.SetAnchorColors> SetAnchorColorsDic = new Dictionary<string, Events.SetAnchorColors>();

        // SetAnchorValue handler
        public static event Events.SetAnchorValue SetAnchorValueEvent;
        // Dictionary to store SetAnchorValue per opened SmarTview document
        public static Dictionary<string, Events.SetAnchorValue> SetAnchorValueDic = new Dictionary<string, Events.SetAnchorValue>();

        // AnchorItem handler
        public static event Events.AnchorItem AnchorItemEvent;
        // Dictionary to store AnchorItem per opened SmarTview document
        public static Dictionary<string, Events.AnchorItem> SetAnchorItemDic = new Dictionary<string, Events.AnchorItem>();

        // RemoveItemTormReport handler
        public static event Events.RemoveItem RemoveItemEvent;
        // Dictionary to store RemoveItem per opened SmarTview document
        public static Dictionary<string, Events.RemoveItem> SetAnchorRemoveDic = new Dictionary<string, Events.RemoveItem>();

        public static EditorReference LateHighlight = null;
        // SelectedPGInstance handler
        public static event Events.SelectedPGInstance GetSelectedPGInstance;

        /// <summary>
        /// Resolves assemblies the runtime could not find. A name containing the user function
        /// library name maps to a fixed file in the function library folder. Any other name is
        /// first looked up among loaded assemblies, then as a file named by its simple name in the
        /// control folder. Local mode loads by path; remote mode reads the bytes through RStream
        /// and loads them from memory. Returning null reports the assembly as unresolved.
        /// </summary>
        public static Assembly currentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // The path is built before the name check because the Function attribute step at the
            // end reuses text, which the else branch may overwrite with a control folder path.
            string text = Path.Combine(Paths.FunctionLibraryPath, "SmartView.CustomLogic.UserFunction.dll");
            Assembly resService = null;
            // Contains is used rather than equality, so a full display name with version and
            // culture still matches.
            if (args.Name.Contains("SmartView.CustomLogic.UserFunction"))
            {
                if (Paths.Exists(text))
                { 
                    // Locally the file is loaded by path with LoadFile. In remote mode it is
                    // fetched as a stream and loaded from a byte array, so the resulting assembly
                    // has an empty Location.
                    if (!Program.IsRemote)
                    {
                        resService= Assembly.LoadFile(text);
                    }
                    else
                    {
                        Stream stream = new RStream(text, null, false);
                        // The buffer is sized from the stream length and filled by one Read call,
                        // and the stream is closed before the bytes are loaded.
                        byte[] array = new byte[stream.Length];
                        stream.Read(array, 0, (int)stream.Length);
                        stream.Close();
                        stream.Dispose();
                        stream = null;
                        resService = Assembly.Load(array);
                    }
                }
            }
            else
            {
                // An assembly that is already loaded is returned at once and skips the Function
                // attribute scan below.
                if (LogicalHelper.IsAssemblyLoaded(args.Name))
                {
                    return LogicalHelper.GetLoadedAssembly(args.Name);
                }
                else
                {
                    // Resource lookups for System.Net.Sockets end here with null, without probing
                    // the control folder.
                    if (args.Name.StartsWith("System.Net.Sockets.resources"))
                    {
                        return null;
                    }
                    string[] array2 = args.Name.Split(',');
                    if (array2.Length != 0)
                    {
                        text = Path.Combine(Paths.NetControlPath, array2[0]);
                        if (Paths.Exists(text))
                        {
                            // The same local or remote split as above: by path locally, from bytes
                            // read through RStream remotely.
                            if (!RuntimeConfiguration.Program.IsRemote)
                            {
                                resService = Assembly.LoadFile(text);
                            }
                            else
                            {
                                Stream stream = new RStream(text, null, false);
                               
                                byte[] array3 = new byte[stream.Length];
                                stream.Read(array3, 0, (int)stream.Length);
                                stream.Close();
                                stream.Dispose();
                                stream = null;
                                resService = Assembly.Load(array3);
                            }
                        }
                    }
                }
            }
            // An assembly that exposes any public static method marked with the Function attribute
            // is loaded again from its path with LoadFrom. If that path is not a real local file,
            // the result is dropped and null is returned, except in remote mode.
            if (resService != null)
            {
                bool flag = false;
                // The nested loops stop at the first public static method, in any type of the
                // assembly, that carries the Function attribute, inherited attributes included.
                Type[] types = resService.GetTypes();
                for (int i = 0; i < types.Length; i++)
                {
                    // Only public static methods are inspected; instance or non-public methods
                    // marked Function do not set the flag.
                    MethodInfo[] methods = types[i].GetMethods(BindingFlags.Static | BindingFlags.Public);
                    for (int j = 0; j < methods.Length; j++)
                    {
                        // The flag is overwritten for each method, so after the inner loop it is
                        // true only if the loop ended by break on a match.
                        flag = methods[j].GetCustomAttributes(typeof(Function), true).Count<object>() > 0;
                        if (flag)
                        {
                            break;
                        }
                    }
                    // The outer loop also breaks once a match is found, which leaves flag true for
                    // the check below.
                    if (flag)
                    {
                        break;
                    }
                }
                if (flag)
                {
                    if (File.Exists(text))
                    {
                        resService = Assembly.LoadFrom(text);
                    }
                    else if (!Program.IsRemote)
                    {
                        resService = null;
                    }
                }
            }
            // Null here means no candidate file was found, or a Function assembly had no local
            // file outside remote mode.
            return resService;
        }


        #region GetBeginCompoundDo()

        /// <summary>
        /// Stores handler as the only entry for doc and subscribes it to the shared begin event. If
        /// doc already maps to a non-null handler, subscriptions with the same method as the new
        /// handler are first removed from the event, so registering a view's handler again does not
        /// make it fire twice. A null doc throws ArgumentNullException from the dictionary lookup.
        /// </summary>
        public static void RegisterGViewBeginCompoundDo(Events.GViewBeginCompoundDoHandler handler, string doc)
        {
            if (GViewBeginDic.ContainsKey(doc))
            {
                if (GViewBeginDic[doc] != null)
                {
                    // Passes false so the doc key stays in place and is overwritten on the next
                    // line.
                    UnregisterGViewBeginCompoundDoHandlerEvent(handler, doc, false);
                    GViewBeginDic[doc] = handler;
                    GViewBeginCompoundDoEvent += handler;
                    return;
                }
                // A key mapped to null has nothing to strip, so the handler is just stored and
                // subscribed.
                GViewBeginDic[doc] = handler;
                GViewBeginCompoundDoEvent += handler;
                return;
            }
            GViewBeginDic.Add(doc, handler);
            GViewBeginCompoundDoEvent += handler;
        }

        /// <summary>
        /// Looks at the delegate stored for doc, not at the event. For each of its invocations with
        /// the same method as handler, that stored delegate is removed from the shared event.
        /// Matching is by MethodInfo only, so the target of handler does not matter, while the
        /// removal itself uses normal delegate equality on target and method. Does nothing when doc
        /// is not registered.
        /// </summary>
        public static void UnregisterGViewBeginCompoundDoHandlerEvent(Events.GViewBeginCompoundDoHandler handler, string doc, bool disposing)
        {
            if(GViewBeginDic.ContainsKey(doc))
            {
                // GetInvocationList on the stored value lists its single delegate, or several if a
                // combined delegate was stored.
                Delegate[] invocationList = GViewBeginDic[doc].GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    Delegate @delegate = invocationList[i];
                    if (@delegate.Method == handler.Method)
                    {
                        GViewBeginCompoundDoEvent -= (GViewBeginCompoundDoHandler)@delegate;
                    }
                }
                // Only disposing removes the doc key; otherwise the entry remains for the register
                // method to overwrite.
                if (disposing)
                {
                    GViewBeginDic.Remove(doc);
                }
                return;
            }
        }

        // Raise begin compound do event
        public static void RaiseBeginPropertiesChanged(bool canStopCompoundDo = true)
        {
            // A single call runs every begin handler currently subscribed, whichever document
            // registered it.
            if (Events.GViewBeginCompoundDoEvent != null)
            {
                Events.GViewBeginCompoundDoEvent(canStopCompoundDo);
            }
        }

        #endregion

        #region GetEndCompoundDo()

        /// <summary>
        /// The same scheme as the begin registration, applied to the end compound event and its
        /// dictionary.
        /// </summary>
        public static void RegisterGViewEndCompoundDo(Events.GViewEndCompoundDoHandler handler, string doc)
        {
            if (GViewEndDic.ContainsKey(doc))
            {
                if (GViewEndDic[doc] != null)
                {
                    UnregisterGViewEndCompoundDoHandlerEvent(handler, doc, false);
                    GViewEndDic[doc] = handler;
                    GViewEndCompoundDoEvent += handler;
                    return;
                }
                GViewEndDic[doc] = handler;
                GViewEndCompoundDoEvent += handler;
                return;
            }
            GViewEndDic.Add(doc, handler);
            GViewEndCompoundDoEvent += handler;
        }

        /// <summary>
        /// Mirrors the begin unregister: removes from the end event the stored delegate's
        /// subscriptions that match handler's method, and removes doc only when disposing.
        /// </summary>
        public static void UnregisterGViewEndCompoundDoHandlerEvent(Events.GViewEndCompoundDoHandler handler, string doc, bool disposing)
        {

            if(GViewEndDic.ContainsKey(doc))
            {
                Delegate[] invocationList = GViewEndDic[doc].GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    Delegate @delegate = invocationList[i];
                    if (@delegate.Method == handler.Method)
                    {
                        GViewEndCompoundDoEvent -= (GViewEndCompoundDoHandler)@delegate;
                    }
                }
                if (disposing)
                {
                    GViewEndDic.Remove(doc);
                }
                return;
            }
        }

        /// <summary>
        /// Runs all subscribed end handlers with the given flag; does nothing when none are
        /// subscribed.
        /// </summary>
        public static void RaiseEndPropertiesChanged(bool canStopCompoundDo = true)
        {
            if (Events.GViewEndCompoundDoEvent != null)
            {
                Events.GViewEndCompoundDoEvent(canStopCompoundDo);
            }
        }

        #endregion

        #region GetSetAnchorColors()

        /// <summary>
        /// The same register scheme as the compound events, applied to the anchor colours event.
        /// </summary>
        public static void RegisterSetAnchorColorsEvent(Events.SetAnchorColors handler, string doc)
        { 
            if (SetAnchorColorsDic.ContainsKey(doc))
            {
                if (SetAnchorColorsDic[doc] != null)
                {
                    // Unlike the compound registrations, the method to match is taken from the
                    // current combined event rather than the new handler. For a multicast
                    // delegate, Method reports the last invocation's method, so only stored
                    // invocations with that method are removed.
                    UnregisterSetAnchorColorsEvent(Events.SetAnchorColorsEvent, doc, false);
                    SetAnchorColorsDic[doc] = handler;
                    SetAnchorColorsEvent += handler;
                    return;
                }
                SetAnchorColorsDic[doc] = handler;
                SetAnchorColorsEvent += handler;
                return;
            }
            SetAnchorColorsDic.Add(doc, handler);
            SetAnchorColorsEvent += handler;
        }

        /// <summary>
        /// Removes from the colours event those subscriptions, taken from the stored delegate for
        /// doc, whose method equals handler's. The doc key is removed only when disposing.
        /// </summary>
        public static void UnregisterSetAnchorColorsEvent(Events.SetAnchorColors handler, string doc, bool disposing)
        {
            if(SetAnchorColorsDic.ContainsKey(doc))
            {
                Delegate[] invocationList = SetAnchorColorsDic[doc].GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    Delegate @delegate = invocationList[i];
                    if (@delegate.Method == handler.Method)
                    {
                        SetAnchorColorsEvent -= (SetAnchorColors)@delegate;
                    }
                }
                if (disposing)
                {
                    SetAnchorColorsDic.Remove(doc);
                }
                return;
            }
        }

        /// <summary>
        /// Passes isClean to every subscribed colours handler in subscription order.
        /// </summary>
        public static void RaiseSetAnchorColorsEvent(bool isClean)
        {
            if (Events.SetAnchorColorsEvent != null)
            {
                Events.SetAnchorColorsEvent.Invoke(isClean);
            }
        }

        #endregion

        #region GetSetAnchorValue()

        /// <summary>
        /// Registers the value handler for doc and subscribes it, with the same replacement logic
        /// as the colours event.
        /// </summary>
        public static void RegisterSetAnchorValueEvent(Events.SetAnchorValue handler, string doc)
        {
            if (SetAnchorValueDic.ContainsKey(doc))
            {
                if (SetAnchorValueDic[doc] != null)
                {
                    // Again matches on the method of the current combined value event, not of the
                    // new handler.
                    UnregisterSetAnchorValueEvent(Events.SetAnchorValueEvent, doc, false);
                    SetAnchorValueDic[doc] = handler;
                    SetAnchorValueEvent += handler;
                    return;
                }
                SetAnchorValueDic[doc] = handler;
                SetAnchorValueEvent += handler;
                return;
               
            }
            SetAnchorValueDic.Add(doc, handler);
            SetAnchorValueEvent += handler;
        }

        public static void UnregisterSetAnchorValueEvent(Events.SetAnchorValue handler, string doc, bool disposing)
        {
            if (SetAnchorValueDic.ContainsKey(doc))
            {
                Delegate[] invocationList = SetAnchorValueDic[doc].GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    Delegate @delegate = invocationList[i];
                    if (@delegate.Method == handler.Method)
                    {
                        SetAnchorValueEvent -= (SetAnchorValue)@delegate;
                    }
                }
                if (disposing)
                {
                    SetAnchorValueDic.Remove(doc);
                }
                return;
            }
        }

        /// <summary>
        /// Item is passed by reference down the whole invocation chain. Each handler sees the value
        /// left by the one before, and the caller gets back the value left by the last.
        /// </summary>
        public static void RaiseSetAnchorValueEvent(ref object item)
        {
            if (Events.SetAnchorValueEvent != null)
            {
                Events.SetAnchorValueEvent.Invoke(ref item);
            }
        }

        #endregion

        #region GetAnchorItem()

        /// <summary>
        /// The same register scheme, applied to the anchor item event.
        /// </summary>
        public static void RegisterAnchorItemEvent(Events.AnchorItem handler, string doc)
        {

            if (SetAnchorItemDic.ContainsKey(doc))
            {
                if (SetAnchorItemDic[doc] != null)
                {
                    // Matches against the current anchor item event, as the colours and value
                    // registrations do.
                    UnregisterAnchorItemEvent(AnchorItemEvent, doc, false);
                    SetAnchorItemDic[doc] = handler;
                    AnchorItemEvent += handler;
                    return;
                }
                SetAnchorItemDic[doc] = handler;
                AnchorItemEvent += handler;
                return;
            }
            SetAnchorItemDic.Add(doc, handler);
            AnchorItemEvent += handler;

        }

        /// <summary>
        /// Removes from the anchor item event those subscriptions of the stored delegate for doc
        /// that share handler's method; disposing also drops the doc key.
        /// </summary>
        public static void UnregisterAnchorItemEvent(Events.AnchorItem handler, string doc, bool disposing)
        {
            if (SetAnchorItemDic.ContainsKey(doc))
            {
                Delegate[] invocationList = SetAnchorItemDic[doc].GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    Delegate @delegate = invocationList[i];
                    if (@delegate.Method == handler.Method)
                    {
                        AnchorItemEvent -= (AnchorItem)@delegate;
                    }
                }
                if (disposing)
                {
                    SetAnchorItemDic.Remove(doc);
                }
                return;
            }
        }

        /// <summary>
        /// SelectedIndex reaches every handler unchanged, while item is shared by reference along
        /// the chain, as in RaiseSetAnchorValueEvent.
        /// </summary>
        public static void RaiseAnchorItemEvent(int selectedIndex, ref object item)
        {
            if (Events.AnchorItemEvent != null)
            {
                Events.AnchorItemEvent.Invoke(selectedIndex, ref item);
            }
        }

        #endregion

        #region GetRemoveItemTormReport()

        /// <summary>
        /// The same register scheme, applied to the remove item event, again matching on the
        /// current combined event's method when replacing.
        /// </summary>
        public static void RegisterRemoveItemEvent(Events.RemoveItem handler, string doc)
        {
            if(SetAnchorRemoveDic.ContainsKey(doc))
            {
                if(SetAnchorRemoveDic[doc] != null)
                {
                    UnregisterRemoveItemEvent(RemoveItemEvent, doc, false);
                    SetAnchorRemoveDic[doc] = handler;
                    RemoveItemEvent += handler;
                    return;
                }
                SetAnchorRemoveDic[doc] = handler;
                RemoveItemEvent += handler;
                return;
            }
            SetAnchorRemoveDic.Add(doc, handler);
            RemoveItemEvent += handler;
        }

        /// <summary>
        /// Removes from the remove item event the stored delegate's subscriptions that match
        /// handler's method; doc is removed only when disposing.
        /// </summary>
        public static void UnregisterRemoveItemEvent(Events.RemoveItem handler, string doc, bool disposing)
        {

            if (SetAnchorRemoveDic.ContainsKey(doc))
            {
                Delegate[] invocationList = SetAnchorRemoveDic[doc].GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    Delegate @delegate = invocationList[i];
                    if (@delegate.Method == handler.Method)
                    {
                        RemoveItemEvent -= (RemoveItem)@delegate;
                    }
                }
                if (disposing)
                {
                    SetAnchorRemoveDic.Remove(doc);
                }
                return;
            }
        }

        /// <summary>
        /// ParentLine defaults to -1 when the caller gives none; both arguments go to every
        /// subscribed handler.
        /// </summary>
        public static void RaiseRemoveItemEvent(object item, int parentLine = -1)
        {
            if (Events.RemoveItemEvent != null)
            {
                Events.RemoveItemEvent.Invoke(item, parentLine);
            }
        }

        #endregion

        #region GetSelectedPgSInstance()

        /// <summary>
        /// A single shared subscription with no per-document dictionary. Any existing subscription
        /// with handler's method is removed before handler is added, so registering the same method
        /// again, even from another instance, leaves exactly one subscription.
        /// </summary>
        public static void RegisterGetSelectedPGInstance(Events.SelectedPGInstance handler)
        {
            if (Events.GetSelectedPGInstance != null)
            {
                UnregisterGetSelectedPGInstance(handler);
            }

            GetSelectedPGInstance += handler;
            return;
        }

        /// <summary>
        /// Walks the current invocation list and removes every subscription whose method matches
        /// handler's, whatever its target. GetInvocationList returns a separate array, so removing
        /// inside the loop does not disturb the iteration.
        /// </summary>
        public static void UnregisterGetSelectedPGInstance(Events.SelectedPGInstance handler)
        {
            if (Events.GetSelectedPGInstance != null)
            {
                foreach (var invocation in Events.GetSelectedPGInstance.GetInvocationList())
                {
                    if (((SelectedPGInstance)invocation).Method == handler.Method)
                    {
                        GetSelectedPGInstance -= (SelectedPGInstance)invocation;
                    }
                }

            }
        }


        /// <summary>
        /// Check for null because RaiseGetSelectedPGInstance() can return null
        /// </summary>
        public static object RaiseGetSelectedPGInstance()
        {
            if (Events.GetSelectedPGInstance != null)
            {
                // With several subscribers every handler runs, but only the last one's return
                // value comes back, as with any multicast delegate call.
                return Events.GetSelectedPGInstance();
            }

            // No subscriber also yields null, so callers cannot tell it apart from a handler that
            // returned null.
            return null;
        }

        #endregion
    }
}
