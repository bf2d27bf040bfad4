/*
 * Gives the report document a private save handler that only forwards to its Save method.
 */
using Editors;
using Kernel.Logic;
using Kernel.Tag;
using Kernel;
using System.Windows;
using ReportEditor.Objects;
using Editors.Controls;
using System.Windows.Controls;

namespace ReportEditor
{
    public partial class ReportDocument : AbstractDocument, IReferencedObject
    {

        /// <summary>
        /// Callers use this handler as the save entry point.
        /// </summary>
        private void HandleSave()
        {
            this.Save();
        }

    }
}
