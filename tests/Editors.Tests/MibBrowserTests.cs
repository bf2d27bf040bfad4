using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MibSharp;
using MibSharp.Snmp;
using MibSharp.Value;
using Xunit;

namespace Editors.Tests
{
    /// <summary>
    /// 037_MibBrowser: the MIB text the SNMP tag integration dialog is given, read through the MibSharp
    /// stand-in as MibTreeBuilder reads it (AddDir of the file's folder, Load, each value symbol's object
    /// identifier up its parents while they are of the same module, MibNode's Oid, Description and SYNTAX).
    /// MibTreeBuilder and MibNode themselves are WinForms tree nodes, whose assembly does not load here.
    /// </summary>
    public class MibBrowserTests : IDisposable
    {
        private const string AcmeMib = @"ACME-MIB DEFINITIONS ::= BEGIN
IMPORTS
    MODULE-IDENTITY, OBJECT-TYPE, Counter32, enterprises FROM SNMPv2-SMI
    TEXTUAL-CONVENTION FROM SNMPv2-TC;

acme MODULE-IDENTITY
    LAST-UPDATED ""202401010000Z""
    ORGANIZATION ""Acme""
    CONTACT-INFO ""none""
    DESCRIPTION ""Test module -- not a comment ::= { x 1 }""
    ::= { enterprises 99999 }

-- a comment with OBJECT-TYPE ::= { acme 7 }
AcmeName ::= TEXTUAL-CONVENTION
    DISPLAY-HINT ""255a""
    STATUS current
    DESCRIPTION ""A name.""
    SYNTAX OCTET STRING (SIZE (0..32))

acmeObjects OBJECT IDENTIFIER ::= { acme 1 }

acmeName OBJECT-TYPE
    SYNTAX AcmeName
    MAX-ACCESS read-write
    STATUS current
    DESCRIPTION ""The device name.""
    ::= { acmeObjects 1 }

acmeState OBJECT-TYPE
    SYNTAX INTEGER { off(0), on(1) } -- inline -- MAX-ACCESS read-only
    STATUS current
    DESCRIPTION ""State.""
    DEFVAL { off }
    ::= { acmeObjects 2 }

acmePackets OBJECT-TYPE
    SYNTAX Counter32
    MAX-ACCESS read-only
    STATUS current
    DESCRIPTION ""Packets.""
    ::= { acmeObjects 3 }

AcmeEntry ::= SEQUENCE { acmePortIndex INTEGER, acmePortName AcmeName }

acmePortTable OBJECT-TYPE
    SYNTAX SEQUENCE OF AcmeEntry
    MAX-ACCESS not-accessible
    STATUS current
    DESCRIPTION ""Ports.""
    ::= { acmeObjects 4 }
END
";

        private readonly string dir = Path.Combine(Path.GetTempPath(), "mib-" + Guid.NewGuid().ToString("N"));

        public MibBrowserTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private Mib LoadAsTheBuilder(MibLoader loader, string file)
        {
            string folder = Directory.GetParent(file).FullName;
            if (!loader.HasDir(folder))
                loader.AddDir(folder);
            using (StreamReader reader = new StreamReader(file))
                return loader.Load(reader);
        }

        // MibTreeBuilder.HasParentInSameMib and the node text it gives ("name (number)").
        private static bool ParentInSameMib(ObjectIdentifierValue v)
        {
            return v.Symbol?.Mib != null && v.Parent?.Symbol?.Mib != null && v.Parent.Symbol.Mib.Equals(v.Symbol.Mib);
        }

        [Fact]
        public void AModuleIsReadIntoItsTreeOfObjectIdentifiers()
        {
            string file = Path.Combine(dir, "acme.mib");
            File.WriteAllText(file, AcmeMib);
            Mib mib = LoadAsTheBuilder(new MibLoader(), file);

            var values = mib.Symbols.OfType<MibValueSymbol>().Select(s => s.Value).OfType<ObjectIdentifierValue>().ToList();
            Assert.Equal(new[] { "acme", "acmeObjects", "acmeName", "acmeState", "acmePackets", "acmePortTable" }, values.Select(v => v.Name));
            Dictionary<string, ObjectIdentifierValue> byName = values.ToDictionary(v => v.Name);

            // The module's top hangs under the tree's root: its parent is SNMPv2-SMI's, not this module's.
            Assert.False(ParentInSameMib(byName["acme"]));
            Assert.Equal("enterprises", byName["acme"].Parent.Name);
            Assert.Equal("1.3.6.1.4.1.99999", byName["acme"].ToString());
            Assert.True(ParentInSameMib(byName["acmeState"]));
            Assert.Same(byName["acmeObjects"], byName["acmeState"].Parent);
            Assert.Equal(2, byName["acmeState"].Value);
            Assert.Equal("1.3.6.1.4.1.99999.1.2", byName["acmeState"].ToString());
            // A walked child (LoadSubTree) continues its parent's OID.
            Assert.Equal("1.3.6.1.4.1.99999.1.3.0", new ObjectIdentifierValue(null, byName["acmePackets"], "acmePackets_0", 0).ToString());

            // SYNTAX as SearchAllNodes reads it: a textual convention gives its type, tagged SMI types keep their name.
            string Syntax(string name) => ((SnmpObjectType)byName[name].Symbol.Type).Syntax.Name;
            Assert.Equal("OCTET STRING", Syntax("acmeName"));
            Assert.Equal("INTEGER", Syntax("acmeState"));
            Assert.Equal("Counter32", Syntax("acmePackets"));
            Assert.Equal("SEQUENCE OF", Syntax("acmePortTable"));
            Assert.Null(byName["acmeObjects"].Symbol.Type as SnmpObjectType);

            // MibNode.Description: the assignment as written.
            string description = byName["acmeName"].Symbol.ToString();
            Assert.StartsWith("acmeName OBJECT-TYPE", description);
            Assert.Contains("MAX-ACCESS read-write", description);
            Assert.EndsWith("::= { acmeObjects 1 }", description);
        }

        [Fact]
        public void ImportsComeFromTheFileFolderAndAModuleIsLoadedOnce()
        {
            File.WriteAllText(Path.Combine(dir, "ACME-ROOT.my"), @"ACME-ROOT DEFINITIONS ::= BEGIN
acmeRoot OBJECT IDENTIFIER ::= { iso org(3) dod(6) 1 4 1 4242 }
END");
            string file = Path.Combine(dir, "child.mib");
            File.WriteAllText(file, @"ACME-CHILD DEFINITIONS ::= BEGIN
IMPORTS acmeRoot FROM ACME-ROOT;
acmeChild OBJECT IDENTIFIER ::= { acmeRoot 5 }
END");
            MibLoader loader = new MibLoader();
            Mib mib = LoadAsTheBuilder(loader, file);

            ObjectIdentifierValue child = (ObjectIdentifierValue)((MibValueSymbol)mib.Symbols.Single()).Value;
            Assert.Equal("1.3.6.1.4.1.4242.5", child.ToString());
            Assert.False(ParentInSameMib(child));
            Assert.Same(loader.Load("ACME-ROOT"), child.Parent.Symbol.Mib);
            // A second load of the same file gives the same symbols, which the builder's tree reuses.
            Assert.Same(mib, LoadAsTheBuilder(loader, file));
        }

        [Fact]
        public void AnUnknownParentOrModuleIsAnErrorNamingIt()
        {
            string file = Path.Combine(dir, "bad.mib");
            File.WriteAllText(file, @"BAD-MIB DEFINITIONS ::= BEGIN
badObject OBJECT IDENTIFIER ::= { nowhere 1 }
END");
            InvalidDataException error = Assert.Throws<InvalidDataException>(() => LoadAsTheBuilder(new MibLoader(), file));
            Assert.Contains("nowhere", error.Message);

            FileNotFoundException missing = Assert.Throws<FileNotFoundException>(() => new MibLoader().Load("NO-SUCH-MIB"));
            Assert.Contains("NO-SUCH-MIB", missing.Message);
        }
    }
}
