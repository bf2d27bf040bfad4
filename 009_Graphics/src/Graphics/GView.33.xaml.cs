namespace Graphics
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Editors;
    using Graphics.Objects;
    using Point = System.Windows.Point;

    /// <summary>
    /// Class representing a gview.
    /// </summary>
    public partial class GView : Grid, IView
    {
#if false // repeat of GView.cs
        private GGrouping FindTopMostParentByChildName(string childName)
        {
            GGrouping parent = null;
            // Returns the first match found while scanning the top-level groups in order;
            // non-group elements are skipped.
            foreach (var element in m_oGraphicsArray)
            {
                if (element is GGrouping)
                    parent = ((GGrouping)element).FindTopMostParentByChildName(childName);

                if (parent != null)
                    break;
            }
            return parent;
        }

        private GGrouping FindParentByChildName(string childName)
        {
            GGrouping parent = null;
            foreach (var element in m_oGraphicsArray)
            {
                if (element is GGrouping)
                    parent = ((GGrouping)element).FindParentByChildName(childName);

                if (parent != null)
                    break;
            }
            return parent;
        }

        /// <summary>
        /// Gets the offset of the parent.
        /// </summary>
        private Point GetOffsetByChildName(string childName)
        {
            GGrouping parent = FindParentByChildName(childName);
            Point p = new Point(0, 0);

            if (parent != null)
            {
                p.X += parent.Location._Left;
                p.Y += parent.Location._Top;
                // The walk climbs one nesting level per pass until the parent found is a top-level
                // entry of m_oGraphicsArray; each level's Left/Top is added, so a child two groups
                // deep at (10,5) inside (20,30) yields (30,35).
                while (parent != null && !m_oGraphicsArray.Contains(parent))
                {
                    parent = FindParentByChildName(parent.Name.Text);

                    if (parent != null)
                    {
                        p.X += parent.Location._Left;
                        p.Y += parent.Location._Top;
                    }
                }
            }
            return p;
        }

        /// <summary>
        /// Update all the groupboxes borders
        /// </summary>
        public void UpdateGGroupBoxesBorders()
        {
            foreach (var obj in ((GDocument)Document).Items)
                if (obj is GGroupbox)
                    ((GGroupbox)obj).UpdateBorders();
        }
#endif

        /// <summary>
        /// ScriptView ListBoxItem Selected
        /// </summary>
        private void ScriptView_SelectGraphicObject(object sender, EventArgs e)
        {
            ClearSelection();
            IGraphicObject oSelectedObject = sender as IGraphicObject;
            if (oSelectedObject != null)
            {
                // Only nested objects need the lock check; top-level objects are selected as
                // picked.
                if (!m_oGraphicsArray.Contains(oSelectedObject))
                {
                    GGrouping parent = FindParentByChildName(oSelectedObject.Name.Text);
                    // Climbs past locked groups so a pick inside a locked group selects the
                    // outermost locked group as one object; climbing stops at the first unlocked
                    // parent.
                    while (parent != null && parent.IsLocked.Value)
                    {
                        oSelectedObject = parent;
                        parent = FindParentByChildName(parent.Name.Text);
                    }
                }
                m_oOutsideSelectedObject = oSelectedObject;
                AddObjectToSelection(m_oOutsideSelectedObject, false);

                if (m_SelectedButton == splitButton)
                {
                    double contenVertcalOffset = scroll.ContentVerticalOffset;
                    double contentHorizontalOffset = scroll.ContentHorizontalOffset;
                    // Despite the names, these hold the bottom and right edges of the visible
                    // area, not its size.
                    double viewportHeight = scroll.ContentVerticalOffset + scroll.ViewportHeight;
                    double viewportWidth = scroll.ContentHorizontalOffset + scroll.ViewportWidth;

                    bool needScrollH = false;
                    bool needScrollV = false;
                    // Scrolling is attempted only when exactly one object ends up selected.
                    if (m_oSelectedObjects.Count == 1)
                    {
                        try
                        {
                            // TransformToAncestor throws when the component is not a descendant of
                            // the scroll viewer, so the catch below leaves the view unscrolled
                            // rather than failing the selection.
                            var TRect = m_oSelectedObjects[0].Component.TransformToAncestor(scroll).TransformBounds(new Rect(new Point(0, 0), m_oSelectedObjects[0].Component.RenderSize));

                            // Adding the current offset turns the viewport-relative bounds into
                            // content coordinates, which ScrollTo*Offset expects.
                            double objectLeft = contentHorizontalOffset + TRect.Left;
                            double objectTop = contenVertcalOffset + TRect.Top;

                            // Only the object's top-left corner is tested, so an object that is
                            // partly visible is not scrolled.
                            if (objectTop > viewportHeight || objectTop < contenVertcalOffset)
                                needScrollV = true;

                            if (objectLeft > viewportWidth || objectLeft < contentHorizontalOffset)
                                needScrollH = true;

                            if (needScrollH)
                                scroll.ScrollToHorizontalOffset(objectLeft);

                            if (needScrollV)
                                scroll.ScrollToVerticalOffset(objectTop);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                CleanHelperOffsets();
            }
            else if (sender is GView)
            {
                // Selection-changed events are suppressed while the view selects itself, so the
                // script list does not echo the selection back.
                ScriptView.CanFireSelectionChanged = false;
                GView_OnSelectedGraphicObject(this, true);
                ScriptView.CanFireSelectionChanged = true;
                IPropertyContainer pp;
                // User-object documents and plain documents expose different property sets.
                if (_document.IsUserObject)
                {
                    pp = getPropertyForUserObject();
                }
                else
                {
                    pp = getPropertyForDoc();
                }
                propertiesChangedHandler(pp, null);

                Selector.SetIsSelected(this, true);
            }
        }
        #region Menu
        private MenuItem AddMenu(string header)
        {
            MenuItem menu = new MenuItem();
            menu.Header = header;
            // The header, stripped of spaces, marks and punctuation, becomes the element name;
            // any character that is not a letter, digit or '_' is dropped so that WPF accepts it.
            menu.Name = ToMenuElementName(RemoveDiacritics(header));
            menu.Click += new RoutedEventHandler(menu_Click);
            base.ContextMenu.Items.Add(menu);
            return menu;
        }

        private static string ToMenuElementName(string text)
        {
            var sb = new StringBuilder(text.Length + 1);
            foreach (char c in text)
            {
                if (char.IsLetterOrDigit(c) || c == '_')
                    sb.Append(c);
            }
            if (sb.Length > 0 && char.IsDigit(sb[0]))
                sb.Insert(0, '_');
            return sb.ToString();
        }

        /// <summary>    
        /// Remove all diacritics from the given text.    
        /// </summary>    
        /// <param name="text">Text holding diacritics.</param>    
        /// <returns>Text without diacritics.</returns>    
        private string RemoveDiacritics(string text)
        {
            // Null or empty input yields an empty name instead of throwing.
            if (string.IsNullOrEmpty(text))
            {
                return "";
            }

            // FormD splits accented letters into a base letter plus combining marks, so the marks
            // can be dropped one by one; "é" becomes "e".
            var normalizedString = text.Normalize(NormalizationForm.FormD);
            var stringBuilder = new StringBuilder(normalizedString.Length);

            for (int i = 0; i < normalizedString.Length; i++)
            {
                char c = normalizedString[i];
                // Spaces are removed as well as marks.
                if (c == ' ')
                    continue;
                var unicodeCategory = CharUnicodeInfo.GetUnicodeCategory(c);
                if (unicodeCategory != UnicodeCategory.NonSpacingMark)
                {
                    // Characters such as '.', ',' and '!' fall in OtherPunctuation and are
                    // dropped; other punctuation categories, such as '-' and '(', are kept.
                    if (unicodeCategory != UnicodeCategory.OtherPunctuation)
                        stringBuilder.Append(c);
                }
            }

            // Recomposing with FormC puts any remaining composable sequences back into single
            // characters.
            return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
        }
        #endregion
    }
}
