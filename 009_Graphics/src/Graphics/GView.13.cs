/*
 * Spreads the graphic objects picked for alignment further apart or closer together horizontally.
 * Both methods insertion-sort the objects from GetObjectsToAlignResizeOrSpacing by left edge, work
 * out the current average gap, widen or narrow it by 10, and lay the objects out left to right
 * behind the leftmost one, which does not move. Each layout runs as one compound undo step on
 * m_oUndoRedoHistory and clears m_bMoving afterwards.
 */
using Editors;
using Graphics.Controls;
using Graphics.Helpers;
using Graphics.Mementos;
using Graphics.Objects;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Graphics
{
    /// <summary>
    /// Interaction logic for GView.xaml
    /// </summary>
    public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Example: lefts 0, 50, 120 with widths 20, 20, 30 give a total width of 70 and a span of
        /// 150, so the gap is (150 - 70) / 2 + 10 = 50 and the objects land at 0, 70 and 140.
        /// </summary>
        private void IncreaseHorizontalSpacing(IGraphicObject oGraphicObject)
        {
            double d1 = 0;

            // Filled in ascending order of Location._Left, with d1 summing all widths; First()
            // below needs at least one object.
            List<IGraphicObject> oOrderedObjectList = new();
            var enumerator = GetObjectsToAlignResizeOrSpacing().GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    var gObj = enumerator.Current;
                    int index = 0;
                    var enumerator2 = oOrderedObjectList.GetEnumerator();
                    try
                    {
                        // Stops at the first strictly greater left edge, so objects with equal
                        // left edges keep their enumeration order.
                        while (enumerator2.MoveNext())
                            if (enumerator2.Current.Location._Left > gObj.Location._Left) break;
                            else index++;
                    }
                    finally
                    {
                        enumerator2.Dispose();
                    }
                    oOrderedObjectList.Insert(index, gObj);
                    d1 += gObj.Size._Width;
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            double left1 = oOrderedObjectList.First().Location._Left;
            double num1 = oOrderedObjectList.First().Location._Left + oOrderedObjectList.First().Size._Width;
            m_oUndoRedoHistory.BeginCompoundDo();

            IGraphicObject oGObj;
            // The average free space between neighbours is the span from the first left edge to
            // the last right edge minus all widths, divided by one less than the selected object
            // count.
            double d2 = ((oOrderedObjectList.Last().Location._Left + oOrderedObjectList.Last().Size._Width) - left1 - d1) / (m_oSelectedObjects.Count - 1) + 10d;
            // Overlapping objects give a negative average, so the gap falls back to a fixed 10.
            if (d2 < 0)
            {
                d2 = 10d;
            }
            // Placement starts at the right edge of the anchored first object.
            double x = num1 + d2;

            var enumerator3 = oOrderedObjectList.GetEnumerator();
            try
            {
                while (enumerator3.MoveNext())
                {
                    oGObj = enumerator3.Current;
                    // The first object is matched by reference and stays where it is.
                    if (oGObj == oOrderedObjectList.First())
                        continue;
                    // Point-based objects only get Location._Left updated; the others also have
                    // their component's Canvas.Left set.
                    if (!(oGObj is AbstractGObjectWithPoints))
                    {
                        Canvas.SetLeft(oGObj.Component, x);
                    }
                    oGObj.Location._Left = x;
                    x = x + oGObj.Size._Width + d2;
                }
            }
            finally
            {
                enumerator3.Dispose();
            }
            m_oUndoRedoHistory.EndCompoundDo();
            m_bMoving = false;
        }

        /// <summary>
        /// Mirrors IncreaseHorizontalSpacing but subtracts 10 from the average gap; with the same
        /// three objects the gap becomes 30 and they land at 0, 50 and 100.
        /// </summary>
        private void DecreaseHorizontalSpacing(IGraphicObject oGraphicObject)
        {
            double d1 = 0;

            List<IGraphicObject> list = new();
            IEnumerator<IGraphicObject> enumerator;

            enumerator = GetObjectsToAlignResizeOrSpacing().GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    IGraphicObject element = enumerator.Current;
                    int index = 0;
                    var enumerator2 = list.GetEnumerator();
                    try
                    {
                        while (enumerator2.MoveNext())
                            if (enumerator2.Current.Location._Left > element.Location._Left)
                                break;
                            else
                                index++;
                    }
                    finally
                    {
                        enumerator2.Dispose();
                    }
                    list.Insert(index, element);
                    d1 += element.Size._Width;
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            double d2 = list.First().Location._Left + list.First().Size._Width;

            m_oUndoRedoHistory.BeginCompoundDo();

            double i = ((list.Last().Location._Left + list.Last().Size._Width) - list.First().Location._Left - d1) / (m_oSelectedObjects.Count - 1) - 10d;
            // Clamping at zero packs objects edge to edge instead of letting them overlap.
            if (i < 0)
            {
                i = 0d;
            }
            double x = d2 + i;
            var enumerator3 = list.GetEnumerator();
            try
            {
                while (enumerator3.MoveNext())
                {
                    IGraphicObject obj3 = enumerator3.Current;
                    if (obj3 != list.First())
                    {
                        if (!(obj3 is AbstractGObjectWithPoints))
                        {
                            Canvas.SetLeft(obj3.Component, x);
                        }
                        obj3.Location._Left = x;
                        x = x + obj3.Size._Width + i;
                    }
                }
            }
            finally
            {
                enumerator3.Dispose();
            }
            // Closing the compound step lets one undo restore every moved object together.
            m_oUndoRedoHistory.EndCompoundDo();
            m_bMoving = false;
        }
    }
}
