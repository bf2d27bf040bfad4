/*
 * Serves as a root node of the logical tree: it hands its base a null parent, leaves Populate,
 * Clean and Order empty, and offers one lookup that finds a child editor node by its document
 * directory.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Kernel;
using Kernel.Tag;

using Suite.Controls;

namespace Suite.Controls
{
    public class LogicalTreeNodeRoot : LogicalTreeNodeBase
    {
        #region Constructors and Destructors

        public override void Populate()
        {
        }

        public override void Clean()
        {
        }


        public override void Order(Editors.ELogicalTreeOrder eOrder)
        {
        }

        /// <summary>
        /// The base receives null as the parent, unlike other nodes that are given one.
        /// </summary>
        public LogicalTreeNodeRoot(string sName, System.Uri imSrcIcon)
            : base(null, sName, imSrcIcon)
        {
        }

        #endregion


        #region Methods

        public LogicalTreeNodeEditor FindChildByDocDirectory(string sDir)
        {
            // Only the direct Items are scanned, not deeper levels; items that are not
            // LogicalTreeNodeEditor are skipped.
            foreach (LogicalTreeNodeBase itemBase in Items)
            {
                LogicalTreeNodeEditor nodeEditor = itemBase as LogicalTreeNodeEditor;

                // Case-sensitive ordinal match; the first matching child wins, and null is
                // returned when none match.
                if (nodeEditor != null) if (nodeEditor.Editor.DocDirectory == sDir)
                        return nodeEditor;
            }

            return null;
        }

        #endregion
    }
}
