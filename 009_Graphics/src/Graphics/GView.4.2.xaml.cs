/*
 * Implements the clipboard commands for the graphics view. Cut and copy sort the selection by
 * ZIndex, clone each object into a temporary GraphicContainer, and serialize it with
 * DataContractSerializer to XML text. That text goes on the clipboard in the Xaml format, and cut
 * then deletes and deselects the originals. Copy also records a reference point taken from the
 * selection's leftmost, then topmost, object. Paste takes a clipboard image first, then a file
 * drop list, and otherwise deserializes a GraphicContainer and inserts it through paste as one
 * compound undo step.
 */
using ConfigSuite.Security;
using Containers;
using Graphics.Mementos;
using Graphics.Objects;
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using System.Xml.Serialization;
using WPFHelpers;

namespace Graphics
{
	public partial class GView
	{
		#region Methods

		#region Clipboard
		/// <summary>
		/// Does nothing while the view combo box's drop-down is open.
		/// </summary>
		void CutExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (oComboView.IsDropDownOpen) return;

			//put all the selected objects into a string
			GraphicContainer temp = new GraphicContainer();
			System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
			using (MemoryStream ms = new MemoryStream())
			{
				// Sorting by ZIndex before cloning makes the container receive objects from back
				// to front.
				m_oSelectedObjects = m_oSelectedObjects.OrderBy(obj => obj.ZIndex).ToList();
				foreach (var item in m_oSelectedObjects)
				{
					object o = item.Clone();
					temp.AddGraphicObject((IGraphicObject)o);
				}
				using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateTextWriter(ms))
				{
					DataContractSerializer ser = new DataContractSerializer(temp.GetType());
					ser.WriteObject(writer, temp);
					writer.Close();
				}
				byte[] bytes = ms.GetBuffer();
				string theText = encoding.GetString(bytes);
				ms.Close();

				// Put the data on the clipboard
				System.Windows.Clipboard.SetData(DataFormats.Xaml, theText);
			}
			// Collapses the rubber-band selection rectangle to zero size at the canvas origin
			// before the originals are deleted.
			m_oRectangleSelection.Width = 0;
			m_oRectangleSelection.Height = 0;
			Canvas.SetLeft(m_oRectangleSelection, 0);
			Canvas.SetTop(m_oRectangleSelection, 0);
			DeleteSelectedObjects();
			ClearSelection();
			lastAction = "Cut";
		}

		void CanCut(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = CanCut();
		}

		/// <summary>
		/// Unlike CanCopy, this does not check for a null selection list.
		/// </summary>
		bool CanCut()
		{
			return m_oSelectedObjects.Count > 0;
		}

		void CopyExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (oComboView.IsDropDownOpen) return;
			// The document's CopyExecuted flag stays true only while this copy runs and is reset
			// at the end.
			_document.CopyExecuted = true;
			GraphicContainer temp = new GraphicContainer();
			System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();

			using (MemoryStream ms = new MemoryStream())
			{
				string viewId = null;
				m_oSelectedObjects = m_oSelectedObjects.OrderBy(obj => obj.ZIndex).ToList();
				foreach (var item in m_oSelectedObjects)
				{
					object o = item.Clone();
					temp.AddGraphicObject((IGraphicObject)o);
				}

				// find the top-left object of the selection
				int first = 0;
				int i = 0;
				// Smallest Left wins and Top breaks ties. For objects at (10,50), (10,30) and
				// (40,5), first ends as index 1.
				while (i < m_oSelectedObjects.Count)
				{
					if (m_oSelectedObjects[i].Location._Left < m_oSelectedObjects[first].Location._Left)
					{
						first = i;
					}
					else if (m_oSelectedObjects[i].Location._Left == m_oSelectedObjects[first].Location._Left)
					{
						if (m_oSelectedObjects[i].Location._Top < m_oSelectedObjects[first].Location._Top)
						{
							first = i;
						}
					}
					i++;
				}

				// With an empty selection, no reference point is recorded and
				// clearReferenceHandler is not called.
				if (m_oSelectedObjects.Count > 0)
				{
					// For a top-left object at (10,30), lastReference becomes (30,50).
					lastReference = new Point(m_oSelectedObjects[first].Location._Left + 20, m_oSelectedObjects[first].Location._Top + 20);
					object parent = ((IObjectSecurity)m_oSelectedObjects[first]).ParentSecurity;
					// viewId stays null when the object's ParentSecurity is not a GDocument.
					if (parent is GDocument document)
						viewId = document.FullName;
					clearReferenceHandler(viewId);
				}

				using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateTextWriter(ms))
				{
					DataContractSerializer ser = new DataContractSerializer(temp.GetType());
					ser.WriteObject(writer, temp);
					writer.Close();
				}

				byte[] bytes = ms.GetBuffer();
				string theText = encoding.GetString(bytes);
				ms.Close();

				System.Windows.Clipboard.SetData(DataFormats.Xaml, theText);
				lastAction = "Copy";
				_document.CopyExecuted = false;
			}
		}

		void CanCopy(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = CanCopy();
		}

		bool CanCopy()
		{
			if (m_oSelectedObjects != null)
			{
				if (m_oSelectedObjects.Count == 0)
					return false;
				else
				{
					return true;
				}
			}
			return false;
		}

		void PasteExecuted(object sender, RoutedEventArgs e)
		{
			// Passed to paste so it can tell keyboard-triggered pastes from others.
			bool isKeyboard = e is System.Windows.Input.KeyboardEventArgs;

			if (oComboView.IsDropDownOpen)
				return;

			if (Clipboard.ContainsImage())
			{
				PasteImage(GetContextMenuPosition());
			}
			else
			{
				if (Clipboard.ContainsFileDropList())
				{
					PasteImageFile(GetContextMenuPosition());
				}
				else
				{
					IDataObject oObject = Clipboard.GetDataObject();
					object oData;
					// Any exception while reading Xaml data is treated as no data, and the paste
					// ends silently.
					try
					{
						oData = oObject.GetData(DataFormats.Xaml);
					}
					catch
					{
						oData = null;
					}
					if (oData == null)
						return;

					//restore the container from the data
					string path = System.IO.Path.GetTempPath();
					UTF8Encoding encoding = new UTF8Encoding();

					Guid guid = Guid.NewGuid();

					// The Xaml text is written to a temp file with a fresh Guid name, because
					// CreateNew throws if the file already exists. It is then reopened as a stream
					// for the XML reader.
					string file = path + guid.ToString() + ".tmp";
					FileStream fs = new FileStream(file, FileMode.CreateNew);
					byte[] bytes = encoding.GetBytes((string)oData);
					fs.Write(encoding.GetBytes((string)oData), 0, bytes.Length);
					fs.Flush();
					fs.Close();

					FileStream fs1 = new FileStream(file, FileMode.Open);
					System.Xml.XmlDictionaryReader reader = null;
					GraphicContainer template;
					try
					{
						DataContractSerializer ser = new DataContractSerializer(typeof(GraphicContainer));
						// Raises the reader limits: strings up to 1024*1024 characters, nesting
						// depth 1024, and arrays up to 4096*1024 elements.
						XmlDictionaryReaderQuotas quotas = new XmlDictionaryReaderQuotas();
						quotas.MaxStringContentLength = 1024 * 1024;
						quotas.MaxDepth = 1024;
						quotas.MaxArrayLength = 4096 * 1024;
						reader = System.Xml.XmlDictionaryReader.CreateTextReader(fs1, quotas);
						template = (GraphicContainer)ser.ReadObject(reader);
						ser = null;
					}
					catch (SerializationException)
					{
						return;
					}
					catch (XmlException)
					{
						return;
					}
					finally
					{
						if (reader != null)
							reader.Close();
						reader = null;
						fs1.Close();
						fs1.Dispose();
						File.Delete(file);
					}

					ClearSelection();
					HideMarkers();

					// Grouping the paste between BeginCompoundDo and EndCompoundDo makes all
					// inserted objects one undo step.
					m_oUndoRedoHistory.BeginCompoundDo();

					paste(template, isKeyboard);
					m_oUndoRedoHistory.EndCompoundDo();
				}
			}
		}

		/// <summary>
		/// Returns the context menu's origin in topCanvas coordinates: the mouse position on the
		/// canvas minus the mouse position within the menu. For example, (200,150) minus (20,10)
		/// gives (180,140). Returns null if either lookup throws.
		/// </summary>
		Point? GetContextMenuPosition()

		{

			Point? menuPos;

			try

			{

				var cursorPos = Mouse.GetPosition(topCanvas);

				var controlPos = Mouse.GetPosition(ContextMenu);

				var diff = cursorPos - controlPos;

				menuPos = new Point(diff.X, diff.Y);

			}

			catch

			{

				menuPos = null;

			}

			return menuPos;

		}

		#endregion Clipboard

		#endregion Methods
	}
}
