#region

using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using ConfigSuite.Localization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Settings;
using Editors;
using Editors.ComponentModelCore;
using Editors.ComponentModelCore.Panels.PropertyGrid;
using Editors.Controls;
using Editors.Core;
using Editors.Events;
using Editors.Helpers;
using Editors.Interfaces;
using Editors.Status;
using Kernel.Events;
using Kernel.Helpers;
using Kernel.OPC.Advanced.DA.OpcRcw;
using Kernel.OPC.Advanced.DA;
using Kernel.OPC.Advanced.HDA.OpcRcw;
using Kernel.OPC.Advanced.HDA;
using Kernel.OPC.Classic.Commons.ItemAccessBrowser;
using Kernel.OPC.Classic.Commons;
using Kernel.Security;
using OPCHDAClientEditor.Controls;
using Editors.Status.Builders;
using Editors.Status.Items;
using Kernel.OPC.Core.Awareness;
using Kernel.OPC.Core.Browsing;
using Kernel.Types.Structures.ScalarTypes;
using OPCHDAClientEditor.OPCHDAKernel;
using System;
using System.Buffers;
using System.Runtime.CompilerServices;
using System.Windows.Automation;
using ConfigSuite.Common;
using Kernel.Types;
using WPFHelpers.DataVirtualization;
using System.Threading;
using Thread = System.Threading.Thread;

#endregion

namespace OPCHDAClientEditor {
    /// <summary>
    /// Pairs a list item with its position in the list. An Index of -1 means no position is known.
    /// </summary>
    public class IndexOPCHDAItemWrapper {
        private int m_nIndex;
        private OPCHDAItemWrapper m_oWrapper = null;

        public int Index {
            get { return m_nIndex; }
            set { m_nIndex = value; }
        }

        public OPCHDAItemWrapper Wrapper {
            get { return m_oWrapper; }
            set { m_oWrapper = value; }
        }

        /// <summary>
        /// Creates an entry that holds a position but no item.
        /// </summary>
        public IndexOPCHDAItemWrapper(int nIndex) {
            Index = nIndex;
            Wrapper = null;
        }

        /// <summary>
        /// Creates an entry that holds an item with Index -1, meaning no position.
        /// </summary>
        public IndexOPCHDAItemWrapper(OPCHDAItemWrapper oWrapper) {
            Index = -1;
            Wrapper = oWrapper;
        }

        public IndexOPCHDAItemWrapper(int nIndex, OPCHDAItemWrapper oWrapper) {
            Index = nIndex;
            Wrapper = oWrapper;
        }

        /// <summary>
        /// Two entries are equal only when they hold the same item instance. Index is ignored, so
        /// an entry built from an item alone can match a positioned entry for the same item.
        /// </summary>
        public override bool Equals(object obj) {
            var that = obj as IndexOPCHDAItemWrapper;

            if (that != null) return (object)that.Wrapper == (object)Wrapper;
            return false;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        private void SizeChangedEvt(object sender, SizeChangedEventArgs e) {
        }
    }
}
