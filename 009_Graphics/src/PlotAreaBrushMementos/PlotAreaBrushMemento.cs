/*
 * Undoes and redoes a change to the PlotAreaBrush of a GTrend or GTrendScottPlot in a graphics
 * list, located by index and, for a child of a GGrouping, by saved name. Restore snapshots the
 * current brush into a new memento of this type before writing the saved brush back, so the
 * returned memento reverses this call.
 */
using System.Collections.Generic;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;

namespace PlotAreaBrushMementos
{
    internal class PlotAreaBrushMemento : GraphicsMemento
    {
        private readonly int graphicIndex;
        private readonly object oldTemplate;
        private readonly string childName;

        public PlotAreaBrushMemento(int index, GPropBrush brush)
        {
            // Save GraphicsList index
            graphicIndex = index;

            // Save data
            oldTemplate = brush;
        }

        public PlotAreaBrushMemento(int index, string name, GPropBrush brush)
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
            // The name lookup happens only for a GGrouping with a saved name; a name saved for any
            // other item is ignored here but still passed to the inverse memento.
            if (g is GGrouping && !string.IsNullOrEmpty(childName))
                g = ((GGrouping)g).FindChildByName(childName);

            // Save current brush
            GPropBrush currentData;
            if (g is GTrend)
            {
                currentData = ((GTrend) g).PlotAreaBrush;
            }
            else if (g is GTrendScottPlot)
            {
                currentData = ((GTrendScottPlot) g).PlotAreaBrush;
            }
            else
            {
                // Any other target type lands here, as does a null from FindChildByName, because
                // null fails both is tests.
                currentData = new GPropBrush();
            }

            Memento.IMemento<List<object>> undoRedo;
            // The inverse memento is built from a clone before SetValue is called, so it is not
            // handed the same object that SetValue is called on.
            if (string.IsNullOrEmpty(childName))
            {
                undoRedo = new PlotAreaBrushMemento(graphicIndex, currentData.Clone() as GPropBrush);
            }
            else
            {
                undoRedo = new PlotAreaBrushMemento(graphicIndex, childName, currentData.Clone() as GPropBrush);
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
