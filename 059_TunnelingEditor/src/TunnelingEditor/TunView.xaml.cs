/*
 * Imports tunneling rows from a CSV file, highlights a referenced location in the editor, and
 * refreshes group notifications after a rename. Highlight selects the referenced row in dgTunItem
 * and selects text inside the ExpressionBox of column 1 or column 3. When the reference is not
 * row-based, it focuses the enable tag expression instead. ImportFromCsv reads the file line by
 * line and checks the header version. It takes the Enable value from a fixed line, then appends
 * each non-blank, non-duplicate row to Settings.Items. All of these additions are wrapped in a
 * single compound undo step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Editors.Controls;
using Editors.Controls.Validation;
using Kernel.Helpers;
using Kernel.Messages;
using Microsoft.Win32;
using WPFHelpers.Collections;
using WPFHelpers.MockHelper;

namespace TunnelingEditor
{
    /// <summary>
    /// TunView.xaml에 대한 상호 작용 논리(Interaction logic)
    /// </summary>
    public partial class TunView : ScrollViewer, INotifyPropertyChanged
    {
        public void Highlight(EditorReference reference)
        {
            TunnelingEditorReference rng = reference as TunnelingEditorReference;
            if (rng == null)
            {
                return;
            }
            // Flag set means the reference points into the item grid; otherwise only the "Enable"
            // reference info is handled.
            if (rng.Flag)
            {
                // A negative Line means no grid row is referenced, so nothing is selected.
                if (rng.Line <= -1)
                {
                    return;
                }
                dgTunItem.SelectedIndex = rng.Line;
                // "Left Item" maps to grid column 1 and "Right Item" to column 3; Column and
                // Length give the text range selected in that cell's ExpressionBox.
                if (rng.GetReferenceInfo().Equals("Left Item"))
                {
                    DataGridCell cell = Mock.GetCell(dgTunItem, rng.Line, 1);
                    if (cell != null)
                    {
                        ExpressionBox box = Mock.FindVisualChild<ExpressionBox>(cell);
                        if (box != null)
                        {
                            box.SelectText(rng.Column, rng.Length);
                        }
                    }
                }
                else if (rng.GetReferenceInfo().Equals("Right Item"))
                {
                    DataGridCell cell = Mock.GetCell(dgTunItem, rng.Line, 3);
                    if (cell == null)
                    {
                        return;
                    }
                    ExpressionBox box = Mock.FindVisualChild<ExpressionBox>(cell);
                    if (box != null)
                    {
                        box.SelectText(rng.Column, rng.Length);
                    }
                }
            }
            else if (rng.GetReferenceInfo().Equals("Enable"))
            {
                this.BControl.FocusTagExpression();
            }
        }

        /// <summary>
        /// The ToGroups check runs even after a FromGroups match, so when oldName matches GroupFrom
        /// but not GroupTo, the else branch raises both notifications again.
        /// </summary>
        public void updateFromTo(string oldName, string newName)
        {
            if (oldName == GroupFrom)
            {
                // The change notification is raised before the stored name is replaced.
                this.OnPropertyChanged("FromGroups");
                GroupFrom = newName;
            }
            if (oldName == GroupTo)
            {
                this.OnPropertyChanged("ToGroups");
                GroupTo = newName;
            }
            else
            {
                this.OnPropertyChanged("FromGroups");
                this.OnPropertyChanged("ToGroups");
            }
        }

        private void ImportFromCsv()
        {
            bool bChanged = false;
            StreamReader sr = null;
            try
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = string.Format(StringTable.ImportExport_BrowseFilter + "|*.csv");
                ofd.InitialDirectory = Paths.TunnelingPath;
                bool? bRet = ofd.ShowDialog();
                if (!bRet.HasValue || bRet.Value == false)
                {
                    return;
                }

                sr = new StreamReader(new FileStream(ofd.FileName, FileMode.Open, FileAccess.Read));
                string strLine = sr.ReadLine();
                int nLine = 0;
                string strReason = "";
                // Groups every row added below into one undo step; it is closed at the end of the
                // loop or in the catch block.
                undoHistory.BeginCompoundDo();

                while (strLine != null)
                {
                    // The first line is the header, and its second element is the file version
                    // checked against the current configuration.
                    if (nLine == 0)
                    {
                        StringLine header = new StringLine(strLine, ProjectSettingsHandler.ExportSeparator[0]);
                        if (new ConfigSuite.Configuration.Version().CanImportFile(header.GetElement(1)))
                        {
                            strLine = sr.ReadLine();
                            nLine++;
                        }
                        else
                        {
                            // Setting strLine to null ends the loop, and the version reason is
                            // appended to the warning logged later.
                            strLine = null;
                            strReason = ". " + StringTable.ImportFailed_Version;
                        }
                    }
                    else if (nLine == 1)
                    {
                        strLine = sr.ReadLine();
                        nLine++;
                        strLine = sr.ReadLine();
                        nLine++;
                        tunDocument.Enable = new StringLine(strLine, ProjectSettingsHandler.ExportSeparator[0]).GetElement(0).ToString();
                        for (int i = 0; i < 3; i++)
                        {
                            strLine = sr.ReadLine();
                            nLine++;
                        }
                    }
                    else
                    {
                        TunItem tun = new TunItem();
                        StringLine bArr = new StringLine(strLine, ProjectSettingsHandler.ExportSeparator[0]);
                        // A field holding a single space stands for an empty tag.
                        tun.TagLeft = bArr.GetElement(0).Equals(" ", StringComparison.Ordinal) == false ? bArr.GetElement(0) : "";
                        // The direction name is parsed case-insensitively; an unknown name throws
                        // and is reported through the catch block.
                        tun.Direction = (TunDirection)Enum.Parse(typeof(TunDirection), bArr.GetElement(1), true);
                        tun.TagRight = bArr.GetElement(2).Equals(" ", StringComparison.Ordinal) == false ? bArr.GetElement(2) : "";

                        // Blank rows are skipped but still consume a line.
                        if (!tun.IsBlankItem)
                        {
                            // A row counts as a duplicate only when both the left and the right
                            // tag match an existing item ordinally; the direction is not compared.
                            bool bDupTag = false;
                            IEnumerator<TunItem> enor = Settings.Items.GetEnumerator();
                            try
                            {
                                while (enor.MoveNext())
                                {
                                    TunItem item = enor.Current;
                                    if (item.TagLeft.Equals(tun.TagLeft, StringComparison.Ordinal) && item.TagRight.Equals(tun.TagRight, StringComparison.Ordinal))
                                    {
                                        bDupTag = true;
                                        break;
                                    }
                                }
                            }
                            finally
                            {
                                if (enor != null)
                                {
                                    enor.Dispose();
                                }
                            }

                            if (!bDupTag)
                            {
                                TagsValidationRules.ProcessValidSyntaxTagsFromExpression(tun.TagLeft);
                                TagsValidationRules.ProcessValidSyntaxTagsFromExpression(tun.TagRight);
                                PHIObservableCollectionWpf<TunItem> items = Settings.Items;
                                // When the collection ends with a blank item, the new row is
                                // inserted before the last position of InternalItems, so the blank
                                // row stays last.
                                if (items[items.Count - 1].IsBlankItem)
                                {
                                    Settings.Items.Insert(Settings.InternalItems.Count - 1, tun);
                                }
                                else
                                {
                                    Settings.Items.Add(tun);
                                }
                                // Marks that at least one row was imported, which suppresses the
                                // warning below.
                                bChanged = true;
                            }
                        }

                        strLine = sr.ReadLine();
                        nLine++;
                    }
                }

                undoHistory.EndCompoundDo();
                // A warning is logged whenever nothing was added, whether the cause is a version
                // mismatch, only blank rows, or only duplicates.
                if (!bChanged)
                {
                    // Only the part after the last backslash is shown, which is the file name.
                    string strPath = ofd.FileName.Split('\\').Last();
                    MessageData msg = new MessageData(string.Format(StringTable.Tun_ImportFail, strPath) + strReason, Document.Name, null, Document.Path);
                    Logger.Log(LogLevel.MessageSeverity.Warning, msg);
                }
            }
            catch (Exception exception)
            {
                // Any failure shows a notification with the exception text and still closes the
                // compound undo step, so rows added before the failure stay in the document.
                WPFHelpers.MockHelper.Mock.notification.Show(Window.GetWindow(this), StringTable.Import_ErrorMessage + exception.Message);
                undoHistory.EndCompoundDo();
            }
            finally
            {
                // The reader is closed on every path once it has been opened, including early
                // returns and exceptions.
                if (sr != null)
                {
                    sr.Close();
                }
            }
        }
    }
}
