/*
 * Selects whatever the script view asks for: either the document itself, when the sender is this
 * view, or a graphic object, climbing up to its outermost locked parent grouping. When the split
 * button is the active button and exactly one object ends up selected, the scroll viewer is moved
 * so the object's top-left corner comes into view. Context menu items get element names built from
 * their header text: spaces, combining marks and other punctuation are dropped first, then any
 * character that is not a letter, digit or underscore.
 */
#region Using Directives

using Editors;

using Graphics.Objects;

using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

#endregion

namespace Graphics
{
    /// <summary>
    /// View provides a canvas OR bitmap allowing objects to be added and connected.
    /// </summary>
    public partial class GView : Grid, IView
    {
        /// <summary>
        /// Recieves ScriptView.SelectGraphicObject event.
        /// Handles OnSelectedGraphicObject event from scriptview.
        /// </summary>
        /// <seealso cref="EventHandler{T}"/>
        private void ScriptView_SelectGraphicObject(object sender, EventArgs e)
        {
            IGraphicObject o = null;
            GGrouping p = null;
            double vOffsetTop;
            double hOffsetLeft;
            double hOffsetRight;
            double vOffsetBottom;
            bool found;
            double scrollView;
            double copyForValue;
            bool foundOnHorizontal;

            // Clearing first means every path, including the early returns, starts from an empty
            // selection.
            ClearSelection();

            o = sender as IGraphicObject;

            if (o == null)
            {
                // A sender that is neither a graphic object nor this view leaves the selection
                // empty.
                if (!(sender is GView))
                    return;

                ScriptView.CanFireSelectionChanged = false;

                GView_OnSelectedGraphicObject(this, true);

                ScriptView.CanFireSelectionChanged = true;

                // User-object documents and ordinary documents expose different property
                // containers to the selection handler.
                IPropertyContainer container = _document.IsUserObject ? getPropertyForUserObject() : getPropertyForDoc();
                selectionHandler(container, null);

                Selector.SetIsSelected(this, true);
                return;
            }

            // An object outside the top-level array is resolved through its parents. While the
            // parent grouping is locked, selection moves up, so a child of a locked group inside
            // an unlocked group selects the locked group.
            if (!m_oGraphicsArray.Contains(o))
            {
                p = FindParentByChildName(o.Name.Text);
                while (p != null && p.IsLocked.Value)
                {
                    o = p;
                    p = FindParentByChildName(p.Name.Text);
                }
            }

            m_oOutsideSelectedObject = o;

            AddObjectToSelection(o, false);

            // Auto-scrolling applies only in split-button mode. Helper offsets are still cleaned
            // before returning.
            if (m_SelectedButton != splitButton)
            {
                CleanHelperOffsets();
                return;
            }

            // These four values are the visible viewport's edges in content coordinates.
            vOffsetTop = scroll.ContentVerticalOffset;
            hOffsetLeft = scroll.ContentHorizontalOffset;

            vOffsetBottom = scroll.ContentVerticalOffset + scroll.ViewportHeight;
            hOffsetRight = scroll.ContentHorizontalOffset + scroll.ViewportWidth;

            foundOnHorizontal = false;
            found = false;

            if (m_oSelectedObjects.Count == 1)
            {
                try
                {
                    
                    // TransformToAncestor throws if the component is not under the scroll viewer.
                    // The catch then skips scrolling silently.
                    var gPos = m_oSelectedObjects[0].Component.TransformToAncestor(scroll).TransformBounds(
                        new Rect(new Point(0, 0), m_oSelectedObjects[0].Component.RenderSize));

                    // The bounds are relative to the visible area, so adding the offset gives a
                    // content position. For example, with offset 200, Left -30 and width 400, the
                    // result is 170, which is below 200, so the view scrolls to 170. Only the
                    // top-left corner is tested.
                    copyForValue = hOffsetLeft + gPos.Left;

                    scrollView = vOffsetTop + gPos.Top;

                    if (scrollView > vOffsetBottom || scrollView < vOffsetTop)
                    {
                        found = true;
                    }

                    if (copyForValue > hOffsetRight || copyForValue < hOffsetLeft)
                    {
                        foundOnHorizontal = true;
                    }

                    if (foundOnHorizontal)
                    {
                        scroll.ScrollToHorizontalOffset(copyForValue);
                    }

                    if (found)
                    {
                        scroll.ScrollToVerticalOffset(scrollView);
                    }

                }
                catch (Exception)
                {
                }
            }

            CleanHelperOffsets();
        }

        private MenuItem AddMenu(string header)
        {
            MenuItem tmp = new MenuItem();
            // "3 Ébauche" becomes "3Ebauche" and then "_3Ebauche", which is a valid element name.
            tmp.Name = ToMenuElementName(RemoveDiacritics(header));
            tmp.Header = header;
            tmp.Click += menu_Click;
            base.ContextMenu.Items.Add(tmp);

            return tmp;
        }

        private static string ToMenuElementName(string text)
        {
            var sb = new StringBuilder(text.Length + 1);
            foreach (char c in text)
                if (char.IsLetterOrDigit(c) || c == '_') sb.Append(c);
            // An underscore is prefixed because element names cannot start with a digit. An empty
            // result stays empty.
            if (sb.Length > 0 && char.IsDigit(sb[0])) sb.Insert(0, '_');
            return sb.ToString();
        }

        private string RemoveDiacritics(string text)
        {
            if (string.IsNullOrEmpty(text))
                return "";

            // FormD splits accented letters into a base letter plus a combining mark, so the mark
            // can be dropped. FormC recomposes what remains.
            var normalizedString = text.Normalize(NormalizationForm.FormD);
            var stringBuilder = new StringBuilder(normalizedString.Length);

            for (int i = 0; i < normalizedString.Length; i++)
            {
                char c = normalizedString[i];
                if (c == ' ') continue;

                var category = System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c);
                if (category == System.Globalization.UnicodeCategory.NonSpacingMark)
                    continue;

                // Characters such as '.', ',' and '!' are removed here. Other symbols are removed
                // later by ToMenuElementName.
                if (category == System.Globalization.UnicodeCategory.OtherPunctuation)
                    continue;

                stringBuilder.Append(c);
            }

            return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
        }
    }
}
