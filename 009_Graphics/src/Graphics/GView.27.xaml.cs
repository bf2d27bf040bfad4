/*
 * Part of the graphics view control: it reports undo and redo counts, chooses which property
 * container the property panel shows for the current selection, and handles the layout buttons
 * that swap the canvas and script rows and toggle the drawing grid. OnSelected picks
 * single-object, common or document properties by selection count. It then registers the
 * compound-undo handlers under the document's full name. Document and user-object property
 * containers are built lazily once and then reused from their fields.
 */
using ConfigSuite.ProjectSettings;
using Editors;
using Graphics.Objects;
using Graphics.Objects.Properties;
using WPFHelpers.Utils;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Graphics
{
	public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
	{
        [HidePropertyAttribute]
        public int UndoCount
        {
            // Reports zero while no undo history exists, so callers need no null check.
            get { return m_oUndoRedoHistory == null ? 0 : m_oUndoRedoHistory.UndoCount; }
        }
        [HidePropertyAttribute]
        public int RedoCount
        {
            get { return m_oUndoRedoHistory == null ? 0 : m_oUndoRedoHistory.RedoCount; }            
        }


        public event EventHandler Loaded
        {
            add { loadedHandler += value; }
            remove { loadedHandler -= value; }
        }
        public void OnLoaded(object sender, EventArgs e)
        {
            loadedHandler?.Invoke(sender, e);
        }
		[HidePropertyAttribute]
		public EditorReference LateHighlight
		{
			get { return m_graphicReference; }
			// The `as` cast stores null for any reference that is not a GraphicEditorReference.
			set { m_graphicReference = value as GraphicEditorReference; }
		}
        public event EventHandler Saved
        {
            add { savedHandler += value; }
            remove { savedHandler -= value; }
        }
        public void OnSelected()
        {
            // With no listener for property changes, nothing is shown and no compound-undo
            // handlers are registered.
            if(propertiesChangedHandler != null)
            {
                if(m_oSelectedObjects.Count == 1)
                {
                    SetSelectedObject(m_oSelectedObjects[0]);
                }
                else if(m_oSelectedObjects.Count > 1)
                {
                    // Several selected objects share one container of their common properties
                    // rather than any single object's.
                    propertiesChangedHandler(m_oCommonProperties, null);
                }
                else
				{
                    // With nothing selected, the panel shows the document itself; user-object
                    // documents get their own container type.
                    propertiesChangedHandler(_document.IsUserObject ? getPropertyForUserObject() : getPropertyForDoc(), null);
				}
				Events.RegisterGViewBeginCompoundDo( GViewSelectedItems_BeginPropertiesChangedEvent1, Document.FullName );
				Events.RegisterGViewEndCompoundDo( GViewSelectedItems_EndPropertiesChangedEvent1, Document.FullName );
                CleanHelperOffsets();
            }
        }


        public void OnSelected(BoolEventArgs e)
        {
            // A tab click that did not switch views clears the selection, so the base OnSelected
            // falls to the document-properties branch.
            if (!e.ViewChanged && e.TabClicked)
            {
                ClearSelection();
                SetSelectedObject(null);
            }

            OnSelected();
        }
       
        public IPropertyContainer getPropertyForDoc()
        {
            if (_oGraphicsDocProperty == null)
            {
                // Created once per view; later calls return the same container, so its handlers
                // are registered only once.
                _oGraphicsDocProperty = new GraphicsDocProperty((GDocument)Document);
                _oGraphicsDocProperty.Cache.SetNotificationChanges(true);

                _oGraphicsDocProperty.Cache.RegisterOnPropertyChanged(DocPropertyChangedEventHandler);

                ((AbstractPropertyContainer)_oGraphicsDocProperty).RegisterOnPropertyChanging(GView_PropertyChanging);

                // A separate array keeps the document property apart from the one used by the
                // undo history, so that changes made through either stay in step.
                if (m_oGraphicsArray == null)
                    m_oGraphicsArray = new List<object>();

                m_oGraphicsArray.Add(_oGraphicsDocProperty);
            }
            return _oGraphicsDocProperty;
        }

        public IPropertyContainer getPropertyForUserObject()
        {
            if (_oUserObjectDocProperty == null)
            {
                _oUserObjectDocProperty = new UserObjectDocProperty((GDocument)Document);

                _oUserObjectDocProperty.RegisterOnPropertyChanging(GView_PropertyChanging);

                m_oGraphicsArray.Add(_oUserObjectDocProperty);
            }
            return _oUserObjectDocProperty;
        }
		private void topCanvas_Loaded( object sender, RoutedEventArgs e )
		{
			// hasLoaded is nullable: the first Loaded event only marks it and returns, and only
			// later loads refresh the ribbon, menu and panel.
			if ( !hasLoaded.HasValue )
			{
				hasLoaded = true;
				return;
			}

			if ( ribbonRefresher != null )
				ribbonRefresher();

            MenuCommand("");
            OnLoaded(this, e);

			AdjustPanel();
        }

		public bool IsSwapped
		{
			get { return _swapped; }
			set
			{
				_swapped = value;

				// Rows 0 and 2 trade places: swapped puts the script at row 0 and the canvas at
				// row 2.
				if ( IsSwapped )
				{
					RowCanvas = 2;
					RowScript = 0;
				}
				else
				{
					RowCanvas = 0;
					RowScript = 2;
				}

				SetChanged( "IsSwapped" );
			}
		}

		public int RowCanvas
		{
			get { return _rowCanvas; }
			set
			{
				_rowCanvas = value;
				SetChanged( "RowCanvas" );
			}
		}

		public int RowScript
		{
			get { return _rowScript; }
			set
			{
				_rowScript = value;
				SetChanged( "RowScript" );
			}
		}

		private void SwapButton_Click( object sender, RoutedEventArgs e )
		{
			IsSwapped = !IsSwapped;
		}

		private void CollapsePaneButton_Click( object sender, RoutedEventArgs e )
		{
			ShowDesign();
        }

		private void CollapseGridButton_Click( object sender, RoutedEventArgs e )
		{
			// Three cases: no grid yet creates one, a grid on the canvas is removed, and a grid
			// built but detached is added again; the project setting follows each change.
			if ( grid == null )
			{
				addGrid();
				ProjectSettingsHandler.ShowGrid = true;
			}
			else if ( topCanvas.Children.Contains( grid ) )
			{
				removeGrid();
				ProjectSettingsHandler.ShowGrid = false;
			}
			else
			{
				addGrid();
				ProjectSettingsHandler.ShowGrid = true;
			}
		}
	}
}
