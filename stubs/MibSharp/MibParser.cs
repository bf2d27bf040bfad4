// Stand-in for the MibSharp library's reader of MIB text (SMIv1 and SMIv2, ASN.1 notation): splits the
// text into tokens and each module into its imports, type assignments (textual conventions, tagged SMI
// types, SEQUENCEs, macro definitions, which are skipped) and value assignments with their type and value.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MibSharp.Snmp;

namespace MibSharp
{
    internal class MibParser
    {
        private struct Token
        {
            public string Text;
            public bool IsString;
            public int Start, End, Line;
        }

        private readonly string text;
        private readonly List<Token> tokens = new List<Token>();
        private int pos;

        private MibParser(string text)
        {
            this.text = text;
            Tokenize();
        }

        /// <summary>
        /// The modules of one MIB text, in their order.
        /// </summary>
        internal static List<Mib> Parse(string text)
        {
            MibParser parser = new MibParser(text);
            List<Mib> modules = new List<Mib>();
            while (parser.pos < parser.tokens.Count)
                modules.Add(parser.ParseModule());
            if (modules.Count == 0)
                throw new InvalidDataException("No MIB module in the text");
            return modules;
        }

        private void Tokenize()
        {
            int i = 0, line = 1;
            while (i < text.Length)
            {
                char c = text[i];
                if (c == '\n')
                    line++;
                if (char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }
                int start = i;
                if (c == '-' && i + 1 < text.Length && text[i + 1] == '-')
                {
                    // A comment runs to the end of the line or to the next "--".
                    i += 2;
                    while (i < text.Length && text[i] != '\n' && !(text[i] == '-' && i + 1 < text.Length && text[i + 1] == '-'))
                        i++;
                    if (i < text.Length && text[i] == '-')
                        i += 2;
                    continue;
                }
                if (c == '"')
                {
                    StringBuilder sb = new StringBuilder();
                    int startLine = line;
                    i++;
                    while (true)
                    {
                        if (i >= text.Length)
                            throw new InvalidDataException("Unterminated string at line " + startLine);
                        if (text[i] == '"')
                        {
                            if (i + 1 < text.Length && text[i + 1] == '"')
                            {
                                sb.Append('"');
                                i += 2;
                                continue;
                            }
                            i++;
                            break;
                        }
                        if (text[i] == '\n')
                            line++;
                        sb.Append(text[i++]);
                    }
                    tokens.Add(new Token { Text = sb.ToString(), IsString = true, Start = start, End = i, Line = startLine });
                    continue;
                }
                if (c == '\'')
                {
                    // A binary or hex string, '0101'B or '1F'H.
                    int close = text.IndexOf('\'', i + 1);
                    if (close < 0)
                        throw new InvalidDataException("Unterminated quoted value at line " + line);
                    i = close + 1;
                    if (i < text.Length && char.IsLetter(text[i]))
                        i++;
                }
                else if (text.Length - i >= 3 && string.CompareOrdinal(text, i, "::=", 0, 3) == 0)
                    i += 3;
                else if (text.Length - i >= 3 && string.CompareOrdinal(text, i, "...", 0, 3) == 0)
                    i += 3;
                else if (text.Length - i >= 2 && string.CompareOrdinal(text, i, "..", 0, 2) == 0)
                    i += 2;
                else if (char.IsLetterOrDigit(c) || c == '-' || c == '_')
                {
                    i++;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || (text[i] == '-' && !(i + 1 < text.Length && text[i + 1] == '-'))))
                        i++;
                }
                else
                    i++;
                tokens.Add(new Token { Text = text.Substring(start, i - start), Start = start, End = i, Line = line });
            }
        }

        private bool At(string word)
        {
            return pos < tokens.Count && !tokens[pos].IsString && tokens[pos].Text == word;
        }

        private Token Next()
        {
            if (pos >= tokens.Count)
                throw new InvalidDataException("Unexpected end of the MIB text");
            return tokens[pos++];
        }

        private void Expect(string word)
        {
            Token t = Next();
            if (t.IsString || t.Text != word)
                throw new InvalidDataException(string.Format("Line {0}: '{1}' expected, '{2}' found", t.Line, word, t.Text));
        }

        /// <summary>
        /// Steps over one token, or over a bracketed group with all it holds.
        /// </summary>
        private void SkipItem()
        {
            Token t = Next();
            if (t.IsString)
                return;
            string close = t.Text == "{" ? "}" : t.Text == "(" ? ")" : t.Text == "[" ? "]" : null;
            if (close == null)
                return;
            while (!At(close))
                SkipItem();
            pos++;
        }

        private Mib ParseModule()
        {
            Token name = Next();
            if (At("{"))
                SkipItem();
            Expect("DEFINITIONS");
            while (!At("::="))
                Next();
            Expect("::=");
            Expect("BEGIN");
            Mib mib = new Mib(name.Text);
            while (!At("END"))
            {
                if (At("IMPORTS"))
                {
                    pos++;
                    ParseImports(mib);
                }
                else if (At("EXPORTS"))
                {
                    while (!At(";"))
                        Next();
                    pos++;
                }
                else
                    ParseAssignment(mib);
            }
            pos++;
            return mib;
        }

        private void ParseImports(Mib mib)
        {
            List<string> names = new List<string>();
            while (!At(";"))
            {
                Token t = Next();
                if (t.Text == "FROM")
                {
                    string module = Next().Text;
                    foreach (string n in names)
                        mib.importedFrom[n] = module;
                    names.Clear();
                    if (At("{"))
                        SkipItem();
                }
                else if (t.Text != ",")
                    names.Add(t.Text);
            }
            pos++;
        }

        private void ParseAssignment(Mib mib)
        {
            Token name = Next();
            if (At("MACRO"))
            {
                // A macro definition (OBJECT-TYPE MACRO ::= BEGIN ... END) is notation only.
                while (!At("END"))
                    Next();
                pos++;
                return;
            }
            if (At("::="))
            {
                pos++;
                bool tagged;
                string type = ParseType(out tagged);
                mib.types[name.Text] = new KeyValuePair<string, bool>(type, tagged);
                return;
            }

            // A value assignment: name, its type or macro clauses, "::=", the value.
            int header = pos;
            while (!At("::="))
                SkipItem();
            int valueStart = ++pos;
            MibValueSymbol symbol;
            List<KeyValuePair<string, int?>> components = null;
            if (At("{"))
            {
                pos++;
                components = new List<KeyValuePair<string, int?>>();
                while (!At("}"))
                {
                    Token c = Next();
                    int number;
                    if (int.TryParse(c.Text, out number))
                        components.Add(new KeyValuePair<string, int?>(null, number));
                    else if (At("("))
                    {
                        // name(number)
                        pos++;
                        Token n = Next();
                        Expect(")");
                        if (!int.TryParse(n.Text, out number))
                            throw new InvalidDataException(string.Format("Line {0}: number expected in '{1}'", n.Line, c.Text));
                        components.Add(new KeyValuePair<string, int?>(c.Text, number));
                    }
                    else
                        components.Add(new KeyValuePair<string, int?>(c.Text, null));
                }
                pos++;
            }
            else
                SkipItem();
            symbol = new MibValueSymbol(mib, name.Text, text.Substring(name.Start, tokens[pos - 1].End - name.Start));
            symbol.components = components;

            int end = pos;
            pos = header;
            if (At("OBJECT-TYPE"))
            {
                while (pos < valueStart && !At("SYNTAX"))
                    SkipItem();
                if (pos >= valueStart)
                    throw new InvalidDataException(string.Format("Line {0}: OBJECT-TYPE {1} has no SYNTAX", name.Line, name.Text));
                pos++;
                bool tagged;
                symbol.Type = new SnmpObjectType(new MibType(ParseType(out tagged)));
            }
            else if (At("OBJECT"))
                symbol.Type = new MibType("OBJECT IDENTIFIER");
            else
                symbol.Type = new MibType(tokens[header].Text);
            pos = end;

            mib.symbols.Add(symbol);
            mib.byName[name.Text] = symbol;
        }

        /// <summary>
        /// Reads a type and gives its name: the base type ("INTEGER", "OCTET STRING", "OBJECT IDENTIFIER",
        /// "SEQUENCE OF"), the type a textual convention's SYNTAX names, or the name of a type it refers
        /// to; tagged says it was written with a tag ([APPLICATION n] IMPLICIT ...).
        /// </summary>
        private string ParseType(out bool tagged)
        {
            tagged = false;
            if (At("["))
            {
                SkipItem();
                if (At("IMPLICIT") || At("EXPLICIT"))
                    pos++;
                bool inner;
                string type = ParseType(out inner);
                tagged = true;
                return type;
            }
            if (At("TEXTUAL-CONVENTION"))
            {
                pos++;
                while (!At("SYNTAX"))
                {
                    Next();
                    SkipItem();
                }
                pos++;
                return ParseType(out tagged);
            }
            string name;
            if (At("OCTET") || At("BIT"))
                name = Next().Text + " " + Next().Text;
            else if (At("OBJECT"))
            {
                pos++;
                Expect("IDENTIFIER");
                name = "OBJECT IDENTIFIER";
            }
            else if (At("SEQUENCE") || At("SET"))
            {
                name = Next().Text;
                if (At("OF"))
                {
                    pos++;
                    bool inner;
                    ParseType(out inner);
                    return name + " OF";
                }
            }
            else
                name = Next().Text;
            // Named numbers, components, size and range constraints.
            while (At("{") || At("("))
                SkipItem();
            return name;
        }
    }
}
