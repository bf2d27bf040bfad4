/*
 * Groups the selected graphic objects of a GView into one GGrouping, with one undoable step for
 * the whole operation. Grouping clones each selected object in ascending ZIndex order and removes
 * the original through RemoveObjectFromArray, which records a memento. It wraps the clones in the
 * group and inserts the group into the document and the canvas. It places the group before an
 * anchor item found by GroupInsertionMatcher.IsInsertionPoint, or appends it to the end. Small
 * helpers report whether selection-based commands can run and copy the selection.
 */
using Editors;
using Editors.ObjectsTree;
using Editors.Tools;
using Editors.ViewToolbars;
using Graphics.Helpers;
using Graphics.MainPanel;
using Graphics.Mementos;
using Graphics.MenuStrips;
using Graphics.Objects;
using Graphics.OPCData;
using Graphics.PropertyGridExtensions;
using Graphics.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Graphics
{
    public partial class GView : Grid, IView
    {
        #region Métodos

        /// <summary>
        /// Reordena a nova lista de objetos graficos, colocando os grupos antes dos demais objetos
        /// </summary>
        private void ReorderGraphicsArray()
        {
            //Somente reordena caso exista algum grupo na lista
            if (m_oGraphicsArray.Find(x => x is GGroup) == null)
                return;
            //Cria uma lista temporária com os objetos antigos
            List<object> oTempList = new List<object>(m_oGraphicsArray);
            //Atualiza a lista principal de objetos com os objetos grupo primeiro
            m_oGraphicsArray.Clear();
            // After Clear the count is zero, so the old capacity can be restored before the
            // entries are added back.
            m_oGraphicsArray.Capacity = oTempList.Capacity;
            // The first three entries keep their places, so the list must hold at least three
            // items or GetRange throws. The rest is split with two stable passes, groups first:
            // [a,b,c,x,G1,y,G2] becomes [a,b,c,G1,G2,x,y].
            m_oGraphicsArray.AddRange(oTempList.GetRange(0, 3));
            //Objetos que são grupos
            m_oGraphicsArray.AddRange(oTempList.Skip(3).Where(obj => obj is GGrouping));
            //Objetos que não são grupos
            m_oGraphicsArray.AddRange(oTempList.Skip(3).Where(obj => !(obj is GGrouping)));
        }

        /// <summary>
        /// Remove um objeto gráfico da lista de objetos
        /// </summary>
        /// <param name="graphicObject">Objeto gráfico a ser removido</param>
        private void RemoveObjectFromArray(IGraphicObject graphicObject, int indexador)
        {
            // The component leaves the canvas before the memento is recorded, so the visual is
            // gone whether or not the undo history accepts it.
            topCanvas.Children.Remove(graphicObject.Component);
            // The memento gets both the caller's array position and the Document's current index
            // so an undo can put the object back.
            int iNdx = m_oGraphicsArray.IndexOf(Document);
            //Adiciona comando para desfazer a remoção do elemento
            m_oUndoRedoHistory.Do(new ObjectArrayMemento(indexador, iNdx, graphicObject));
            //Removendo nome do elemento no documento
            m_oGraphicsArray.Remove(graphicObject);
            //Destroi qualquer image utilizada no objeto grafico
            if (graphicObject is GBitmap)
            {
                // Bitmap images are released only after the object has left the array and the
                // canvas.
                GBitmap oGBitmap = graphicObject as GBitmap;
                oGBitmap.DisposeImage();
            }

            // Besides the local array, the document's own list is updated and marked dirty, and
            // GraphicObjectsRemove is notified last.
            _document.removeObjectFromList(graphicObject, true);
            _document.IsDirty = true;
            GraphicObjectsRemove(graphicObject);
        }

        #region Grouping

        /// <summary>
        /// Agrupa os objetos selecionados
        /// </summary>
        private void Grouping()
        {
            // An empty selection returns before BeginCompoundDo, so no empty compound step is
            // opened.
            if (SelectedObjects.Count == 0)
                return;

            GroupInsertionMatcher oGroupPosition = new GroupInsertionMatcher()
            {
                View = this
            };

            // Every memento recorded from here to EndCompoundDo, including one per removed object,
            // belongs to a single undo step.
            m_oUndoRedoHistory.BeginCompoundDo();

            GGrouping oGroup = new GGrouping();
            RegisterGetObjectStyle(oGroup);

            // Reordering happens before any index is read, so the array positions captured below
            // match the reordered list.
            ReorderGraphicsArray();

            #region Sorting the SelectedObjects by objects canvas's index.

            // Sorts the selection by canvas child index, lowest first.
            SelectedObjects.Sort((x, y) => (topCanvas.Children.IndexOf(x.Component)) < (topCanvas.Children.IndexOf(y.Component)) ? -1 :
                (topCanvas.Children.IndexOf(x.Component) == topCanvas.Children.IndexOf(y.Component)) ? 0 : 1);

            #endregion

            List<IGraphicObject> listWithAllObjectsToBeDeletedFromDocument = new List<IGraphicObject>();

            #region Getting the group insertion position in the objects canvas.

            // Finds the highest canvas index among the selected components; indexes 4, 7 and 5
            // give 7.
            oGroupPosition.iGroupInsertionPos = -1;
            int index = 0;
            while (index < SelectedObjects.Count)
            {
                if (topCanvas.Children.IndexOf(SelectedObjects[index].Component) > oGroupPosition.iGroupInsertionPos)
                    oGroupPosition.iGroupInsertionPos = topCanvas.Children.IndexOf(SelectedObjects[index].Component);
                index++;
            }

            IGraphicObject oPreviousObj = null;
            // Only when some child lies above that index is an anchor item searched for. Otherwise
            // oPreviousObj stays null and the group is appended at the end.
            if (oGroupPosition.iGroupInsertionPos < topCanvas.Children.Count - 1)
                oPreviousObj = _document.Items.FirstOrDefault(oGroupPosition.IsInsertionPoint);

            #endregion

            #region Getting the list of components to be grouped.

            // Each pass takes the selected object with the lowest ZIndex. Because of the strict
            // comparison, a tie goes to the earliest entry, so the clones are collected in
            // ascending ZIndex order.
            while (SelectedObjects.Count > 0)
            {
                int iLowerIndex = -1;
                int iGroupposition = 0;
                int iLowerZIndex = int.MaxValue;
                for (int i = 0; i < SelectedObjects.Count; i++)
                {
                    if (iLowerZIndex > SelectedObjects[i].ZIndex)
                    {
                        iLowerZIndex = SelectedObjects[i].ZIndex;
                        iLowerIndex = i;
                        // The array index is read before RemoveObjectFromArray removes the object,
                        // so the memento gets its old position.
                        iGroupposition = m_oGraphicsArray.IndexOf(SelectedObjects[i]);
                    }
                }

                IGraphicObject oAtualObj = SelectedObjects[iLowerIndex];
                // Each object must implement ICloneable, or this cast throws.
                IGraphicObject oNewObj = ((ICloneable)oAtualObj).Clone() as IGraphicObject;
                oNewObj.CleanContainer();
                oNewObj.LoadContainer();
                listWithAllObjectsToBeDeletedFromDocument.Add(oNewObj);
                // The original is removed while its clone is kept for the group.
                RemoveObjectFromArray(oAtualObj, iGroupposition);
                // Shrinking the selection ends the loop once every object has been processed.
                SelectedObjects.RemoveAt(iLowerIndex);
            }

            #endregion

            #region Set grouping component characteristics.

            // The children are added in the ascending ZIndex order of the loop.
            oGroup.AddChildren(listWithAllObjectsToBeDeletedFromDocument);

            #endregion

            #region Removing references of the group children in the document.

            ((GDocument)Document).RemoveChildName(oGroup);
            ((GDocument)Document).UpdateGrouping(oGroup);

            #endregion

            ClearSelection();
            // The group's location is refreshed from its children before InsertObject reads _Left
            // and _Top.
            oGroup.UpdateLocationAndHelpers();

            #region Inserting the grouping object in the document's object tree.

            InsertObject(oGroup, new Point(oGroup.Location._Left, oGroup.Location._Top), false);

            #endregion

            #region Inserting the grouping object in the canvas's children at the position informed.

            if (oPreviousObj != null)
            {
                // Earlier removals shifted canvas indexes, so the anchor's index is read again and
                // the group goes right before it.
                oGroupPosition.iGroupInsertionPos = topCanvas.Children.IndexOf(oPreviousObj.Component);
                topCanvas.Children.Insert(oGroupPosition.iGroupInsertionPos, oGroup.Component);
                // The document order is moved to the same index so it matches the canvas.
                _document.reorderObject(oGroup, oGroupPosition.iGroupInsertionPos);
            }
            else
                topCanvas.Children.Add(oGroup.Component);

            #endregion

            RegisterObjectPreviewMouseWheelEvent(oGroup);

            #region Inserting the grouping object and children object in the objects map.
            // Refreshes the objects map and the combo box items with the group and its children.
            _document.UpdateObjectsMap();
            UpdateComboBoxItems();
            #endregion

            #region Setting the group object as the Selected Object

            // Selecting the group happens inside the compound step.
            SetSelectedObject(oGroup);

            #endregion

            m_oUndoRedoHistory.EndCompoundDo();

            // Change notification is turned on only after the compound undo step is closed.
            oGroup.SetNotificationChange();

            #region Inserting grouping changes in the document's object tree group node properties.

            // These handlers are attached after the group is fully inserted, so edits to the
            // group's location, size, lock state and children go through the view's checks.
            oGroup.Location.Top.RegisterCanChanging(Location_CanChanging);
            oGroup.Location.Left.RegisterCanChanging(Location_CanChanging);
            oGroup.Size.Width.RegisterCanChanging(Size_CanChanging);
            oGroup.Size.Height.RegisterCanChanging(Size_CanChanging);

            oGroup.RegisterIsLockedChanged(GGrouping_IsLockedChanged);

            oGroup.RegisterChildWithPointsCanChanging(SizeLocation_CanChanging);

            oGroup.Size.Width.RegisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);
            oGroup.Size.Height.RegisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);

            #endregion
        }

        #endregion

        /// <summary>
        /// Determina se é possivel ordnar os objetos por z-indez sendo que só pode ordenar se existir mais de um objeto
        /// </summary>
        public bool CanExecuteRibbons()
        {
            // Ribbon commands need at least two selected objects.
            return (m_oSelectedObjects.Count > 1);
        }

        /// <summary>
        /// Determina se é possivel ordenar ordnar os objetos por z-indez sendo que só pode ordenar se existir pelomenos um objeto
        /// </summary>
        public bool CanExecuteZIndex()
        {
            // Z-order commands need at least one selected object.
            return (m_oSelectedObjects.Count > 0);
        }

        /// <summary>
        /// Obtém lista com objetos a serem alinhados
        /// </summary>
        private List<IGraphicObject> GetObjectsToAlignResizeOrSpacing()
        {
            //Pega a lista de objetos selecionados
            List<IGraphicObject> oTargetObjs = new List<IGraphicObject>();
            // Returns a new list, so callers can change it without changing m_oSelectedObjects
            // itself.
            foreach (IGraphicObject oSelectedObj in m_oSelectedObjects)
            {
                oTargetObjs.Add(oSelectedObj);
            }
            return oTargetObjs;
        }
        #endregion
    }
}
