/*
 * Rewrites a string of generated call expressions into another call form, working on the text with
 * regular expressions, index searches and parenthesis counting. FixObjectCalls runs a fixed
 * sequence of passes, each over the output of the one before. It expands dictionary arguments of
 * calls on objects named in its map into keys-and-values argument pairs, and turns child item
 * access into bracket indexing. It then rewrites static System.Linq.Enumerable calls over strings
 * into receiver-first calls before stripping the remaining namespace and .ctor text.
 * SplitArguments supplies top-level argument splitting to those passes, FindCallBounds and
 * SkipQuotedParentheses locate a call's parentheses while stepping over quoted text, and
 * ClearParametersReferences removes dollar-marked names that stand right before an opening
 * parenthesis.
 */
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using WPFHelpers.Guide;

namespace Editors
{
    public partial class AbstractPropertyContainer : IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, IHelpIndex, IDisposable, IGuide
    {
        /// <summary>
        /// Splits an argument list at the commas that are outside parentheses and outside quotes,
        /// and returns the pieces untrimmed; for example a, f(b, c), "x,y" yields a, then " f(b,
        /// c)", then " "x,y"" with each leading space kept. Input without such commas, including
        /// the empty string, comes back as a single element.
        /// </summary>
        private string[] SplitArguments(string arguments)
        {
            // depth counts open parentheses; the two quote counters only matter by parity, where
            // an odd count means the scan is inside that kind of quote.
            int depth = 0;
            int doubleQuotes = 0;
            int singleQuotes = 0;
            List<int> separators = new List<int>();
            for (int i = 0; i < arguments.Length; i++)
            {
                char c = arguments[i];
                if (c == '"')
                {
                    // A double quote preceded by a backslash is escaped text and does not toggle
                    // the double-quote state.
                    if (i == 0 || arguments[i - 1] != '\\')
                    {
                        doubleQuotes++;
                    }
                }
                else if (c == '\'')
                {
                    // Single quotes inside a double-quoted string are plain characters, so they
                    // only toggle the single-quote state outside double quotes.
                    if (doubleQuotes % 2 == 0)
                    {
                        singleQuotes++;
                    }
                }
                else if (c == '(')
                {
                    // Parentheses inside either kind of quote are text and leave the nesting depth
                    // unchanged.
                    if (doubleQuotes % 2 == 0 && singleQuotes % 2 == 0)
                    {
                        depth++;
                    }
                }
                else if (c == ')')
                {
                    if (doubleQuotes % 2 == 0 && singleQuotes % 2 == 0)
                    {
                        depth--;
                    }
                }
                else if (c == ',' && depth == 0 && doubleQuotes % 2 == 0 && singleQuotes % 2 == 0)
                {
                    // Only a comma at depth zero outside both quote kinds separates arguments; its
                    // index is stored so the string can be cut afterwards.
                    separators.Add(i);
                }
            }
            List<string> parts = new List<string>();
            // Each separator ends a piece that starts just after the previous separator, or at
            // index 0 for the first one.
            for (int s = 0; s < separators.Count; s++)
            {
                parts.Add(s == 0
                    ? arguments.Substring(0, separators[s])
                    : arguments.Substring(separators[s - 1] + 1, separators[s] - (separators[s - 1] + 1)));
            }
            // The text after the last separator is the final argument; with no separators the
            // whole input is the only argument.
            parts.Add(parts.Count > 0 ? arguments.Substring(separators[separators.Count - 1] + 1) : arguments);
            return parts.ToArray();
        }

        /// <summary>
        /// Returns the indexes of name, of the first '(' after it and of the ')' judged to close
        /// that call, as { start, open, close }. name must occur at or after startIndex and a '('
        /// and a ')' must follow it, or a -1 index reaches IndexOf, which throws. For f(g(x)) the
        /// first ')' is at 5, but a '(' sits at 3 before it, so close moves to the next ')' at 6
        /// and the result is { 0, 1, 6 }.
        /// </summary>
        private int[] FindCallBounds(string code, int startIndex, string name)
        {
            int start = code.IndexOf(name, startIndex);
            int open = code.IndexOf('(', start);
            int close = code.IndexOf(')', open);
            // A ')' inside a string literal would end the call too early, so the quote-aware
            // search may move close further right.
            close = SkipQuotedParentheses(code, open, close);
            int next = code.IndexOf('(', open + 1);
            // Each '(' found before the current close is matched by moving close to the next ')',
            // which handles nesting without a full parser; the search stops after ten nested
            // openings.
            for (int attempts = 10; attempts > 0 && next != -1 && close > next; attempts--)
            {
                int candidate = code.IndexOf(')', close + 1);
                if (candidate >= 0)
                {
                    close = candidate;
                }
                next = code.IndexOf('(', next + 1);
            }
            return new int[] { start, open, close };
        }

        /// <summary>
        /// If a double quote opens between the parenthesis and the candidate close, and its
        /// matching quote lies after that close, the ')' was quoted text. In that case the next ')'
        /// after the quote is taken, and the check repeats for any further quote before the new
        /// close. For f("a)b") the first candidate is 4 and the quote pair spans 2 to 6, so the
        /// result is the ')' at 7.
        /// </summary>
        private int SkipQuotedParentheses(string code, int openIndex, int closeIndex)
        {
            int close = closeIndex;
            // Only the span between the opening parenthesis and the candidate close is searched;
            // with no quote in it the candidate stands.
            int quoteStart = code.IndexOf('"', openIndex, close - openIndex);
            if (quoteStart == -1)
            {
                return close;
            }
            int quoteEnd = code.IndexOf('"', quoteStart + 1);
            while (quoteEnd != -1 && close < quoteEnd)
            {
                close = code.IndexOf(')', quoteEnd + 1);
                quoteStart = code.IndexOf('"', quoteEnd + 1, close - (quoteEnd + 1));
                quoteEnd = quoteStart == -1 ? -1 : code.IndexOf('"', quoteStart + 1);
            }
            return close;
        }

        /// <summary>
        /// Deletes dollar-marked identifiers such as $name, $$name or $1$name, or any run of them,
        /// when they sit directly before '(', and keeps the parenthesis. For example foo$$bar(x)
        /// becomes foo(x), while a dollar name not followed by '(' is left alone.
        /// </summary>
        protected string ClearParametersReferences(string code) {
            string a = code;
            a = new Regex("(\\$?\\$[a-zA-Z0-9]+|\\$[0-9]*\\$[a-zA-Z0-9]*)+\\(").Replace(a, "(");
            return a;
        }

        /// <summary>
        /// objects maps an interface name to the identifier that stands for such an object in code;
        /// each interface pass runs only when the map has that key, and the identifier goes into
        /// the regular expression as it is. The later passes key on literal text in code. Pass
        /// order matters: the Linq rewrites look for the full System.Linq.Enumerable and .ctor
        /// text, so the generic stripping of both runs last.
        /// </summary>
        public string FixObjectCalls(string code, Dictionary<string, string> objects) {
            string a = code;
            MatchCollection b;
            if (objects.ContainsKey("IGroupScreen")) {
                // The '.' in the pattern matches any one character, normally the member access
                // dot, with optional whitespace around it.
                b = Regex.Matches(a, string.Format("({0})\\s*.\\s*SetScreen\\s*\\(", objects["IGroupScreen"]));
                if (b.Count > 0) {
                    // Matches were found in the text before any rewrite, so d holds how much
                    // longer the text has become and shifts each later match index to its place in
                    // the current string.
                    int d = 0;
                    foreach (Match h in b) {
                        int m = h.Index + d;
                        int o = a.IndexOf("(", m);
                        // o is the call's '(' and p is the index GetClosingCharIndex returns for
                        // its closing ')'; that ')' stays in x, so the call is still closed after
                        // the rewrite.
                        int p = a.GetClosingCharIndex(o, '(', ')');
                        string[] s = SplitArguments(a.Substring(o + 1, p - o - 1));
                        string t = a.Substring(0, m);
                        string x = a.Substring(p, a.Length - p);
                        string y = a.Substring(m, p - m);
                        // l equals p, where the untouched tail starts in the old text; cx is where
                        // it starts in the new text, so cx - l is the shift added to d.
                        int l = (t + y).Length;
                        if (s.Length == 2) {
                            string by = s[1].Trim();
                            // Only a two-argument call is rewritten, and only when the second
                            // argument is not a quoted word and the text before the call contains
                            // that name joined with both the keys suffix and the values suffix.
                            if (!Regex.IsMatch(by, "\\\"[\\w]+\\\"") && t.Contains(by + htmlDictionaryKeysSufix) && t.Contains(by + htmlDictionaryValuesSufix)) {
                                // For SetScreen(s, dict) the call becomes SetScreen(s,
                                // dict.dicKeys, dict followed by the values suffix), with the
                                // first argument trimmed.
                                a = t + h.Value + s[0].Trim() + ", " + by + ".dicKeys, " + by + htmlDictionaryValuesSufix;
                                int cx = a.Length;
                                a = a + x;
                                d += cx - l;
                            }
                        }
                    }
                }
            }
            if (objects.ContainsKey("IMultitagViewer")) {
                // Add and Filter calls on the multitag viewer identifier are rewritten the same
                // way, with the same offset bookkeeping kept in cz.
                b = Regex.Matches(a, string.Format("({0})\\s*.\\s*(Add|Filter)\\s*\\(", objects["IMultitagViewer"]));
                if (b.Count > 0) {
                    int cz = 0;
                    foreach (Match da in b) {
                        int db = da.Index + cz;
                        int dc = a.IndexOf("(", db);
                        int dd = a.GetClosingCharIndex(dc, '(', ')');
                        string[] de = SplitArguments(a.Substring(dc + 1, dd - dc - 1));
                        string df = a.Substring(0, db);
                        string dg = a.Substring(dd, a.Length - dd);
                        string dh = a.Substring(db, dd - db);
                        int di = (df + dh).Length;
                        int dj = 0;
                        // Calls with any other number of arguments keep their text.
                        switch (de.Length) {
                            case 1:
                                string dk = de[0].Trim();
                                // A single argument x turns Add(x) into Add(x.dicKeys, x followed
                                // by the values suffix).
                                a = df + da.Value + dk + ".dicKeys, " + dk + htmlDictionaryValuesSufix;
                                dj = a.Length;
                                a = a + dg;
                                cz = cz + dj - di;
                                break;
                            case 2:
                                string dl = de[1].Trim();
                                // With two arguments only the second is changed, through
                                // ExpandDictionaryArgument; the first is kept untrimmed after the
                                // opening parenthesis.
                                dl = ExpandDictionaryArgument(dl);
                                a = df + da.Value + de[0] + "," + dl;
                                dj = a.Length;
                                a = a + dg;
                                cz = cz + dj - di;
                                break;
                        }
                    }
                }
            }
            if (objects.ContainsKey("IGrouping")) {
                // Matches a get_Children() call followed by get_Item( on the grouping identifier,
                // so the item access can be replaced with bracket indexing.
                b = Regex.Matches(a, string.Format("({0})\\s*.\\s*get_Children\\s*\\(\\s*\\)\\s*.\\s*get_Item\\s*\\(", objects["IGrouping"]));
                if (b.Count > 0) {
                    int dn = 0;
                    foreach (Match @do in b) {
                        int dp = @do.Index + dn;
                        // '.get_Item' is nine characters long, so adding 9 lands on its '('.
                        int dq = a.IndexOf(".get_Item(", dp) + 9;
                        int dr = a.GetClosingCharIndex(dq, '(', ')');
                        string[] ds = SplitArguments(a.Substring(dq + 1, dr - dq - 1));
                        string dt = a.Substring(0, dp);
                        // Here the tail starts after the closing ')', because the brackets replace
                        // the parentheses entirely.
                        string du = a.Substring(dr + 1, a.Length - (dr + 1));
                        string dv = a.Substring(dp, dr - dp);
                        int dw = (dt + dv).Length;
                        if (ds.Length == 1) {
                            string dx = ds[0].Trim();
                            // For g.get_Children().get_Item(i) the result is g.get_Children()[i];
                            // the argument is trimmed, and only single-argument calls are
                            // rewritten.
                            a = dt + @do.Value.Replace(".get_Item(", "[" + dx + "]");
                            int dy = a.Length;
                            a = a + du;
                            // The old tail started at dr + 1 and the new one starts at dy, and dw
                            // equals dr, so the shift is dy - dr - 1.
                            dn = dn + (dy - dw - 1);
                        }
                    }
                }
            }
            // OpenGraphic calls are only rewritten when the text creates a JSDictionary.
            if (a.Contains("new JSDictionary();")) {
                // The square brackets form a character class, so Window may be followed by any run
                // of whitespace, '*', '.' or the letters of Owner, as in Window.Owner.Owner,
                // before the one character in front of OpenGraphic.
                b = Regex.Matches(a, "(Window|Window[\\s*.Owner]+).OpenGraphic\\s*\\(");
                if (b.Count > 0) {
                    int dz = 0;
                    foreach (Match ea in b) {
                        int eb = ea.Index + dz;
                        int ec = a.IndexOf("(", eb);
                        int ed = a.GetClosingCharIndex(ec, '(', ')');
                        string[] ee = SplitArguments(a.Substring(ec + 1, ed - ec - 1));
                        string ef = a.Substring(0, eb);
                        string eg = a.Substring(ed + 1, a.Length - (ed + 1));
                        string eh = a.Substring(eb, ed - eb);
                        int ei = (ef + eh).Length;
                        if (ee.Length == 2) {
                            string ej = ee[0].Trim();
                            // The second argument is kept untrimmed; the ScriptTagValues pattern
                            // below includes a leading space.
                            string ek = ee[1];
                            // A quoted word or a ScriptTagValues[...] lookup is passed on as it
                            // is; any other second argument d becomes d.dicKeys followed by d with
                            // the values suffix.
                            if (!Regex.IsMatch(ek, "\\\"[\\w]+\\\"") && !Regex.IsMatch(ek, " ScriptTagValues\\[.+\\]")) {
                                ek = ek + ".dicKeys, " + ek + htmlDictionaryValuesSufix;
                            }
                            // The tail begins after the old ')', so the closing parenthesis is
                            // appended here; the shift for dz is therefore el - ed - 1.
                            a = ef + ea.Value + ej + ", " + ek + ")";
                            int el = a.Length;
                            a = a + eg;
                            dz = dz + (el - ei - 1);
                        }
                    }
                }
            }
            // Except over strings is rewritten into receiver form, with its comparer turned into a
            // boolean; the .ctor form is handled first, then the plain System.String form in the
            // same way.
            if (a.Contains("System.Linq.Enumerable.Except(System.String.ctor,") || a.Contains("System.Linq.Enumerable.Except(System.String,")) {
                string em = "System.Linq.Enumerable.Except(System.String.ctor,";
                while (a.Contains(em)) {
                    int en = a.IndexOf(em) + em.Length;
                    // Splitting the rest at every comma gives the first sequence, the second
                    // sequence and the comparer text as the first three pieces.
                    string[] eo = a.Substring(en).Split(',');
                    if (eo.Length > 2) {
                        string ep = eo[0].Trim() + ".Except(" + eo[1].Trim();
                        string eq2 = eo[2];
                        int er = 0;
                        // The comparer piece may carry the call's closing parenthesis and later
                        // text, so it is cut at the first ')' that has no matching '(' inside the
                        // piece.
                        for (int et = 0; et < eq2.Length; et++) {
                            if (eq2[et] == '(') {
                                er++;
                            }
                            else if (eq2[et] == ')') {
                                if (er > 0) {
                                    er--;
                                }
                                else {
                                    eq2 = eq2.Substring(0, et).Trim();
                                    break;
                                }
                            }
                        }
                        // Only the OrdinalIgnoreCase comparer gives false; any other comparer text
                        // gives true.
                        if (eq2 == "System.StringComparer.get_OrdinalIgnoreCase()") {
                            ep += ", false";
                        }
                        else {
                            ep += ", true";
                        }
                        er = 0;
                        int es = -1;
                        // A depth-counted scan from the first argument finds the ')' that closes
                        // the whole Except call; that ')' and the text after it are kept.
                        for (int eu = en; eu < a.Length; eu++) {
                            if (a[eu] == '(') {
                                er++;
                            }
                            else if (a[eu] == ')') {
                                if (er > 0) {
                                    er--;
                                }
                                else {
                                    es = eu;
                                    break;
                                }
                            }
                        }
                        // For the prefixed Except(System.String.ctor, a, b,
                        // System.StringComparer.get_OrdinalIgnoreCase()), the result is
                        // a.Except(b, false).
                        a = a.Substring(0, en - em.Length) + ep + a.Substring(es);
                    }
                }
                // The same rewrite for the form without .ctor.
                em = "System.Linq.Enumerable.Except(System.String,";
                while (a.Contains(em)) {
                    int ev = a.IndexOf(em) + em.Length;
                    string[] ew = a.Substring(ev).Split(',');
                    if (ew.Length > 2) {
                        string ex = ew[0].Trim() + ".Except(" + ew[1].Trim();
                        string ey2 = ew[2];
                        int ez = 0;
                        for (int fb = 0; fb < ey2.Length; fb++) {
                            if (ey2[fb] == '(') {
                                ez++;
                            }
                            else if (ey2[fb] == ')') {
                                if (ez > 0) {
                                    ez--;
                                }
                                else {
                                    ey2 = ey2.Substring(0, fb).Trim();
                                    break;
                                }
                            }
                        }
                        if (ey2 == "System.StringComparer.get_OrdinalIgnoreCase()") {
                            ex += ", false";
                        }
                        else {
                            ex += ", true";
                        }
                        ez = 0;
                        int fa = -1;
                        for (int fc = ev; fc < a.Length; fc++) {
                            if (a[fc] == '(') {
                                ez++;
                            }
                            else if (a[fc] == ')') {
                                if (ez > 0) {
                                    ez--;
                                }
                                else {
                                    fa = fc;
                                    break;
                                }
                            }
                        }
                        a = a.Substring(0, ev - em.Length) + ex + a.Substring(fa);
                    }
                }
            }
            // OrderBy over strings is reduced to a receiver-first call, the .ctor form first and
            // then the plain form.
            if (a.Contains("System.Linq.Enumerable.OrderBy(System.String.ctor, System.String.ctor,") || a.Contains("System.Linq.Enumerable.OrderBy(System.String, System.String,")) {
                string fd = "System.Linq.Enumerable.OrderBy(System.String.ctor, System.String.ctor,";
                while (a.Contains(fd)) {
                    int fe = a.IndexOf(fd) + fd.Length;
                    int ff = 0;
                    string[] fg = a.Substring(fe).Split(',');
                    if (fg.Length > 0) {
                        string fh = fg[0].Trim();
                        int fi = -1;
                        for (int fj = fe; fj < a.Length; fj++) {
                            if (a[fj] == '(') {
                                ff++;
                            }
                            else if (a[fj] == ')') {
                                if (ff > 0) {
                                    ff--;
                                }
                                else {
                                    fi = fj;
                                    break;
                                }
                            }
                        }
                        // The text up to the first comma after the two type arguments becomes the
                        // receiver, and everything before the call's own closing ')' is dropped,
                        // so System.Linq.Enumerable.OrderBy(System.String, System.String, list,
                        // sel) becomes list.OrderBy().
                        a = a.Substring(0, fe - fd.Length) + fh + ".OrderBy(" + a.Substring(fi);
                    }
                }
                fd = "System.Linq.Enumerable.OrderBy(System.String, System.String,";
                while (a.Contains(fd)) {
                    int fk = a.IndexOf(fd) + fd.Length;
                    int fl = 0;
                    string[] fm = a.Substring(fk).Split(',');
                    if (fm.Length > 0) {
                        string fn = fm[0].Trim();
                        int fo = -1;
                        for (int fp = fk; fp < a.Length; fp++) {
                            if (a[fp] == '(') {
                                fl++;
                            }
                            else if (a[fp] == ')') {
                                if (fl > 0) {
                                    fl--;
                                }
                                else {
                                    fo = fp;
                                    break;
                                }
                            }
                        }
                        a = a.Substring(0, fk - fd.Length) + fn + ".OrderBy(" + a.Substring(fo);
                    }
                }
            }
            if (a.Contains("System.Linq.Enumerable.Distinct(System.String.ctor,") || a.Contains("System.Linq.Enumerable.Distinct(System.String,")) {
                string fq = "System.Linq.Enumerable.Distinct(System.String.ctor,";
                while (a.Contains(fq)) {
                    int fr = a.IndexOf(fq) + fq.Length;
                    // Here the receiver is the text up to the first ')', so
                    // System.Linq.Enumerable.Distinct(System.String.ctor, list) becomes
                    // list.Distinct(), with the closing parenthesis found by the same depth scan.
                    string[] fs = a.Substring(fr).Split(')');
                    if (fs.Length > 0) {
                        int ft = 0;
                        string fu = fs[0].Trim();
                        int fv = -1;
                        for (int fw = fr; fw < a.Length; fw++) {
                            if (a[fw] == '(') {
                                ft++;
                            }
                            else if (a[fw] == ')') {
                                if (ft > 0) {
                                    ft--;
                                }
                                else {
                                    fv = fw;
                                    break;
                                }
                            }
                        }
                        a = a.Substring(0, fr - fq.Length) + fu + ".Distinct(" + a.Substring(fv);
                    }
                }
                // The same rewrite for the plain System.String form.
                fq = "System.Linq.Enumerable.Distinct(System.String,";
                while (a.Contains(fq)) {
                    int fx = a.IndexOf(fq) + fq.Length;
                    string[] fy = a.Substring(fx).Split(')');
                    if (fy.Length > 0) {
                        int fz = 0;
                        string ga = fy[0].Trim();
                        int gb = -1;
                        for (int gc = fx; gc < a.Length; gc++) {
                            if (a[gc] == '(') {
                                fz++;
                            }
                            else if (a[gc] == ')') {
                                if (fz > 0) {
                                    fz--;
                                }
                                else {
                                    gb = gc;
                                    break;
                                }
                            }
                        }
                        a = a.Substring(0, fx - fq.Length) + ga + ".Distinct(" + a.Substring(gb);
                    }
                }
            }
            if (a.Contains("System.Linq.Enumerable.ToList(System.String.ctor,") || a.Contains("System.Linq.Enumerable.ToList(System.String,")) {
                string gd = "System.Linq.Enumerable.ToList(System.String.ctor,";
                while (a.Contains(gd)) {
                    int ge = a.IndexOf(gd) + gd.Length;
                    // Only the prefix and the type argument are replaced, so
                    // System.Linq.Enumerable.ToList(System.String, list) becomes ConvertToList(
                    // list) with the remaining text unchanged.
                    a = a.Substring(0, ge - gd.Length) + "ConvertToList(" + a.Substring(ge);
                }
                gd = "System.Linq.Enumerable.ToList(System.String,";
                while (a.Contains(gd)) {
                    int gf = a.IndexOf(gd) + gd.Length;
                    a = a.Substring(0, gf - gd.Length) + "ConvertToList(" + a.Substring(gf);
                }
            }
            if (a.Contains("System.Linq.Enumerable.length(System.String.ctor,") || a.Contains("System.Linq.Enumerable.length(System.String,")) {
                string gg = "System.Linq.Enumerable.length(System.String,";
                // Both length forms are first unified into the plain one, so a single loop handles
                // them.
                a = a.Replace("System.Linq.Enumerable.length(System.String.ctor,", gg);
                while (a.Contains(gg)) {
                    int gh = a.IndexOf(gg) + gg.Length;
                    int gi = a.IndexOf(")", gh);
                    int gj = a.IndexOf("(", gh, gi - gh);
                    // Each '(' found before the current close means a nested call, so close moves
                    // to the next ')' and the search for '(' continues between the last '(' and
                    // the new close.
                    while (gj >= 0) {
                        gi = a.IndexOf(")", gi + 1);
                        gj = a.IndexOf("(", gj + 1, gi - (gj + 1));
                    }
                    string gk = a.Substring(gh, gi - gh);
                    // The argument text, with its leading space, becomes the receiver of .length
                    // and the call's ')' is dropped, so
                    // System.Linq.Enumerable.length(System.String, f(x)) becomes " f(x).length".
                    a = a.Substring(0, gh - gg.Length) + gk + ".length" + a.Substring(gi + 1);
                }
            }
            if (a.Contains("System.Linq.Enumerable.")) {
                // Any Enumerable call not rewritten above loses only its namespace prefix and
                // keeps its arguments as they are.
                a = a.Replace("System.Linq.Enumerable.", "");
            }
            if (a.Contains(".ctor(")) {
                // Once any .ctor( occurs, every .ctor is removed, not only those followed by '(',
                // so Foo.ctor(1) becomes Foo(1).
                a = a.Replace(".ctor", "");
            }
            return a;
        }
    }
}
