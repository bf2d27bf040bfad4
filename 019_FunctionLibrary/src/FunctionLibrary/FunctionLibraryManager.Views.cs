using System.Collections.Generic;
using System.Linq;
using Kernel.Messages;

namespace FunctionLibrary
{
    /// <summary>
    /// The state the manager keeps for the open views (FunctionLibraryView), each under the view's
    /// hash code: the view itself, the result of its last command and the command it runs.
    /// </summary>
    public partial class FunctionLibraryManager
    {
        /// <summary>
        /// The result of a view's last save or verification.
        /// </summary>
        public class CompiledUnit
        {
            /// <summary>True when the view's document compiled without error.</summary>
            public bool DocumentValid;

            /// <summary>True while the editor's text is the one that was compiled.</summary>
            public bool Editor;
        }

        /// <summary>
        /// A view's running command: CallingObj is the command, null when none runs.
        /// </summary>
        public class CallingEditor
        {
            public object CallingObj;
        }

        public static Dictionary<int, Editors.IView> m_oViews = new Dictionary<int, Editors.IView>();

        public static Dictionary<int, CompiledUnit> CompiledUnits = new Dictionary<int, CompiledUnit>();

        public static Dictionary<int, CallingEditor> callingEditors = new Dictionary<int, CallingEditor>();

        /// <summary>
        /// Puts the logged messages of each document together, the documents in the order of their
        /// first message.
        /// </summary>
        public static void GatherMessages()
        {
            List<MessageData> gathered = LogMessages.GroupBy(message => message.m_sFile).SelectMany(group => group).ToList();
            LogMessages.Clear();
            LogMessages.AddRange(gathered);
        }
    }
}
