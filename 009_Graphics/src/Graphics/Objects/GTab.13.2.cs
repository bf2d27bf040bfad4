/*
 * Generates the web-page script for a tab control and routes keyboard hotkeys to its tabs.
 * HTMLExpressions combines several pieces: tooltip code, a language block from
 * BuildLanguageScript, and dynamic colour bindings for the tab links, the tab text and the
 * selected header. HTMLLanguageCode returns the same language block plus client code that passes
 * the current language to the selected tab's iframe. GetRegisteredHotKeys fills two maps: the
 * caller's shared map from hotkey to objects, and the private hotKeyBindings map from hotkey to
 * tab indices. ExecuteHotKey reads hotKeyBindings, so registration must run before any hotkey is
 * executed.
 */
using Graphics.Objects.Properties;
using System;
using System.Collections.Generic;
using Kernel.Security;

using System.Linq;
using System.Windows.Controls;
using ConfigSuite.AttributeHelper;

using Kernel.Logic;

namespace Graphics.Objects {
	/// <summary>
	/// Represents a TabControl object.
	/// </summary>
	public partial class GTab : AbstractGObjectWithoutAction, System.ICloneable {
		/// <summary>
		/// Converts the object to HTML language suitable for the web interface. The language is dynamic and will change it's output according to dynamic properties.
		/// </summary>
		/// <value>The valid code in HTML language, according to the file type being created.</value>
		public override string HTMLExpressions {
			get {
				// The base output is computed first but appended last, so this control's script
				// comes before it.
				string baseExpressions = base.HTMLExpressions;

				// Create resulting tabcontrol string
				string ret = "";

				// Only tooltips whose expression contains tags get live tooltip code here;
				// tag-free tooltips become a static title inside BuildLanguageScript.
				if (Tooltip.LogicalExpr != null && ((ILogicalUnit)Tooltip.LogicalExpr).HasTagExpression)
					ret += HTMLToolTipCode;

				string languageScript = BuildLanguageScript(false);
				if (!string.IsNullOrEmpty(languageScript))
				{
					ret += "\n\t\t\t$(document).ready(function() {\n";
					ret += languageScript;
					ret += "\t\t\t});\n";
				}

				// lstDyns is passed by ref to each dynamic property and keeps growing across all
				// three, collecting script function names to call at page load; lstIds holds one
				// target element id per tab.
				List<string> lstDyns = new List<string>();
				List<string> lstIds = new List<string>();

				if (Background.IsDynamic)
				{
					// Relies on itemIds having at least as many entries as ColumnsFields. Hyphens
					// are stripped, so Name "T" and item id "a-b" give "linkTab".
					for (int i = 0; i < TabConfig.ColumnsFields.Count; i++)
						lstIds.Add("link" + Name.Text + itemIds[i].Replace("-", ""));

					ret += Background.GetHTMLDynamicExpressions(ParentDocument, "div" + Name.Text,
						"background", ref lstDyns, lstIds, false, "", "", "", "");
				}

				if (Foreground.IsDynamic)
				{
					// Cleared so the foreground colour targets the per-tab span ids instead of the
					// link ids left over from the background step.
					lstIds.Clear();
					for (int i = 0; i < TabConfig.ColumnsFields.Count; i++)
						lstIds.Add("span" + Name.Text + itemIds[i].Replace("-", ""));

					ret += Foreground.GetHTMLDynamicExpressions(ParentDocument, "div" + Name.Text,
						"color", ref lstDyns, lstIds, false, "", "", "", "");
				}

				if (BackgroundHeader.IsDynamic)
				{
					lstIds.Clear();

					// No id list is passed; the callback instead finds the li at the client-side
					// index variable named from Name.Text plus "SelectedIndex" and sets its
					// background.
					ret += BackgroundHeader.GetHTMLDynamicExpressions(ParentDocument, Name.Text,
						"selectedBackground", ref lstDyns, null, false, string.Empty, string.Empty, string.Empty,
						 $@"(color) => {{ document.querySelectorAll(""#{Name.Text} li"")[{Name.Text}SelectedIndex].style.background = color;}}");
				}

				// Each collected function name becomes one call inside the document-ready handler.
				if (lstDyns.Count > 0 || !string.IsNullOrEmpty(languageScript))
				{
					ret += "\n\t\t\t$(document).ready(function() {\n";

					if (!string.IsNullOrEmpty(languageScript))
						ret += languageScript;

					foreach (string dyn in lstDyns)
						ret = string.Concat(ret, "\t\t\t", dyn, "();\n");

					ret += "\t\t\t});\n";
				}

				return ret + baseExpressions;
			}
		}

		/// <summary>
		/// Converts the object to HTML language suitable for the web interface. The language is static and will not change it's output, even with dynamic properties.
		/// </summary>
		/// <value>The valid code in HTML language, according to the file type being created.</value>
		public override string HTMLLanguageCode {
			get {
				var result = BuildLanguageScript(true);
				return result;
			}
		}

		/// <summary>
		/// Returns an empty string when languages are disabled. When includeClientLogic is true, it
		/// also builds a switch over the selected index. Unlike HTMLExpressions, the span ids here
		/// keep itemIds unchanged.
		/// </summary>
		private string BuildLanguageScript(bool includeClientLogic)
		{
			// Create resulting tab control string
			string ret = "", s1 = "";

			string lstID = Name.Text;

			// Support for language
			if (!Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
				return ret;

			for (int i = 0; i < TabConfig.ColumnsFields.Count; i++) {
				GTabItem obj = TabConfig.ColumnsFields[i];

				if(!string.IsNullOrEmpty(obj.PHeader.Text))
					ret = ret + "\t\t\t\tdocument.getElementById('span" + lstID + itemIds[i] + "').textContent = " +
						Kernel.Helpers.LanguageHelper.GetHtmlLanguegeValue(obj.PHeader.Text, true);

				if (includeClientLogic)
				{
					// Backslashes become hyphens, so tab 2 with path "A\B" under Name "T" yields
					// case 2 setting tabSelectedName to 'TA-B'.
					string path = obj.Path.Replace("\\", "-");
					s1 = s1 + "\t\t\t\t\tcase " + i + ":\n";
					s1 = s1 + "\t\t\t\t\t\ttabSelectedName = '" + Name.Text + path + "';\n";
					s1 = s1 + "\t\t\t\t\t\tbreak;\n";
				}
			}

			// Tooltip
			if (!string.IsNullOrEmpty(Tooltip.Expression))
			{
				// The logical expression is built on demand before its tags are checked.
				if (Tooltip.LogicalExpr == null)
					Tooltip.UpdateLanguageExpression(Tooltip.Expression);

				if (!((ILogicalUnit)Tooltip.LogicalExpr).HasTagExpression)
					ret = ret + "\t\t\t\tdocument.getElementById('" + lstID + "').title = " +
						Kernel.Helpers.LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
			}

			if (includeClientLogic)
			{
				// The generated code finds the div of the selected tab and calls SetLanguage on
				// its first iframe's window, if that function exists.
				ret += "\t\t\t\tvar tabSelectedName;\n" +
						"\t\t\t\tswitch(" + lstID + "SelectedIndex) {\n" +
						s1 +
						"\t\t\t\t}\n" +
						"\t\t\t\tvar divTab = document.getElementById(tabSelectedName);\n";
				ret += "\t\t\t\tif(divTab != undefined) {\n" +
						"\t\t\t\t\tvar iframesTab = divTab.getElementsByTagName('iframe');\n" +
						"\t\t\t\t\tif(iframesTab != undefined && iframesTab.length > 0) {\n" +
						"\t\t\t\t\t\tvar windowTab = iframesTab[0].contentWindow;\n";
				ret += "\t\t\t\t\t\tif(windowTab != undefined && windowTab['SetLanguage'] != undefined)\n" +
						"\t\t\t\t\t\t\twindowTab['SetLanguage'](AppLanguage);\n";
				ret += "\t\t\t\t\t}\n" +
					"\t\t\t\t}\n";
			}

			return ret;
		}

		/// <summary>
		/// Registers Hotkeys to the GObject.
		/// </summary>
		/// <param name="registeredHotKeys"></param>
		public override void GetRegisteredHotKeys(Dictionary<GHotKeys, List<IGraphicObject>> registeredHotKeys) {
			// Rebuilt on every call, so stale index bindings from earlier registrations are
			// dropped; keys are matched through HotKeyComparer.
			hotKeyBindings = new Dictionary<GHotKeys, List<int>>(new HotKeyComparer());
			foreach (GTabItem fieldItem in TabConfig.ColumnsFields) {
				if (fieldItem.HotKey != null && !string.IsNullOrEmpty(fieldItem.HotKey.HKKey)) {
					try {
						// The first object to claim a key creates the shared list with itself as
						// its only entry.
						if (!registeredHotKeys.ContainsKey(fieldItem.HotKey)) {
							List<IGraphicObject> lstGObject = new List<IGraphicObject> {
								this
							};
							registeredHotKeys.Add(fieldItem.HotKey, lstGObject);

							//register hotkeys
							RegisterHotKeyIndexes(fieldItem);
						} else {
							// Prevents this object from appearing twice when several of its tabs
							// share one key.
							if (!registeredHotKeys[fieldItem.HotKey].Exists(IsSelf)) {
								registeredHotKeys[fieldItem.HotKey].Add(this);
							}

							// Several tabs with the same key add to one index list; ExecuteHotKey
							// uses the last one.
							if (hotKeyBindings.ContainsKey(fieldItem.HotKey))
								hotKeyBindings[fieldItem.HotKey].Add(TabConfig.ColumnsFields.IndexOf(fieldItem));
							else RegisterHotKeyIndexes(fieldItem);
						}
					} catch (System.ArgumentException) { }
				}
			}
		}

		private void RegisterHotKeyIndexes(GTabItem fieldItem)
		{
			List<int> listOfIndices = new List<int>()
			{
				TabConfig.ColumnsFields.IndexOf(fieldItem)
			};

			hotKeyBindings.Add(fieldItem.HotKey, listOfIndices);
		}

		/// <summary>
		/// Unregisters Hotkeys from the GObject.
		/// </summary>
		/// <param name="registeredHotKeys"></param>
		public override void RemoveRegisteredHotKeys(Dictionary<GHotKeys, List<IGraphicObject>> registeredHotKeys) {
			if (TabConfig != null && TabConfig.ColumnsFields != null) {
				foreach (GTabItem fieldItem in TabConfig.ColumnsFields) {
					if (fieldItem.HotKey != null && !string.IsNullOrEmpty(fieldItem.HotKey.HKKey)) {
						try {
							if (registeredHotKeys.ContainsKey(fieldItem.HotKey)) {
								// The whole entry is removed only when this object is its sole
								// registrant; in shared entries, only this object is dropped.
								if (registeredHotKeys[fieldItem.HotKey].Count == 1 && registeredHotKeys[fieldItem.HotKey].Exists(IsSelf))
									registeredHotKeys.Remove(fieldItem.HotKey);
								else if (registeredHotKeys[fieldItem.HotKey].Count > 1)
									registeredHotKeys[fieldItem.HotKey].Remove(this);
							}
						} catch (System.ArgumentException) { }
					}
				}
			}
		}

		/// <summary>
		/// Executes an Hotkey action on the GObject.
		/// </summary>
		/// <param name="hotKey"></param>
		/// <param name="action"></param>
		public override void ExecuteHotKey(GHotKeys hotKey, HotKeyExecuteAction action) {
			// Disposed controls ignore hotkeys.
			if (disposed)
				return;

			try {
				// Exceptions are swallowed, including a missing binding for a key this control
				// never registered.
				if (PermissionHandler.CanEditDoAction(this)) {
					if (!IsEnabled.ExpressionBool) {
						return;
					}

					if (action == HotKeyExecuteAction.Press) {
						// Only Press changes the selection, to the last tab index bound to the
						// key.
						m_oTab.SelectedIndex = hotKeyBindings[hotKey].Last();
					}
				}
			}
			catch (Exception) {}
		}
	}
}
