/*
 * Undoes or redoes a document title edit by writing back the stored text and returning a memento
 * with the title it replaced.
 */
using Editors;
using Graphics.Mementos;
using Graphics.Objects.Properties;
using Memento;
using System.Collections.Generic;

namespace TitleMementos
{
    class TitleMemento:GraphicsMemento
    {
        /// <summary>
        /// Held as object and cast back to string in Restore, so only string values can be
        /// restored.
        /// </summary>
        object oldTitle;
        int i;
        public TitleMemento(int ii, string oldTitleParam)
        {
            oldTitle = oldTitleParam;
            i = ii;
        }

        public override IMemento<List<object>> Restore(List<object> mementoParam)
        {
            GraphicsDocProperty obj = (GraphicsDocProperty)mementoParam[i];
            string currentTitle = obj.Title.Text;
            obj.InUndoRedo = true;

            IMemento<List<object>> memento = new TitleMemento(i, currentTitle);

            obj.Title.Text = (string)oldTitle;
            obj.InUndoRedo = false;
            return memento;
        }
    }
}
