/*
 * Helpers for the report view that walk the WPF logical tree of flow content to find a list item,
 * list or paragraph enclosing an element, or the first paragraph beneath one, plus a routine that
 * marks the report document dirty. The ancestor searches start with the given element itself and
 * climb through LogicalTreeHelper.GetParent. They return null once the parent is not a
 * FrameworkContentElement, for example the hosting control.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Editors;
using Memento;
using Paragraph = System.Windows.Documents.Paragraph;
using Table = System.Windows.Documents.Table;
using TableRow = System.Windows.Documents.TableRow;
using ListBox = System.Windows.Controls.ListBox;
using ComboBox = System.Windows.Controls.ComboBox;

using System.Windows.Forms;

namespace ReportEditor 
{
    public partial class ReportView : ScrollViewer, INotifyPropertyChanged, IView, ISelectable
    {
        private void ScheduleDirtyCheck()
        {
            // Hands itself to HandleDocPropertyRemoved as the callback before the dirty flag is
            // set.
            HandleDocPropertyRemoved(new DirtyCallback(ScheduleDirtyCheck));
        
            reportDocument.IsDirty = true;
        }

        private ListItem GetListItemAncestor(DependencyObject reference)
        {
            ListItem result = new ListItem();
            
            while (reference != null)
            {
                // A failed "as" cast sets result to null, so the initial ListItem is never
                // returned.
                result = reference as ListItem;
                if (result != null)
                    return result;

                // Casting to FrameworkContentElement ends the walk at the first non-content
                // parent, which gives the null result below.
                reference = LogicalTreeHelper.GetParent(reference) as FrameworkContentElement;
            }
            return null;
        }

        private List GetListAncestor(DependencyObject reference)
        {
            List result = null;
            
            while (reference != null)
            {
                result = reference as List;
                if (result != null)
                    break;

                reference = LogicalTreeHelper.GetParent(reference) as FrameworkContentElement;
            }
            return result;
        }

        private Paragraph GetParagraphAncestor(DependencyObject reference)
        {
            Paragraph result = null;

            while (reference != null)
            {
                result = reference as Paragraph;
                if (result != null)
                    break;

                reference = LogicalTreeHelper.GetParent(reference) as FrameworkContentElement;
            }
            return result;
        }

        private Paragraph FindParagraphInChildren(DependencyObject reference)
        {
            Paragraph result = null;
            // Depth-first search, where children are checked before the element itself. For a
            // Section holding paragraphs A and B, A is returned.
            foreach (DependencyObject dObj in LogicalTreeHelper.GetChildren(reference).OfType<DependencyObject>())
            {
                result = FindParagraphInChildren(dObj);
                if (result != null)
                    break;
            }

            // The element itself counts only when no descendant is a Paragraph.
            if(result == null)
                result = reference as Paragraph;

            return result;
        }
    }
}
