/*
 * Pairs an integer position with an OPCHDAItemWrapper, either of which may be left unset, since
 * the constructors default the index to -1 or the wrapper to null. Equality looks only at the
 * wrapper, so two instances holding the same wrapper compare equal even when their indexes differ.
 */
#region

using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using ConfigSuite.ProjectSettings;
using Editors;
using Editors.Controls;
using Kernel.Helpers;
using Kernel.Security;
using OPCHDAClientEditor.Controls;
using OPCHDAClientEditor.OPCHDAKernel;
using System;
using System.Buffers;
using System.Runtime.CompilerServices;
using System.Windows.Automation;
using WPFHelpers.DataVirtualization;
using System.Threading;
using Thread = System.Threading.Thread;

#endregion

namespace OPCHDAClientEditor {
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

        public IndexOPCHDAItemWrapper(int nIndex) {
            Index = nIndex;
            Wrapper = null;
        }

        public IndexOPCHDAItemWrapper(OPCHDAItemWrapper oWrapper) {
            // -1 marks an instance built from a wrapper alone, with no known position.
            Index = -1;
            Wrapper = oWrapper;
        }

        public IndexOPCHDAItemWrapper(int nIndex, OPCHDAItemWrapper oWrapper) {
            Index = nIndex;
            Wrapper = oWrapper;
        }

        public override bool Equals(object obj) {
            var that = obj as IndexOPCHDAItemWrapper;

            // Index takes no part here, so for example (3, w) and (7, w) are equal; only the
            // Wrapper values are compared with ==.
            if (that != null) return that.Wrapper == Wrapper;
            return false;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        private void SizeChangedEvt(object sender, SizeChangedEventArgs e) {
        }
    }
}
