using System.Collections.Generic;

namespace LibUA
{
    /// <summary>
    /// One input argument of an OPC UA method (SVClientUaWrapper.GetMethodInfo): its name, its data
    /// type's node id, and the value the user gives it (OpcUaMethodConfigDlg), kept as typed.
    /// </summary>
    public class MethodItem
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public string Value { get; set; }

        /// <summary>The output arguments of the method the item is an argument of.</summary>
        public List<MethodItem> Outputs { get; set; }
    }
}
