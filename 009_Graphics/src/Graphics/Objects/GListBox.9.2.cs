/*
 * Keeps at most one dynamic-size subscription per tag and index for the list box, withdrawing any
 * earlier one before making a new one. The size tag and its event are stored in two dictionaries
 * under the same key, and the event names this object as its handler.
 */
using Editors;
using System;
using Graphics.Shapes;
using System.Xml.Linq;
using System.Collections.Generic;
using Graphics.Objects.Properties;
using Kernel.Tag;
using System.Linq;
using System.Windows.Controls;
using LibVLCSharp;
using Graphics.Player;


namespace Graphics.Objects {
	internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals {
		private void SubscribeTagSize(string tagName, int index, bool activate, string member = "") {
			if(tagName.Contains('#'))
				tagName = GetScreenTagName(tagName, true);
			tagName = tagName.ToUpper();									//prendo il nome in maiuscolo
			if(m_dpDynamicSize == null)
				m_dpDynamicSize = new Dictionary<GListBoxRuntimeItem, ITagProperty>();
			if(m_deDynamicEvents == null)
				m_deDynamicEvents = new Dictionary<GListBoxRuntimeItem, IEvent>();
			// The key text is tag and member joined by ';' and upper-cased, so tag "level" with no
			// member gives "LEVEL;".
			string lControlName = string.Format("{0};{1}", tagName, member).ToUpper();
			GListBoxRuntimeItem lRtItem = new GListBoxRuntimeItem() { TagName = lControlName, Index = index };
			if(m_dpDynamicSize.ContainsKey(lRtItem)) {
				if(m_deDynamicEvents.ContainsKey(lRtItem)) {
					m_dpDynamicSize[lRtItem].Subscribe(m_deDynamicEvents[lRtItem], false, false);	//elimina registrazione precedente, passando la stessa instanza dell'evento
					lock(m_deDynamicEvents) {
						m_deDynamicEvents.Remove(lRtItem);
					}
				}
				m_dpDynamicSize.Remove(lRtItem);
			}
			// When deactivating, the method stops here, after dropping the old subscription.
			if(!activate)
				return;
			
			ITagProperty lDynSizeTag = null;
			lDynSizeTag = ViewerTagManager.GetDynamicVectorSize(tagName);
			// If no dynamic size tag exists for the name, nothing is registered and the earlier
			// entry stays removed.
			if(lDynSizeTag != null) {
				m_dpDynamicSize.Add(lRtItem, lDynSizeTag);
				IEvent lEvtForTags = _engine.CreateEvent(Kernel.Engine.EngEventType.Simple, Kernel.Tag.TagEventType.Asynchronous);
				lEvtForTags.Id = 2;												// evento di DynamicSize
				lEvtForTags.Info = m_dpDynamicSize[lRtItem];
				lEvtForTags.Handler = this;
				lock(m_deDynamicEvents) {
					m_deDynamicEvents.Add(lRtItem, lEvtForTags);
				}
				m_dpDynamicSize[lRtItem].Subscribe(lEvtForTags, activate, false);
				return;
			}
		}
	}
}
