/*
 * Validates the document's screen tags, window settings and graphic objects, and builds its logic
 * into a compiled library. Validate runs every check and combines the results with AND, so one
 * failure makes the document invalid but all errors are still collected. BuildDll sets up the
 * logic compiler only on the first call. If compiling fails, it swaps each failing unit's source
 * for a logging stub, compiles again, and then restores the original sources.
 */
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Kernel.Messages;
using System.IO;
using ConfigSuite.Internationalization;
using ConfigSuite.Security;
using ConfigSuite.ProjectSettings;
using ConfigSuite.References;
using Kernel.Tag;
using Editors;
using Graphics.Dialogs.Controls;
using Kernel.Helpers;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        public override bool Validate(ref List<MessageData> errors, bool detailedValition)
        {
            // The base result is the starting value, and later checks are ANDed into it without
            // stopping early.
            bool isValid = base.Validate(ref errors, detailedValition);

            foreach (ScreenTagItem item in this.ScreenTags.Items)
            {
                // A screen tag with any error text adds one message naming the error, the document
                // and the "ScreenTags" section.
                if (string.IsNullOrEmpty(item.Error) == false)
                {
                    isValid = false;
                    errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, item.Error,
                    FullNameDocument, "ScreenTags"), Path));
                }
            }

            isValid &= Title.Validate("", ref errors, "Window Title", 
            "Document", FullNameDocument, "");
            isValid &= WindowLocation.Validate("", ref errors, "Window Location", 
            "Document", FullNameDocument, "");
            isValid &= WindowSize.Validate("", ref errors, "Window Size", 
            "Document", FullNameDocument, "");

            foreach (var item in this.graphicObjects)
            {
                // Each object's container is loaded just for its own validation and cleaned right
                // after, so only one container is held at a time.
                item.LoadContainer();
                if (item is GTrend)
                    (item as GTrend).TrendDefinitions.ScreenTagDic = this.ScreenTags;

                isValid &= item.Validate(ref errors, this.FullNameDocument, this.Path);
                item.CleanContainer();
                item.SetNotificationChange();
            }

            return (isValid);
        }

        public override bool BuildDll(bool isRuntime = false)
        {
            // Setup runs only while no compiler exists; later calls reuse the same Objects and
            // PropAndMethods.
            if (this.logicalCompiler == null)
            {
                InitializeLogicCompiler();

                this.logicalCompiler.Objects = ObjectsName();

                List<string> members = new List<string>();

                // Each type key gets its own members list, holding that type's members once.
                if (m_dTypeMembers != null)
                {
                    foreach (var typeMembers in m_dTypeMembers)
                    {
                        members = new List<string>();

                        foreach (string member in typeMembers.Value)
                        {
                            if (!members.Contains(member))
                                members.Add(member);
                        }

                        // If a type key is already registered, its earlier members list is kept.
                        if (!this.logicalCompiler.PropAndMethods.ContainsKey(typeMembers.Key))
                            this.logicalCompiler.PropAndMethods.Add(typeMembers.Key, members);
                    }
                }
            }

            this.logicalCompiler.GenerateDll = true;

            // On the first successful compile the method returns at once, and no unit sources are
            // touched.
            if (this.logicalCompiler.Compile(true))
                return (true);

            Dictionary<ILogicalUnit, string> originalSources = new Dictionary<ILogicalUnit, string>();

            foreach (var item in this.logicalCompiler.Errors)
            {
                if (item.Unit == null)
                    continue;

                // The failing unit is found by matching its source text; the first unit with
                // identical source is used.
                ILogicalUnit unit = this.logicalCompiler.Units.FirstOrDefault(u => u.SourceCode == item.SourceCode);

                if (unit == null)
                    continue;

                // Only the first saved source is kept per unit, so the restore step writes back
                // the user's code and not a stub.
                if (!originalSources.ContainsKey(unit))
                    originalSources.Add(unit, unit.SourceCode);

                // The unit's whole body becomes one warning log naming the function and document,
                // so the second compile skips its broken code.
                unit.SourceCode = $"Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, Kernel.Messages.RuntimeSource.Graphics, \"{string.Format(StringTable.Log_CompilationError_Graphics, item.Unit.FunctionName, Name)}\");";
            }

            // The result of this second compile is what the method returns once the first
            // compile has failed.
            bool compiled = this.logicalCompiler.Compile(true);

            // The sources are restored after compiling, so the document keeps its code while the
            // second compile used the stubs.
            foreach (var source in originalSources)
                source.Key.SourceCode = source.Value;

            return (compiled);
        }
    }
}
