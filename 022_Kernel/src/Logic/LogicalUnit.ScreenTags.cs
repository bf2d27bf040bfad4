/*
 * Keeps a logical unit's subscriptions to screen tags in step with the tags its compiled code
 * reports. UpdateRegisteredScreenTags calls that code's RetrieveScreenTagsName method by
 * reflection, compares the returned tags by reference with the set held in _subscribedScreenTags,
 * and moves the _ev subscriptions over to the new set. The compiled object's ScreenTagChanged
 * event is wired to ScreenTagsChangedHandler, which runs that update again with the last execution
 * parameters. Two properties scan SourceCode, with double-quoted text removed, for "@" and "#"
 * markers.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using ProjectLogLevel = ConfigSuite.ProjectSettings.LogLevel;

#endregion

namespace Kernel.Logic
{
    public partial class LogicalUnit : ILogicalUnit, IDisposable
    {
        /// <summary>
        /// The method does nothing unless _screenTags has entries, the retrieval method exists and
        /// _isSubscribed is true. Any exception is logged and not rethrown.
        /// </summary>
        public virtual void UpdateRegisteredScreenTags(object[] lst, bool forceSendProperties)
        {
            if (_screenTags == null || _screenTags.Count == 0) return;

            try
            {
                if (Methods == null) return;

                ITagProperty[] tgrp;
                if (!Methods.ContainsKey(RetrieveScreenTagsName)) return;
                if (Methods[RetrieveScreenTagsName] == null) return;

                // If lst is null or has the wrong length, it is padded or cut to the method's
                // parameter count. For example, with three parameters and lst = {5}, the arguments
                // become {5, default, default}, each default taken from that parameter's type.
                if (lst == null || lst.Length !=
                    Methods[RetrieveScreenTagsName].GetParameters().Length)
                {
                    var args = new object[Methods[RetrieveScreenTagsName].GetParameters().Length];

                    for (var i = 0;
                         i < Methods[RetrieveScreenTagsName].GetParameters().Length;
                         i++)
                    {
                        if (lst != null && i < lst.Length && lst[i] != null)
                            args[i] = lst[i];
                        else
                            args[i] = GetDefaultValue(Methods[RetrieveScreenTagsName].GetParameters().ElementAt(i).ParameterType);
                    }

                    lst = args;
                }

                tgrp = (ITagProperty[]) Methods[RetrieveScreenTagsName].Invoke(CompiledObject, lst);

                if (tgrp == null) return;

                if (tgrp.Length == 0) return;

                if (!_isSubscribed) return;

                var changed = false;
                var lstCh = new List<int>();

                // Tags are compared by reference, not by equality. With equal lengths, only the
                // positions whose tag object differs are recorded in lstCh.
                if (_subscribedScreenTags != null)
                {
                    if (_subscribedScreenTags.Length == tgrp.Length)
                    {
                        for (var i = 0; i < tgrp.Length; i++)
                            if ((object) _subscribedScreenTags[i] == (object) tgrp[i]) continue;
                            else
                            {
                                lstCh.Add(i);
                                changed = true;
                            }
                    }
                    else
                    {
                        // A change in length leaves lstCh empty, so every old tag is released
                        // below, not just some of them.
                        changed = true;
                    }
                }

                if (changed)
                {
                    if (lstCh.Count > 0)
                    {
                        foreach (var idx in lstCh)
                        {
                            // Only the old tags at the changed positions get the false-flag
                            // Subscribe call. Tags that stay the same keep their subscription.
                            if (_subscribedScreenTags[idx] != null)
                                _subscribedScreenTags[idx].Subscribe(_ev, false, false);
                        }
                    }
                    else
                    {
                        for (var i = 0; i < _subscribedScreenTags.Length; i++)
                        {
                            var old = _subscribedScreenTags[i];
                            if (old != null) old.Subscribe(_ev, false, false);
                        }
                    }
                }

                // If nothing changed, the array is not replaced and no new subscriptions are made.
                // Before any tags are held, the new array is always taken.
                if (changed || _subscribedScreenTags == null)
                {
                    _subscribedScreenTags = tgrp;

                    for (int i = 0; i < _subscribedScreenTags.Length; i++)
                    {
                        var mt = _subscribedScreenTags[i];

                        if (mt == null) continue;
                        // Tags kept from the old set are already subscribed. Skipping them avoids
                        // subscribing them twice and resending their properties.
                        if (mt.IsSubscribed(_ev)) continue;

                        mt.Subscribe(_ev, true, forceSendProperties);
                    }
                }

                // For source code that starts with "@", event registrations are refreshed too. The
                // last execution parameters are used if there are any, otherwise the arguments
                // just built.
                if (SourceCode.StartsWith("@")) UpdateRegisteredEvents(m_lastExecutionParams != null ? m_lastExecutionParams : lst, false);
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(ProjectLogLevel.MessageSeverity.Error, RuntimeSource.System, StringTable.LogicalUnit_ErrorScreenTagScubscription, ex);
            }
        }

        #region events

        /// <summary>
        /// Binds ScreenTagsChangedHandler to a ScreenTagChanged event on the compiled object, if
        /// its type has one. If the delegate cannot be built or attached, the exception is
        /// discarded and the method returns.
        /// </summary>
        private void RegisterEventHandler()
        {
            if (CompiledObject == null) return;

            EventInfo riseEv = null;

            riseEv =  CompiledObject.GetType().GetEvent("ScreenTagChanged");
            if (riseEv == null) return;

            var handlerType = riseEv.EventHandlerType;
            // GetMethod with only a name finds public methods only, which is why
            // ScreenTagsChangedHandler must stay public.
            var handler = typeof(LogicalUnit).GetMethod(nameof(ScreenTagsChangedHandler));
            try
            {
                var d = Delegate.CreateDelegate(handlerType, this, handler);

                riseEv.GetAddMethod().Invoke(CompiledObject, new object[] {d});
            }
            catch
            {
            }
        }
        private void UnregisterEventHandler()
        {
            if (CompiledObject == null) return;

            EventInfo riseEv = null;

            riseEv =  CompiledObject.GetType().GetEvent("ScreenTagChanged");
            if (riseEv == null) return;

            var handlerType = riseEv.EventHandlerType;
            var handler = typeof(LogicalUnit).GetMethod(nameof(ScreenTagsChangedHandler));
            try
            {
                // This is a new delegate object, but removal still works because delegates compare
                // equal when their target and method match the ones added in RegisterEventHandler.
                var d = Delegate.CreateDelegate(handlerType, this, handler);

                riseEv.GetRemoveMethod().Invoke(CompiledObject, new object[] { d });
            }
            catch
            {
            }
        }

        public bool HasTagExpression
        {
            get
            {
                string tmp = SourceCode;
                Match match = new Regex("\"(?<InQuote>[^\"]*)\"").Match(tmp);

                while(match.Success)
                {
                    // An empty pair of quotes ends the stripping. Any quoted text after it is kept
                    // and still checked for markers.
                    if (!string.IsNullOrEmpty(match.Groups["InQuote"].Value))
                    {
                        tmp = tmp.Replace(match.Groups["InQuote"].Value, "");
                        match = match.NextMatch();
                    }
                    else
                    {
                        break;
                    }
                }

                return tmp.Contains("@") || tmp.Contains("#");
            }
        }

        public bool HasScreenTagExpression
        {
            get
            {
                string tmp = SourceCode;
                Match match = new Regex("\"(?<InQuote>[^\"]*)\"").Match(tmp);

                while (match.Success)
                {
                    if (!string.IsNullOrEmpty(match.Groups["InQuote"].Value))
                    {
                        tmp = tmp.Replace(match.Groups["InQuote"].Value, "");
                        match = match.NextMatch();
                    }
                    else
                    {
                        break;
                    }
                }

                return tmp.Contains("#");
            }
        }
        #endregion

        /// <summary>
        /// The tag name passed in is not used. Any tag expression, "@" or "#", triggers a full
        /// update that forces properties to be sent for newly subscribed tags.
        /// </summary>
        public virtual void ScreenTagsChangedHandler(string screenTagName)
        {
            try
            {
                if (HasTagExpression)
                {
                    UpdateRegisteredScreenTags(m_lastExecutionParams, true);
                }
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(ProjectLogLevel.MessageSeverity.Error, RuntimeSource.System, "Error on screen Tag update handler", ex);
            }
        }
    }
}
