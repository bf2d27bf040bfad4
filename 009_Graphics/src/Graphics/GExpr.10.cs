using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using ServiceCommonTypes;
using ServiceCommonTypes.Helpers;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Graphics
{
    public partial class GExpr : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDataErrorInfo, IDisposable, IEventHandler
    {
        #region GE_Tags

#if false // repeat of GExpr_117.cs
        public void SubscribeQualities(Kernel.Engine.IEngine eng, Boolean activate)
        {
            engine2 = eng;
            if (subscriptionCounts == null)
                subscriptionCounts = new Dictionary<ITagProperty, int>();

            if (!activate)
            {
                // A copy of the keys is iterated because UnsubscribeTagProperty removes entries
                // from subscriptionCounts during the loop.
                foreach (ITagProperty tp in new List<ITagProperty>(subscriptionCounts.Keys))
                    while (subscriptionCounts.ContainsKey(tp))
                        UnsubscribeTagProperty(tp);
                return;
            }

            String exp = GetExpressionForQuality();
            if (String.IsNullOrEmpty(exp)) return;

            if (exp.Contains('@'.ToString()))
            {
                TagEnumerator eS9 = new TagEnumerator(exp, new Dictionary<String, String>());
                while (eS9.MoveNext())
                {
                    TagKey? eD2 = eS9.Current;
                    if (eD2 == null) continue;
                    var name = eD2.TagFull;
                    // A leading '@' is stripped before lookup, so "@Pump1" is looked up as
                    // "Pump1".
                    if (name.StartsWith('@'.ToString()))
                        name = name.Substring(1);

                    // Only names resolving to property index 0 are handled here. Names that
                    // address a specific member are skipped.
                    if (new TagKey(ViewerTagManager.GetPropertyFromName(name)).PropertyIndex != 0)
                        continue;

                    TagKey gey = new TagKey(name, (Byte)116);
                    ITagProperty? txt1 = ViewerTagManager.GetTagProperty(gey, false);
                    // The property with index 4 is subscribed only when the one with index 116
                    // exists and is false.
                    if (txt1 == null || txt1.ValueBool)
                        continue;

                    txt1 = ViewerTagManager.GetTagProperty(new TagKey(name, (Byte)4), false);
                    if (txt1 != null)
                        SubscribeTagProperty(txt1);
                }
            }

            if (exp.Contains('#'.ToString()))
            {
                // For '#' tags the logical expression reports old and new screen tag lists through
                // OnUpdateScreenTagHandler.
                if (_lexpr is GLogicalExpr)
                    ((GLogicalExpr)_lexpr).RegisterUpdateScreenTagEvent(OnUpdateScreenTagHandler);
            }
        }

        public void SubscribeDynamicSize(IEngine eng, IEventHandler handler, Boolean active)
        {
            if (Expr.Contains('@') == false)
                return;

            // The expression must end in an index. For "@Vec[3]" the size is looked up under
            // "@Vec".
            if (!Expr.EndsWith("]"))
                return;
            var name = Expr;
            // This returns when there is no '[' or when it stands first, leaving no name before
            // it.
            if (name.LastIndexOf("[") <= 0)
                return;
            name = name.Substring(0, name.LastIndexOf("["));
            ITagProperty? txt1 = ViewerTagManager.GetDynamicVectorSize(name);
            if (txt1 == null)
                return;

            if (active)
            {
                // Each activation replaces sizeEvent, so deactivation unsubscribes only the most
                // recent one.
                sizeEvent = eng.CreateEvent(Kernel.Engine.EngEventType.EET_ALARM_MANAGEMENT, TagEventType.Asynchronous);
                sizeEvent.Info = txt1;
                sizeEvent.Handler = handler;

                // subscribe for dynamic size
                txt1.Subscribe(sizeEvent, true, false);
                return;
            }

            // Deactivating before any activation does nothing.
            if (sizeEvent == null)
                return;
            txt1.Subscribe(sizeEvent, false, false);
        }
#endif

        /******************* GE_Tags ********/
        private void SubscribeTagProperty(ITagProperty tp)
        {
            // Without an engine nothing is subscribed or counted, which is why SubscribeQualities
            // stores engine2 first.
            if (engine2 == null) return;
            if (propertyEvents == null)
                propertyEvents = new Dictionary<ITagProperty, IEvent>();

            // Only one event is created per tag property. Later subscriptions to the same property
            // only raise its count.
            if (!propertyEvents.ContainsKey(tp))
            {
                IEvent ev = engine2.CreateEvent(Kernel.Engine.EngEventType.EET_ALARM_MANAGEMENT, TagEventType.Asynchronous);
                ev.Id = 0;
                ev.Info = tp;
                ev.Handler = this;
                ev.Aux = "GExpr";
                tp.Subscribe(ev, true, false);
                propertyEvents.Add(tp, ev);
                ev.Set();
            }

            if (!subscriptionCounts.ContainsKey(tp))
            {
                subscriptionCounts.Add(tp, 1);
            }
            else
            {
                subscriptionCounts[tp] = subscriptionCounts[tp] + 1;
            }
        }
        private void UnsubscribeTagProperty(ITagProperty tp)
        {
            if (subscriptionCounts == null) return;
            if (!subscriptionCounts.ContainsKey(tp)) return;

            // Subscriptions are reference counted. The engine subscription is dropped only when
            // the last count is released.
            if (subscriptionCounts[tp] > 1)
                subscriptionCounts[tp] = subscriptionCounts[tp] - 1;
            else
            {
                subscriptionCounts.Remove(tp);
                if (!propertyEvents.ContainsKey(tp))
                    return;

                IEvent batev = propertyEvents[tp];
                tp.Subscribe(batev, false, false);
                propertyEvents.Remove(tp);
            }
        }

#if false // repeat of GExpr_117.cs
        public void OnUpdateScreenTagHandler(List<ITagProperty>? oldScreenTagProperties, List<ITagProperty>? newScreenTagProperties)
        {
            if (oldScreenTagProperties != null)
            {
                foreach (ITagProperty itp in oldScreenTagProperties)
                {
                    if (itp.Tag is TagKey)
                    {
                        ITagProperty t = ViewerTagManager.GetTagProperty(((TagKey)itp.Tag).Name, 4, true);  // quality IEvent must be used, other events (0) do not take changes
                        UnsubscribeTagProperty(t);
                    }
                }
            }
            if (newScreenTagProperties != null)
            {
                foreach (ITagProperty itp in newScreenTagProperties)
                {
                    TagKey? tk = itp.Tag as TagKey;
                    // A whole tag (index 0) is expanded so that each of its members goes through
                    // ProcessTag.
                    if (tk != null && tk.PropertyIndex == 0)
                    {
                        List<String> dest = ViewerTagManager.GetTagAllMembers(tk.Name);
                        dest.ForEach(ProcessTag);
                    }
                }
            }
            // The refresh is requested even when both lists are null.
            SetChanged("Expression");
        }

        public void ProcessEvent(IEvent ev)
        {
            // Any subscribed change only marks the expression for a screen refresh.
            SetChanged("Expression");
            return;
        }
#endif
        #endregion

#if false // repeat of GExpr_117.cs
        [OnDeserialized] 
        protected void Deserialized(StreamingContext context)
        {
            // DataContract deserialization skips constructors and field initializers, so the
            // editing flags are set again here after loading.
            _isLoading = true;
            canEvaluate = true;
            acceptStringConstants = true;
            acceptNumericConstants = true;
            isHandled = true;
            addressesITag = true;
            allowEdit = true;

            if (_lexpr != null)
            {
                _lexpr.Id = _id;
                // Property changes are forwarded only at runtime, not while editing.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    _lexpr.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                }
                // A saved function name takes precedence over the logical expression's own name.
                if (string.IsNullOrEmpty(m_sFunctionName))
                    m_sFunctionName = _lexpr.FunctionName;
            }
            else if (!assignToTextBox)
            {
                assignToTextBox = true;
            }
            cachedExpr = _expr;
        }

        public override string ToString()
        {
            string s = "";
            GLogicalUnit l = _lexpr as GLogicalUnit;
            if (l != null && !string.IsNullOrEmpty(l.ParentObjectName))
            {
                s += l.ParentObjectName;
            }
            s += PropertyName;
            return s;
        }

        public void UpdateLanguageExpression(string expr)
        {
            if(expr != null)
            {
                UpdateExpression(expr);
                return;
            }
            // A null expression clears the logical expression instead of being parsed.
            m_bIsExpression = false;
            _lexpr = null;
        }
#endif
    }
}
