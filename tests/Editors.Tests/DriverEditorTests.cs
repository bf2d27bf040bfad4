using System;
using System.IO;
using DriverEditor;
using DriverEditor.Objects.Properties;
using Editors;
using Kernel.Helpers;
using Kernel.Tag;
using Xunit;

namespace Editors.Tests
{
    /// <summary>
    /// 002 DriverEditor: the items a driver document gives the driver engine are the addresses the TordaLin
    /// drivers read, as the Kernel's Driver*URI classes read them (the engine asks a document of an older kind,
    /// NeedRecompileDll, to convert each tag's position-coded address, DriverEngine.DriverItems.cs), and the script
    /// functions set its properties by name. The document's XML save and read, its view and the engine need WPF
    /// or parts not built here.
    /// </summary>
    [Collection("TagManager")]
    public class DriverEditorTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "driver-" + Guid.NewGuid().ToString("N"));

        private readonly string projectPath = Paths.ProjectPath;

        public DriverEditorTests()
        {
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
            TagManager.Reset();
            TagManager.CreateManager("Tags", false);
        }

        public void Dispose()
        {
            TagManager.Reset();
            Paths.ProjectPath = projectPath;
            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
                // The runtime log is written in the background.
            }
        }

        /// <summary>A worksheet of a device of the driver, as the editor's factory makes it.</summary>
        private static DriverDocument NewDocument(string driver, bool older)
        {
            DriverEditor.DriverEditor editor = new DriverEditor.DriverEditor();
            IDocument document = editor.DocFactory.Create();
            document.Editor = editor;
            document.Path = Path.Combine(editor.Path, driver, "Device1", "Sheet1." + editor.Extention);
            DriverDocument driverDocument = (DriverDocument)document;
            // DriverDocument.Deserialized sets it for a document of an older kind.
            driverDocument.NeedRecompileDll = older;
            return driverDocument;
        }

        private static ITag Tag(string name, string oldAddress)
        {
            TagManager.CreateTag("Tags", name, "Integer");
            ITag tag = TagManager.GetITag(name);
            tag.Comm.Value = "Driver\tModbus\\Device1\\Sheet1\t" + oldAddress;
            return tag;
        }

        [Fact]
        public void AnOlderModbusAddressBecomesTheItemTheModbusDriverReads()
        {
            DriverDocument document = NewDocument("Modbus", true);

            // Register 5 of the holding registers (3), a word (1), two of them.
            string item = document.UpdateOldCommunication(Tag("Level", "5¨3¨1¨2"));

            DriverModbusURI address = new DriverModbusURI("Driver\t" + document.FullNameDocument + "\t" + item);
            Assert.Equal((int)ModbusHelper.IOTypes.HoldingRegister, address.IOIndex);
            Assert.Equal("5", address.Address);
            Assert.Equal((int)BitConvertHelper.DataType.Word, address.TypeIndex);
            Assert.Equal(2, address.Length);
        }

        [Fact]
        public void AnOlderSnmpAddressBecomesTheItemTheSnmpDriverReads()
        {
            DriverDocument document = NewDocument("Snmp", true);

            // Version v2 (1), a trap, an octet string (1), link down (2), the OID.
            string item = document.UpdateOldCommunication(Tag("Name", "1¨true¨1¨2¨1.3.6.1.2.1.1.5.0"));

            DriverSnmpURI address = new DriverSnmpURI("Driver\t" + document.FullNameDocument + "\t" + item);
            Assert.Equal(((int)DeviceSNMPVersions.v2).ToString(), address.Version);
            Assert.True(address.Trap);
            Assert.Equal(((int)DeviceSNMPTypes.OCTETSTRING).ToString(), address.Type);
            Assert.Equal(((int)TrapDeviceSNMPTypes.LINKDOWN).ToString(), address.TypeTrap);
            Assert.Equal("1.3.6.1.2.1.1.5.0", address.Oid);
        }

        [Fact]
        public void OnlyAnOlderDocumentOfAKnownDriverConvertsAnAddress()
        {
            // A current document leaves the tag's own address to the engine.
            Assert.Null(NewDocument("Modbus", false).UpdateOldCommunication(Tag("Level", "5¨3¨1¨2")));

            // A driver the conversion does not know, and an address of another shape.
            Assert.Null(NewDocument("TxRx", true).UpdateOldCommunication(Tag("Speed", "5¨3¨1¨2")));
            Assert.Equal("", NewDocument("Modbus", true).UpdateOldCommunication(Tag("Flow", "5¨3")));
        }

        [Fact]
        public void APropertyIsSetByItsName()
        {
            DriverDocument document = NewDocument("Modbus", false);
            document.PropsDocument.Add(new DriverDocumentProperty { Name = "Ip", Type = "string", Value = "127.0.0.1" });

            Assert.True(document.UpdateDocProperty("Ip", "10.0.0.2"));
            Assert.Equal("10.0.0.2", document.GetPropsDocumentValue(0));
            Assert.False(document.UpdateDocProperty("Port", "502"));
        }

        [Fact]
        public void ADocumentWithoutAnEnableExpressionTakesItsDefault()
        {
            DriverDocument document = NewDocument("Modbus", false);
            // A document saved without its Enable expression reads it back as null.
            document.Enable = null;

            Assert.False(document.IsEnable);
        }
    }
}
