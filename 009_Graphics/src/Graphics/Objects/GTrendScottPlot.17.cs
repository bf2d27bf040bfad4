/*
 * Builds, as one C# string, a jQuery document-ready script that adds a tag-name autocomplete to
 * the page element with id "tagname" and injects the CSS for its suggestion list. The candidate
 * list comes from TagManager.GetWebAutoCompleteList, and each entry is offered both with and
 * without a leading "@". Inside the script, the input, keydown and document-click handlers share
 * the closure variable currentFocus, which is the index of the highlighted suggestion. The
 * suggestion list is rebuilt on every keystroke.
 */
using System.Collections.Generic;
using Kernel.Tag;

namespace Graphics.Objects
{
	public partial class GTrendScottPlot
	{
		/// <summary>
		/// Returns the whole script text; it contains no script tags, so the caller decides how it
		/// is embedded.
		/// </summary>
		private string BuildAutocompleteScript()
		{
			string javaScriptEventListenersScript = "";
			javaScriptEventListenersScript += "\n\t$(document).ready(function () {";
			javaScriptEventListenersScript += "\n\t\tfunction autocomplete(inp, arr) {";
			javaScriptEventListenersScript += "\n\t\t\tvar currentFocus;";
			javaScriptEventListenersScript += "\n\t\t\tinp.addEventListener(\"input\", function (e) {";
			javaScriptEventListenersScript += "\n\t\t\t\tvar a, b, i, val = this.value;";
			// With no argument, elmnt is undefined, so the test in closeAllLists passes for every
			// list and all open suggestion lists are removed before a new one is built.
			javaScriptEventListenersScript += "\n\t\t\t\tcloseAllLists();";
			javaScriptEventListenersScript += "\n\t\t\t\tif (!val) { return false; }";
			// A value of -1 means no row is highlighted, so Enter does nothing until an arrow key
			// has been pressed.
			javaScriptEventListenersScript += "\n\t\t\t\tcurrentFocus = -1;";
			javaScriptEventListenersScript += "\n\t\t\t\ta = document.createElement(\"DIV\");";
			// The keydown handler finds this list again by rebuilding the same id from the input's
			// id.
			javaScriptEventListenersScript += "\n\t\t\t\ta.setAttribute(\"id\", this.id + \"autocomplete-list\");";
			javaScriptEventListenersScript += "\n\t\n\t\t\t\ta.setAttribute(\"class\", \"autocomplete-items\");";
			javaScriptEventListenersScript += "\n\t\t\t\tthis.parentNode.appendChild(a);";
			javaScriptEventListenersScript += "\n\t\t\t\tfor (i = 0; i < arr.length; i++) {";
			// Only candidates with the same number of dots and "[" characters as the typed text
			// are shown, so suggestions stay at the typed depth: after "Pump.", "Pump.Flow" is
			// kept and "Pump.Flow.Max" is skipped.
			javaScriptEventListenersScript += "\n\t\t\t\t\tconst pointsVal = (val.match(/\\./g) || []).length;";
			javaScriptEventListenersScript += "\n\t\t\t\t\tconst pointsArr = (arr[i].match(/\\./g) || []).length;";
			javaScriptEventListenersScript += "\n\t\t\t\t\tconst openBracketVal = (val.match(/\\[/g) || []).length;";
			javaScriptEventListenersScript += "\n\t\t\t\t\tconst openBracketArr = (arr[i].match(/\\[/g) || []).length;";
			javaScriptEventListenersScript += "\n\t\t\t\t\tif(pointsVal != pointsArr || openBracketVal != openBracketArr)";
			javaScriptEventListenersScript += "\n\t\t\t\t\t\tcontinue;";
			// Case-insensitive prefix test: "pu" matches "Pump.Flow" because the first two
			// characters compare equal after upper-casing.
			javaScriptEventListenersScript += "\n\t\t\t\t\tif (arr[i].substr(0, val.length).toUpperCase() == val.toUpperCase()) {";
			javaScriptEventListenersScript += "\n\t\t\t\t\t\tb = document.createElement(\"DIV\");";
			// The matched prefix is shown in bold and the rest plainly; the hidden input keeps the
			// full candidate, which the click handler reads back.
			javaScriptEventListenersScript += "\n\t\t\t\t\t\tb.innerHTML = \"<strong>\" + arr[i].substr(0, val.length) + \"</strong>\";";
			javaScriptEventListenersScript += "\n\t\t\t\t\t\tb.innerHTML += arr[i].substr(val.length);";
			javaScriptEventListenersScript += "\n\t\t\t\t\t\tb.innerHTML += \"<input type='hidden' value='\" + arr[i] + \"'>\";";
			javaScriptEventListenersScript += "\n\t\t\t\t\t\tb.addEventListener(\"click\", function (e) {";
			javaScriptEventListenersScript += "\n\t\t\t\t\t\t\tinp.value = this.getElementsByTagName(\"input\")[0].value;";
			javaScriptEventListenersScript += "\n\t\t\t\t\t\t\tcloseAllLists();";
			javaScriptEventListenersScript += "\n\t\t\t\t\t\t});";
			javaScriptEventListenersScript += "\n\t\t\t\t\t\ta.appendChild(b);";
			javaScriptEventListenersScript += "\n\t\t\t\t\t}";
			javaScriptEventListenersScript += "\n\t\t\t\t}";
			javaScriptEventListenersScript += "\n\t\t\t});";
			javaScriptEventListenersScript += "\n\t\t\tinp.addEventListener(\"keydown\", function (e) {";
			javaScriptEventListenersScript += "\n\t\t\t\tvar x = document.getElementById(this.id + \"autocomplete-list\");";
			// x becomes the row divs of the open list, or stays null when no list exists.
			javaScriptEventListenersScript += "\n\t\t\t\tif (x) x = x.getElementsByTagName(\"div\");";
			// Key codes 40, 38 and 13 are Down, Up and Enter.
			javaScriptEventListenersScript += "\n\t\t\t\tif (e.keyCode == 40) {";
			javaScriptEventListenersScript += "\n\t\t\t\t\tcurrentFocus++;";
			javaScriptEventListenersScript += "\n\t\t\t\t\taddActive(x);";
			javaScriptEventListenersScript += "\n\t\t\t\t} else if (e.keyCode == 38) {";
			javaScriptEventListenersScript += "\n\t\t\t\t\tcurrentFocus--;";
			javaScriptEventListenersScript += "\n\t\t\t\t\taddActive(x);";
			javaScriptEventListenersScript += "\n\t\t\t\t} else if (e.keyCode == 13) {";
			// Stops Enter's default action in the input, such as submitting a form.
			javaScriptEventListenersScript += "\n\t\t\t\t\te.preventDefault();";
			javaScriptEventListenersScript += "\n\t\t\t\t\tif (currentFocus > -1) {";
			// Reuses the row's click handler, so Enter and a mouse click fill the input the same
			// way.
			javaScriptEventListenersScript += "\n\t\t\t\t\t\tif (x) x[currentFocus].click();";
			javaScriptEventListenersScript += "\n\t\t\t\t\t}";
			javaScriptEventListenersScript += "\n\t\t\t\t}";
			javaScriptEventListenersScript += "\n\t\t\t});";
			javaScriptEventListenersScript += "\n\t\t\tfunction addActive(x) {";
			javaScriptEventListenersScript += "\n\t\t\t\tif (!x) return false;";
			javaScriptEventListenersScript += "\n\t\t\t\tremoveActive(x);";
			// The highlight wraps at both ends: with three rows, Down from index 2 gives 3 and
			// resets to 0, and Up from 0 gives -1 and becomes 2.
			javaScriptEventListenersScript += "\n\t\t\t\tif (currentFocus >= x.length) currentFocus = 0;";
			javaScriptEventListenersScript += "\n\t\t\t\tif (currentFocus < 0) currentFocus = (x.length - 1);";
			javaScriptEventListenersScript += "\n\t\t\t\tx[currentFocus].classList.add(\"autocomplete-active\");";
			// Keeps the highlighted row visible inside the list, which scrolls once it reaches its
			// 200px maximum height.
			javaScriptEventListenersScript += "\n\t\t\t\tx[currentFocus].scrollIntoView({ block: \"nearest\" });";
			javaScriptEventListenersScript += "\n\t\n\t\t\t}";
			javaScriptEventListenersScript += "\n\t\t\tfunction removeActive(x) {";
			javaScriptEventListenersScript += "\n\t\t\t\tfor (var i = 0; i < x.length; i++) {";
			javaScriptEventListenersScript += "\n\t\t\t\t\tx[i].classList.remove(\"autocomplete-active\");";
			javaScriptEventListenersScript += "\n\t\t\t\t}";
			javaScriptEventListenersScript += "\n\t\t\t}";
			// Removes every suggestion list except the element passed in; if that element is the
			// input itself, nothing is removed.
			javaScriptEventListenersScript += "\n\t\t\tfunction closeAllLists(elmnt) {";
			javaScriptEventListenersScript += "\n\t\t\t\tvar x = document.getElementsByClassName(\"autocomplete-items\");";
			javaScriptEventListenersScript += "\n\t\t\t\tfor (var i = 0; i < x.length; i++) {";
			javaScriptEventListenersScript += "\n\t\t\t\t\tif (elmnt != x[i] && elmnt != inp) {";
			javaScriptEventListenersScript += "\n\t\t\t\t\t\tx[i].parentNode.removeChild(x[i]);";
			javaScriptEventListenersScript += "\n\t\t\t\t\t}";
			javaScriptEventListenersScript += "\n\t\t\t\t}";
			javaScriptEventListenersScript += "\n\t\t\t}";
			// A click anywhere else closes the lists, while a click on the input keeps its list
			// open.
			javaScriptEventListenersScript += "\n\t\t\tdocument.addEventListener(\"click\", function (e) {";
			javaScriptEventListenersScript += "\n\t\t\t\tcloseAllLists(e.target);";
			javaScriptEventListenersScript += "\n\t\t\t});";
			javaScriptEventListenersScript += "\n\t\t}";
			// The loop below fills this JavaScript array literal; the trailing comma before "]" is
			// allowed in JavaScript.
			javaScriptEventListenersScript += "\n\t\tvar tagstoSearch = [";

			List<string> items = TagManager.GetWebAutoCompleteList();
			foreach (string item in items)
			{
				// Each tag is added twice, with and without "@", so both typed forms find a match.
				javaScriptEventListenersScript += "\"@" + item + "\",\t";
				javaScriptEventListenersScript += "\"" + item + "\",\t";
			}

			javaScriptEventListenersScript += "];";
			// Attaches the behaviour to the element with id "tagname"; autocomplete is defined
			// above inside the same ready callback.
			javaScriptEventListenersScript += "\n\t\tautocomplete(document.getElementById(\"tagname\"), tagstoSearch);";
			// The CSS goes into a template literal delimited by backticks, so it can span many
			// lines inside the script string.
			javaScriptEventListenersScript += "\n\t\tvar style = document.createElement('style');";
			javaScriptEventListenersScript += "\n\t\tstyle.innerHTML = `";
			javaScriptEventListenersScript += "\n\t\t\t.autocomplete-items {";
			javaScriptEventListenersScript += "\n\t\t\t\tbackground-color: white;";
			javaScriptEventListenersScript += "\n\t\t\t\tborder: 1px solid #d4d4d4;";
			javaScriptEventListenersScript += "\n\t\t\t\tborder-bottom: none;";
			javaScriptEventListenersScript += "\n\t\t\t\tborder-top: none;";
			javaScriptEventListenersScript += "\n\t\t\t\tz-index: 99;";
			javaScriptEventListenersScript += "\n\t\t\t\ttop: 100%;";
			javaScriptEventListenersScript += "\n\t\t\t\tleft: 0;";
			javaScriptEventListenersScript += "\n\t\t\t\tright: 0;";
			javaScriptEventListenersScript += "\n\t\t\t\twidth: 100%; ";
			javaScriptEventListenersScript += "\n\t\t\t\t\tmin-height: 100px;";
			javaScriptEventListenersScript += "\n\t\t\t\tmax-height: 200px;";
			javaScriptEventListenersScript += "\n\t\t\t\toverflow-y: scroll;";
			javaScriptEventListenersScript += "\n\t\t\t}";
			javaScriptEventListenersScript += "\n\t";
			javaScriptEventListenersScript += "\n\t\t\t.autocomplete-items div {";
			javaScriptEventListenersScript += "\n\t\t\t\tpadding: 8px;";
			javaScriptEventListenersScript += "\n\t\t\t\tcursor: pointer;";
			javaScriptEventListenersScript += "\n\t\t\t\tbackground-color: #fff;";
			javaScriptEventListenersScript += "\n\t\t\t\tborder-bottom: 1px solid #d4d4d4;";
			javaScriptEventListenersScript += "\n\t\t\t\tfont-size: 12px;";
			javaScriptEventListenersScript += "\n\t\t\t}";
			javaScriptEventListenersScript += "\n\t";
			javaScriptEventListenersScript += "\n\t\t\t.autocomplete-items div:hover {";
			javaScriptEventListenersScript += "\n\t\t\t\tbackground-color: #e9e9e9;";
			javaScriptEventListenersScript += "\n\t\t\t}";
			javaScriptEventListenersScript += "\n\t";
			javaScriptEventListenersScript += "\n\t\t\t.autocomplete-active {";
			// "!important" lets the keyboard highlight win over the hover rule, which has a more
			// specific selector.
			javaScriptEventListenersScript += "\n\t\t\t\tbackground-color: DodgerBlue !important;";
			javaScriptEventListenersScript += "\n\t\t\t\tcolor: #ffffff;";
			javaScriptEventListenersScript += "\n\t\t\t}";
			javaScriptEventListenersScript += "\n\t\t`;";

			javaScriptEventListenersScript += "\n\t\tdocument.head.appendChild(style);";

			// Closes the document-ready callback opened at the start.
			javaScriptEventListenersScript += "\n\t});";

			return javaScriptEventListenersScript;
		}
	}
}
