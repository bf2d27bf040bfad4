/*
 * Inserts a graphic object into this view and keeps the document's object list, autocomplete,
 * drawing array, undo history and selection in step with it; it also exposes subscription-based
 * toolbar visibility and reacts to zoom changes. Errors raised during insertion are caught and
 * shown to the user as a warning box.
 */
using Editors;
using Graphics.Objects;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers.Dialogs;


namespace Graphics
{
	/// <summary>
	///    Interaction logic for GView.xaml
	/// </summary>
	public partial class GView : Grid, Editors.IView
	{
        #region Public Methods
        public void InsertObject(IGraphicObject obj, Point point, bool moreObjToSelect = false)
		{
			try
			{
				// Only point-less objects are positioned here: point (40, 25) gives Left 40, Top
				// 25 and expressions "40" and "25". The component is then placed on the canvas at
				// those values. An object that is not an AbstractGObject makes the cast throw,
				// which the catch below reports.
				if (((Graphics.Objects.AbstractGObject)obj).HasPoints == false)
				{
					obj.Location._Left =  point.X;
					obj.Location._Top = point.Y;

					obj.Location._LeftTag.Expression = point.X.ToString();
					obj.Location._TopTag.Expression = point.Y.ToString();

					Canvas.SetLeft(obj.Component,obj.Location._Left);
					Canvas.SetTop(obj.Component,obj.Location._Top);
				}

				// Tabs, and the tabs inside a group, take as their owner the document's full name
				// built from its path and its editor's path and extension.
				if (obj is GTab)
                {
					(obj as GTab).TabConfig.Owner = Kernel.Helpers.Paths.GetDocumentFullNameFromPath(Document.Path, Document.Editor.Path, Document.Editor.Extention);
				}

				if (obj is GGrouping group)
                {
					group.UpdateChildrenTabsOwner(Kernel.Helpers.Paths.GetDocumentFullNameFromPath(Document.Path, Document.Editor.Path, Document.Editor.Extention));
                }

                ObjectsType.Sort(SortByNameAscending);

                _document.AddObjectToList(obj); 
                InsertObjectToAutoComplete(obj);

                // The document's index is read before the object is added. The object's index is
                // read only after reordering, which may move it. Both indices go into the
                // insertion memento.
                int oGraphicIndex = m_oGraphicsArray.IndexOf(Document);
				m_oGraphicsArray.Add(obj);
                GraphicObjectsAdd(obj);

                ReorderGraphicsArray();

                int oObjectIndex = m_oGraphicsArray.IndexOf(obj);
                m_oUndoRedoHistory.Do(new global::InsertionMementos.InsertPositionMemento(oObjectIndex, oGraphicIndex));

                AddObjectToSelection(obj, moreObjToSelect);

                _document.IsDirty = true;

                (obj as AbstractGObject).RegisterOnPropertyChanging(GView_PropertyChanging);

                obj.Component.ContextMenu = this.ContextMenu;

                // While the selection event fires, ScriptView selection notifications are
                // suppressed. If more than one object is selected, the view itself is passed in
                // place of the object.
                if (moreObjToSelect == false)
                {
                    ScriptView.CanFireSelectionChanged = false;
                    if (m_oSelectedObjects.Count > 1)
                        GView_OnSelectedGraphicObject(this, true);
                    else
                        GView_OnSelectedGraphicObject(obj, true);
                    ScriptView.CanFireSelectionChanged = true;
                }

                RegisterObjectPreviewMouseWheelEvent(obj);
			}
			catch (Exception e)
			{
				// The catch only shows the message. Any steps already done stay in place.
				CustomMessageBox.Show(Window.GetWindow(this), e.Message, ConfigSuite.Internationalization.StringTable.GView_InsertObject_Exception, MessageBoxButton.OK, MessageBoxImage.Warning);
			}
		}
        #endregion Public Methods

        #region Public Properties

        [HidePropertyAttribute]
		public bool IsSubscribed
		{
			get 
			{
				// Without a document the view counts as not subscribed.
				return _document is null?false:_document.IsSubscribed;
			}
		}

        [HidePropertyAttribute]
		public System.Windows.Visibility IsToolbarVisible 
		{
            get
            {
                // Subscribed views hide the toolbar. Values passed to the setter are ignored.
                return IsSubscribed ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
			set
			{
			}
		}

        [HidePropertyAttribute]
        public bool IsResizingByMouse { get { return resizingByMouse; } set { resizingByMouse = value; } }

        #endregion Public Properties

        #region Private ZoomControler Methods

        private void ZoomControlerPropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // Only a ZoomLevel change reports CanvasZoomLevel as changed and recomputes object
            // visibility.
            if (e.PropertyName == "ZoomLevel")
            {
                SetChanged(nameof(CanvasZoomLevel));
                UpdateObjectVisibility(true);
            }
        }
        #endregion Private ZoomControler Methods
    }
}
