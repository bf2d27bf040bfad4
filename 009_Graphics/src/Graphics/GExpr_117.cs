/*
 * Lets a graphic expression follow the quality of the tags it names, and the size of a dynamic
 * vector it indexes, and marks its "Expression" property changed when any of them signals.
 * SubscribeQualities stores the engine and creates subscriptionCounts, both of which SubscribeTag
 * and UnsubscribeTag rely on, so it must run before either. SubscribeTag keeps one engine event
 * per tag property in subscribedEvents and counts references in subscriptionCounts; UnsubscribeTag
 * releases the event only when that count drops to zero. The file also restores runtime flags
 * after deserialization and holds naming, language and disposal helpers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Kernel.Logic;
using Kernel.Tag;
using Kernel.Engine;
using ServiceCommonTypes.Tags;
using Kernel.Helpers;
using Graphics.Objects.Properties;

namespace Graphics
{
    public partial class GExpr : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDataErrorInfo, IDisposable, IEventHandler
    {
        /// <summary>
        /// With activate false, every counted quality subscription is released down to zero;
        /// otherwise each '@' tag in the quality expression gets its Quality property subscribed,
        /// unless its ValueOnBadQuality flag is true.
        /// </summary>
        public void SubscribeQualities(IEngine eng, bool activate)
        {
            engine = eng;
            if (subscriptionCounts == null)
                subscriptionCounts = new Dictionary<ITagProperty, int>();

            if (!activate)
            {
                // The keys are copied because UnsubscribeTag removes entries; the inner loop
                // repeats until the count, decremented once per call, is gone.
                foreach (ITagProperty quality in new List<ITagProperty>(subscriptionCounts.Keys))
                    while (subscriptionCounts.ContainsKey(quality))
                        UnsubscribeTag(quality);
                return;
            }

            string expr = GetExpressionForQuality();
            if (string.IsNullOrEmpty(expr))
                return;

            if (expr.Contains('@'))
            {
                TagEnumerator enumerator = new TagEnumerator(expr, new Dictionary<string, string>());
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current == null)
                        continue;

                    string sqname = enumerator.Current.TagFull;
                    if (sqname.StartsWith("@"))
                        sqname = sqname.Substring(1);

                    // Names that resolve to a member property index other than 0 are skipped, so
                    // only base tags get a quality subscription.
                    if (new TagKey(ViewerTagManager.GetPropertyFromName(sqname)).PropertyIndex != 0)
                        continue;

                    TagKey tk = new TagKey(sqname, (byte)PropArrayNames.ValueOnBadQuality);
                    if (tk == null)
                        continue;


                    ITagProperty tagPropComp = ViewerTagManager.GetTagProperty(tk, false);
                    if (tagPropComp == null)
                        continue;

                    if (tagPropComp.ValueBool)
                        continue;

                    tagPropComp = ViewerTagManager.GetTagProperty(new TagKey(sqname, (byte)PropArrayNames.Quality), false);
                    if (tagPropComp == null)
                        continue;

                    SubscribeTag(tagPropComp);
                }
            }

            if (!expr.Contains('#'))
                return;

            // A '#' in the expression means screen tags are involved, so a GLogicalExpr inner
            // expression reports screen tag swaps to OnUpdateScreenTagHandler.
            if (_lexpr is GLogicalExpr)
                ((GLogicalExpr)_lexpr).RegisterUpdateScreenTagEvent(new GLogicalExpr.UpdateScreenTag(OnUpdateScreenTagHandler));
        }

        public void SubscribeDynamicSize(IEngine eng, IEventHandler handler, bool active)
        {
            if (!Expr.Contains('@'))
                return;

            if (!Expr.EndsWith("]"))
                return;

            string expr = Expr;
            if (expr.LastIndexOf("[") <= 0)
                return;

            expr = expr.Substring(0, expr.LastIndexOf("["));

            ITagProperty membersSize = ViewerTagManager.GetDynamicVectorSize(expr);
            if (membersSize == null)
                return;

            if (active)
            {
                dynamicSizeEvent = eng.CreateEvent(EngEventType.ENGEVT_SIGNAL, TagEventType.Asynchronous);
                dynamicSizeEvent.Info = membersSize;
                dynamicSizeEvent.Handler = handler;
                membersSize.Subscribe(dynamicSizeEvent, true, false);
                return;
            }

            // Deactivation unsubscribes the stored event but leaves dynamicSizeEvent assigned.
            if (dynamicSizeEvent != null)
                membersSize.Subscribe(dynamicSizeEvent, false, false);
        }

        #region Private Methods

        /// <summary>
        /// Calling this twice for the same property creates one event and a count of 2; the first
        /// UnsubscribeTag lowers it to 1 and the second removes the event.
        /// </summary>
        void SubscribeTag(ITagProperty tagProperty)
        {
            IEvent ev = null;

            // Nothing is recorded without an engine, so SubscribeQualities must have set it first.
            if (null == engine)
                return;

            if (null == subscribedEvents)
                subscribedEvents = new Dictionary<ITagProperty, IEvent>();

            if (!subscribedEvents.ContainsKey(tagProperty))
            {
                ev = engine.CreateEvent(EngEventType.ENGEVT_SIGNAL, TagEventType.Asynchronous);
                ev.Id = 0;
                ev.Info = tagProperty;
                ev.Handler = this;
                ev.Aux = "GExpr";

                tagProperty.Subscribe(ev, true, false);

                subscribedEvents.Add(tagProperty, ev);
                // The event is signalled once right after subscribing.
                ev.Set();
            }

            if (!subscriptionCounts.ContainsKey(tagProperty))
            {
                subscriptionCounts.Add(tagProperty, 1);
                return;
            }

            subscriptionCounts[tagProperty] = subscriptionCounts[tagProperty] + 1;
        }

        /// <summary>
        /// Quality subscriptions of the replaced tags are released, and for each new base tag
        /// (property index 0) all its members are passed to ResolveTagProperty; the expression is
        /// marked changed either way.
        /// </summary>
        public void OnUpdateScreenTagHandler(List<ITagProperty> oldScreenTagProperties, List<ITagProperty> newScreenTagProperties)
        {
            if (null != oldScreenTagProperties)
            {
                foreach (ITagProperty prop in oldScreenTagProperties)
                {
                    if (!(prop.Tag is TagKey))
                        continue;

                    // Obtenemos el ITagProperty antiguo
                    ITagProperty oldTagProperty = ViewerTagManager.GetTagProperty(((TagKey)prop.Tag).Name, (byte)PropArrayNames.Quality, true);
                    UnsubscribeTag(oldTagProperty);
                }
            }

            if (null != newScreenTagProperties)
            {
                foreach (ITagProperty prop in newScreenTagProperties)
                {
                    if (!(prop.Tag is TagKey))
                        continue;

                    // Obtenemos el ITagProperty nuevo
                    TagKey newTag = prop.Tag as TagKey;

                    if (newTag.PropertyIndex == 0)
                    {
                        ViewerTagManager.GetTagAllMembers(newTag.Name).ForEach(ResolveTagProperty);
                    }
                }

            }

            SetChanged("Expression");
        }

        /// <summary>
        /// A count above 1 is only decremented; at 1 or less the entry is removed and the engine
        /// event is unsubscribed and forgotten.
        /// </summary>
        void UnsubscribeTag(ITagProperty tagProperty)
        {
            if (!subscriptionCounts.ContainsKey(tagProperty))
                return;

            // Restamos la cuenta y si 0, eliminamos el evento
            if (subscriptionCounts[tagProperty] <= 1)
            {
                subscriptionCounts.Remove(tagProperty);
            }
            else
            {
                subscriptionCounts[tagProperty] = subscriptionCounts[tagProperty] - 1;
                return;
            }


            if (!subscribedEvents.ContainsKey(tagProperty))
                return;

            IEvent evt = subscribedEvents[tagProperty];
            tagProperty.Subscribe(evt, false, false);
            subscribedEvents.Remove(tagProperty);
        }

        /// <summary>
        /// Any signalled event, whether quality or dynamic size, is treated as a change of the
        /// expression.
        /// </summary>
        public void ProcessEvent(IEvent ev)
        {
            SetChanged("Expression");
        }


        [OnDeserialized]
        protected void Deserialized(StreamingContext context)
        {
            // Serialization does not carry these flags, so they are set here; cachedExpr is then
            // aligned with the restored _expr.
            _isLoading = true;

            canEvaluate = true;
            acceptStringConstants = true;
            acceptNumericConstants = true;
            isInitialized = true;
            addressesTag = true;
            isDeserialized = true;

            if (_lexpr != null)
            {
                _lexpr.Id = _id;

                // The inner expression only reports property changes back to this object when
                // running in runtime mode.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                    _lexpr.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));

                // An empty function name is taken from the inner expression.
                if (string.IsNullOrEmpty(m_sFunctionName))
                    m_sFunctionName = _lexpr.FunctionName;
            }
            else if (!assignToGTextBox)
            {
                assignToGTextBox = true;
            }

            cachedExpr = _expr;
        }
		#endregion


        #region Overrides

        /// <summary>
        /// The parent object name is prefixed without a separator, so parent "Panel1" and property
        /// "Text" give "Panel1Text".
        /// </summary>
        public override string ToString()
        {
            string name = "";

            GLogicalUnit lunit = _lexpr as GLogicalUnit;
            if (lunit != null)
            {
                if (!String.IsNullOrEmpty(lunit.ParentObjectName))
                    name += lunit.ParentObjectName;
            }

            name += PropertyName;
            return name;
        }
        #endregion

        #region Utils

        /// <summary>
        /// A null expression drops the inner expression and clears the expression flag instead of
        /// compiling code.
        /// </summary>
        public void UpdateLanguageExpression(string expr)
        {
            if (expr == null)
            {
                _lexpr = null;
                m_bIsExpression = false;
                return;
            }

            SetExpressionCode(expr);
        }


        /// <summary>
        /// Only plain text expressions go to the language dictionary; anything containing a '@' or
        /// '#' marker is left out.
        /// </summary>
        public virtual void UpdateLanguageDictionary()
        {
            if (!LanguageHelper.IsLanguageEnabled)
                return;

            if (string.IsNullOrEmpty(Expr))
                return;

            if (Expr.Contains('@'))
                return;

            if (Expr.Contains('#'))
                return;

            LanguageHelper.UpdateLanguageDictionary(Expr);
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Follows the disposable pattern: Dispose(true) does the work and the finalizer call is
        /// then suppressed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
