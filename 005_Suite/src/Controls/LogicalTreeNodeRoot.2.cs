/*
 * Root of the logical tree, built with no parent; populate, clean and order do nothing, and
 * callers can look up an editor child by document directory.
 */
using Ookii.Dialogs.Wpf;
using System;
using System.Windows;

namespace Suite.Controls
{
	public class LogicalTreeNodeRoot: LogicalTreeNodeBase
	{
		public override void Populate()
		{
        }

		public override void Clean()
		{
		}

		public override void Order(Editors.ELogicalTreeOrder eOrder)
		{
		}

        public LogicalTreeNodeRoot(string name, Uri icon): base(null,name,icon)
		{
        }

        public LogicalTreeNodeEditor FindChildByDocDirectory(string dir)
        {
            LogicalTreeNodeEditor output = null;
            foreach (LogicalTreeNodeBase logicalTreeNodeBase in Items)
            {
                output = logicalTreeNodeBase as LogicalTreeNodeEditor;
                // Scans direct children only, skipping non-editor nodes; the first case-sensitive
                // directory match wins, else null.
                if (output != null && output.Editor.DocDirectory == dir)
                    return output;
            }
            return null;
        }
    }
}
