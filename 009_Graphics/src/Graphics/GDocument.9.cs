/*
 * Prepares the document's logical script for serialization and compiles it so that failing units
 * still build. Before serializing, each item is prepared, async work starts, and the thread polls
 * until the script has built code or disposal begins. Failing units are swapped for a warning-log
 * call, recompiled and then restored.
 */
using Editors;
using Graphics.Dialogs.Controls;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;

namespace Graphics {
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, ConfigSuite.Security.IGraphicSecurity, IEventHandler {

        [OnSerializing]
        void PreSerializeItems(StreamingContext context) {
            // Skips all preparation while the document is stopping.
            if (isStopping)
                return;

            foreach (var item in Items)
                item.PreSerialization();

            StartAsyncWork();

            // Polls every 100 ms: a script compiler ends the wait only when CodeBuilded is true,
            // and any other compiler only when disposal starts.
            while (true) {
                if (logicalCompiler is LogicalCompilerScript script) {
                    if (script.CodeBuilded)
                        return;
                } else if (isDisposing)
                    return;

                System.Threading.Thread.Sleep(100);
            }
        }

        private void CompileAndLogErrors() {
            try {
                logicalCompiler.Objects = ObjectsName();

                if (m_dTypeMembers != null) {
                    foreach (var kvp in m_dTypeMembers) {
                        // Keys the compiler already knows keep their existing member lists.
                        if (logicalCompiler.PropAndMethods.ContainsKey(kvp.Key))
                            continue;

                        var members = new List<string>();

                        // Removes duplicates and keeps the first-seen order, so ["A","B","A"]
                        // becomes ["A","B"].
                        foreach (var s in kvp.Value)
                            if (!members.Contains(s))
                                members.Add(s);

                        logicalCompiler.PropAndMethods.Add(kvp.Key, members);
                    }
                }

                if (logicalCompiler.Compile(true))
                    return;

                var dObjSource = new Dictionary<ILogicalUnit, string>();

                foreach (var item in logicalCompiler.Errors) {
                    if (item.Unit == null)
                        continue;

                    var unit = logicalCompiler.Units.FirstOrDefault(x => x.Id == item.Unit.Id);

                    if (unit is GLogicalExpr)
                        continue;

                    // Only the first original source is saved, so a unit with two errors is not
                    // later restored to the substituted log call.
                    if (!dObjSource.ContainsKey(unit))
                        dObjSource.Add(unit, unit.SourceCode);

                    unit.SourceCode = "Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, " + 
                                      "Kernel.Messages.RuntimeSource.Graphics, \"" + string.Format(ConfigSuite.Internationalization.StringTable.Log_CompilationError_Graphics, item.Unit.FunctionName, Name) + "\");";
                }

                // Logging is off for the second compile so the substituted units are not reported
                // again.
                logicalCompiler.CanLogErrors = false;

                logicalCompiler.Compile(true);

                logicalCompiler.CanLogErrors = true;

                // Puts the real source back so later compiles see the original code.
                foreach (var item in dObjSource)
                    item.Key.SourceCode = item.Value;
            } catch {
            } finally {
                // Runs even when compiling throws, so the flag is always cleared and a disposal
                // that has started is completed.
                compileActive = false;
                if (isDisposing)
                    CompleteDisposal();
            }
        }
    }
}
