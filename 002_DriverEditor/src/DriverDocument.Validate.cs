/*
 * Validates a driver document's logic expressions and tag references by compiling them and
 * collecting problems into the caller's error list. Validate takes one of two paths. The detailed
 * path adds the base document checks and builds fresh expressions from the Enable value and each
 * props logic value. It scans those, plus the TriggerRead, TriggerWrite and Status fields, for tag
 * errors and then compiles the expressions. The quick path refreshes the stored enable and props
 * logic objects, compiles them and reports only compiler errors.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ConfigSuite.Internationalization;
using Editors;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using Memento;
using Action = System.Action;

namespace DriverEditor
{
    public partial class DriverDocument : AbstractDocument, IDriverDocument, IDriverAsDeviceDocument
    {
        /// <summary>
        /// Appends to errors rather than replacing it, so messages already in the list stay there.
        /// Returns the pass/fail flag of whichever path detailedValition selects.
        /// </summary>
        public override bool Validate(ref List<MessageData> errors, bool detailedValition)
        {
            // The detailed branch starts from the base validation result. The non-detailed branch
            // starts from true, and any problem found sets it to false.
            bool returns = false;
            if (detailedValition)
            {
                // Seeds the result with the base class checks, so a base failure stays false even
                // when every check below passes.
                returns = base.Validate(ref errors, detailedValition);
                var factory = new LogicalFactory();
                // GenerateDll is set to false before any units are added, and the units collected
                // below are compiled together once all field scans are done.
                using (var myComp = factory.CreateCompiler(true))
                {
                    myComp.GenerateDll = false;

                    var logical = logicalFactory.CreateExpr();
                    // A boolean literal in any casing is lower-cased before compiling, so "True"
                    // becomes "true". Any other text is compiled exactly as written.
                    if (bool.TryParse(Enable, out _))
                        logical.SourceCode = Enable.ToLower();
                    else
                        logical.SourceCode = Enable;
                    myComp.Units.Add(logical);

                    // Tag scanning is skipped for an empty value and for TRUE or FALSE in any
                    // casing. Each tag whose ErrorCode key is not NoError adds one message
                    // pointing at the Enable editor and clears the result. The loop keeps going
                    // after a bad tag, so every bad tag is reported.
                    if (!string.IsNullOrEmpty(enable) && !enable.ToUpper().Equals("TRUE") &&
                        !enable.ToUpper().Equals("FALSE"))
                    {
                        using var enableEnumerator = new TagEnumerator(Enable, null);
                        while (enableEnumerator.MoveNext())
                        {
                            var currentTag = enableEnumerator.Current;
                            if (currentTag != null && currentTag.ErrorCode.Key != EnumTagStringErrors.NoError)
                            {
                                errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}",
                                            currentTag.ErrorCode.Key, currentTag.ErrorCode.Value), Name, "Enable"),
                                         FullNameDocument, GetEditorReference("Enable")));
                                returns = false;
                            }
                        }
                    }

                    // For each props logic key the current value is read. A null value is neither
                    // compiled nor scanned, while an empty or boolean literal value is compiled
                    // but not scanned. Tag errors from every key are reported under the EnableRead
                    // field name and editor reference.
                    foreach (var a in propsDocumentLogics)
                    {
                        var expr = logicalFactory.CreateExpr();
                        var tmp = GetPropsDocumentValue(a.Key);
                        if (tmp == null)
                            continue;
                        expr.SourceCode = tmp;
                        myComp.Units.Add(expr);
                        if (string.IsNullOrEmpty(tmp) || tmp.ToUpper().Equals("TRUE") || tmp.ToUpper().Equals("FALSE"))
                            continue;
                        using var enumerator = new TagEnumerator(tmp, null);
                        while (enumerator.MoveNext())
                        {
                            var currentTag = enumerator.Current;
                            if (currentTag != null && currentTag.ErrorCode.Key != EnumTagStringErrors.NoError)
                            {
                                errors.Add(new MessageData(
                                    string.Format(StringTable.GeneralValidation_Error,
                                        string.Format("{0} - {1}", currentTag.ErrorCode.Key,
                                            currentTag.ErrorCode.Value), Name, "EnableRead"),
                                    FullNameDocument, GetEditorReference("EnableRead")));
                                returns = false;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(TriggerRead))
                    {
                        // Every '@' is removed and a single one is put in front, so both "@@Tank"
                        // and "Tank" become "@Tank" before GeneralTagEnumerator parses the
                        // reference. Unlike Enable, a TRUE or FALSE value is still scanned here.
                        using var triggerReadEnumerator = new GeneralTagEnumerator("@" + TriggerRead.Replace("@", ""), null);
                        while (triggerReadEnumerator.MoveNext())
                        {
                            var currentTag = triggerReadEnumerator.Current;
                            if (currentTag != null && currentTag.ErrorCode.Key != EnumTagStringErrors.NoError)
                            {
                                errors.Add(new MessageData(
                                    string.Format(StringTable.GeneralValidation_Error,
                                        string.Format("{0} - {1}", currentTag.ErrorCode.Key, currentTag.ErrorCode.Value), Name,
                                        "Trigger Read"), FullNameDocument, GetEditorReference("TriggerRead")));
                                returns = false;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(TriggerWrite))
                    {
                        // Uses the same '@' normalisation and error reporting as TriggerRead,
                        // labelled "Trigger Write" and pointing at the TriggerWrite editor.
                        using var triggerWriteEnumerator = new GeneralTagEnumerator("@" + TriggerWrite.Replace("@", ""), null);
                        while (triggerWriteEnumerator.MoveNext())
                        {
                            var currentTag = triggerWriteEnumerator.Current;
                            if (currentTag != null && currentTag.ErrorCode.Key != EnumTagStringErrors.NoError)
                            {
                                errors.Add(new MessageData(
                                    string.Format(StringTable.GeneralValidation_Error,
                                        string.Format("{0} - {1}", currentTag.ErrorCode.Key, currentTag.ErrorCode.Value), Name,
                                        "Trigger Write"), FullNameDocument, GetEditorReference("TriggerWrite")));
                                returns = false;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(Status))
                    {
                        // Uses the same '@' normalisation and error reporting as TriggerRead,
                        // applied to the Status reference.
                        using var statusEnumerator = new GeneralTagEnumerator("@" + Status.Replace("@", ""), null);
                        while (statusEnumerator.MoveNext())
                        {
                            var currentTag = statusEnumerator.Current;
                            if (currentTag != null && currentTag.ErrorCode.Key != EnumTagStringErrors.NoError)
                            {
                                errors.Add(new MessageData(
                                    string.Format(StringTable.GeneralValidation_Error,
                                        string.Format("{0} - {1}", currentTag.ErrorCode.Key, currentTag.ErrorCode.Value), Name,
                                        "Status"), FullNameDocument, GetEditorReference("Status")));
                                returns = false;
                            }
                        }
                    }

                    // Compiles every unit added above in one pass. Each compiler error becomes a
                    // message whose location is the error's line number instead of an editor
                    // reference.
                    if (!myComp.Compile(true))
                    {
                        foreach (var a in myComp.Errors)
                        {
                            errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, a.Error, Name,
                                "Compiler"), FullNameDocument, a.Line.ToString()));
                        }
                        returns = false;
                    }

                    // Disposes the local factory and clears the compiler's units before the using
                    // block disposes the compiler itself.
                    factory.Dispose();
                    myComp.Clear();
                }
            }
            else
            {
                // This path does no tag scanning and skips base.Validate, so only compiler errors
                // can turn the result false.
                returns = true;
                var factory = new LogicalFactory();
                using (var myComp = factory.CreateCompiler(true))
                {
                    myComp.GenerateDll = false;
                    // Must run before enableLogic is added to the units below, so the compiled
                    // object reflects the update.
                    UpdateEnableLogic();

                    // Props logic is compiled only for general-purpose devices. Each entry's
                    // stored logic object is first passed through UpdatePropsLogic for its key,
                    // then added as a unit.
                    if (Type == DriverTypes.GeneralPurposeDevice)
                    {
                        foreach (var propsLogic in propsDocumentLogics)
                        {
                            UpdatePropsLogic(propsLogic.Key);
                            myComp.Units.Add(propsLogic.Value);
                        }
                    }

                    myComp.Units.Add(enableLogic);
                    myComp.Name = Name;
                    myComp.Path = Folder;

                    // Compiler errors are turned into messages the same way as in the detailed
                    // path, each located by its line number.
                    if (!myComp.Compile(true))
                    {
                        foreach (var a in myComp.Errors)
                        {
                            errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, a.Error, Name,
                                "Compiler"), FullNameDocument, a.Line.ToString()));
                        }
                        returns = false;
                    }

                    factory.Dispose();
                    myComp.Clear();
                }
            }

            return returns;
        }
    }
}
