/*
 * Checks proposed graphic window widths and heights against the sizes of the document's items,
 * turns editor references into a selection on the canvas, scrolls the canvas into view and tests
 * whether a name refers to a script handler. A highlight that arrives before the view has
 * initialized is kept in m_LateHighlightGraphics instead of being applied. Each highlight looks
 * the object up by name in the document and checks it against m_oGraphicsArray and its groupings'
 * children. It then resets markers and the selection and, for action objects and view elements,
 * moves on to the script.
 */
using ConfigSuite;
using ConfigSuite.Configuration;
using ConfigSuite.Extern;
using ConfigSuite.Internationalization;
using Graphics.Controls;
using Graphics.Controls.Toolbox;
using Graphics.Convertors;
using Graphics.Objects;
using Graphics.Objects.Internal;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Accessories;
using Kernel.Accessories.VariablesTreeview;
using Kernel.Files;
using Kernel.Messages;
using Kernel.References;
using Kernel.Scripts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Graphics
{
    /// <summary>
    /// Interaction logic for GView.xaml
    /// </summary>
    public partial class GView : Grid, Editors.IView
    {
        /// <summary>
        /// Finds the largest width, among the items from index 1 onward, that exceeds newValue;
        /// item 0 is never compared. A null newValue makes every comparison false, so minValue
        /// stays 0 and the value is accepted. minValue goes back to the caller by ref and is 0
        /// whenever no item is wider.
        /// </summary>
        private bool AcceptWindowWidth(GValidatedPropEditDouble property, ref double minValue, double? newValue, ref string Error)
        {
            minValue = 0;

            for (int i = 1; i < _document.Items.Count; i++)
            {
                if ((_document.Items[i].Size._Width > newValue) && (_document.Items[i].Size._Width > minValue))
                {
                    minValue = (_document.Items[i].Size._Width);
                }
            }

            // The value is rejected only when it is below a third of that widest item, and the
            // message gives the third rounded up. Example: widest item 500, newValue 100: 100 <
            // 166.67, and 500 % 3 is 2, so result is 166 + 1 = 167.
            if (newValue < (minValue / 3))
            {
                int result;
                if (minValue % 3 == 0)
                {
                    result = (int)minValue / 3;
                }
                else
                {
                    result = ((int)minValue / 3) + 1;
                }

                Error = string.Format(StringTable.InvalidGraphicWindowWidthException_Number, result);

                return false;
            }
            Error = "";
            return true;
        }

        /// <summary>
        /// Applies the same rule as AcceptWindowWidth to item heights. Example: tallest larger item
        /// 300, newValue 90: 90 &lt; 100, and 300 % 3 is 0, so the message names 100.
        /// </summary>
        private bool AcceptWindowHeight(GValidatedPropEditDouble property, ref double minValue, double? newValue, ref string Error)
        {
            minValue = 0;

            for (int i = 1; i < _document.Items.Count; i++)
            {
                if ((_document.Items[i].Size._Height > newValue) && (_document.Items[i].Size._Height > minValue))
                {
                    minValue = (_document.Items[i].Size._Height);
                }
            }

            if (newValue < (minValue / 3))
            {
                int result;
                if (minValue % 3 == 0)
                {
                    result = (int)minValue / 3;
                }
                else
                {
                    result = ((int)minValue / 3) + 1;
                }

                Error = string.Format(StringTable.InvalidGraphicWindowHeightException_Number, result);

                return false;
            }
            Error = "";
            return true;
        }

        /// <summary>
        /// A reference of any other type becomes null through the cast. The typed overload ignores
        /// that null, and before initialization it is stored as null.
        /// </summary>
        public void Highlight(EditorReference reference)
        {
            if (m_bHasInitializedView)
            {
                Highlight(reference as GraphicEditorReference);
            }
            else
            {
                m_LateHighlightGraphics = reference as GraphicEditorReference;
            }
        }

        public void Highlight(GraphicEditorReference reference)
        {
            if (reference == null)
            {
                return;
            }

            // A null lookup result or a GViewElement falls to the else branch, which clears the
            // selection.
            Graphics.Objects.IGraphicObject GraphicObject = ((GDocument)Document).getGraphicObjectByName(reference.GraphicObjectName);

            if (GraphicObject != null && !(GraphicObject is GViewElement))
            {
                // This is set before the membership check, so it stays set even when the method
                // returns early below.
                m_oOutsideSelectedObject = GraphicObject;
                // An object outside m_oGraphicsArray is highlighted only if it is a child of a
                // grouping there. The children of every grouping in the array are searched, and
                // each grouping passed is unlocked.
                if (!m_oGraphicsArray.Contains(GraphicObject))
                {
                    List<Graphics.Objects.IGraphicObject> ChildrenArray = new List<IGraphicObject>();
                    foreach (object m_oGraphics in m_oGraphicsArray)
                    {
                        if (m_oGraphics is GGrouping)
                        {
                            ((GGrouping)m_oGraphics).IsLocked.Value = false;
                            ChildrenArray.AddRange(((GGrouping)m_oGraphics).GetAllChildren());
                        }
                    }

                    if (!ChildrenArray.Contains(GraphicObject))
                    {
                        return;
                    }
                }

                // For an object with neither a decorator nor a Tag, the attached IsSelected flag
                // is set and then cleared, which leaves it false.
                if (((AbstractGObject)GraphicObject).decorator == null && GraphicObject.Component.Tag == null)
                {
                    Selector.SetIsSelected((DependencyObject)GraphicObject.Component, true);
                    Selector.SetIsSelected((DependencyObject)GraphicObject.Component, false);
                }

                HideMarkers();
                SetSelectedObject(GraphicObject);
                if (GraphicObject is AbstractGObjectWithAction)
                {
                    // HighlightScript receives null when the reference is not a
                    // ScriptGraphicEditorReference.
                    HighlightScript(reference as ScriptGraphicEditorReference);
                }
                CleanHelperOffsets();
            }
            else
            {
                SetSelectedObject(null);
                if (GraphicObject is GViewElement)
                {
                    HighlightScript(reference as ScriptGraphicEditorReference);
                }
            }
        }

        public void FocusCanvas()
        {
            // A zero extent height means the scroll viewer has no laid-out content, so there is no
            // position to focus on.
            if (scroll.ExtentHeight == 0)
            {
                return;
            }

            //set position of scrollviewer
            Point position = topCanvas.TransformToAncestor(scroll).Transform(new Point(0, 0));
            // The offset panel repositions using the canvas's top-left corner in scroll-viewer
            // coordinates.
            offsetPanel.ChangeFocus(scroll, position);
        }


        private bool ReferenceIsScript(string functionName)
        {
            if (string.IsNullOrEmpty(functionName))
            {
                return false;
            }

            // Matching is by case-sensitive substring, so a name such as Button1_MouseUp counts as
            // a script. MouseRightDown does not contain MouseDown, so it is listed on its own.
            List<string> ScriptMethodes = new List<string>() { "OnOpen", "OnWhile", "OnClose", "MouseDown", "MouseUp", "MouseRightDown", "MouseRightUp", "MouseDoubleClick", "MouseWhile", "SelectionChanged" };
            foreach (string item in ScriptMethodes)
            {
                if (functionName.Contains(item))
                    return true;
            }
            return false;
        }
    }
}
