/*
 * Validates a graphic document and compiles its script logic into a DLL. Validate runs the base
 * checks first. It then refreshes each graphic object's container and validates the object,
 * passing the document's screen tags to trends. Last, it checks the window settings and screen tag
 * errors, combining every result. BuildDll creates the logic compiler lazily and compiles. On
 * failure it swaps each failing unit's source for a warning log call, recompiles, then restores
 * the sources.
 */
using System.Collections.Generic;
using System.Linq;
using ConfigSuite.Internationalization;
using ConfigSuite.Security;
using Editors;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using Kernel.Messages;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, Kernel.Tag.IEventHandler
    {
        public override bool Validate(ref List<MessageData> errors, bool detailedValition)
        {
            bool bValidated = base.Validate(ref errors, detailedValition);

            foreach (IGraphicObject obj in graphicObjects)
            {
                obj.CleanContainer();
                // The container is cleared and reloaded before the object's own Validate runs, so
                // that call works on the reloaded contents.
                obj.LoadContainer();
                obj.SetNotificationChange();

                if (obj is GTrend trend)
                {
                    trend.TrendDefinitions.ScreenTagDic = ScreenTags;
                }

                // Using &= keeps the loop running after a failure, so errors from every object are
                // collected while any single false makes the overall result false.
                bValidated &= obj.Validate(ref errors, FullNameDocument, Path);
            }

            bValidated &= Title.Validate("", ref errors, "Window Title", "Document", FullNameDocument, "");
            bValidated &= WindowSize.Validate("", ref errors, "Window Size", "Document", FullNameDocument, "");
            bValidated &= WindowLocation.Validate("", ref errors, "Window Location", "Document", FullNameDocument, "");

            foreach (Objects.Properties.ScreenTagItem item in ScreenTags.Items)
            {
                // Each screen tag item with a non-empty Error adds its own message and fails
                // validation.
                if (!string.IsNullOrEmpty(item.Error))
                {
                    bValidated = false;
                    errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, item.Error, FullNameDocument, "ScreenTags"), Path));
                }
            }

            return bValidated;
        }

        #region IBuildDllSource Members

        public override bool BuildDll(bool isRuntime = false)
        {
            List<string> ItemsName = new List<string>();

            // The compiler and its tables are built only on the first call; later calls reuse them
            // and just recompile.
            if (logicalCompiler == null)
            {
                BuildLogicCompiler();

                logicalCompiler.Objects = ObjectsName();

                if (m_dTypeMembers != null)
                {
                    foreach (var item in m_dTypeMembers)
                    {
                        // Duplicates are dropped, so [Show, Hide, Show] becomes [Show, Hide]; a
                        // key already in PropAndMethods keeps its earlier list.
                        ItemsName = new List<string>();

                        foreach (string member in item.Value)
                        {
                            if (ItemsName.Contains(member))
                                continue;

                            ItemsName.Add(member);
                        }

                        if (!logicalCompiler.PropAndMethods.ContainsKey(item.Key))
                            logicalCompiler.PropAndMethods.Add(item.Key, ItemsName);
                    }
                }
            }

            logicalCompiler.GenerateDll = true;

            bool result = logicalCompiler.Compile(true);
            if (result == false)
            {
                Dictionary<Kernel.Logic.ILogicalUnit, string> originalSources = new Dictionary<Kernel.Logic.ILogicalUnit, string>();

                foreach (var item in logicalCompiler.Errors)
                {
                    if (item.Unit == null)
                        continue;

                    // Errors are matched to units by FunctionName; each unit's source is saved
                    // once even if it has several errors.
                    Kernel.Logic.ILogicalUnit unit = logicalCompiler.Units.FirstOrDefault(a => a.FunctionName == item.Unit.FunctionName);

                    if (unit == null)
                        continue;

                    if (!originalSources.ContainsKey(unit))
                        originalSources.Add(unit, unit.SourceCode);
                }

                foreach (var item in originalSources)
                {
                    // The failing unit's body becomes one call logging a warning that names the
                    // function and this document.
                    item.Key.SourceCode = "Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, Kernel.Messages.RuntimeSource.Graphics, \"" +
                            string.Format(StringTable.Log_CompilationError_Graphics, item.Key.FunctionName, Name) + "\");";
                }

                result = logicalCompiler.Compile(true);

                // Sources are restored after the retry whatever its outcome; the returned result
                // is the retry's.
                foreach (var item in originalSources)
                {
                    item.Key.SourceCode = item.Value;
                }
            }

            return result;
        }
        #endregion
    }
}
