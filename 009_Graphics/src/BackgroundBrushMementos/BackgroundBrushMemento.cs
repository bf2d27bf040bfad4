/*
 * Undoes and redoes a change to the Background brush of a GTrend or GTrendScottPlot in a graphics
 * list, found by list index and, inside a GGrouping, by a saved child name. Restore wraps a clone
 * of the current brush in a new memento of this type, then applies the saved brush, so each
 * returned memento reverses the call that made it.
 */
using System.Collections.Generic;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;

namespace BackgroundBrushMementos
{
    internal class BackgroundBrushMemento : GraphicsMemento
    {
        private readonly int graphicIndex;
        private readonly object oldTemplate;
        private readonly string childName;

        public BackgroundBrushMemento(int index, GPropBrush brush)
        {
            // Save GraphicsList index
            graphicIndex = index;

            // Save data
            oldTemplate = brush;
        }

        public BackgroundBrushMemento(int index, string name, GPropBrush brush)
        {
            // Save GraphicsList index
            graphicIndex = index;

            // Save data
            oldTemplate = brush;

            // Save GGrouping child name
            childName = name;
        }

        public override Memento.IMemento<List<object>> Restore(List<object> graphicsList)
        {
            // Cast to the original type
            var g = (IGraphicObject)graphicsList[graphicIndex];
            // Without a saved name, or when the item is not a GGrouping, the list item itself is
            // the target.
            if (g is GGrouping && !string.IsNullOrEmpty(childName))
                g = ((GGrouping)g).FindChildByName(childName);

            // Save current brush
            GPropBrush currentData;
            if (g is GTrend)
            {
                currentData = ((GTrend) g).Background;
            }
            else if (g is GTrendScottPlot)
            {
                currentData = ((GTrendScottPlot) g).Background;
            }
            else
            {
                // Also reached when FindChildByName gives null, since null fails both is tests;
                // this method attaches the new brush to no graphic.
                currentData = new GPropBrush();
            }

            Memento.IMemento<List<object>> undoRedo;
            if (string.IsNullOrEmpty(childName))
            {
                // Clone runs before SetValue is called on currentData, so the returned memento
                // does not share the object written to next.
                undoRedo = new BackgroundBrushMemento(graphicIndex, currentData.Clone() as GPropBrush);
            }
            else
            {
                undoRedo = new BackgroundBrushMemento(graphicIndex, childName, currentData.Clone() as GPropBrush);
            }

            // Recover the old brush
            currentData.InUndoRedo = true;
            currentData.SetValue(oldTemplate, "");
            currentData.InUndoRedo = false;

            // Return the undo/redo
            return undoRedo;
        }
    }
}
