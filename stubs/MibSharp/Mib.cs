// Stand-in for the MibSharp library's model of a MIB module, as 037_MibBrowser reads it: the module
// (Mib) with its symbols, a value symbol's type and value, an object identifier value with its parent,
// name and number (printed as the dotted OID), and an OBJECT-TYPE's SYNTAX.
using System.Collections.Generic;

namespace MibSharp
{
    /// <summary>
    /// One MIB module: its value assignments in the order the text gives them.
    /// </summary>
    public class Mib
    {
        internal readonly List<MibSymbol> symbols = new List<MibSymbol>();
        internal readonly Dictionary<string, MibValueSymbol> byName = new Dictionary<string, MibValueSymbol>();
        // Imported symbol name -> the module it is imported from.
        internal readonly Dictionary<string, string> importedFrom = new Dictionary<string, string>();
        // Type assignments: name -> the type it stands for, and whether it is a tagged (application) type.
        internal readonly Dictionary<string, KeyValuePair<string, bool>> types = new Dictionary<string, KeyValuePair<string, bool>>();

        internal Mib(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        public IList<MibSymbol> Symbols
        {
            get { return symbols.AsReadOnly(); }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class MibSymbol
    {
        internal MibSymbol(Mib mib, string name)
        {
            Mib = mib;
            Name = name;
        }

        public Mib Mib { get; }

        internal string Name { get; }
    }

    /// <summary>
    /// A value assignment (an OBJECT IDENTIFIER, OBJECT-TYPE, MODULE-IDENTITY, ... ::= value).
    /// </summary>
    public class MibValueSymbol : MibSymbol
    {
        private readonly string text;

        internal MibValueSymbol(Mib mib, string name, string text) : base(mib, name)
        {
            this.text = text;
        }

        /// <summary>The value: an ObjectIdentifierValue, or null for a value of another kind (a TRAP-TYPE's number).</summary>
        public MibValue Value { get; internal set; }

        /// <summary>The type the assignment declares; a Snmp.SnmpObjectType for an OBJECT-TYPE.</summary>
        public MibType Type { get; internal set; }

        // The components of the value between its braces, resolved into Value once the module is read.
        internal List<KeyValuePair<string, int?>> components;

        /// <summary>
        /// The assignment as the module writes it.
        /// </summary>
        public override string ToString()
        {
            return text;
        }
    }

    public class MibType
    {
        internal MibType(string name)
        {
            Name = name;
        }

        public string Name { get; internal set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public abstract class MibValue
    {
    }
}

namespace MibSharp.Value
{
    /// <summary>
    /// One arc of the object identifier tree: its number under its parent, its name and the symbol that
    /// assigns it (none for an arc written only inside another value, or made by a program).
    /// </summary>
    public class ObjectIdentifierValue : MibValue
    {
        public ObjectIdentifierValue(MibValueSymbol symbol, ObjectIdentifierValue parent, string name, int value)
        {
            Symbol = symbol;
            Parent = parent;
            Name = name;
            Value = value;
        }

        public MibValueSymbol Symbol { get; }

        public ObjectIdentifierValue Parent { get; }

        public string Name { get; }

        public int Value { get; }

        /// <summary>
        /// The dotted numbers from the root: "1.3.6.1.2.1.1.1".
        /// </summary>
        public override string ToString()
        {
            return Parent == null ? Value.ToString() : Parent.ToString() + "." + Value;
        }
    }
}

namespace MibSharp.Snmp
{
    /// <summary>
    /// The type of an OBJECT-TYPE assignment: its SYNTAX, a textual convention given as the type it stands for.
    /// </summary>
    public class SnmpObjectType : MibType
    {
        internal SnmpObjectType(MibType syntax) : base("OBJECT-TYPE")
        {
            Syntax = syntax;
        }

        public MibType Syntax { get; }
    }
}
