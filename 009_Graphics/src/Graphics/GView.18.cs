/*
 * Connects this view's undo/redo history, its Loaded and Saved events, and its selection state to
 * the property editor, and handles the buttons that swap, collapse and toggle panes. OnSelected
 * chooses one property container by how many objects are selected. It pushes that container
 * through selectionHandler and subscribes the compound-do begin/end handlers under the document's
 * full name. The document-level containers are created lazily, cached in fields and also added to
 * m_oGraphicsArray. The swap and grid buttons change row properties and the canvas children, and
 * the grid choice is also stored in project settings.
 */
using Editors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Graphics.Objects;
using Kernel.Messages;
using Graphics.Mementos;
using WPFHelpers.Utils;
using Kernel;
using Graphics.Objects.Properties;
using ConfigSuite.ProjectSettings;

#pragma warning disable CS1998

namespace Graphics
{
    public partial class GView : Grid, IView, ISelectable, IDisposable, System.ComponentModel.INotifyPropertyChanged
    {
        #region Mementos

        /// <summary>
        /// Reports 0 while no undo/redo history exists, so bindings can read it before a history
        /// has been set up.
        /// </summary>
        [HideProperty]
        public int UndoCount
        {
            get
            {
                if (m_oUndoRedoHistory == null)
                {
                    return 0;
                }
                else
                {
                    return m_oUndoRedoHistory.UndoCount;
                }
            }
        }

        /// <summary>
        /// Mirrors UndoCount: 0 without a history, otherwise the history's own redo count.
        /// </summary>
        [HideProperty]
        public int RedoCount
        {
            get
            {
                if (m_oUndoRedoHistory == null)
                {
                    return 0;
                }
                else
                {
                    return m_oUndoRedoHistory.RedoCount;
                }
            }
        }

        #endregion

        #region Event Loaded

        /// <summary>
        /// Hides Grid.Loaded with a separate event backed by loadedHandler, which is raised by
        /// OnLoaded from topCanvas_Loaded rather than by WPF directly.
        /// </summary>
        public new event EventHandler Loaded
        {
            add
            {
                EventHandler eventHandler = loadedHandler;
                EventHandler eventHandler2;
                // Lock-free subscribe: build the combined delegate from a snapshot and store it
                // only if loadedHandler still equals that snapshot. If another thread changed it
                // in between, CompareExchange returns the newer value and the loop retries, so
                // neither subscription is lost.
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)System.Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref loadedHandler, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler eventHandler = loadedHandler;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    // Same retry loop as add, but with Delegate.Remove; removing a handler that
                    // was never added leaves the delegate unchanged.
                    EventHandler value2 = (EventHandler)System.Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref loadedHandler, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
        }

        public void OnLoaded(object sender, EventArgs e)
        {
            // Raises nothing when no handler is subscribed.
            if (loadedHandler != null)
            {
                loadedHandler(sender, e);
            }
        }

        #endregion

        #region Properties
        [HideProperty]
        public EditorReference LateHighlight
        {
            get { return m_graphicReference; }
            set
            {
                // The 'as' cast means any reference that is not a GraphicEditorReference is stored
                // as null rather than throwing.
                m_graphicReference = value as GraphicEditorReference;
            }
        }

        #endregion

        #region Event Saved

        /// <summary>
        /// Uses the same compare-and-swap add/remove pattern as Loaded, backed by savedHandler.
        /// </summary>
        public event EventHandler Saved
        {
            add
            {
                EventHandler eventHandler = savedHandler;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)System.Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref savedHandler, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler eventHandler = savedHandler;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)System.Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref savedHandler, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
        }
        #endregion

        #region IView Methods
        // Method called when this Graphics is selected.
        // Creates the Property container ( Set of property that will be presented to Property Editor)
        public void OnSelected()
        {
            // With several objects selected, the shared property set m_oCommonProperties goes to
            // the editor. With exactly one, SetSelectedObject is used instead. With none, the
            // document's own properties are shown. Each branch does nothing when selectionHandler
            // is null.
            if (m_oSelectedObjects.Count > 1)
            {
                if (selectionHandler != null)
                {
                    selectionHandler(m_oCommonProperties, null);
                    // The begin/end compound-do handlers are keyed by Document.FullName, so
                    // property edits made for this document are grouped through them.
                    WPFHelpers.Utils.Events.RegisterGViewBeginCompoundDo(new WPFHelpers.Utils.Events.GViewBeginCompoundDoHandler(GViewSelectedItems_BeginPropertiesChangedEvent1), Document.FullName);
                    WPFHelpers.Utils.Events.RegisterGViewEndCompoundDo(new WPFHelpers.Utils.Events.GViewEndCompoundDoHandler(GViewSelectedItems_EndPropertiesChangedEvent1), Document.FullName);
                    CleanHelperOffsets();
                }
            }
            else if (m_oSelectedObjects.Count == 1)
            {
                if (selectionHandler != null)
                {
                    SetSelectedObject(m_oSelectedObjects[0]);
                    WPFHelpers.Utils.Events.RegisterGViewBeginCompoundDo(new WPFHelpers.Utils.Events.GViewBeginCompoundDoHandler(GViewSelectedItems_BeginPropertiesChangedEvent1), Document.FullName);
                    WPFHelpers.Utils.Events.RegisterGViewEndCompoundDo(new WPFHelpers.Utils.Events.GViewEndCompoundDoHandler(GViewSelectedItems_EndPropertiesChangedEvent1), Document.FullName);
                    CleanHelperOffsets();
                }
            }
            else
            {
                if (selectionHandler != null)
                {
                    // User-object documents get a UserObjectDocProperty; other documents get a
                    // GraphicsDocProperty. Both are cached after the first call.
                    selectionHandler(_document.IsUserObject ? getPropertyForUserObject() : getPropertyForDoc(), null);
                    WPFHelpers.Utils.Events.RegisterGViewBeginCompoundDo(new WPFHelpers.Utils.Events.GViewBeginCompoundDoHandler(GViewSelectedItems_BeginPropertiesChangedEvent1), Document.FullName);
                    WPFHelpers.Utils.Events.RegisterGViewEndCompoundDo(new WPFHelpers.Utils.Events.GViewEndCompoundDoHandler(GViewSelectedItems_EndPropertiesChangedEvent1), Document.FullName);
                    CleanHelperOffsets();
                }
            }
        }


        public void OnSelected(BoolEventArgs e)
        {
            // A view change just refreshes the property editor for the current selection.
            if (e.ViewChanged)
            {
                OnSelected();
                return;
            }
            if (e.TabClicked)
            {
                // Clicking the tab clears the selection and the selected object before the
                // properties are pushed again.
                ClearSelection();
                SetSelectedObject(null);
            }
            OnSelected();
        }
        #endregion

        public IPropertyContainer getPropertyForDoc()
        {
            // Builds the container once. Cache change notifications and the changed/changing
            // handlers are wired only at creation, so later calls return the same,
            // already-subscribed instance.
            if (_oGraphicsDocProperty == null)
            {
                _oGraphicsDocProperty = new GraphicsDocProperty((GDocument)Document);
                _oGraphicsDocProperty.Cache.SetNotificationChanges(true);
                _oGraphicsDocProperty.Cache.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(DocPropertyChangedEventHandler));
                _oGraphicsDocProperty.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(GView_PropertyChanging));
                // m_oGraphicsArray is created here on demand before the container is added to it.
                if (m_oGraphicsArray == null)
                {
                    m_oGraphicsArray = new List<object>();
                }
                m_oGraphicsArray.Add(_oGraphicsDocProperty);
            }
            return _oGraphicsDocProperty;
        }

        public IPropertyContainer getPropertyForUserObject()
        {
            if (_oUserObjectDocProperty == null)
            {
                _oUserObjectDocProperty = new UserObjectDocProperty((GDocument)Document);
                // Unlike the graphics container, only a changing handler is registered, with no
                // cache notifications.
                _oUserObjectDocProperty.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(GView_PropertyChanging));
                m_oGraphicsArray.Add(_oUserObjectDocProperty);
            }
            return _oUserObjectDocProperty;
        }

        private void topCanvas_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // While hasLoaded is null, the call only sets it to true and returns. The ribbon,
            // menu, Loaded event and panel adjustment run only on later Loaded events.
            if (hasLoaded == null)
            {
                hasLoaded = true;
                return;
            }
            // Re-applies the stored ribbon action, if one is set, before the menu is refreshed
            // with an empty command.
            if (activeRibbon != null)
                activeRibbon.Invoke();
            MenuCommand("");
            OnLoaded(this, e);
            AdjustPanel();
        }

        #region Swap?

        public bool IsSwapped
        {
            get
            {
                return _swapped;
            }
            set
            {
                // The backing field is assigned first because the branch below reads the IsSwapped
                // getter.
                _swapped = value;

                if (IsSwapped)
                {
                    // Swapped puts the canvas in row 2 and the script in row 0. Unswapped reverses
                    // this (canvas 0, script 2), so the two always occupy rows 0 and 2.
                    RowCanvas = 2;
                    RowScript = 0;
                }
                else
                {

                    RowCanvas = 0;
                    RowScript = 2;
                }

                SetChanged("IsSwapped");
            }
        }

        public int RowCanvas
        {
            get
            {
                return _rowCanvas;
            }
            set
            {
                // Each row setter notifies through SetChanged with its own property name, so a
                // swap produces three notifications: RowCanvas, RowScript, then IsSwapped.
                _rowCanvas = value;
                SetChanged("RowCanvas");
            }
        }
        public int RowScript
        {
            get
            {
                return _rowScript;
            }
            set
            {
                _rowScript = value;
                SetChanged("RowScript");
            }
        }

        void SwapButton_Click(object sender, RoutedEventArgs e)
        {
            // Toggling goes through the property setter, so the rows are recomputed and notified
            // each time.
            IsSwapped = !IsSwapped;
        }
        #endregion

        void CollapsePaneButton_Click(object sender, RoutedEventArgs e)
        {
            ShowDesign();
        }

        void CollapseGridButton_Click(object sender, RoutedEventArgs e)
        {
            // The grid counts as shown only if it exists and is currently a child of topCanvas.
            // Otherwise, including when grid is null, addGrid is called. The project setting
            // ShowGrid is updated to match after each toggle.
            if (grid != null && topCanvas.Children.Contains(grid))
            {
                removeGrid();
                ConfigSuite.ProjectSettings.ProjectSettingsHandler.ShowGrid = false;
            }
            else
            {
                addGrid();
                ConfigSuite.ProjectSettings.ProjectSettingsHandler.ShowGrid = true;
            }
        }
    }
}
