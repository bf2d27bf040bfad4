/*
 * Checks a report document's trigger, enable condition and body text for tag errors, builds or
 * loads its enable logic as a DLL, and releases its resources. Validate starts from the base
 * result and sets it false on any tag error, adding one MessageData per error to the caller's
 * list. Each message points at the Trigger or Enable editor, or at a line and column of the body.
 * BuildDll creates a new compiler from the current enable expression on every call. Dispose sets
 * hasPendingChange at its end, so later calls return at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Documents;
using Kernel.Messages;
using Kernel.Tag;
using ConfigSuite.Internationalization;
using Editors;

namespace ReportEditor
{
    public partial class ReportDocument : AbstractDocument, IReferencedObject
    {
        /// <summary>
        /// errors is added to, never replaced, and detailedValition only goes to the base. Every
        /// tag error is collected rather than stopping at the first one, and any code other than
        /// NoError makes the result false.
        /// </summary>
        public override bool Validate(ref List<MessageData> errors, bool detailedValition)
        {
            bool value = base.Validate(ref errors, detailedValition);

            // Test the tags of the trigger:
            TagEnumerator tags = null;
            if (!string.IsNullOrEmpty(this.triggerValue))
            {
                // All '@' characters are removed and one is put in front, so the trigger reaches
                // the enumerator with exactly one leading '@'. For example, 'Pump1' and '@Pump1'
                // both become '@Pump1'.
                tags = new TagEnumerator("@" + this.triggerValue.Replace("@", ""), null);
                while (tags.MoveNext())
                {
                    if (tags.Current != null && tags.Current.ErrorCode.Key != EnumTagStringErrors.NoError)
                    {
                        errors.Add(new MessageData(String.Format(StringTable.GeneralValidation_Error, String.Format("{0} - {1}", tags.Current.ErrorCode.Key, tags.Current.ErrorCode.Value), this.Name, "Enable"), this.FullNameDocument, this.GetEditorReference("Trigger")));
                        value = false;
                    }
                }
                tags.Dispose();
                tags = null;
            }

            // Test the tags of the enable condition:
            if (!string.IsNullOrEmpty(this.enableValue) && !this.enableValue.ToUpper().Equals("TRUE") && !this.enableValue.ToUpper().Equals("FALSE"))
            {
                // A literal TRUE or FALSE, in any letter case, is skipped by the check above. Any
                // other enable text is parsed as written, without the '@' prefixing used for the
                // trigger.
                tags = new TagEnumerator(this.enableValue, null);
                while (tags.MoveNext())
                {
                    if (tags.Current != null && tags.Current.ErrorCode.Key != EnumTagStringErrors.NoError)
                    {
                        errors.Add(new MessageData(String.Format(StringTable.GeneralValidation_Error, String.Format("{0} - {1}", tags.Current.ErrorCode.Key, tags.Current.ErrorCode.Value), this.Name, "Enable"), this.FullNameDocument, this.GetEditorReference("Enable")));
                        value = false;
                    }
                }
                tags.Dispose();
                tags = null;
            }

            // Reconstruct all the texts of the document and test if there are tags that are acceptable.
            this.LoadFlowDocumentContent();

            // LoadFlowDocumentContent has to run first, so that the text box holds the document's
            // content before its whole text range is read.
            TextRange tr = new TextRange(this.DocumentTextBox.Document.ContentStart, this.DocumentTextBox.Document.ContentEnd);
            if (!string.IsNullOrEmpty(tr.Text))
            {
                List<string> list = tr.Text.Split('\n').ToList();
                if (list != null)
                {
                    int lineNumber = 0;
                    foreach (string line in list)
                    {
                        lineNumber++;
                        // Carriage returns and tabs become spaces, so each word of the line is
                        // parsed on its own. Repeated spaces give empty entries, which are passed
                        // to the enumerator as empty strings.
                        string[] parts = line.Replace("\r", " ").Replace("\t", " ").Split(' ');
                        int i = 0;
                        while (i < parts.Length)
                        {
                            tags = new TagEnumerator(parts[i].Trim(), null);
                            while (tags.MoveNext())
                            {
                                if (tags.Current != null && tags.Current.ErrorCode.Key != EnumTagStringErrors.NoError)
                                {
                                    ReportEditorReference reference = new ReportEditorReference(lineNumber, tags.Current.Position + 1, tags.Current.TagFull.Length, tags.Current.TagFull.Replace("@", ""), 1);
                                    errors.Add(new MessageData(String.Format(StringTable.GeneralValidation_Error, String.Format("{0} - {1}", tags.Current.ErrorCode.Key, tags.Current.ErrorCode.Value), this.Name, "Editor"), this.FullNameDocument, reference));
                                    value = false;
                                }
                            }
                            i++;
                        }
                        tags.Dispose();
                        tags = null;
                    }
                }
            }

            return value;
        }
        public override bool BuildDll(bool isRuntime = false)
        {
            // Because the compiler is new on each call, units from an earlier build are not
            // carried over. UpdateEnableLogic refreshes enableExpr before it is added as the only
            // unit.
            this.logicalCompiler = expressionFactory.CreateCompiler(true);
            this.logicalCompiler.GenerateDll = true;
            this.UpdateEnableLogic();
            this.logicalCompiler.Units.Add(this.enableExpr);
            this.logicalCompiler.Name = this.Name;
            this.logicalCompiler.Path = this.Folder;

            // At runtime, an existing DLL in Folder whose name is built from Name is loaded
            // instead of compiled. In any other case the expression is compiled. The method
            // returns the success flag of Load or Compile.
            if (isRuntime && File.Exists(System.IO.Path.Combine(this.Folder, "SmartView.CustomLogic." + this.Name) + ".dll"))
                return this.logicalCompiler.Load();
            else
                return this.logicalCompiler.Compile(false);
        }
        protected override void Dispose(bool disposing)
        {
            // Once this flag is set at the end of a dispose, later calls return here without
            // touching the fields or the base class.
            if (this.hasPendingChange)
                return;

            if (disposing)
            {
                if (this.charts != null)
                {
                    // Each chart is disposed and its slot set to null before the list is emptied
                    // and dropped. Images and grids are released the same way below.
                    for (int i = 0; i < this.charts.Count; i++)
                    {
                        this.charts[i].Dispose();
                        this.charts[i] = null;
                    }
                    this.charts.Clear();
                    this.charts = null;
                }
                // The table dictionaries are only cleared; their values are not disposed.
                if (this.tableDictionary != null)
                {
                    this.tableDictionary.Clear();
                    this.tableDictionary = null;
                }
                if (this.images != null)
                {
                    for (int i = 0; i < this.images.Count; i++)
                    {
                        this.images[i].Dispose();
                        this.images[i] = null;
                    }
                    this.images.Clear();
                    this.images = null;
                }
                if (this.dataGrids != null)
                {
                    for (int i = 0; i < this.dataGrids.Count; i++)
                    {
                        this.dataGrids[i].Dispose();
                        this.dataGrids[i] = null;
                    }
                    this.dataGrids.Clear();
                    this.dataGrids = null;
                }
                if (this.tableVisualDictionary != null)
                {
                    this.tableVisualDictionary.Clear();
                    this.tableVisualDictionary = null;
                }
                if (this.enableExpr != null)
                {
                    this.enableExpr.Dispose();
                    this.enableExpr = null;
                }
                if (this.logicalCompiler != null)
                {
                    this.logicalCompiler.Dispose();
                    this.logicalCompiler = null;
                }
                this.enableValue = null;
                this.documentBytes = null;
                this.fileName = null;
                this.documentSource = null;
                this.printerSettings = null;
            }

            // The base class releases its own state after this class's fields. The flag is then
            // set, so the next call stops at the guard.
            base.Dispose(disposing);
            this.hasPendingChange = true;
        }
    }
}
