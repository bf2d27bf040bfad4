/*
 * Places a graphic object into the view and wires it up. Objects without points are positioned at
 * the given point. Tab owners are set to the document's full name. The object is then registered
 * with the document, autocomplete and the graphics array, and a delete memento is recorded for
 * undo. After that it is selected, the document is marked dirty, and property-changing, context
 * menu and mouse-wheel hooks are attached. The read-only properties expose subscription state,
 * which hides the toolbar, and zoom changes refresh object visibility.
 */
using Editors;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers.Dialogs;
using Kernel.Helpers;
using ConfigSuite.Internationalization;

namespace Graphics
{
	/// <summary>
	/// Logique d'interaction pour GView.xaml
	/// </summary>
	public partial class GView : Grid, IView
	{
		/// <summary>
		/// Adds object to the grahic view and sets the grid's context menu to the object
		/// </summary>
		/// <param name="obj">Object to insert</param>
		/// <param name="point">contains X & Y</param>
		/// <returns>void</returns>
		public void InsertObject(Objects.IGraphicObject obj, System.Windows.Point point, bool moreObjToSelect = false)
		{
			try
			{
				// Objects with points keep their own geometry, so only point-less objects take the
				// point, both as numbers and as expression text.
				if (!(obj as Objects.AbstractGObject).HasPoints)
				{
					obj.Location._Left = point.X;
					obj.Location._Top = point.Y;
					obj.Location._LeftTag.Expression = point.X.ToString();
					obj.Location._TopTag.Expression = point.Y.ToString();
					Canvas.SetLeft(obj.Component, obj.Location._Left);
					Canvas.SetTop(obj.Component, obj.Location._Top);
				}

				// Treate objects that need special treatement such as tabs
				if (obj is Objects.GTab)
				{
					(obj as Objects.GTab).TabConfig.Owner = Paths.GetDocumentFullNameFromPath(this.Document.Path, this.Document.Editor.Path, this.Document.Editor.Extention);
				}
				else if (obj is Objects.GGrouping)
				{
					(obj as Objects.GGrouping).UpdateChildrenTabsOwner(Paths.GetDocumentFullNameFromPath(this.Document.Path, this.Document.Editor.Path, this.Document.Editor.Extention));
				}

				ObjectsType.Sort(SortByNameAscending);

				// Add the new object to the list
				_document.AddObjectToList(obj);
				InsertObjectToAutoComplete(obj);

				// Read before the add and reorder, and handed to the memento together with the
				// object's later index.
				int nPosAfterInsertion = m_oGraphicsArray.IndexOf(Document);
				m_oGraphicsArray.Add(obj);
				GraphicObjectsAdd(obj);
				ReorderGraphicsArray();

				// Read after ReorderGraphicsArray, because reordering can move the object away
				// from the end of the array.
				int nAutoRow = m_oGraphicsArray.IndexOf(obj);
				// Undoing an insertion deletes the object, so a delete memento is recorded.
				m_oUndoRedoHistory.Do(new Graphics.Mementos.GraphicsDeleteMemento(nAutoRow, nPosAfterInsertion));

				AddObjectToSelection(obj, moreObjToSelect);
				_document.IsDirty = true;

				(obj as Objects.AbstractGObject).RegisterOnPropertyChanging(GView_PropertyChanging);
				obj.Component.ContextMenu = this.ContextMenu;

				if (!moreObjToSelect)
				{
					// Script-view selection events are suppressed while the selection is raised
					// here.
					ScriptView.CanFireSelectionChanged = false;
					// With several objects selected, the view itself is passed as the selected
					// item rather than the new object.
					if (m_oSelectedObjects.Count > 1)
					{
						GView_OnSelectedGraphicObject(this, true);
					}
					else
					{
						GView_OnSelectedGraphicObject(obj, true);
					}
					ScriptView.CanFireSelectionChanged = true;
				}

				RegisterObjectPreviewMouseWheelEvent(obj);
			}
			catch (Exception exception)
			{
				// Failures are shown as a warning dialog owned by the view's window instead of
				// propagating.
				CustomMessageBox.Show(Window.GetWindow(this), exception.Message, StringTable.GView_InsertObject_Exception, MessageBoxButton.OK, MessageBoxImage.Warning);
			}
		}

		[HideProperty]
		public bool IsSubscribed
		{
			get
			{
				// Without a document, the view counts as not subscribed.
				if (_document != null)
				{
					return _document.IsSubscribed;
				}
				return false;
			}
		}

		[HideProperty]
		public Visibility IsToolbarVisible
		{
			get
			{
				// Subscribed views collapse the toolbar.
				if (IsSubscribed)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
			set
			{
			}
		}

		[HideProperty]
		public bool IsResizingByMouse
		{
			get { return resizingByMouse; }
			set { resizingByMouse = value; }
		}

		private void ZoomControlerPropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
		{
			// Only ZoomLevel changes are handled: the view re-announces them as CanvasZoomLevel
			// and refreshes which objects are visible.
			if (e.PropertyName == "ZoomLevel")
			{
				SetChanged("CanvasZoomLevel");
				UpdateObjectVisibility(true);
			}
		}
	}
}
