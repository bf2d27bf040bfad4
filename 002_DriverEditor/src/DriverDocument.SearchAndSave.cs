/*
 * Part of DriverDocument that finds tag references in property text, saves the document, checks
 * where the save dialog may write, and works out the document's channel path. SearchTags splits a
 * property into lines, walks the tags in each line with TagEnumerator, and adds a reference to the
 * caller's list for each tag that matches the search pattern. For a driver device, Save runs
 * CopyDeviceValue when IsUpdatingDeviceInfo is set, then BuildDll, then SendDeviceValue if the
 * document is dirty, and only then the base save. CopyDeviceValue finds the channel file through
 * GetChannelName and skips every property whose name is listed in WorksheetProps.
 * FullNameDocument's first path segment is used both by the save dialog check and by
 * GetChannelName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using ConfigSuite.Internationalization;
using DriverEditor.Objects.Properties;
using Editors;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using Microsoft.Win32;
using WPFHelpers.Dialogs;


namespace DriverEditor
{
	[KnownType(typeof(LogicalExpr))]
	public partial class DriverDocument : AbstractDocument, IDriverDocument, IDriverAsDeviceDocument
	{
		




        public override void SearchTags(string searchEntry, string property, List<MessageData> list, EditorReference ed, bool isCaseSensitive, bool isMatchWholeWord, int line = -1, int column = -1, int rowGroup = -1, int tableLine = -1, int tableColumn = -1, int Inline = -1, int TableCellInline = -1)
        {
            // Text without any '@' cannot hold a tag, so the method adds nothing and returns at
            // once, which also covers null and empty text.
            if (string.IsNullOrEmpty(property) || !property.Contains('@'))
            {
                return;
            }

            // Each line is scanned on its own, so a tag's Position is measured within its own line
            // and not across the whole property.
            foreach (string expr in property.Split(new[] { '\n' }, StringSplitOptions.None).ToList())
            {
                var tagEnumerator = new TagEnumerator(expr, null);
                while (tagEnumerator.MoveNext())
                {
                    var tag = tagEnumerator.Current;
                    string tagWorking;
                    string se;
                    // Without case sensitivity both sides are uppercased, so "@pump1" and "PUMP1"
                    // compare as equal.
                    if (isCaseSensitive)
                    {
                        tagWorking = tag.TagFull;
                        se = searchEntry;
                    }
                    else
                    {
                        tagWorking = tag.TagFull.ToUpper();
                        se = searchEntry.ToUpper();
                    }

                    // One leading '@' is stripped from the tag and from the entry, so "@Pump" and
                    // "Pump" search for the same tag name.
                    if (tagWorking.StartsWith('@'.ToString()))
                    {
                        tagWorking = tagWorking.Substring(1);
                    }

                    if (se.StartsWith('@'.ToString()))
                    {
                        se = se.Substring(1);
                    }

                    // Whole-word mode needs exact equality after the '@' strip, or an entry of
                    // exactly "*", which matches every tag.
                    if (isMatchWholeWord)
                    {
                        if (tagWorking.Equals(se) || searchEntry == "*")
                        {
                            // The reference info text decides the kind of reference. On this path
                            // ed must be a DriverEditorReference, or the cast throws. The
                            // highlight covers the whole tag, so its length is tag.TagFull.Length.
                            if (ed.GetReferenceInfo().Contains("Enable"))
                            {
                                list.Add(
                                    this.CreateTagReference(
                                        tag.TagFull,
                                        new DriverEditorReference(
                                            ((DriverEditorReference)ed).GetReferenceInfo(),
                                            tag.Position,
                                            tag.TagFull.Length)));
                            }
                            else if (ed.GetReferenceInfo().Contains("EnableRead"))
                            {
                                list.Add(
                                    this.CreateTagReference(
                                        tag.TagFull,
                                        new DriverEditorReference(
                                            ((DriverEditorReference)ed).GetReferenceInfo(),
                                            tag.Position,
                                            tag.TagFull.Length)));
                            }
                            else if (ed.GetReferenceInfo().Contains("Tag"))
                            {
                                list.Add(this.CreateTagReference(tag.TagFull, ed));
                            }
                            else
                            {
                                // Any other source gets a fresh reference that carries only the
                                // info text, with no position.
                                list.Add(
                                    this.CreateTagReference(
                                        tag.TagFull,
                                        new DriverEditorReference(((DriverEditorReference)ed).GetReferenceInfo())));
                            }
                        }
                    }
                    else if (se.StartsWith('@'.ToString()))
                    {
                        se = se.Substring(1);

                        if (tagWorking.StartsWith(se) || searchEntry == "@*")
                        {
                            if (ed.GetReferenceInfo().Contains("Enable"))
                            {
                                // Outside whole-word mode the highlight length is
                                // searchEntry.Length + 1, taken from the raw entry and not from
                                // the matched tag. For example, "Pu*" gives a length of 4.
                                list.Add(
                                    this.CreateTagReference(
                                        tag.TagFull,
                                        new DriverEditorReference(
                                            ((DriverEditorReference)ed).GetReferenceInfo(),
                                            tag.Position,
                                            searchEntry.Length + 1)));
                            }
                            else if (ed.GetReferenceInfo().Contains("EnableRead"))
                            {
                                list.Add(
                                    this.CreateTagReference(
                                        tag.TagFull,
                                        new DriverEditorReference(
                                            ((DriverEditorReference)ed).GetReferenceInfo(),
                                            tag.Position,
                                            searchEntry.Length + 1)));
                            }
                            else if (ed.GetReferenceInfo().Contains("Tag"))
                            {
                                list.Add(this.CreateTagReference(tag.TagFull, ed));
                            }
                            else
                            {
                                list.Add(
                                    this.CreateTagReference(
                                        tag.TagFull,
                                        new DriverEditorReference(((DriverEditorReference)ed).GetReferenceInfo())));
                            }
                        }

                    }
                    else if (se.StartsWith("*") && se.EndsWith("*"))
                    {
                        se = se.Replace("*", "");

                        if (tagWorking.Contains(se))
                        {
                            if (ed.GetReferenceInfo().Contains("Enable"))
                            {
                                list.Add(
                                    this.CreateTagReference(
                                        tag.TagFull,
                                        new DriverEditorReference(
                                            ((DriverEditorReference)ed).GetReferenceInfo(),
                                            tag.Position,
                                            searchEntry.Length + 1)));
                            }
                            else if (ed.GetReferenceInfo().Contains("EnableRead"))
                            {
                                list.Add(
                                    this.CreateTagReference(
                                        tag.TagFull,
                                        new DriverEditorReference(
                                            ((DriverEditorReference)ed).GetReferenceInfo(),
                                            tag.Position,
                                            searchEntry.Length + 1)));
                            }
                            else if (ed.GetReferenceInfo().Contains("Tag"))
                            {
                                list.Add(this.CreateTagReference(tag.TagFull, ed));
                            }
                            else
                            {
                                list.Add(
                                    this.CreateTagReference(
                                        tag.TagFull,
                                        new DriverEditorReference(((DriverEditorReference)ed).GetReferenceInfo())));
                            }
                        }

                    }
                    else if (se.StartsWith("*"))
                    {
                        se = se.Substring(1);
                        if (tagWorking.EndsWith(se))
                        {
                            if (ed.GetReferenceInfo().Contains("Enable"))
                            {
                                list.Add(
                                    this.CreateTagReference(
                                        tag.TagFull,
                                        new DriverEditorReference(
                                            ((DriverEditorReference)ed).GetReferenceInfo(),
                                            tag.Position,
                                            searchEntry.Length + 1)));
                            }
                            else if (ed.GetReferenceInfo().Contains("EnableRead"))
                            {
                                list.Add(
                                    this.CreateTagReference(
                                        tag.TagFull,
                                        new DriverEditorReference(
                                            ((DriverEditorReference)ed).GetReferenceInfo(),
                                            tag.Position,
                                            searchEntry.Length + 1)));
                            }
                            else if (ed.GetReferenceInfo().Contains("Tag"))
                            {
                                list.Add(this.CreateTagReference(tag.TagFull, ed));
                            }
                            else
                            {
                                list.Add(
                                    this.CreateTagReference(
                                        tag.TagFull,
                                        new DriverEditorReference(((DriverEditorReference)ed).GetReferenceInfo())));
                            }
                        }

                    }
                    else if (se.EndsWith("*"))
                    {
                        se = se.Replace("*", "");
                        if (tagWorking.StartsWith(se))
                        {
                            if (ed.GetReferenceInfo().Contains("Enable"))
                            {
                                list.Add(
                                    this.CreateTagReference(
                                        tag.TagFull,
                                        new DriverEditorReference(
                                            ((DriverEditorReference)ed).GetReferenceInfo(),
                                            tag.Position,
                                            searchEntry.Length + 1)));
                            }
                            else if (ed.GetReferenceInfo().Contains("EnableRead"))
                            {
                                list.Add(
                                    this.CreateTagReference(
                                        tag.TagFull,
                                        new DriverEditorReference(
                                            ((DriverEditorReference)ed).GetReferenceInfo(),
                                            tag.Position,
                                            searchEntry.Length + 1)));
                            }
                            else if (ed.GetReferenceInfo().Contains("Tag"))
                            {
                                list.Add(this.CreateTagReference(tag.TagFull, ed));
                            }
                            else
                            {
                                list.Add(
                                    this.CreateTagReference(
                                        tag.TagFull,
                                        new DriverEditorReference(((DriverEditorReference)ed).GetReferenceInfo())));
                            }
                        }

                    }
                    else
                    {
                        if (tagWorking.Contains(se) || searchEntry == "*")
                        {
                            if (ed.GetReferenceInfo().Contains("Enable"))
                            {
                                list.Add(
                                    this.CreateTagReference(
                                        tag.TagFull,
                                        new DriverEditorReference(
                                            ((DriverEditorReference)ed).GetReferenceInfo(),
                                            tag.Position,
                                            searchEntry.Length + 1)));
                            }
                            else if (ed.GetReferenceInfo().Contains("EnableRead"))
                            {
                                list.Add(
                                    this.CreateTagReference(
                                        tag.TagFull,
                                        new DriverEditorReference(
                                            ((DriverEditorReference)ed).GetReferenceInfo(),
                                            tag.Position,
                                            searchEntry.Length + 1)));
                            }
                            else if (ed.GetReferenceInfo().Contains("Tags List"))
                            {
                                list.Add(this.CreateTagReference(tag.TagFull, ed));
                            }
                            else
                            {
                                list.Add(
                                    this.CreateTagReference(
                                        tag.TagFull,
                                        new DriverEditorReference(((DriverEditorReference)ed).GetReferenceInfo())));
                            }
                        }

                    }
                }
                // The enumerator is disposed after each line, once all its tags have been read.
                tagEnumerator.Dispose();
                tagEnumerator = null;
            }
        }

		/// <summary>
		/// Save creates the target folder first, because the later steps write into it.
		/// </summary>
		public override void Save()
		{
			if (!Directory.Exists(System.IO.Path.GetDirectoryName(Path)))
				Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));

            // Driver devices run extra steps before the base save. Device values are copied first,
            // so the BuildDll call that follows works with the copied property values.
            if (IsDriverDevice)
            {
                if (IsUpdatingDeviceInfo)
                {
                    CopyDeviceValue();
                }
                BuildDll(false);

                // IsDirty is read before base.Save is called, and SendDeviceValue runs only when
                // it is set.
                if (IsDirty)
                {
                    SendDeviceValue();
                }
            }

			base.Save();
		}

		public override void SaveAs()
		{
			// The library is built before either kind of SaveAs. A device document then goes to
			// SaveAsDevice and never reaches base.SaveAs.
			BuildDll(false);

			if (IsDriverDevice)
			{
				SaveAsDevice();
				return;
			}
			
			base.SaveAs();
		}

		/// <summary>
		/// This marks the document as having a file and writes it straight away, without asking for a
		/// name, creating the folder or building the library.
		/// </summary>
		public void SaveForced()
		{
			HasFile = true;
			// Calling base.Save directly skips this class's Save override, so the device copy and
			// send steps do not run either.
			base.Save();
		}

		/// <summary>
		/// This check runs when the user confirms a file in the save dialog. Setting e.Cancel
		/// rejects the chosen name and keeps the dialog open. A sender that is not a SaveFileDialog
		/// is ignored, and the base handler is not called.
		/// </summary>
		public override void SaveFileDialog_FileOk(object sender, CancelEventArgs e)
		{
			var saveFileDialog = sender as SaveFileDialog;

			if (saveFileDialog != null)
			{
				var fileName = saveFileDialog.FileName;

				// The required base folder is Editor.Path plus the first segment of
				// FullNameDocument, and for a device also FullDir. FullNameDocument must contain a
				// backslash, or IndexOf returns -1 and Substring throws.
				var directoryBase = string.Format(IsDriverDevice
					?@"{0}\{1}\{2}\"
					:@"{0}\{1}\",
					Editor.Path, FullNameDocument.Substring(0, FullNameDocument.IndexOf(@"\")), FullDir);

				// The chosen file name must contain the base folder text, or the user gets an
				// error and the save stops.
				if (!fileName.Contains(directoryBase))
				{
					CustomMessageBox.Show(Application.Current.MainWindow,
					                      string.Format(StringTable.SaveFile_ChannelNotFound, directoryBase),
					                      StringTable.SaveFile_InvalidDirectory_Caption,
					                      MessageBoxButton.OK,
					                      MessageBoxImage.Error);
					e.Cancel = true;
					return;
				}

				// The part of the file name after the base folder must have at least three
				// segments. For example, "Drv\Chan\file" passes with 3 segments, while "Drv\file"
				// has 2 and is rejected.
				var linkPath = fileName.Substring(directoryBase.Length,
				                                  fileName.Length - directoryBase.Length);
				if (linkPath.Split('\\').Length < 3)
				{
					CustomMessageBox.Show(Application.Current.MainWindow,
					                      string.Format(StringTable.SaveFile_InvalidDirectory, directoryBase),
					                      StringTable.SaveFile_InvalidDirectory_Caption, MessageBoxButton.OK,
					                      MessageBoxImage.Error);
					e.Cancel = true;
					return;
				}

				base.SaveFileDialog_FileOk(sender, e);
			}
		}

		/// <summary>
		/// The list is created on first read, so readers never get null. If null is assigned, the
		/// next read gives a new empty list.
		/// </summary>
		public List<string> WorksheetProps
		{
			get
			{
				if (messages == null)
				{
					messages = new List<string>();
				}
				return messages;		
			}
			set { messages = value; }
		}


		/// <summary>
		/// Returns a channel path from the first two segments of FullNameDocument. For
		/// "Drv1\Chan1\Dev", the short form is "Drv1\Chan1" and the full form is
		/// Paths.DriverPath\Drv1\Chan1\Chan1.chnl.
		/// </summary>
		public string GetChannelName(bool isFullPath)
		{
			if (HasFile && FullNameDocument != null)
			{
				var fileName = FullNameDocument;
				var tks = fileName.Split(System.IO.Path.DirectorySeparatorChar);

				if (tks.Length > 1)
				{
					if (isFullPath)
					{
						var fle = System.IO.Path.Combine(Paths.DriverPath, tks[0]);
						var fl = System.IO.Path.Combine(tks[1], string.Format("{0}.chnl", tks[1]));
						return System.IO.Path.Combine(fle, fl);
					}
					else
					{
						return System.IO.Path.Combine(tks[0], tks[1]);
					}
				}
			}

			// When the document has no file, has no name, or its name has only one segment,
			// FullNameDocument is returned unchanged, and this can be null.
			return FullNameDocument;
		}

		/// <summary>
		/// Loads the channel file through Editor.CreateDocument. Each local property is then paired
		/// with the channel property of the same name, and Copy is called on the local property
		/// with that channel property.
		/// </summary>
		public void CopyDeviceValue()
		{

			var path = GetChannelName(true);

			// The path is computed even when there is no editor, but nothing is loaded or copied
			// in that case.
			if (Editor == null)
				return;

			var doc = Editor.CreateDocument(path) as DriverDocument;

			// If the path does not open as a DriverDocument, no property is touched.
			if (doc == null)
				return;
			
			for (int j = 0; j < PropsDocument.Count(); j++)
			{
				// Properties whose names are listed in WorksheetProps are left out of the copy.
				if (WorksheetProps.Contains(PropsDocument[j].Name))
					continue;

				// The match is by name only. If the channel has two properties with the same name,
				// the first one found is used, and a name the channel lacks is skipped.
				var curditem = doc.PropsDocument.FirstOrDefault(item => item.Name == PropsDocument[j].Name);

				if (curditem != null)
				{
					PropsDocument[j].Copy(curditem);	
				}
			}
		}
    }
}
