/*
 * Aligns the selected objects of the drawing to a reference object and moves objects in stacking
 * order. Each alignment method loops over GetObjectsToAlignResizeOrSpacing, skips the reference
 * object, and records a SizeLocationMemento holding the object's index in m_oGraphicsArray, its
 * size and its location before changing its Canvas position. That recording happens between
 * BeginCompoundDo and EndCompoundDo on the shared m_oUndoRedoHistory. The z-order methods sort the
 * list first, then call the single-object overloads, which all pass a target ZIndex to MoveTo.
 */
using ConfigSuite;
using Editors;
using Graphics.Mementos;
using Graphics.Objects;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Rendering;
using Memento;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ScottPlot;
using ServiceCommonTypes;
using SYROZA.SymbolFactory.API;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace Graphics
{
	/// <summary>
	/// Vista introdotta nell'architettura MVC, per permettere il disegno
	/// su superfici grafiche differenti (schermo, stampa...)
	/// Disegna gli oggetti contenuti nel documento passatogli.
	/// </summary>
	public partial class GView : Grid, IView
	{
		#region Operazioni sugli oggetti selezionati
		/// <summary>
		/// Allinea al centro orizzontalmente gli oggetti
		/// </summary>
		void AlignMiddles(IGraphicObject oGraphicObject)
		{
			m_oUndoRedoHistory.BeginCompoundDo();

			// The reference's vertical midpoint. For example, a top of 100 and a height of 40 give
			// d = 120.
			double d = oGraphicObject.Size._Height/2.0 + oGraphicObject.Location._Top;
				
			foreach (IGraphicObject g in GetObjectsToAlignResizeOrSpacing())
			{
				// The reference object keeps its position and gets no memento.
				if (g == oGraphicObject) continue;
					
				m_oUndoRedoHistory.Do(new SizeActions.SizeLocationMemento(m_oGraphicsArray.IndexOf(g), g.Size, g.Location));
				// Centres g on d. With d = 120 and a height of 20, the new top is 110.
				double f = d - g.Size._Height/2.0;
				Canvas.SetTop(g.Component, f);
				// For AbstractGObjectWithPoints only the Canvas position is set, and Location._Top
				// is left unchanged.
				if(g is AbstractGObjectWithPoints == false)
					g.Location._Top = f;
			}
			m_oUndoRedoHistory.EndCompoundDo();
		}
			
		/// <summary>
		/// Allinea a destra orizzontalmente gli oggetti
		/// </summary>
		void AlignRights(IGraphicObject oGraphicObject)
		{
			// The reference's right edge. For example, a left of 50 and a width of 100 give dMax =
			// 150.
			double dMax = oGraphicObject.Location._Left + oGraphicObject.Size._Width;
				
			m_oUndoRedoHistory.BeginCompoundDo();

			foreach (IGraphicObject g in GetObjectsToAlignResizeOrSpacing())
			{
				if (g == oGraphicObject) continue;
					
				m_oUndoRedoHistory.Do(new SizeActions.SizeLocationMemento(m_oGraphicsArray.IndexOf(g), g.Size, g.Location));
				double dWidth = g.Size._Width;
				// Right-aligns g. With dMax = 150 and a width of 30, the new left is 120.
				Canvas.SetLeft(g.Component, dMax - dWidth);
				if(g is AbstractGObjectWithPoints == false)
					g.Location._Left = dMax - dWidth;
			}
			m_oUndoRedoHistory.EndCompoundDo();
		}

		/// <summary>
		/// Allinea al centro verticalmente gli oggetti
		/// </summary>
		void AlignCenters(IGraphicObject oGraphicObject)
		{
			m_oUndoRedoHistory.BeginCompoundDo();

			// The reference's horizontal midpoint, used like d in AlignMiddles but on the X axis.
			double d = oGraphicObject.Size._Width/2.0 + oGraphicObject.Location._Left;
				
			foreach (IGraphicObject g in GetObjectsToAlignResizeOrSpacing())
			{
				if (g == oGraphicObject) continue;
					
				m_oUndoRedoHistory.Do(new SizeActions.SizeLocationMemento(m_oGraphicsArray.IndexOf(g), g.Size, g.Location));
				double f = d - g.Size._Width/2.0;
				Canvas.SetLeft(g.Component, f);
				if(g is AbstractGObjectWithPoints == false)
					g.Location._Left = f;
			}
			m_oUndoRedoHistory.EndCompoundDo();
		}

		/// <summary>
		/// Allinea a sinistra verticalmente gli oggetti selezionati
		/// </summary>
		void AlignLefts(IGraphicObject oGraphicObject)
		{
			m_oUndoRedoHistory.BeginCompoundDo();
				
			foreach (IGraphicObject g in GetObjectsToAlignResizeOrSpacing())
			{
				if (g == oGraphicObject) continue;
					
				m_oUndoRedoHistory.Do(new SizeActions.SizeLocationMemento(m_oGraphicsArray.IndexOf(g), g.Size, g.Location));
				// Every other object takes the reference's left coordinate, whatever its width.
				Canvas.SetLeft(g.Component, oGraphicObject.Location._Left);
				if(g is AbstractGObjectWithPoints == false)
					g.Location._Left = oGraphicObject.Location._Left;
			}
			m_oUndoRedoHistory.EndCompoundDo();
		}

		/// <summary>
		/// Allinea ai bordi superiori verticalmente gli oggetti selezionati
		/// </summary>
		void AlignTops(IGraphicObject oGraphicObject)
		{
			m_oUndoRedoHistory.BeginCompoundDo();

			foreach (IGraphicObject g in GetObjectsToAlignResizeOrSpacing())
			{
				if (g == oGraphicObject) continue;
					
				m_oUndoRedoHistory.Do(new SizeActions.SizeLocationMemento(m_oGraphicsArray.IndexOf(g), g.Size, g.Location));
				// Every other object takes the reference's top coordinate, whatever its height.
				Canvas.SetTop(g.Component, oGraphicObject.Location._Top);
				if(g is AbstractGObjectWithPoints == false)
					g.Location._Top = oGraphicObject.Location._Top;
			}
			m_oUndoRedoHistory.EndCompoundDo();
		}
		#endregion Operazioni sugli oggetti selezionati

		#region Move to Command
		void MoveToBack(List<IGraphicObject> listObj)
		{
			// list sorted by z-index
			listObj.Sort((x,y) => x.ZIndex.CompareTo(y.ZIndex));

			// Set when the two lowest objects already sit at ZIndex 0 and 1.
			bool result = false;

			if(listObj.Count > 1 && listObj[0].ZIndex == 0 && listObj[1].ZIndex == 1)
				result = true;
				
			m_oUndoRedoHistory.BeginCompoundDo();

			// The list is in ascending ZIndex order, so the lowest object is stepped back first.
			foreach(IGraphicObject aux in listObj)
				MoveToBack(aux);

			// In that case the lowest object is also sent to ZIndex 0 after the single steps.
			if(result)
				MoveBackmost(listObj[0]);
				
			m_oUndoRedoHistory.EndCompoundDo();
		}
		void MoveToBack(IGraphicObject oGraphicObject)
		{
			MoveTo(oGraphicObject, oGraphicObject.ZIndex - 1);
		}
		void MoveToFront(List<IGraphicObject> listObj)
		{
			// list sorted by z-index, highest first
			listObj.Sort((x,y) => y.ZIndex.CompareTo(x.ZIndex));

			bool result = false;

			// Set when the two highest objects already sit at Count - 2 and Count - 3. With 10
			// items, those are ZIndex 8 and 7.
			if(listObj.Count > 1 && listObj[0].ZIndex == _document.Items.Count - 2 && listObj[1].ZIndex == _document.Items.Count - 3)
				result = true;
				
			m_oUndoRedoHistory.BeginCompoundDo();
			// The list is in descending ZIndex order, so the highest object is stepped forward
			// first.
			foreach(IGraphicObject aux in listObj)
				MoveToFront(aux);

			// In that case the highest object is also sent to Count - 2 after the single steps.
			if(result)
				MoveTopmost(listObj[0]);
				
			m_oUndoRedoHistory.EndCompoundDo();
		}
		void MoveToFront(IGraphicObject oGraphicObject)
		{
			MoveTo(oGraphicObject, oGraphicObject.ZIndex + 1);
		}
		void MoveTopmost(List<IGraphicObject> listObj)
		{
			// In ascending order, each object in turn is sent to the same top index, starting with
			// the lowest.
			listObj.Sort((x,y) => x.ZIndex.CompareTo(y.ZIndex));

			m_oUndoRedoHistory.BeginCompoundDo();
			foreach(IGraphicObject aux in listObj)
				MoveTopmost(aux);
			m_oUndoRedoHistory.EndCompoundDo();
		}
		void MoveTopmost(IGraphicObject oGraphicObject)
		{
			// With 10 document items, the target ZIndex is 8.
			MoveTo(oGraphicObject, _document.Items.Count - 2); 
		}

		void MoveBackmost(List<IGraphicObject> listObj)
		{
			// In descending order, each object in turn is sent to index 0, starting with the
			// highest.
			listObj.Sort((x,y) => y.ZIndex.CompareTo(x.ZIndex));

			m_oUndoRedoHistory.BeginCompoundDo();
			foreach(IGraphicObject aux in listObj)
				MoveBackmost(aux);
			m_oUndoRedoHistory.EndCompoundDo();
		}
		void MoveBackmost(IGraphicObject oGraphicObject)
		{
			// The target is always ZIndex 0, whatever the object's current position.
			MoveTo(oGraphicObject, 0); 
		}
		#endregion Move to Command
	}
}
