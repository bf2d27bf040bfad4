/*
 * Checks the MIB loading behind the SNMP tag dialog. A sample module is written to a fresh temp
 * folder and loaded by the MibBrowser tree builder, which is reached by reflection and driven
 * through dynamic. The test then asserts the node tree's texts, OIDs, syntax names and
 * descriptions. Two other tests call MibLoader as the builder does, registering the file's folder
 * so IMPORTS resolve from sibling files, and check the errors for an unknown parent or module. The
 * constructor creates the folder and Dispose deletes it with its contents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MibSharp;
using MibSharp.Value;
using Xunit;

namespace Editors.Tests
{
    /// <summary>
    /// 037_MibBrowser: the MIB file the SNMP tag integration dialog is given, loaded by its MibTreeBuilder
    /// through the MibSharp stand-in into a tree of MibNodes (the WinForms tree is WpfStandIns' stand-in;
    /// the builder and MibNode are taken by name, as the test compiles without WinForms).
    /// </summary>
    public class MibBrowserTests : IDisposable
    {
        /// <summary>
        /// Puts -- and ::= inside a quoted DESCRIPTION and shapes a comment line like an
        /// assignment. It also has an inline comment before MAX-ACCESS, a textual convention, an
        /// enumerated INTEGER and a SEQUENCE OF table. Only acmeObjects' four OBJECT-TYPEs should
        /// become its children.
        /// </summary>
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

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own GUID-named folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "mib-" + Guid.NewGuid().ToString("N"));

        public MibBrowserTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Registers the file's folder with the loader once, so modules named in IMPORTS are found
        /// there, then parses the file from a reader.
        /// </summary>
        private Mib LoadAsTheBuilder(MibLoader loader, string file)
        {
            string folder = Directory.GetParent(file).FullName;
            if (!loader.HasDir(folder))
                loader.AddDir(folder);
            using (StreamReader reader = new StreamReader(file))
                return loader.Load(reader);
        }

        // MibTreeBuilder.HasParentInSameMib.
        private static bool ParentInSameMib(ObjectIdentifierValue v)
        {
            // True only when the value and its parent both have symbols in the same Mib; a parent
            // from an imported module gives false.
            return v.Symbol?.Mib != null && v.Parent?.Symbol?.Mib != null && v.Parent.Symbol.Mib.Equals(v.Symbol.Mib);
        }

        [Fact]
        public void TheBuilderLoadsAModuleIntoItsTreeOfNodes()
        {
            string file = Path.Combine(dir, "acme.mib");
            File.WriteAllText(file, AcmeMib);
            Type builderType = Assembly.Load("MibBrowser").GetType("MibTreeBuilding.MibTreeBuilder", true);
            ConstructorInfo constructor = builderType.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic).Single();
            // The tree is created from the type of the builder's only constructor parameter.
            dynamic treeView = Activator.CreateInstance(constructor.GetParameters()[0].ParameterType);
            object builder = constructor.Invoke(new object[] { treeView });
            MethodInfo loadMibFile = builderType.GetMethod("LoadMibFile", BindingFlags.Instance | BindingFlags.NonPublic);
            loadMibFile.Invoke(builder, new object[] { file });
            // A second load into the same tree reuses its nodes.
            loadMibFile.Invoke(builder, new object[] { file });

            // A single Mibs root after two loads shows the second load reused the existing root.
            Assert.Equal(1, (int)treeView.Nodes.Count);
            dynamic root = treeView.Nodes[0];
            Assert.Equal("Mibs", (string)root.Text);
            // The module's top hangs under the root: its parent (enterprises) is SNMPv2-SMI's.
            Assert.Equal(1, (int)root.Nodes.Count);
            dynamic acme = root.Nodes[0];
            // The text is the name with its last OID arc in parentheses, and the OID continues the
            // enterprises OID with 99999.
            Assert.Equal("acme (99999)", (string)acme.Text);
            Assert.Equal("1.3.6.1.4.1.99999", (string)acme.Oid);
            dynamic objects = acme.Nodes[0];
            Assert.Equal("acmeObjects (1)", (string)objects.Text);
            List<dynamic> children = Enumerable.Range(0, (int)objects.Nodes.Count).Select(i => objects.Nodes[i]).ToList();
            // Neither the comment line's { acme 7 } nor the ::= inside the DESCRIPTION produced a
            // node: acmeObjects has exactly its four children, in arc order.
            Assert.Equal(new[] { "acmeName (1)", "acmeState (2)", "acmePackets (3)", "acmePortTable (4)" }, children.Select(n => (string)n.Text));
            Assert.Equal("1.3.6.1.4.1.99999.1.2", (string)children[1].Oid);
            // A walked child (LoadSubTree) continues its parent's OID.
            Assert.Equal("1.3.6.1.4.1.99999.1.3.0", new ObjectIdentifierValue(null, (ObjectIdentifierValue)children[2].Value, "acmePackets_0", 0).ToString());

            // SYNTAX as SearchAllNodes reads it: a textual convention gives its type, tagged SMI types keep their name.
            Assert.Equal(new[] { "OCTET STRING", "INTEGER", "Counter32", "SEQUENCE OF" }, children.Select(n => (string)n.SnmpObjType.Syntax.Name));
            // An OBJECT IDENTIFIER node such as acmeObjects carries no object type.
            Assert.Null(objects.SnmpObjType);

            // MibNode.Description: the assignment as written.
            string description = children[0].Description;
            Assert.StartsWith("acmeName OBJECT-TYPE", description);
            Assert.Contains("MAX-ACCESS read-write", description);
            Assert.EndsWith("::= { acmeObjects 1 }", description);
        }

        [Fact]
        public void ImportsComeFromTheFileFolder()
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

            // The module's single symbol resolves through acmeRoot, defined in the sibling file,
            // to 1.3.6.1.4.1.4242 with 5 appended.
            ObjectIdentifierValue child = (ObjectIdentifierValue)((MibValueSymbol)mib.Symbols.Single()).Value;
            Assert.Equal("1.3.6.1.4.1.4242.5", child.ToString());
            Assert.False(ParentInSameMib(child));
            // Loading ACME-ROOT by name from the same loader returns the very Mib the parent's
            // symbol belongs to.
            Assert.Same(loader.Load("ACME-ROOT"), child.Parent.Symbol.Mib);
        }

        [Fact]
        public void AnUnknownParentOrModuleIsAnErrorNamingIt()
        {
            string file = Path.Combine(dir, "bad.mib");
            File.WriteAllText(file, @"BAD-MIB DEFINITIONS ::= BEGIN
badObject OBJECT IDENTIFIER ::= { nowhere 1 }
END");
            // An undefined parent throws InvalidDataException naming it, and a module with no file
            // in any registered folder throws FileNotFoundException naming the module.
            InvalidDataException error = Assert.Throws<InvalidDataException>(() => LoadAsTheBuilder(new MibLoader(), file));
            Assert.Contains("nowhere", error.Message);

            FileNotFoundException missing = Assert.Throws<FileNotFoundException>(() => new MibLoader().Load("NO-SUCH-MIB"));
            Assert.Contains("NO-SUCH-MIB", missing.Message);
        }
    }
}
