/*
 * Builds the client-side JavaScript for a tab control as one string, from the control's name, its
 * tab items and its scroll flags. Visibility and enabled expressions are first turned into watcher
 * functions, which are collected separately. The property then adds the jQuery UI tabs setup, a
 * selection handler that empties every pane and loads the chosen tab's page, the first tab's
 * initial load, optional hotkeys and optional scroll hiding. The watcher functions go at the end.
 * Each read rebuilds childNames and may add entries to UsedItems, which later steps consult to
 * learn which control first recorded a background name.
 */
using System;
using System.Collections.Generic;

namespace Graphics.Objects
{
	public partial class GTab : AbstractGObjectWithoutAction, ICloneable
	{
		public override string HTMLLogics
		{
			get
			{
				string result;
				var url = ParentDocument.WebRelativePath;
				// childNames is reset on each read so repeated reads do not pile up paths; the
				// loop further down refills it with every item's Path.
				childNames = new List<string>();
				// The overflow values are only written into the generated HideTabScroll function,
				// which is emitted only when at least one scroll direction is off.
				string overflowX = "hidden";
				string overflowY = "hidden";
				if(HorizontalScroll.Value)
				{
					overflowX = "auto";
				}
				if(VerticalScroll.Value)
				{
					overflowY = "auto";
				}

				// index follows TabConfig.ColumnsFields order and also indexes backgroundNames, so
				// backgroundNames needs at least as many entries as there are items.
				int index = 0;
				string expressions = "";
				foreach(GTabItem item in TabConfig.ColumnsFields)
				{
					// Enabled watchers are built only when the expression contains '@'; the
					// literal "false" case is handled later in the tabs create callback.
					bool enabledHasTags = item.IsEnabled.Expression != null && item.IsEnabled.Expression.Contains("@");
					string enabledFunction = "Expr_" + Name.Text + backgroundNames[index] + "_Enabled";
					if(item.IsVisible.Expression != null)
					{
						string visibleScript = "";
						string visibleTags = "";
						string visibleList = "";
						// Parse returns the condition as JavaScript and fills visibleTags; with no
						// tags there is nothing to watch, so visibleScript stays empty.
						string visibleCondition = ParentDocument.Parse(item.IsVisible.Expression, out visibleTags, false, false).TrimEnd('\n');
						if(visibleTags != "")
						{
							string visibleFunction = "Expr_" + Name.Text + backgroundNames[index] + "_Visible";
							string visibleFirstTime = "firstTime" + Name.Text + backgroundNames[index] + "_Visible";
							visibleScript += "\t\t\tvar " + visibleFirstTime + " = true;\n";
							visibleScript += "\t\t\tfunction " + visibleFunction + "()\n\t\t\t{\n";
							visibleList += visibleFunction + "$" + visibleTags;
							// The generated test turns the result into an upper-case string, so
							// boolean false, "false" in any case, and 0 all take the false branch;
							// a result of "False" becomes 'FALSE'.
							visibleCondition = "(" + visibleCondition + ").toString().toUpperCase()";
							visibleScript += "\t\t\t\tif(" + visibleCondition + " == 'FALSE' || " + visibleCondition + " == '0'){\n";
							// The firstTime variable is true only for the first call of the
							// generated function, because it is cleared after each call.
							visibleScript += "\t\t\t\t\t" + Name.Text + ".SetVisibilityTag(" + index + ",false," + visibleFirstTime + ");\n";
							visibleScript += "\t\t\t\t}else{\n";
							visibleScript += "\t\t\t\t\t" + Name.Text + ".SetVisibilityTag(" + index + ",true," + visibleFirstTime + ");\n";
							visibleScript += "\t\t\t\t}\n";
							visibleScript += "\t\t\t\t" + visibleFirstTime + " = false;\n";
							// The "function$tags" string goes through ParseAddExpressionTags
							// before it is registered with AddExpressionToList.
							visibleScript += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(visibleList) + "');\n";
						}
						expressions += visibleScript;
					}
					if(enabledHasTags)
					{
						string enabledScript = "";
						string enabledTags = "";
						string enabledList = "";
						string enabledFirstTime = "firstTime" + Name.Text + backgroundNames[index] + "_Enabled";
						enabledScript += "\t\t\tvar " + enabledFirstTime + " = true;\n";
						enabledScript += "\t\t\tfunction " + enabledFunction + "()\n\t\t\t{\n";
						// Unlike the visible branch, the enabled script is appended only when tags
						// were found; if there are none, the start built above is dropped.
						string enabledCondition = ParentDocument.Parse(item.IsEnabled.Expression, out enabledTags, false, false).TrimEnd('\n');
						if(enabledTags != "")
						{
							enabledList = enabledFunction + "$" + enabledTags;
							enabledCondition = "(" + enabledCondition + ").toString().toUpperCase()";
							enabledScript += "\t\t\t\tif(" + enabledCondition + " == 'FALSE' || " + enabledCondition + " == '0'){\n";
							enabledScript += "\t\t\t\t\t" + Name.Text + ".SetIsEnabledTag(" + index + ",false," + enabledFirstTime + ");\n";
							enabledScript += "\t\t\t\t}else{\n";
							enabledScript += "\t\t\t\t\t" + Name.Text + ".SetIsEnabledTag(" + index + ",true," + enabledFirstTime + ");\n";
							enabledScript += "\t\t\t\t}\n";
							enabledScript += "\t\t\t\t" + enabledFirstTime + " = false;\n";
							enabledScript += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(enabledList) + "');\n";
							expressions += enabledScript;
						}
					}
					index++;
				}

				// tabsbeforeactivate passes the new tab's position to the generated
				// SelectionChange before jQuery UI switches panels.
				result = "\n\t\t$(\"#" + Name.Text + "\").on(\"tabsbeforeactivate\", function(event, ui) {\n";
				result += "\t\tvar index = ui.newTab.index();\n";
				result += "\t\t" + Name.Text + "SelectionChange(event, index);\n\t\t});\n";
				string itemOffset = Name.Text + "ItemOffset";
				// The offset defaults to 10. When the first tab's link element exists, it becomes
				// that element's bottom edge plus 2: offsetTop 5 and offsetHeight 30 give 37.
				result += "\t\tvar " + itemOffset + " = 10;\n";
				if(TabConfig.ColumnsFields.Count > 0)
				{
					result += "\t\tvar defaultTabItem = $('#link" + Name.Text + backgroundNames[0] + "')\n";
					result += "\t\tif(defaultTabItem.length > 0)\n";
					result += "\t\t\t" + itemOffset + " = defaultTabItem[0].offsetHeight + defaultTabItem[0].offsetTop + 2;\n";
				}
				result += "\t\tfunction " + Name.Text + "SelectionChange(event, index) {\n";
				result += "\t\t\tlet tabs = document.querySelectorAll(\"#" + Name.Text + " li\");\n";
				// The handler reads the previously selected tab's background. It takes the
				// unselected look from tab 1 if the old selection was 0 and there are several
				// tabs, else from tab 0. It paints every tab with that look and then paints the
				// new tab with the saved background.
				result += "\t\t\tlet selectedBackground = tabs[" + Name.Text + "SelectedIndex].style.background;\n";
				result += "\t\t\tlet background = tabs[" + Name.Text + "SelectedIndex == 0 && tabs.length > 1 ? 1 : 0].style.background;\n";
				result += "\t\t\t" + Name.Text + "SelectedIndex = index;\n";
				result += "\t\t\ttabs.forEach(tab => tab.style.background = background);\n";
				result += "\t\t\ttabs[" + Name.Text + "SelectedIndex].style.background = selectedBackground;\n";
				int i = 0;
				bool first = true;
				for(int tab = 0; tab < backgroundNames.Count; tab++)
				{
					// Every pane is emptied before one is reloaded, so only the active tab's page
					// remains loaded.
					result += "\t\t\t$('#" + Name.Text + backgroundNames[tab] + "').html(\"\");\n";
				}
				foreach(GTabItem item in TabConfig.ColumnsFields)
				{
					// Items become an if/else-if chain on index. Each page URL is the document's
					// web path plus the item Path, with backslashes changed to slashes and
					// "__tab__.html" appended.
					result += "\t\t\t" + ((first) ? "" : "else ") + "if (index === " + i + ") {\n";
					result += "\t\t\t\t$('#" + Name.Text + backgroundNames[i] + "').load(\"" + url + item.Path.Replace( "\\", "/") + "__tab__.html\");\n";
					result += "\t\t\t\t$('#" + Name.Text + backgroundNames[i] + "')[0].style.cssText = \"position:absolute; margin:4px; z-index:-6;\";\n";
					result += "\t\t\t}\n";
					// A background name is recorded only once, as "position.controlName"; the
					// third item of a control named T stores "2.T".
					if(!UsedItems.ContainsKey(backgroundNames[i]))
					{
						UsedItems.Add(backgroundNames[i], i.ToString() + "." + Name.Text);
						first = false;
					}
					i++;
				}
				result += "\t\t}\n";

				result += "\t\t$(\"#" + Name.Text + "\").on(\"tabscreate\", function( event, ui ) {});\n";
				result += "\t\t$(\"#" + Name.Text + "\").tabs({\n";
				result += "\t\t\tcreate: function(event, ui)\n\t\t\t{";
				int z = 0;
				foreach(GTabItem item in TabConfig.ColumnsFields)
				{
					// Only the exact literal "false" disables or hides a tab at creation; other
					// expressions are left to the watchers.
					if(item.IsEnabled.Expression == "false")
					{
						result += "$(\"#" + Name.Text + "\").tabs(\"disable\"," + z + ");\n";
					}
					if(item.IsVisible.Expression == "false")
					{
						result += "\t\t\t\t$(\"#link" + Name.Text + backgroundNames[z] + "\").hide();\n";
						result += "\t\t\t\t$(\"#" + Name.Text + backgroundNames[z] + "\").hide();\n";
					}
					z++;
				}
				result += "event.preventDefault();}\n\t\t});\n";
				// The current options are reapplied with active and disabled taken from the page
				// object that has the control's name.
				result += "\t\tvar options" + Name.Text + " = $('#" + Name.Text + "').tabs( 'option' );\n";
				result += "\t\toptions" + Name.Text + ".active = " + Name.Text + ".active;\n";
				result += "\t\toptions" + Name.Text + ".disabled = " + Name.Text + ".disabledTabs;\n";
				result += "\t\t$(\"#" + Name.Text + "\").tabs(options" + Name.Text + ");\n";

				int g = 0;
				bool firstItem = true;
				Dictionary<int, Properties.GHotKeys> keys = new Dictionary<int, Properties.GHotKeys>();
				foreach(GTabItem item in TabConfig.ColumnsFields)
				{
					if((item.HotKey != null) && !string.IsNullOrEmpty(item.HotKey.HKKey))
					{
						keys.Add(g, item.HotKey);
					}
					childNames.Add(item.Path);
					// Only the first item's page is loaded up front; the others load when they are
					// selected.
					if(firstItem)
					{
						bool loaded = false;
						foreach(string key in UsedItems.Keys)
						{
							// If another control recorded the first item's background name, the
							// load depends on it. When that control's active tab equals the
							// recorded position, SelectionChange runs after 20 ms; otherwise the
							// page loads directly.
							if(key.Equals(backgroundNames[g]))
							{
								string usedTab;
								UsedItems.TryGetValue(key, out usedTab);
								// usedTab has the form "index.name": the part before the first dot
								// is parsed as the position, and the rest is the name of the
								// control that recorded it.
								int activeIndex = int.Parse(usedTab.Substring(0, usedTab.IndexOf(".")));
								usedTab = usedTab.Substring(usedTab.IndexOf(".") + 1);
								if(usedTab != Name.Text)
								{
									result += "\t\tvar active = $('#" + usedTab + "').tabs('option', 'active');\n";
									result += "\t\tif (active == " + activeIndex + ") {\n";
									result += "\t\t\tsetTimeout(function() {\n\t\t\t\t" + Name.Text + "SelectionChange(\"\", 0);\n\t\t\t}, 20);\n";
									result += "\t\t} else {\n";
									result += "\t\t\t$('#" + Name.Text + backgroundNames[g] + "').load(\"" + url + item.Path.Replace( "\\", "/") + "__tab__.html\");\n";
									result += "\t\t\t$('#" + Name.Text + backgroundNames[g] + "')[0].style.cssText = \"position:absolute; margin:4px; z-index:-6;\";\n\t\t}\n";
									loaded = true;
									break;
								}
							}
						}
						// When no other control recorded the name, or this control did, the first
						// page is loaded directly.
						if(!loaded)
						{
							result += "\t\t$('#" + Name.Text + backgroundNames[g] + "').load(\"" + url + item.Path.Replace( "\\", "/") + "__tab__.html\");\n";
							result += "\t\t$('#" + Name.Text + backgroundNames[g] + "')[0].style.cssText = \"position:absolute; margin:4px; z-index:-6;\";\n";
						}
						firstItem = false;
					}
					g++;
				}
				// After 10 ms, ChangeSelectedTab selects tab 0.
				result += "\n\t\tsetTimeout(function() {\n";
				result += "\t\t\tChangeSelectedTab(" + Name.Text + ", 0);\n";
				result += "\t\t}, 10);\n";
				if(keys.Count > 0)
				{
					result += "\t\t$(document).ready(function()\n";
					result += "\t\t{\n";
					result += "\t\t\t$(document).keydown(function(e)\n";
					result += "\t\t\t{\n";
					// keyCode is turned into a character and compared with the upper-cased HKKey,
					// and each requested modifier adds a condition. Ctrl+Shift with key "a" gives
					// e.ctrlKey == true && e.shiftKey == true && k == 'A'.
					result += "\t\t\t\tvar k = String.fromCharCode(e.keyCode);\n";
					foreach(var kv in keys)
					{
						string start = kv.Value.HasCtrlMod ? "e.ctrlKey == true && " : "";
						string success = kv.Value.HasShiftMod ? "e.shiftKey == true && " : "";
						string end = kv.Value.HasAltMod ? "e.altKey == true && " : "";
						result += "\t\t\t\tif(" + start + success + end + "k == '" + kv.Value.HKKey.ToUpper() + "')\n";
						result += "\t\t\t\t\tChangeSelectedTab(" + Name.Text + ", " + kv.Key + ");\n";
					}
					result += "\t\t\t});\n";
					result += "\t\t});\n";
				}
				if(!HorizontalScroll.Value || !VerticalScroll.Value)
				{
					// The generated HideTabScroll always returns false, so TryHideTabScroll
					// reschedules itself every 50 ms.
					result += "\t\tsetTimeout(" + Name.Text + "TryHideTabScroll, 50);\n";
					result += "\t\tfunction " + Name.Text + "TryHideTabScroll(){\n";
					result += "\t\t\tvar canFinalize = " + Name.Text + "HideTabScroll();\n";
					result += "\t\t\tif(!canFinalize){\n";
					result += "\t\t\t\tsetTimeout(" + Name.Text + "TryHideTabScroll, 50);\n";
					result += "\t\t\t}\n";
					result += "\t\t}\n";
					result += "\t\tfunction " + Name.Text + "HideTabScroll(){\n";
					result += "\t\t\tvar selectedTab = $('#" + Name.Text + "').tabs('option', 'active');\n";
					int y = 0;
					foreach(GTabItem item in TabConfig.ColumnsFields)
					{
						string usedTab;
						UsedItems.TryGetValue(backgroundNames[y], out usedTab);
						// Checks are emitted only for items whose background name this control
						// recorded. A check applies the overflow values to the selected tab's
						// "#tab" element body once that body exists.
						if(usedTab != null && usedTab.Substring(usedTab.IndexOf(".") + 1) == Name.Text)
						{
							result += "\t\t\tif (selectedTab == " + y + " && $('#tab" + backgroundNames[y] + "') != undefined  && $('#tab" + backgroundNames[y] + "').length > 0 && $('#tab" + backgroundNames[y] + "')[0].contentDocument.body != null) {\n";
							result += "\t\t\t\t$('#tab" + backgroundNames[y] + "')[0].contentDocument.body.style.overflowX = '" + overflowX + "';\n";
							result += "\t\t\t\t$('#tab" + backgroundNames[y] + "')[0].contentDocument.body.style.overflowY = '" + overflowY + "';\n";
							result += "\t\t\t}\n";
						}
						y++;
					}
					result += "\t\t\treturn false;\n";
					result += "\t\t}\n";
				}
				// The watcher functions are appended after all setup code.
				result += expressions;
				return result;
			}
		}
	}
}
