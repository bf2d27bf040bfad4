/*
 * Builds a JavaScript string that, once jQuery's document-ready fires, adds tag-name autocomplete
 * to the page's "tagname" input. The only server data is the tag list from
 * TagManager.GetWebAutoCompleteList, which is written into the script as an array literal. In the
 * browser, typing filters that array into a dropdown of rows. Arrow keys move a highlight, Enter
 * or a click copies a row into the input, and a click elsewhere closes the list. A style element
 * carrying the dropdown's CSS is appended to the head.
 */
using Kernel.Tag;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
	public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
	{
		private string BuildTagAutocompleteScript()
		{
			string str = "";
			str += "\n\t$(document).ready(function () {";
			str += "\n\t\tfunction autocomplete(inp, arr) {";
			str += "\n\t\t\tvar currentFocus;";
			// Each input event rebuilds the list from scratch: older lists are removed first, an
			// empty value leaves no list, and currentFocus resets to -1 so no row is highlighted
			// until an arrow key is pressed.
			str += "\n\t\t\tinp.addEventListener(\"input\", function (e) {";
			str += "\n\t\t\t\tvar a, b, i, val = this.value;";
			str += "\n\t\t\t\tcloseAllLists();";
			str += "\n\t\t\t\tif (!val) { return false; }";
			str += "\n\t\t\t\tcurrentFocus = -1;";
			str += "\n\t\t\t\ta = document.createElement(\"DIV\");";
			str += "\n\t\t\t\ta.setAttribute(\"id\", this.id + \"autocomplete-list\");";
			str += "\n\t\n\t\t\t\ta.setAttribute(\"class\", \"autocomplete-items\");";
			str += "\n\t\t\t\tthis.parentNode.appendChild(a);";
			str += "\n\t\t\t\tfor (i = 0; i < arr.length; i++) {";
			// A candidate is only considered when it has as many dots and opening brackets as the
			// typed text, so suggestions stay at the current path level; typing "A.B" (one dot)
			// offers "A.Bx" but not "A.B.C".
			str += "\n\t\t\t\t\tconst pointsVal = (val.match(/\\./g) || []).length;";
			str += "\n\t\t\t\t\tconst pointsArr = (arr[i].match(/\\./g) || []).length;";
			str += "\n\t\t\t\t\tconst openBracketVal = (val.match(/\\[/g) || []).length;";
			str += "\n\t\t\t\t\tconst openBracketArr = (arr[i].match(/\\[/g) || []).length;";
			str += "\n\t\t\t\t\tif(pointsVal != pointsArr || openBracketVal != openBracketArr)";
			str += "\n\t\t\t\t\t\tcontinue;";
			// Matching is a case-insensitive prefix test; the matched prefix is shown bold and the
			// full name is kept in a hidden input that the click handler copies into the field.
			str += "\n\t\t\t\t\tif (arr[i].substr(0, val.length).toUpperCase() == val.toUpperCase()) {";
			str += "\n\t\t\t\t\t\tb = document.createElement(\"DIV\");";
			str += "\n\t\t\t\t\t\tb.innerHTML = \"<strong>\" + arr[i].substr(0, val.length) + \"</strong>\";";
			str += "\n\t\t\t\t\t\tb.innerHTML += arr[i].substr(val.length);";
			str += "\n\t\t\t\t\t\tb.innerHTML += \"<input type='hidden' value='\" + arr[i] + \"'>\";";
			str += "\n\t\t\t\t\t\tb.addEventListener(\"click\", function (e) {";
			str += "\n\t\t\t\t\t\t\tinp.value = this.getElementsByTagName(\"input\")[0].value;";
			str += "\n\t\t\t\t\t\t\tcloseAllLists();";
			str += "\n\t\t\t\t\t\t});";
			str += "\n\t\t\t\t\t\ta.appendChild(b);";
			str += "\n\t\t\t\t\t}";
			str += "\n\t\t\t\t}";
			str += "\n\t\t\t});";
			str += "\n\t\t\tinp.addEventListener(\"keydown\", function (e) {";
			str += "\n\t\t\t\tvar x = document.getElementById(this.id + \"autocomplete-list\");";
			str += "\n\t\t\t\tif (x) x = x.getElementsByTagName(\"div\");";
			// Codes 40 and 38 are the Down and Up arrows; for 13 (Enter) the default action is
			// suppressed and a row is clicked only when one is highlighted.
			str += "\n\t\t\t\tif (e.keyCode == 40) {";
			str += "\n\t\t\t\t\tcurrentFocus++;";
			str += "\n\t\t\t\t\taddActive(x);";
			str += "\n\t\t\t\t} else if (e.keyCode == 38) {";
			str += "\n\t\t\t\t\tcurrentFocus--;";
			str += "\n\t\t\t\t\taddActive(x);";
			str += "\n\t\t\t\t} else if (e.keyCode == 13) {";
			str += "\n\t\t\t\t\te.preventDefault();";
			str += "\n\t\t\t\t\tif (currentFocus > -1) {";
			str += "\n\t\t\t\t\t\tif (x) x[currentFocus].click();";
			str += "\n\t\t\t\t\t}";
			str += "\n\t\t\t\t}";
			str += "\n\t\t\t});";
			str += "\n\t\t\tfunction addActive(x) {";
			str += "\n\t\t\t\tif (!x) return false;";
			str += "\n\t\t\t\tremoveActive(x);";
			// The highlight wraps around: with 3 rows, Down from row 2 gives 0 and Up from 0 gives
			// 2.
			str += "\n\t\t\t\tif (currentFocus >= x.length) currentFocus = 0;";
			str += "\n\t\t\t\tif (currentFocus < 0) currentFocus = (x.length - 1);";
			str += "\n\t\t\t\tx[currentFocus].classList.add(\"autocomplete-active\");";
			str += "\n\t\t\t\tx[currentFocus].scrollIntoView({ block: \"nearest\" });";
			str += "\n\t\n\t\t\t}";
			str += "\n\t\t\tfunction removeActive(x) {";
			str += "\n\t\t\t\tfor (var i = 0; i < x.length; i++) {";
			str += "\n\t\t\t\t\tx[i].classList.remove(\"autocomplete-active\");";
			str += "\n\t\t\t\t}";
			str += "\n\t\t\t}";
			// Removes every autocomplete-items element except the one passed in; with no argument
			// all go, and a document click on the input itself removes none.
			str += "\n\t\t\tfunction closeAllLists(elmnt) {";
			str += "\n\t\t\t\tvar x = document.getElementsByClassName(\"autocomplete-items\");";
			str += "\n\t\t\t\tfor (var i = 0; i < x.length; i++) {";
			str += "\n\t\t\t\t\tif (elmnt != x[i] && elmnt != inp) {";
			str += "\n\t\t\t\t\t\tx[i].parentNode.removeChild(x[i]);";
			str += "\n\t\t\t\t\t}";
			str += "\n\t\t\t\t}";
			str += "\n\t\t\t}";
			str += "\n\t\t\tdocument.addEventListener(\"click\", function (e) {";
			str += "\n\t\t\t\tcloseAllLists(e.target);";
			str += "\n\t\t\t});";
			str += "\n\t\t}";
			str += "\n\t\tvar tagstoSearch = [";
			// Each tag is written twice, with and without a leading "@", so both spellings
			// complete; JavaScript accepts the trailing comma, and an empty tag list gives an
			// empty array.
			foreach (string text in TagManager.GetWebAutoCompleteList())
			{
				str = str + "\"@" + text + "\",\t";
				str = str + "\"" + text + "\",\t";
			}
			str += "];";
			str += "\n\t\tautocomplete(document.getElementById(\"tagname\"), tagstoSearch);";
			str += "\n\t\tvar style = document.createElement('style');";
			str += "\n\t\tstyle.innerHTML = `";
			str += "\n\t\t\t.autocomplete-items {";
			str += "\n\t\t\t\tbackground-color: white;";
			str += "\n\t\t\t\tborder: 1px solid #d4d4d4;";
			str += "\n\t\t\t\tborder-bottom: none;";
			str += "\n\t\t\t\tborder-top: none;";
			str += "\n\t\t\t\tz-index: 99;";
			str += "\n\t\t\t\ttop: 100%;";
			str += "\n\t\t\t\tleft: 0;";
			str += "\n\t\t\t\tright: 0;";
			str += "\n\t\t\t\twidth: 100%; ";
			str += "\n\t\t\t\t\tmin-height: 100px;";
			str += "\n\t\t\t\tmax-height: 200px;";
			// The max-height together with overflow-y scrolling keeps long lists in a fixed box,
			// within which addActive's scrollIntoView keeps the highlighted row visible.
			str += "\n\t\t\t\toverflow-y: scroll;";
			str += "\n\t\t\t}";
			str += "\n\t";
			str += "\n\t\t\t.autocomplete-items div {";
			str += "\n\t\t\t\tpadding: 8px;";
			str += "\n\t\t\t\tcursor: pointer;";
			str += "\n\t\t\t\tbackground-color: #fff;";
			str += "\n\t\t\t\tborder-bottom: 1px solid #d4d4d4;";
			str += "\n\t\t\t\tfont-size: 12px;";
			str += "\n\t\t\t}";
			str += "\n\t";
			str += "\n\t\t\t.autocomplete-items div:hover {";
			str += "\n\t\t\t\tbackground-color: #e9e9e9;";
			str += "\n\t\t\t}";
			str += "\n\t";
			str += "\n\t\t\t.autocomplete-active {";
			// !important lets the highlight override the white row background set by the earlier
			// rule.
			str += "\n\t\t\t\tbackground-color: DodgerBlue !important;";
			str += "\n\t\t\t\tcolor: #ffffff;";
			str += "\n\t\t\t}";
			str += "\n\t\t`;";
			str += "\n\t\tdocument.head.appendChild(style);";
			str += "\n\t});";
			return str;
		}
	}
}
