/*
 * Packs a tree-view folder and the images its template documents use into one archive chosen by
 * the user. The handler first has ZipFile copy the whole selected folder into a temporary .zip,
 * then reopens that archive in update mode. It opens each template found below the folder and
 * appends the image files its items point to: bitmap sources, dynamic bitmap images and image
 * brushes. Finally it renames the .zip to the chosen export name and reports success. Any
 * exception is logged rather than shown.
 */
using ConfigSuite.Internationalization;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Ookii.Dialogs.Wpf;
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using WPFHelpers.Dialogs;
using Suite.Controls;
using Forms = System.Windows.Forms;

namespace Suite.Controls;

public partial class StudioTreeView
{
	private void ExportUserObjects_Executed(object sender, ExecutedRoutedEventArgs e)
	{
		Forms.SaveFileDialog dialog = default;
		Forms.DialogResult choice;
		string zipFileName;
		ZipArchive zip;

		try
		{
			// The export only runs for a node whose path is an existing folder. That folder is
			// both the dialog's start folder and the root that gets archived.
			if(SelectedNode is null || (!Directory.Exists(SelectedNode.Path)))
				return;

			dialog = new Forms.SaveFileDialog();
			dialog.InitialDirectory = SelectedNode.Path;

			dialog.DefaultExt = StringTable.ExportUserObjects_DocumentExtension;
			dialog.Filter = string.Format("Exported Templates (*.{0})|*.{0}", StringTable.ExportUserObjects_DocumentExtension);

			choice = dialog.ShowDialog();

			// Any result other than OK, such as Cancel, ends the export before anything is
			// written.
			if(choice.ToString() != "OK")
				return;

			if(!dialog.FileName.EndsWith(StringTable.ExportUserObjects_DocumentExtension))
				return;

			// Removing an old target first lets the File.Move at the end succeed, because Move
			// does not overwrite an existing file.
			if(File.Exists(dialog.FileName))
			{
				File.Delete(dialog.FileName);
			}

			// Exactly the extension's length is cut off and "zip" appended, so the dot is kept:
			// "Out.abc" with extension "abc" becomes "Out.zip".
			zipFileName = dialog.FileName[..^StringTable.ExportUserObjects_DocumentExtension.Length] +
				"zip";
			try
			{
				// The folder goes in first; a failure here is logged and the export stops.
				ZipFile.CreateFromDirectory(dialog.InitialDirectory,
					zipFileName);
			}
			catch(Exception exc)
			{
				Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.critical, exc);
				return;
			}

			// Update mode appends image entries next to the folder copy. The archive is only
			// written out when the using block disposes it, which must happen before the move
			// below.
			using(zip = ZipFile.Open(zipFileName, ZipArchiveMode.Update))
			{
				string[] files = Directory.GetFiles(SelectedNode.Path, "*.*",
					SearchOption.AllDirectories);

				for(int i = 0; i < files.Length; i++)
				{
					var fileToStore = files[i];
					// Only files ending in "tplt" are parsed; all other files are in the archive
					// only through the folder copy.
					if(!fileToStore.EndsWith("tplt"))
						continue;

					GDocument gDoc = new GDocument(false);
					gDoc = gDoc.Open(fileToStore) as GDocument;
					if(gDoc is null)
						continue;

					foreach(var obj in gDoc.Items)
					{
						var gObj = obj as GBitmap;

						if(obj is GBitmap)
						{
							// A non-dynamic bitmap's source file is stored under its SourceFile
							// name when it exists on disk.
							if(gObj.Source != null && gObj.Source.SrcFile != null &&
								!gObj.Source.IsDynamic.Value)
							{
								if(File.Exists(gObj.Source.SrcFile.Path))
								{
									zip.CreateEntryFromFile(gObj.Source.SrcFile.Path,
										gObj.Source.SrcFile.SourceFile);
								}
							}

							if(gObj.Source != null &&
								gObj.Source.DynamicSource != null)
							{
								// Dynamic bitmaps contribute each named image from the shared
								// images folder, stored under the bare image name.
								if(gObj.Source.IsDynamic.Value)
								{
									if(gObj.Source.DynamicSource.DynamicImage
										.Count > 0)
									{
										foreach(var img in gObj.Source.DynamicSource.DynamicImage)
										{
											if(string.IsNullOrEmpty(img.Image))
												continue;

											if(File.Exists(Kernel.Helpers.Paths.ImagesPath + img.Image))
											{
												zip.CreateEntryFromFile(
													Kernel.Helpers.Paths.ImagesPath + img.Image,
													img.Image);
											}
										}
									}
								}
							}
						}
						else
						{
							// Non-bitmap items are inspected by reflection for browsable
							// properties holding GBrushes, so any item type with brush properties
							// is covered.
							var brushProperties = TypeDescriptor.GetProperties(obj.GetType(), new Attribute[] { BrowsableAttribute.Yes })
								.Cast<PropertyDescriptor>()
								.Where(p => p.GetValue(obj) is GBrushes);

							foreach(var prop in brushProperties)
							{
								foreach(var brushPair in (prop.GetValue(obj) as GBrushes).Brushes)
								{
									var brush = brushPair.Value;

									if(brush.IsDynamic)
									{
										// Only dynamic colours that are image brushes with an
										// existing picture file are stored, at the archive root
										// under their file name.
										foreach(var dynamicColor in brush.DynamicColors)
										{
											if(dynamicColor.Color is ImageBrush &&
												File.Exists(dynamicColor.PathPicture))
											{
												zip.CreateEntryFromFile(dynamicColor.PathPicture,
													Path.GetFileName(dynamicColor.PathPicture));
											}
										}
									}
									else if(brush.SelectedBrush is ImageBrush &&
										File.Exists(brush.PathPicture))
									{
										zip.CreateEntryFromFile(brush.PathPicture,
											Path.GetFileName(brush.PathPicture));
									}
								}
							}
						}
					}
				}
			}

			// The .zip only becomes the export file when it exists, and the success message
			// follows the rename.
			if(File.Exists(zipFileName))
			{
				File.Move(zipFileName, dialog.FileName);

				CustomMessageBox.Show(Window.GetWindow(this), StringTable.ExportFunctionLibrary_Success_Message,
					StringTable.ExportFunctionLibrary_Success_Title, MessageBoxButton.OK, MessageBoxImage.Information);
			}
		}
		catch(Exception exc)
		{
			Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.critical, exc);
		}
	}
}
