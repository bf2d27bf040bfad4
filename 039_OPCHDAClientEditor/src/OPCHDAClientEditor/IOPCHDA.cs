using System;
using System.Collections.ObjectModel;
using Kernel.Logic;
using OPCHDAClientEditor.OPCHDAKernel;

namespace OPCHDAClientEditor
{
    /// <summary>
    /// The header of an OPC HDA client document (AbstractOPCHDA, OPCHDAProperties): the server it
    /// reads from, the trigger and action the engine (040) runs, its enable logic and its items.
    /// </summary>
    public interface IOPCHDA
    {
        String Server { get; set; }

        String RemotePC { get; set; }

        String Trigger { get; set; }

        String Action { get; set; }

        String Enable { get; set; }

        ILogicalExpr EnableLogic { get; set; }

        ObservableCollection<OPCHDAItemProperties> ItemsList { get; set; }
    }
}
