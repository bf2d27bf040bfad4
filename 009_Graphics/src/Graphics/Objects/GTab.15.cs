/*
 * Part of GTab: hands the tab control to the background brush to build a GIF background, checks
 * whether a target is this object, and tears down tab state by clearing the items and detaching
 * the selection handler.
 */
using System;

namespace Graphics.Objects
{
    public partial class GTab : AbstractGObjectWithoutAction, ICloneable
    {
        #region public Method
        private void ApplyGifBackground()
        {
            backgroundBrush.CreateGifBackground(m_oTab);
        }
        #endregion /* public Method */

        #region private method

        private bool IsSelf(IGraphicObject o_target)
        {
            return o_target == this;
        }


        private void DetachTabEvents()
        {
            tabItems.Clear();

            // After this, selection changes on m_oTab no longer reach OnSelectionChanged.
            m_oTab.SelectionChanged -= OnSelectionChanged;
        }

        #endregion /* private method */


        public enum TabLineStyle
        {
            Solid = 0,

            Dashed = 1,

            Dotted = 2,
        }

    }
}
