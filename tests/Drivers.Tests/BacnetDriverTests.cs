/*
 * Loads the BACnet driver assembly through LoadedDriver and runs its static conversion helpers by
 * reflection, since only the conversions can run here. Each test first maps the object and
 * property names to the driver's own values. It then passes an item built by Item through
 * GetTypedValue and GetBacnetValues, and for status flags reads the result back with
 * GetSmartViewValues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Drivers.Tests
{
    /// <summary>
    /// The BACnet part holds the driver's item, configuration and value conversions but no
    /// Runtime; these run its conversions from the loaded assembly.
    /// </summary>
    public class BacnetDriverTests
    {
        private readonly LoadedDriver driver = LoadedDriver.Load("TordaLinBacnet", "Bacnet");

        /// <summary>
        /// Assembly.GetType gives null for an unknown name, so a mistyped type name ends in a
        /// NullReferenceException here rather than a clear message. The null target is what Invoke
        /// takes for a static method.
        /// </summary>
        private object CallStatic(string type, string method, params object[] args)
        {
            return driver.Assembly.GetType(type).GetMethod(method).Invoke(null, args);
        }

        /// <summary>
        /// The item carries only Object, Property and Values, and the values stay as passed, so a
        /// test can give text such as "21.5" or a row of booleans.
        /// </summary>
        private object Item(string objectType, string property, params object[] values)
        {
            var item = driver.Create("DorvaRex.DriverItem", ("Object", objectType), ("Property", property));
            LoadedDriver.Set(item, "Values", values.ToList());
            return item;
        }

        [Fact]
        public void PresentValueToWriteBecomesOneRealValue()
        {
            object property = CallStatic("DorvaRex.BacnetConverterHelper", "ConvertBacnetProperty", "Analog_Output", "Present_Value");
            object objectType = CallStatic("DorvaRex.BacnetConverterHelper", "ConvertBacnetObject", "Analog_Output");
            Assert.Equal("PROP_PRESENT_VALUE", property.ToString());

            // The text "21.5" comes back as the float 21.5f, and GetBacnetValues wraps it in
            // exactly one value.
            object typed = CallStatic("DorvaRex.BacnetHelper", "GetTypedValue", Item("Analog_Output", "Present_Value", "21.5"), property);
            var values = (Array)CallStatic("DorvaRex.BacnetHelper", "GetBacnetValues", property, objectType, typed);

            Assert.Equal(21.5f, typed);
            Assert.Single(values);
            Assert.Equal(21.5f, LoadedDriver.GetField(values.GetValue(0), "Value"));
        }

        [Fact]
        public void StatusFlagsGoOutAsBitsAndComeBackAsBooleans()
        {
            object property = CallStatic("DorvaRex.BacnetConverterHelper", "ConvertBacnetProperty", "Binary_Value", "Status_Flags");
            object objectType = CallStatic("DorvaRex.BacnetConverterHelper", "ConvertBacnetObject", "Binary_Value");

            // The four flags go in order, and the typed value prints as one digit per flag with
            // the first flag leftmost: false, true, false, false gives "0100".
            object typed = CallStatic("DorvaRex.BacnetHelper", "GetTypedValue", Item("Binary_Value", "Status_Flags", false, true, false, false), property);
            var values = (Array)CallStatic("DorvaRex.BacnetHelper", "GetBacnetValues", property, objectType, typed);
            var read = (IList)CallStatic("DorvaRex.BacnetHelper", "GetSmartViewValues", property, values.GetValue(0));

            Assert.Equal("0100", typed.ToString());
            Assert.Equal(new List<object> { false, true, false, false }, read.Cast<object>().ToList());
        }
    }
}
