using System.ComponentModel;
using Graphics.Objects;
using Graphics.Objects.Properties;
using WPFHelpers.Controls;

namespace Graphics
{
    /// <summary>
    /// The undo step of a property edit (issue 23): GView_PropertyChanging is registered on the document,
    /// its window object and property containers and every object of the screen, and called just before a
    /// property changes, while the old value can still be read. It records, with the mementos the part
    /// holds, the edits whose step is known: the place and size typed in the property grid
    /// (SizeLocationMemento), the font (FontMemento) and a group's lock (IsLockedMemento), for an object or
    /// a member of a group. Moves and resizes made with the mouse, the keyboard or the thumbs record their
    /// own steps, so LocationSize is left to them while one of those runs.
    /// </summary>
    public partial class GView
    {
        private void GView_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (disposed || m_bIsLoading || m_oUndoRedoHistory == null || m_oUndoRedoHistory.InUndoRedo)
                return;
            if (_document != null && _document.InUndoRedo)
                return;

            // A member of a group reports through its group: the step finds the group by index and the
            // member by name.
            IGraphicObject target = sender as IGraphicObject;
            string childName = null;
            string propertyName = e.PropertyName;
            if (sender is GGrouping && e is PHIPropertyChangingEventArgs childArgs && childArgs.ChildObject is IGraphicObject child)
            {
                target = child;
                childName = child.Name?.Text;
            }
            if (target == null)
                return;

            int index = m_oGraphicsArray.IndexOf(sender);
            if (index < 0 && target.Name != null)
            {
                // A member whose group registered it directly.
                GGrouping top = FindTopMostParentByChildName(target.Name.Text);
                index = top == null ? -1 : m_oGraphicsArray.IndexOf(top);
                childName = target.Name.Text;
            }
            if (index < 0)
                return;

            switch (propertyName)
            {
                case "LocationSize":
                    if (m_bMoving || m_bSizing || m_bRotating || m_bDuplicating || MovingByArrows || IsPasting)
                        return;
                    if (target.Size == null || target.Location == null)
                        return;
                    m_oUndoRedoHistory.Do(childName == null
                        ? new global::SizeActions.SizeLocationMemento(index, target.Size, target.Location)
                        : new global::SizeActions.SizeLocationMemento(index, childName, target.Size, target.Location));
                    break;

                case "Font":
                    var format = target.GetType().GetProperty("Format", typeof(GFont))?.GetValue(target) as GFont;
                    if (format == null || format.InUndoRedo)
                        return;
                    m_oUndoRedoHistory.Do(new global::App.Mementos.Font.FontMemento(index, format, childName));
                    break;

                case "IsLocked":
                    if (!(target is GGrouping grouping) || grouping.IsLocked == null || grouping.IsLocked.InUndoRedo)
                        return;
                    var locked = (GPropBool)grouping.IsLocked.Clone();
                    m_oUndoRedoHistory.Do(childName == null
                        ? new global::Undo.IsLocked.IsLockedMemento(index, locked)
                        : new global::Undo.IsLocked.IsLockedMemento(index, childName, locked));
                    break;
            }
        }
    }
}
