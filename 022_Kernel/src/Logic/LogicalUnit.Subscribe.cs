/*
 * Manages how a logical unit subscribes to tag properties through a single engine event. Subscribe
 * switches the subscribed state. On activation it registers event handlers for an engine named
 * "Graphics", creates the event if none exists, and refreshes the tag subscriptions from the last
 * execution parameters when a tag expression is present. On deactivation it drops the compiled
 * methods, unsubscribes every tracked property and screen tag from the event, and disposes the
 * event. UpdateRegisteredEvents calls the compiled retrieve-tags method and swaps subscriptions
 * only when the returned set differs. _isSubscribed must be set before UpdateRegisteredEvents
 * runs, because that method does nothing while the unit is unsubscribed.
 */
using System;
using System.Linq;
using System.Reflection;
using ConfigSuite.Internationalization;
using Kernel.Messages;
using Kernel.Tag;
using Kernel.Engine;
using Kernel.Helpers;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace Kernel.Logic
{
    public partial class LogicalUnit : ILogicalUnit, IDisposable
    {
        #region public methods
        /// <summary>
        /// Subscription method: subscribe all Tags referenced by implementor instance.
        /// </summary>
        /// <param name="eng"></param>
        /// <param name="obj"></param>
        /// <param name="id"></param>
        /// <param name="activate"></param>
        public virtual void Subscribe(IEngine eng, object obj, int id, bool activate)
        {
            // Every exception is swallowed, so a failure partway through keeps whatever state was
            // already changed, such as the flipped _isSubscribed flag.
            try
            {
                // The engine reference is stored before the early return, so even a call that does
                // nothing else replaces it.
                _engine = eng;
                // A call that asks for the current state returns at once, so repeated activation
                // or deactivation has no further effect.
                if (activate == _isSubscribed)
                    return;

                _isSubscribed = activate;
                if (_isSubscribed)
                {
                    if (eng != null && eng.EngineName.Equals("Graphics"))
                        RegisterEventHandler();
                }
                else if (eng != null && eng.EngineName.Equals("Graphics"))
                {
                    UnregisterEventHandler();
                }

                if (activate)
                {
                    // The event is created only when none exists. Deactivation disposes it and
                    // sets it to null, so each activation cycle gets a new event whose Info and Id
                    // come from that call's arguments.
                    if (_ev == null)
                    {
                        _ev = _engine.CreateEvent(EngEventType.Simple, TagEventType.Asynchronous);
                        _ev.Info = obj;
                        _ev.Id = id;
                    }

                    if (HasTagExpression)
                    {
                        // Passing false means unchanged properties are not sent again when they
                        // are subscribed.
                        UpdateRegisteredEvents(m_lastExecutionParams, false);   //used for parsing rules
                        if (eng.EngineName.Equals("Graphics"))
                            UpdateRegisteredScreenTags(m_lastExecutionParams, false);
                    }
                }
                else
                {
                    // Clearing the method table and the compiled type resets the compiled lookup
                    // state for this unit.
                    if (_methods != null)
                    {
                        _compiledObjectType = null;
                        _methods.Clear();
                        _methods = null;
                    }
                    if (_subscribedProperties != null)
                    {
                        // Each non-null property is unsubscribed from this unit's event. The array
                        // is then released, so the next UpdateRegisteredEvents treats the returned
                        // set as new.
                        for (int i = 0; i < _subscribedProperties.Length; i++)
                        {
                            ITagProperty m = _subscribedProperties[i];
                            if (m != null)
                            {
                                m.Subscribe(_ev, false, false); 
                            }
                        }
                        _subscribedProperties = null;
                    }
                    if (_subscribedScreenTags != null)
                    {
                        foreach (ITagProperty m in _subscribedScreenTags)
                        {
                            if (m != null)
                                m.Subscribe(_ev, false, false);
                        }
                        _subscribedScreenTags = null;
                    }
                    // The event is disposed last, after every tracked property and screen tag has
                    // unsubscribed from it.
                    if (_ev != null)
                    {
                        _ev.Dispose();
                        _ev = null;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checks if logical unit must be always subscribed.
        /// Logical in this state must be created at Graphic/Gateway start
        /// and will be permanently subscribed to BaseTag.
        /// Every time BaseTag will be updated logical unit will triggered.
        /// </summary>
        public bool IsServiceLogic
        {
            get { return _isServiceLogic; }
            set { _isServiceLogic = value; }
        }
        #endregion

        #region private/protected methods

        /// <summary>
        /// Create default instance of object
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public object GetDefaultValue(Type type)
        {
            // A value type gives a boxed default, for example 0 for int. A reference type gives
            // null.
            if (type.IsValueType)
                return Activator.CreateInstance(type);

            return null;
        }
        /// <summary>
        /// Update tag list that must be subscribed to engine recognition thread.
        /// </summary>
        /// <param name="lst">Parameters passed to evaluateTags</param>
        /// <param name="forceSendProperties">bool: advanced developing flag. This flag allows to send Properties even if they haven't changed</param>
        public virtual void UpdateRegisteredEvents(object[] lst, bool forceSendProperties)
        {
            #region evaluate tags (rules)
            if (_eventTags?.Count > 0)
            {
                try
                {
                    if (Methods == null)
                        return;

                    if (!Methods.ContainsKey(RetrieveTagsName) || Methods[RetrieveTagsName] == null)
                        return;

                    ParameterInfo[] paramInfo = Methods[RetrieveTagsName].GetParameters();
                    ITagProperty[] tempSubscribedProperties = null;
                    // Arguments are rebuilt only when their count does not match the method's
                    // parameters. With parameters (int, string), lst {5} becomes {5, null}, and a
                    // null lst becomes {0, null}. Null entries are replaced only on this path.
                    if ((lst == null && paramInfo.Length > 0) || (lst != null && lst.Length != paramInfo.Length))
                    {
                        object[] items = new object[paramInfo.Length];
                        for (int i = 0; i < paramInfo.Length; i++)
                        {
                            if (lst == null || i >= lst.Length || lst[i] == null)
                            {
                                items[i] = GetDefaultValue(paramInfo.ElementAt(i).ParameterType);
                            }
                            else
                            {
                                items[i] = lst[i];
                            }
                        }
                        lst = items;
                    }

                    tempSubscribedProperties = (ITagProperty[])Methods[RetrieveTagsName].Invoke(CompiledObject, lst);
                    // An empty result leaves the existing subscriptions untouched.
                    if (tempSubscribedProperties.Length == 0)
                        return;

                    bool changed = false;
                    // The rules are still evaluated while the unit is unsubscribed, but nothing
                    // gets registered.
                    if (!_isSubscribed)
                        return;

                    if (_subscribedProperties != null)
                    {
                        // Properties are compared by reference and by position, so the same
                        // properties in a different order count as changed.
                        if (_subscribedProperties.Length == tempSubscribedProperties.Length)
                        {
                            for (int s = 0; s < _subscribedProperties.Length; s++)
                            {
                                if (_subscribedProperties[s] != tempSubscribedProperties[s])
                                {
                                    changed = true;
                                }
                            }
                        }
                        else
                        {
                            changed = true;
                        }
                    }

                    if (changed)
                    {
                        // The whole old set is unsubscribed before the new set is subscribed.
                        for (int s = 0; s < _subscribedProperties.Length; s++)
                        {
                            if (_subscribedProperties[s] != null)
                            {
                                _subscribedProperties[s].Subscribe(_ev, false, false);
                            }
                        }
                    }

                    // On the first call, when nothing is tracked yet, every returned property is
                    // subscribed. The IsSubscribed check prevents subscribing the same property
                    // twice.
                    if (changed || _subscribedProperties == null)
                    {
                        _subscribedProperties = tempSubscribedProperties;
                        for (int s = 0; s < _subscribedProperties.Length; s++)
                        {
                            ITagProperty property = _subscribedProperties[s];
                            if (property != null && !property.IsSubscribed(_ev))
                            {
                                property.Subscribe(_ev, true, forceSendProperties);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The inner exception's message is added in braces. Invoke wraps exceptions
                    // thrown inside the compiled method, so the inner one holds the real cause.
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.System, string.Format(StringTable.LogicalUnit_ErrorTagScubscription, ex.InnerException != null ? (" { " + ex.InnerException.Message + " }") : string.Empty), ex);
                }
            }
            #endregion
        }
        #endregion

    }
}
