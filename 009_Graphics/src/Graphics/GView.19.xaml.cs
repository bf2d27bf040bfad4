/*
 * Validates edits to the graphic window's size against the objects placed on it, and brings a
 * referenced graphic object or its script into view. The width and height validators find the
 * largest item dimension that exceeds the proposed value and reject any value below a third of it.
 * Highlight waits until the view is initialized, then finds the object by name and looks inside
 * groups if it is not top-level. It then selects the object and, for action objects or the view
 * element, passes the reference on to script highlighting. ReferenceIsScript matches a function
 * name against event hook names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using Kernel;
using Editors;
using ConfigSuite.Internationalization;
using Graphics.Controls;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Kernel.Messages;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using AlarmsEditor.Controls;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;

namespace Graphics
{
	/// <summary>
	/// Logica di interazione per GView.xaml
	/// </summary>
	public partial class GView : Grid, IView
	{
		private bool AcceptWindowWidth(GValidatedPropEditDouble property, ref double minValue, double? newValue, ref string Error)
		{
			minValue = 0;
			// minValue ends as the largest item width greater than newValue, or 0 if none is
			// larger; the loop starts at index 1, so the first item is never counted.
			for (int i = 1; i < _document.Items.Count; i++)
				if (_document.Items[i].Size._Width > newValue && _document.Items[i].Size._Width > minValue)
					minValue = _document.Items[i].Size._Width;
			// Example: newValue 30 with an item 100 wide gives minValue 100, and 30 < 33.33 is
			// rejected. A null newValue makes every comparison false, so it is accepted.
			if (newValue < minValue / 3)
			{
				int p1;
				// Rounds a third of minValue up for the message, so 100 reports 34 and 99 reports
				// 33.
				if (minValue % 3 == 0)
					p1 = (int)minValue / 3;
				else
					p1 = (int)minValue / 3 + 1;
				Error = string.Format(StringTable.InvalidGraphicWindowWidthException_Number, p1);
				return false;
			}
			Error = "";
			return true;
		}
		/// <summary>
		/// Mirrors AcceptWindowWidth, using item heights and the height message.
		/// </summary>
		private bool AcceptWindowHeight(GValidatedPropEditDouble property, ref double minValue, double? newValue, ref string Error)
		{
			minValue = 0;
			for (int i = 1; i < _document.Items.Count; i++)
				if (_document.Items[i].Size._Height > newValue && _document.Items[i].Size._Height > minValue)
                    minValue = _document.Items[i].Size._Height;
            if (newValue < minValue / 3)
            {
                int p1;
                if (minValue % 3 == 0)
                    p1 = (int)minValue / 3;
                else
                    p1 = (int)minValue / 3 + 1;
                Error = string.Format(StringTable.InvalidGraphicWindowHeightException_Number, p1);
                return false;
            }
            Error = "";
            return true;
        }
        public void Highlight(EditorReference reference)
		{
			// Before initialization the reference is kept for later; a non-graphic reference is
			// kept as null by the as cast.
			if (!this.m_bHasInitializedView)
			{
				this.m_LateHighlightGraphics = reference as GraphicEditorReference;
				return;
			}
			if (!(reference is GraphicEditorReference))
				return;
			this.Highlight(reference as GraphicEditorReference);
		}

		public void Highlight(Kernel.Messages.GraphicEditorReference reference)
		{
			if (reference == null)
				return;

			IGraphicObject oCurrentObject = ((GDocument)Document).getGraphicObjectByName(reference.GraphicObjectName);

			// A missing object or the view element itself clears the selection.
			if (oCurrentObject == null || oCurrentObject is GViewElement)
			{
				this.SetSelectedObject(null);
				if (oCurrentObject is GViewElement)
					HighlightScript(reference as ScriptGraphicEditorReference);
				return;
			}

			this.m_oOutsideSelectedObject = oCurrentObject;

			if (!this.m_oGraphicsArray.Contains(oCurrentObject))
			{
				// Every group has IsLocked set to false while its children are collected, even
				// when the object is then not found.
				List<IGraphicObject> oGroupChildren = new List<IGraphicObject>();
				foreach (object obj in m_oGraphicsArray)
				{
					if (obj is GGrouping)
					{
						((GGrouping)obj).IsLocked.Value = false;
						oGroupChildren.AddRange(((GGrouping)obj).GetAllChildren());
					}
				}
				if (!oGroupChildren.Contains(oCurrentObject))
					return;
			}

			if (((AbstractGObject)oCurrentObject).decorator == null && oCurrentObject.Component.Tag == null)
			{
				Selector.SetIsSelected(oCurrentObject.Component, true);
				Selector.SetIsSelected(oCurrentObject.Component, false);
			}
			HideMarkers();
			this.SetSelectedObject(oCurrentObject);
			if (oCurrentObject is AbstractGObjectWithAction)
				HighlightScript(reference as ScriptGraphicEditorReference);
			CleanHelperOffsets();
		}

		public void FocusCanvas()
		{
			// Runs only when the scroll viewer has content height, and passes the canvas origin in
			// scroll-viewer coordinates.
			if (this.scroll.ExtentHeight != 0.0)
				this.offsetPanel.ChangeFocus(scroll, topCanvas.TransformToAncestor(scroll).Transform(new Point()));
		}

		private bool ReferenceIsScript(string functionName)
		{
			if (string.IsNullOrEmpty(functionName))
				return false;

			List<string> oTypicalFunctionHooks = new List<string>
				{
					"OnOpen",
					"OnWhile",
					"OnClose",
					"MouseDown",
					"MouseUp",
					"MouseRightDown",
					"MouseRightUp",
					"MouseDoubleClick",
					"MouseWhile",
					"SelectionChanged"
				};

			foreach (string str in oTypicalFunctionHooks)
			{
				// This is a case-sensitive substring match, so a name such as Button1_MouseDown
				// counts as a script.
				if (functionName.Contains(str))
				{
					return true;
				}
			}

			return false;
		}
	}
}
