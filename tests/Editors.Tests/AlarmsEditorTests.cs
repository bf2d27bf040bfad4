using AlarmsEditor.Util;
using Kernel.Alarm;
using Xunit;

namespace Editors.Tests
{
    /// <summary>
    /// 024_AlarmsEditor: what runs without WPF. AEditor and ADocument override the icons
    /// (BitmapImage, PresentationCore), so neither type loads here and the editor's jobs are not
    /// tested; the enumeration alarm type that Graphics reads is.
    /// </summary>
    public class AlarmsEditorTests
    {
        [Fact]
        public void EnumerationTypeIsTheItemsTypeOrTheEnumerationsName()
        {
            var enumeration = new AlarmEnumeration { Name = "Valve" };
            enumeration.Items.Add(new AlarmEnumerationConfig { Value = "1", Type = "Open" });
            enumeration.Items.Add(new AlarmEnumerationConfig { Value = "2" });
            enumeration.Items.Add(new AlarmEnumerationConfig { Value = "0x1A", Type = "Fault" });

            Assert.Equal("Open", AlarmsUtil.GetEnumerationType(enumeration, "1"));
            Assert.Equal("Enumeration(Valve)", AlarmsUtil.GetEnumerationType(enumeration, "2"));
            Assert.Null(AlarmsUtil.GetEnumerationType(enumeration, "3"));
            Assert.Null(AlarmsUtil.GetEnumerationType(enumeration, null));

            // In hex mode only the items written 0x.. match, by their decimal value.
            enumeration.IntAsHex = true;
            Assert.Equal("Fault", AlarmsUtil.GetEnumerationType(enumeration, "26"));
            Assert.Null(AlarmsUtil.GetEnumerationType(enumeration, "1"));
        }
    }
}
