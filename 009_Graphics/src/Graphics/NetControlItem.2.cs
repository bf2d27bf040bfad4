/*
 * Holds the descriptive strings for one control entry. Header picks the label: Name when
 * IsBrowseable is true, otherwise Assembly. Type and Path are only carried along.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Windows;

namespace Graphics
{
    public class NetControlItem
    {
        public string Assembly { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public bool IsBrowseable { get; set; }

        public string Header => IsBrowseable ? Name : Assembly;
    }
}
