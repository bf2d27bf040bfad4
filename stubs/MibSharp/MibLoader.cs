// Stand-in for the MibSharp library's MibLoader: reads a MIB module from a text or by its name from the
// folders it was given, loads the modules it imports from there as they are needed, and resolves each
// value's object identifier and each OBJECT-TYPE's SYNTAX through them. The SMI's own modules
// (SNMPv2-SMI, RFC1155-SMI, SNMPv2-TC), when no folder holds them, are taken from their standard
// definitions below.
using System;
using System.Collections.Generic;
using System.IO;
using MibSharp.Snmp;
using MibSharp.Value;

namespace MibSharp
{
    public class MibLoader
    {
        private const string Smi = @" DEFINITIONS ::= BEGIN
org OBJECT IDENTIFIER ::= { iso 3 }
dod OBJECT IDENTIFIER ::= { org 6 }
internet OBJECT IDENTIFIER ::= { dod 1 }
directory OBJECT IDENTIFIER ::= { internet 1 }
mgmt OBJECT IDENTIFIER ::= { internet 2 }
mib-2 OBJECT IDENTIFIER ::= { mgmt 1 }
transmission OBJECT IDENTIFIER ::= { mib-2 10 }
experimental OBJECT IDENTIFIER ::= { internet 3 }
private OBJECT IDENTIFIER ::= { internet 4 }
enterprises OBJECT IDENTIFIER ::= { private 1 }
security OBJECT IDENTIFIER ::= { internet 5 }
snmpV2 OBJECT IDENTIFIER ::= { internet 6 }
snmpDomains OBJECT IDENTIFIER ::= { snmpV2 1 }
snmpProxys OBJECT IDENTIFIER ::= { snmpV2 2 }
snmpModules OBJECT IDENTIFIER ::= { snmpV2 3 }
zeroDotZero OBJECT IDENTIFIER ::= { 0 0 }
Integer32 ::= INTEGER (-2147483648..2147483647)
END";

        private const string Tc = @"SNMPv2-TC DEFINITIONS ::= BEGIN
DisplayString ::= OCTET STRING (SIZE (0..255))
PhysAddress ::= OCTET STRING
MacAddress ::= OCTET STRING (SIZE (6))
TruthValue ::= INTEGER { true(1), false(2) }
TestAndIncr ::= INTEGER (0..2147483647)
AutonomousType ::= OBJECT IDENTIFIER
InstancePointer ::= OBJECT IDENTIFIER
VariablePointer ::= OBJECT IDENTIFIER
RowPointer ::= OBJECT IDENTIFIER
RowStatus ::= INTEGER
TimeStamp ::= TimeTicks
TimeInterval ::= INTEGER (0..2147483647)
DateAndTime ::= OCTET STRING (SIZE (8 | 11))
StorageType ::= INTEGER
TDomain ::= OBJECT IDENTIFIER
TAddress ::= OCTET STRING (SIZE (1..255))
END";

        private static readonly string[] Extensions = { "", ".mib", ".my", ".mi2", ".txt", ".smi" };

        private readonly List<string> dirs = new List<string>();
        private readonly Dictionary<string, Mib> modules = new Dictionary<string, Mib>(StringComparer.OrdinalIgnoreCase);
        // The roots of the object identifier tree (X.660).
        private readonly Dictionary<string, ObjectIdentifierValue> roots = new Dictionary<string, ObjectIdentifierValue>
        {
            { "ccitt", new ObjectIdentifierValue(null, null, "ccitt", 0) },
            { "itu-t", new ObjectIdentifierValue(null, null, "itu-t", 0) },
            { "iso", new ObjectIdentifierValue(null, null, "iso", 1) },
            { "joint-iso-ccitt", new ObjectIdentifierValue(null, null, "joint-iso-ccitt", 2) },
            { "joint-iso-itu-t", new ObjectIdentifierValue(null, null, "joint-iso-itu-t", 2) },
        };
        private readonly HashSet<MibValueSymbol> resolving = new HashSet<MibValueSymbol>();

        public bool HasDir(string dir)
        {
            return dirs.Contains(Path.GetFullPath(dir));
        }

        /// <summary>
        /// A folder where the modules named by imports (or by Load(name)) are looked for.
        /// </summary>
        public void AddDir(string dir)
        {
            if (!HasDir(dir))
                dirs.Add(Path.GetFullPath(dir));
        }

        /// <summary>
        /// Reads the first module of the text (the others are kept for its imports). A module already
        /// loaded under the same name is given as it was loaded.
        /// </summary>
        public Mib Load(TextReader reader)
        {
            return Register(MibParser.Parse(reader.ReadToEnd()));
        }

        /// <summary>
        /// Loads the module of that name from the folders.
        /// </summary>
        public Mib Load(string name)
        {
            Mib mib = Find(name);
            if (mib == null)
                throw new FileNotFoundException("MIB module " + name + " not found in " + string.Join(", ", dirs), name);
            return mib;
        }

        private Mib Register(List<Mib> parsed)
        {
            List<Mib> added = new List<Mib>();
            foreach (Mib mib in parsed)
            {
                if (!modules.ContainsKey(mib.Name))
                {
                    modules[mib.Name] = mib;
                    added.Add(mib);
                }
            }
            foreach (Mib mib in added)
                Resolve(mib);
            return modules[parsed[0].Name];
        }

        private Mib Find(string name)
        {
            Mib mib;
            if (modules.TryGetValue(name, out mib))
                return mib;
            foreach (string dir in dirs)
            {
                foreach (string ext in Extensions)
                {
                    string file = Path.Combine(dir, name + ext);
                    if (!File.Exists(file))
                        continue;
                    List<Mib> parsed = MibParser.Parse(File.ReadAllText(file));
                    if (parsed.Exists(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)))
                    {
                        Register(parsed);
                        return modules[name];
                    }
                }
            }
            if (name == "SNMPv2-SMI" || name == "RFC1155-SMI")
                return Register(MibParser.Parse(name + Smi));
            if (name == "SNMPv2-TC")
                return Register(MibParser.Parse(Tc));
            return null;
        }

        private void Resolve(Mib mib)
        {
            foreach (MibSymbol symbol in mib.Symbols)
            {
                MibValueSymbol value = symbol as MibValueSymbol;
                if (value == null)
                    continue;
                ResolveValue(value);
                SnmpObjectType objectType = value.Type as SnmpObjectType;
                if (objectType != null)
                    objectType.Syntax.Name = ResolveType(mib, objectType.Syntax.Name, 0);
            }
        }

        /// <summary>
        /// The object identifier of a value symbol: its components from the first (a number, or the name
        /// of the value it is under) to its own number.
        /// </summary>
        private ObjectIdentifierValue ResolveValue(MibValueSymbol symbol)
        {
            if (symbol.Value != null || symbol.components == null)
                return symbol.Value as ObjectIdentifierValue;
            if (!resolving.Add(symbol))
                throw new InvalidDataException(string.Format("{0}: the object identifier of {1} refers to itself", symbol.Mib.Name, symbol.Name));
            try
            {
                List<KeyValuePair<string, int?>> components = symbol.components;
                if (components.Count == 0)
                    throw new InvalidDataException(string.Format("{0}: {1} has an empty object identifier", symbol.Mib.Name, symbol.Name));
                ObjectIdentifierValue parent = null;
                for (int i = 0; i < components.Count; i++)
                {
                    KeyValuePair<string, int?> c = components[i];
                    bool last = i == components.Count - 1;
                    if (c.Value == null)
                    {
                        if (i > 0)
                            throw new InvalidDataException(string.Format("{0}: {1}: number expected after {2}", symbol.Mib.Name, symbol.Name, parent));
                        ObjectIdentifierValue named = Lookup(symbol.Mib, c.Key);
                        // { other } alone: the same arc under this symbol's name.
                        parent = last ? new ObjectIdentifierValue(symbol, named.Parent, symbol.Name, named.Value) : named;
                    }
                    else if (last)
                        parent = new ObjectIdentifierValue(symbol, parent, symbol.Name, c.Value.Value);
                    else
                        parent = new ObjectIdentifierValue(null, parent, c.Key, c.Value.Value);
                }
                symbol.Value = parent;
                return parent;
            }
            finally
            {
                resolving.Remove(symbol);
            }
        }

        /// <summary>
        /// The value a name stands for in a module: its own symbol, the one it imports, one of another
        /// loaded module, or a root of the tree.
        /// </summary>
        private ObjectIdentifierValue Lookup(Mib mib, string name)
        {
            MibValueSymbol symbol;
            if (mib.byName.TryGetValue(name, out symbol))
                return Required(ResolveValue(symbol), mib, name);
            string from;
            if (mib.importedFrom.TryGetValue(name, out from))
            {
                Mib other = Find(from);
                if (other != null && other.byName.TryGetValue(name, out symbol))
                    return Required(ResolveValue(symbol), mib, name);
            }
            foreach (Mib other in new List<Mib>(modules.Values))
            {
                if (other.byName.TryGetValue(name, out symbol))
                    return Required(ResolveValue(symbol), mib, name);
            }
            ObjectIdentifierValue root;
            if (roots.TryGetValue(name, out root))
                return root;
            throw new InvalidDataException(string.Format("{0}: unknown object identifier {1}", mib.Name, name));
        }

        private static ObjectIdentifierValue Required(ObjectIdentifierValue value, Mib mib, string name)
        {
            if (value == null)
                throw new InvalidDataException(string.Format("{0}: {1} is not an object identifier", mib.Name, name));
            return value;
        }

        /// <summary>
        /// The type a SYNTAX names: a textual convention or other type assignment of the module (or of
        /// the module it is imported from) gives the type it stands for; the SMI's tagged types
        /// (Counter32, IpAddress, TimeTicks, ...) and the base types keep their names.
        /// </summary>
        private string ResolveType(Mib mib, string name, int depth)
        {
            KeyValuePair<string, bool> type;
            Mib owner = mib;
            if (!mib.types.TryGetValue(name, out type))
            {
                string from;
                owner = mib.importedFrom.TryGetValue(name, out from) ? Find(from) : null;
                if (owner == null || !owner.types.TryGetValue(name, out type))
                    return name;
            }
            if (type.Value || depth > 16)
                return name;
            return ResolveType(owner, type.Key, depth + 1);
        }
    }
}
