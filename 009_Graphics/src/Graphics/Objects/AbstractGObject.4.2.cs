/*
 * Part of the graphic object base class: it checks "#"-prefixed screen-tag strings against a
 * dictionary of known screen tags, attaches accept-value validators to the size, location and name
 * properties, and keeps duplicate-free subscriber lists for property-change and name-acceptance
 * notifications. ValidateScreenTags is static and reads only its arguments. RegisterEvents and
 * UnregisterEvents are meant to be called as a pair. Both do nothing once the object is disposed
 * or while LogicalCompiler.ValidatingApplication is set. Property-change handlers are kept both in
 * the base container and in the local propertyChangedHandler delegate, which SetChanged invokes.
 */
namespace Graphics.Objects
{
    using System;
    using System.Collections.Generic;
	using System.Linq;
    using System.Drawing;

    using Editors;
    using Kernel;
    using ConfigSuite.Security;
    using Kernel.Helpers;
    using Kernel.Logic;
    using Kernel.Tag;
    using ConfigSuite.Internationalization;

    public abstract partial class AbstractGObject : AbstractPropertyContainer, IGraphicObject
    {
        #region Public Methods

        /// <summary>
        /// Returns null when the text is not a screen tag, an empty string when the first parsed
        /// tag is valid and reports no error, and an error message otherwise.
        /// </summary>
        public static string ValidateScreenTags(string screenTag, Properties.DictionaryOfScreenTags ScreenTags)
        {
			// Only leading whitespace is ignored for this check.
			if (!screenTag.TrimStart().StartsWith('#'.ToString()))
			{
				return null;
			}

			string screenTagsString = "";
			string tagName = screenTag;
			if (tagName.StartsWith('#'.ToString()))
			{
				tagName = tagName.Remove(0, 1);
			}
			// The dictionary key is the base name. "#Motor.Speed[2]" becomes "Motor.Speed[2]",
			// then "Motor" after the cut at '.'. "#Arr[1].X" becomes "Arr[1]" and then "Arr" after
			// the cut at '['.
			if (tagName.Contains('.'))
			{
				tagName = tagName.Substring(0, tagName.IndexOf('.'));
			}
			if (tagName.Contains('['.ToString()))
			{
				tagName = tagName.Substring(0, tagName.IndexOf('['));
			}
			// An unknown name leaves screenTagsString empty instead of failing here.
			if (ScreenTags != null && ScreenTags.Dic.ContainsKey(tagName))
			{
				screenTagsString = ScreenTags.Dic[tagName];
			}

			string fullTag = screenTag;
			// Every trailing semicolon is stripped, so "#A;;" is parsed as "#A".
			while (fullTag.EndsWith(";"))
			{
				fullTag = fullTag.Remove(fullTag.Length - 1, 1);
			}

			var screenTagEnumerator = new ScreenTagEnumerator(fullTag, screenTagsString, false);
			// Only the first tag the enumerator yields is checked.
			if (screenTagEnumerator.MoveNext())
			{
				var validationMsg = "";
				// A null ScreenTags is reported as an invalid screen tag.
				if (ScreenTags == null || !screenTagEnumerator.Current.IsValid(ScreenTags.Dic))
				{
					validationMsg = screenTag + StringTable.tpErrorTagScrenTag;
				}
				else
				{
					KeyValuePair<EnumTagStringErrors, string> errorCode = screenTagEnumerator.Current.ErrorCode;
					if (errorCode.Key != EnumTagStringErrors.NoError)
					{
						validationMsg = string.Format("{0} - {1}", errorCode.Value, errorCode.Key);
					}
				}
				screenTagEnumerator.Dispose();
				return validationMsg;
			}
			screenTagEnumerator.Dispose();
			// Text that yields no tag at all gets the same message as an invalid tag.
			return screenTag + StringTable.tpErrorTagScrenTag;
        }


        /// <summary>
        /// Each handler added here is removed by UnregisterEvents under the same guards, so calls
        /// should be paired.
        /// </summary>
        public virtual void RegisterEvents()
        {
            if (!disposed)
            {
                if (!LogicalCompiler.ValidatingApplication)
                {
                    size.Width.RegisterOnAcceptValueDouble(AcceptObjectWidth);
                    size.Height.RegisterOnAcceptValueDouble(AcceptObjectHeight);

                    location.Top.RegisterOnAcceptValueDouble(AcceptObjectTop);
                    location.Left.RegisterOnAcceptValueDouble(AcceptObjectLeft);

                    Name.RegisterOnAcceptValue(validateGraphicObjectName);
                }
            }
        }

        public virtual void UnregisterEvents()
        {
            if (!disposed)
            {
                if (!LogicalCompiler.ValidatingApplication)
                {
                    size.Width.UnregisterOnAcceptValueDouble(AcceptObjectWidth);
                    size.Height.UnregisterOnAcceptValueDouble(AcceptObjectHeight);

                    location.Top.UnregisterOnAcceptValueDouble(AcceptObjectTop);
                    location.Left.UnregisterOnAcceptValueDouble(AcceptObjectLeft);

                    Name.UnregisterOnAcceptValue(validateGraphicObjectName);
                }
            }
        }

        #endregion Public Methods


        #region INotifyPropertyChanged Members

        /// <summary>
        /// Subscribers are stored in propertyChangedHandler, the delegate that SetChanged invokes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChangedHandler += value; }
            remove { propertyChangedHandler -= value; }
        }

        /// <summary>
        /// Does nothing when there are no subscribers.
        /// </summary>
        protected void SetChanged(string name)
        {
            if (propertyChangedHandler != null)
            {
                propertyChangedHandler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region IPropertyContainer

        public void RegisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
        {
            // During application validation, no handler is attached to either the base list or the
            // local list.
            if (LogicalCompiler.ValidatingApplication) 
                return;
          
            base.RegisterOnPropertyChanged(handler);
            if (propertyChangedHandler == null)
            {
                PropertyChanged += handler;
            }
            else
            {
                // Removes every handler whose method and target match, so re-registering the same
                // handler leaves exactly one subscription instead of stacking duplicates.
                UnregisterOnPropertyChanged(handler);
                PropertyChanged += handler;
            }
        }

        public void UnregisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
        {
            // Unlike registration, this runs even during application validation.
            base.UnregisterOnPropertyChanged(handler);
            if (propertyChangedHandler == null) return;
            // GetInvocationList returns a copy, so removing entries inside the loop does not
            // disturb the iteration.
            var invocationList = propertyChangedHandler.GetInvocationList();
            for (int i = 0; i < invocationList.Length; i++)
            {
                System.Delegate del = invocationList[i];
                // Matches on both method and target, so a handler from another instance
                // with the same method is kept.
                if (del.Method == handler.Method && del.Target == handler.Target)
                    PropertyChanged -= (System.ComponentModel.PropertyChangedEventHandler)del;
            }
        }

        public event AcceptGraphicObjectNameHandler AcceptGraphicObjectNameEvent
        {
            add { acceptGraphicNameSubscribers += value; }
            remove { acceptGraphicNameSubscribers -= value; }
        }

        /// <summary>
        /// Delegate.Equals compares target and method, so this method adds the same method on the
        /// same instance at most once.
        /// </summary>
        public virtual void RegisterAcceptGraphicObjectNameHandler(AcceptGraphicObjectNameHandler handler)
        {
            bool alreadyRegistered = false;
            if (acceptGraphicNameSubscribers != null)
            {
                Delegate[] dels = acceptGraphicNameSubscribers.GetInvocationList();
                for(int i = 0; i < dels.Length; i++)
                {
                    if (dels[i].Equals(handler))
                    {
                        alreadyRegistered = true;
                        break;
                    }
                }
            }
            if(!alreadyRegistered) AcceptGraphicObjectNameEvent += handler;
        }

        public virtual void UnregisterAcceptGraphicObjectNameHandler(AcceptGraphicObjectNameHandler handler)
        {
            if (acceptGraphicNameSubscribers != null)
            {
                Delegate[] dels = acceptGraphicNameSubscribers.GetInvocationList();
                for (int i = 0; i < dels.Length; i++)
                {
                    // Each matching entry triggers one removal, so a handler added several times
                    // directly through the event is fully removed.
                    if (dels[i].Equals(handler))
                        AcceptGraphicObjectNameEvent -= handler;
                }
            }
        }
        #endregion
    }
}
