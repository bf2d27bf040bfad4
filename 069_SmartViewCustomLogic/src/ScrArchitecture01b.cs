/*
 * Binds the named shapes, labels, lines, images, symbols and groups of a host drawing to fields
 * when the host assigns Document, and exposes them through private read-only properties. Children
 * nested inside groups are exposed too, found by position. Window size, position, title and print
 * requests pass straight through to the window taken from the same document. The class also
 * resolves dotted screen-tag expressions and keeps two change events, whose register methods hold
 * each method and target once. Document must be assigned before any property or window helper is
 * used, and Dispose releases the bound objects and nulls their fields.
 */
using System;
using Graphics;
using System.Linq;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;
using Kernel.Logic;
using Kernel;
using Kernel.AppClient;

namespace SmartView.CustomLogic
{
    public class ScrArchitecture01b : IDocumentLogic, IDisposable
    {
		/// <summary>
		/// Set from the document's getWindow in the Document setter and nulled in Dispose; the
		/// window helpers below read this field directly rather than going through the Window
		/// property.
		/// </summary>
		private IGWindow m_oWindow;
		private static Boolean IsRunningWeb;
  		/// <summary>
  		/// Each field is filled by one name lookup in the Document setter and stays null until
  		/// then; after Dispose the getters return null again, and the positional child getters of a
  		/// disposed group throw.
  		/// </summary>
  		private IRectangle m_Rectangle4;
        private ILine m_Line29;
        private ILine m_Line28;
        private IRectangle m_Rectangle2;
        private IRectangle m_Rectangle3;
        private IRectangle m_Rectangle1;
        private ILabel m_Label2;
        private IGrouping m_Group9;
        private ILabel m_Label3;
        private ILabel m_Label5;
        private IGrouping m_Group14;
        private IGrouping m_Group11;
        private ILine m_Line13;
        private ILabel m_Label8;
        private ILabel m_Label9;
        private ILabel m_Label10;
        private IGrouping m_Group2;
        private IGrouping m_Group3;
        private ILabel m_Label11;
        private ILabel m_Label1;
        private ILabel m_Label6;
        private ILabel m_Label7;
        private ILabel m_Label14;
        private ILabel m_Label16;
        private ILabel m_Label17;
        private ILabel m_Label22;
        private IGrouping m_Group5;
        private IGrouping m_Group7;
        private IGrouping m_Group15;
        private IGrouping m_Group18;
        private IGrouping m_Group22;
        private ILine m_Line1;
        private IGrouping m_Group16;
        private ILine m_Line7;
        private IGrouping m_Group17;
        private ILine m_Line8;
        private ILine m_Line10;
        private ILine m_Line11;
        private IBitmap m_Image1;
        private IGrouping m_Group1;
        private IGrouping m_Group21;
        private IGrouping m_Group19;
        private ILine m_Line19;
        private IGrouping m_Group20;
        private ILine m_Line14;
        private ILine m_Line15;
        private IGrouping m_Group4;
        private ILine m_Line16;
        private ISymbol m_Symbol2;
        private ILine m_Line17;
        private IGrouping m_Group23;
        private ISymbol m_Symbol4;
        private ILine m_Line18;
        private ILabel m_Label13;
        private ILabel m_Label25;
        private ILabel m_Label27;
        private ILabel m_Label28;
        private ILine m_Line20;
        private ILine m_Line21;
        private ILine m_Line22;
        private ILine m_Line23;
        private IGrouping m_Group25;
        private IGrouping m_Group28;
        private IGrouping m_Group26;
        private IGrouping m_Group27;
        private IBitmap m_Image20;
        private IGrouping m_Group29;
        private ILabel m_Label38;
        private IGrouping m_Group30;
        private IGrouping m_Group31;
        private IGrouping m_Group32;
        private IGrouping m_Group33;
        private ILine m_Line33;
        private IGrouping m_Group34;

		/// <summary>
		/// Binds every named drawing object when the host supplies the document. The names must
		/// match the objects in the drawing exactly; a cast to the wrong interface throws
		/// InvalidCastException here. The window is stored per instance.
		/// </summary>
		public IGDocumentWrapper Document {set 
	     {
			// The window is taken first so the window helpers work even if a later lookup
			// fails.
			m_oWindow = value.getWindow();
			// Each lookup casts straight to the expected interface, so a name that resolves to
			// another kind of object stops the setter at that line, with earlier fields already
			// assigned and later ones left as they were.
			m_Rectangle4= (IRectangle) value.getScriptGraphicObjectByName("Rectangle4");
			m_Line29= (ILine) value.getScriptGraphicObjectByName("Line29");
			m_Line28= (ILine) value.getScriptGraphicObjectByName("Line28");
			m_Rectangle2= (IRectangle) value.getScriptGraphicObjectByName("Rectangle2");
			m_Rectangle3= (IRectangle) value.getScriptGraphicObjectByName("Rectangle3");
			m_Rectangle1= (IRectangle) value.getScriptGraphicObjectByName("Rectangle1");
			m_Label2= (ILabel) value.getScriptGraphicObjectByName("Label2");
			// Only the outer group is looked up by name; the images, label and line nested inside
			// it are reached later by child index through the Group13, Group6, Image8, Image10,
			// Label24 and Line12 properties.
			m_Group9= (IGrouping) value.getScriptGraphicObjectByName("Group9");
			m_Label3= (ILabel) value.getScriptGraphicObjectByName("Label3");
			m_Label5= (ILabel) value.getScriptGraphicObjectByName("Label5");
			m_Group14= (IGrouping) value.getScriptGraphicObjectByName("Group14");
			m_Group11= (IGrouping) value.getScriptGraphicObjectByName("Group11");
			m_Line13= (ILine) value.getScriptGraphicObjectByName("Line13");
			m_Label8= (ILabel) value.getScriptGraphicObjectByName("Label8");
			m_Label9= (ILabel) value.getScriptGraphicObjectByName("Label9");
			m_Label10= (ILabel) value.getScriptGraphicObjectByName("Label10");
			m_Group2= (IGrouping) value.getScriptGraphicObjectByName("Group2");
			m_Group3= (IGrouping) value.getScriptGraphicObjectByName("Group3");
			m_Label11= (ILabel) value.getScriptGraphicObjectByName("Label11");
			m_Label1= (ILabel) value.getScriptGraphicObjectByName("Label1");
			m_Label6= (ILabel) value.getScriptGraphicObjectByName("Label6");
			m_Label7= (ILabel) value.getScriptGraphicObjectByName("Label7");
			m_Label14= (ILabel) value.getScriptGraphicObjectByName("Label14");
			m_Label16= (ILabel) value.getScriptGraphicObjectByName("Label16");
			m_Label17= (ILabel) value.getScriptGraphicObjectByName("Label17");
			m_Label22= (ILabel) value.getScriptGraphicObjectByName("Label22");
			m_Group5= (IGrouping) value.getScriptGraphicObjectByName("Group5");
			m_Group7= (IGrouping) value.getScriptGraphicObjectByName("Group7");
			m_Group15= (IGrouping) value.getScriptGraphicObjectByName("Group15");
			m_Group18= (IGrouping) value.getScriptGraphicObjectByName("Group18");
			m_Group22= (IGrouping) value.getScriptGraphicObjectByName("Group22");
			m_Line1= (ILine) value.getScriptGraphicObjectByName("Line1");
			m_Group16= (IGrouping) value.getScriptGraphicObjectByName("Group16");
			m_Line7= (ILine) value.getScriptGraphicObjectByName("Line7");
			m_Group17= (IGrouping) value.getScriptGraphicObjectByName("Group17");
			m_Line8= (ILine) value.getScriptGraphicObjectByName("Line8");
			m_Line10= (ILine) value.getScriptGraphicObjectByName("Line10");
			m_Line11= (ILine) value.getScriptGraphicObjectByName("Line11");
			// Only top-level bitmaps are bound here; images inside groups, such as Image17 in
			// Group1, are never looked up by name and exist only as positional children.
			m_Image1= (IBitmap) value.getScriptGraphicObjectByName("Image1");
			m_Group1= (IGrouping) value.getScriptGraphicObjectByName("Group1");
			m_Group21= (IGrouping) value.getScriptGraphicObjectByName("Group21");
			m_Group19= (IGrouping) value.getScriptGraphicObjectByName("Group19");
			m_Line19= (ILine) value.getScriptGraphicObjectByName("Line19");
			m_Group20= (IGrouping) value.getScriptGraphicObjectByName("Group20");
			m_Line14= (ILine) value.getScriptGraphicObjectByName("Line14");
			m_Line15= (ILine) value.getScriptGraphicObjectByName("Line15");
			m_Group4= (IGrouping) value.getScriptGraphicObjectByName("Group4");
			m_Line16= (ILine) value.getScriptGraphicObjectByName("Line16");
			// Symbol2 and Symbol4 are bound by name, while Symbol1 and Symbol3 are read by
			// position from Group4 and Group23.
			m_Symbol2= (ISymbol) value.getScriptGraphicObjectByName("Symbol2");
			m_Line17= (ILine) value.getScriptGraphicObjectByName("Line17");
			m_Group23= (IGrouping) value.getScriptGraphicObjectByName("Group23");
			m_Symbol4= (ISymbol) value.getScriptGraphicObjectByName("Symbol4");
			m_Line18= (ILine) value.getScriptGraphicObjectByName("Line18");
			m_Label13= (ILabel) value.getScriptGraphicObjectByName("Label13");
			m_Label25= (ILabel) value.getScriptGraphicObjectByName("Label25");
			m_Label27= (ILabel) value.getScriptGraphicObjectByName("Label27");
			m_Label28= (ILabel) value.getScriptGraphicObjectByName("Label28");
			m_Line20= (ILine) value.getScriptGraphicObjectByName("Line20");
			m_Line21= (ILine) value.getScriptGraphicObjectByName("Line21");
			m_Line22= (ILine) value.getScriptGraphicObjectByName("Line22");
			m_Line23= (ILine) value.getScriptGraphicObjectByName("Line23");
			m_Group25= (IGrouping) value.getScriptGraphicObjectByName("Group25");
			m_Group28= (IGrouping) value.getScriptGraphicObjectByName("Group28");
			m_Group26= (IGrouping) value.getScriptGraphicObjectByName("Group26");
			m_Group27= (IGrouping) value.getScriptGraphicObjectByName("Group27");
			m_Image20= (IBitmap) value.getScriptGraphicObjectByName("Image20");
			m_Group29= (IGrouping) value.getScriptGraphicObjectByName("Group29");
			m_Label38= (ILabel) value.getScriptGraphicObjectByName("Label38");
			m_Group30= (IGrouping) value.getScriptGraphicObjectByName("Group30");
			m_Group31= (IGrouping) value.getScriptGraphicObjectByName("Group31");
			m_Group32= (IGrouping) value.getScriptGraphicObjectByName("Group32");
			m_Group33= (IGrouping) value.getScriptGraphicObjectByName("Group33");
			m_Line33= (ILine) value.getScriptGraphicObjectByName("Line33");
			// Assigning Document again replaces each field with the new lookup; objects bound
			// earlier are released only through Dispose, not here.
			m_Group34= (IGrouping) value.getScriptGraphicObjectByName("Group34");
		}}

		/// <summary>
		/// The window helpers below all go through this instance's m_oWindow. They throw
		/// NullReferenceException before Document is set and after Dispose clears it.
		/// </summary>
		private IGWindow Window
        {
			get
            {
				return m_oWindow;
			}
		}

		/// <summary>
		/// Each window helper reads or writes the window on every call; nothing is cached in this
		/// class.
		/// </summary>
		private double Width
        {
			get
            {
				return m_oWindow.Width;
			}
			set
            {
				m_oWindow.Width = value;
			}
		}

		private double Height
        {
			get
            {
				return m_oWindow.Height;
			}
			set
            {
				m_oWindow.Height = value;
			}
		}

		private double Left
        {
			get
            {
				return m_oWindow.Left;
			}
			set
            {
				m_oWindow.Left = value;
			}
		}

		private double Top
        {
			get
            {
				return m_oWindow.Top;
			}
			set
            {
				m_oWindow.Top = value;
			}
		}

		private string Title
        {
			get
            {
				return m_oWindow.Title;
			}
			set
            {
				m_oWindow.Title = value;
			}
		}

		/// <summary>
		/// Maximize, Minimize, Restore and Close forward to the window and change no state here;
		/// Close does not clear m_oWindow, so the helpers still hold the window afterwards.
		/// </summary>
		private void Maximize()
        {
			m_oWindow.Maximize();
		}

		private void Minimize()
        {
			m_oWindow.Minimize();
		}

		private void Restore()
        {
			m_oWindow.Restore();
		}

		private void Close()
        {
			m_oWindow.Close();
		}

		/// <summary>
		/// The title string is passed unchanged to the window's Print; PrintTo below passes a
		/// printer name the same way, and neither checks its argument.
		/// </summary>
		private void Print(string title)
        {
			m_oWindow.Print(title);
		}
		
		private void PrintTo(string printerName)
        {
			m_oWindow.PrintTo(printerName);
		}
		
		/// <summary>
		/// Getters for objects bound by name just return the field, so they yield null before
		/// Document is set and after Dispose; the failure only shows when a caller uses the result.
		/// </summary>
		private IRectangle Rectangle4
        {
			get
            {
				return m_Rectangle4;
			}
		}

		private ILine Line29
        {
			get
            {
				return m_Line29;
			}
		}

		private ILine Line28
        {
			get
            {
				return m_Line28;
			}
		}

		private IRectangle Rectangle2
        {
			get
            {
				return m_Rectangle2;
			}
		}

		private IRectangle Rectangle3
        {
			get
            {
				return m_Rectangle3;
			}
		}

		private IRectangle Rectangle1
        {
			get
            {
				return m_Rectangle1;
			}
		}

		private ILabel Label2
        {
			get
            {
				return m_Label2;
			}
		}

		private IGrouping Group9
        {
			get
            {
				return m_Group9;
			}
		}
		/// <summary>
		/// Positional child getters walk Children from the named parent on every call and cast the
		/// result; if the group order in the drawing changes, they return a different object or
		/// throw InvalidCastException, so the indexes must follow the drawing's structure.
		/// </summary>
		private IGrouping Group13
        {
			get
            {
				return (IGrouping) Group9.Children[0];
			}
		}

		private IGrouping Group6
        {
			get
            {
				// Group6 repeats the path of Group13 rather than calling it: child 0 of Group9,
				// then child 0 of that group.
				return (IGrouping) ((IGrouping) Group9.Children[0]).Children[0];
			}
		}

		private IBitmap Image8
        {
			get
            {
				// Image8 sits three levels down: Group9's child 0 is a group, its child 0 is
				// another group, and that group's child 0 is the bitmap; Image10 is child 1 of the
				// same innermost group.
				return (IBitmap) ((IGrouping) ((IGrouping) Group9.Children[0]).Children[0]).Children[0];
			}
		}

		private IBitmap Image10
        {
			get
            {
				return (IBitmap) ((IGrouping) ((IGrouping) Group9.Children[0]).Children[0]).Children[1];
			}
		}

		private ILabel Label24
        {
			get
            {
				// Label24 is the second child of the middle group, a sibling of the innermost
				// group rather than inside it.
				return (ILabel) ((IGrouping) Group9.Children[0]).Children[1];
			}
		}

		private ILine Line12
        {
			get
            {
				// Line12 is Group9's second direct child, next to the nested group at index 0.
				return (ILine) Group9.Children[1];
			}
		}

		private ILabel Label3
        {
			get
            {
				return m_Label3;
			}
		}

		private ILabel Label5
        {
			get
            {
				return m_Label5;
			}
		}

		private IGrouping Group14
        {
			get
            {
				return m_Group14;
			}
		}
		private IGrouping Group10
        {
			get
            {
				// Group14 repeats Group9's layout: a group holding an inner group of two bitmaps
				// plus a label, then a line at index 1.
				return (IGrouping) Group14.Children[0];
			}
		}

		private IGrouping Group8
        {
			get
            {
				return (IGrouping) ((IGrouping) Group14.Children[0]).Children[0];
			}
		}

		/// <summary>
		/// Image13 and Image14 are the two bitmaps of Group14's innermost group, Label23 is the
		/// label beside that group, and Line2 is the line at Group14's index 1.
		/// </summary>
		private IBitmap Image13
        {
			get
            {
				return (IBitmap) ((IGrouping) ((IGrouping) Group14.Children[0]).Children[0]).Children[0];
			}
		}

		private IBitmap Image14
        {
			get
            {
				return (IBitmap) ((IGrouping) ((IGrouping) Group14.Children[0]).Children[0]).Children[1];
			}
		}

		private ILabel Label23
        {
			get
            {
				return (ILabel) ((IGrouping) Group14.Children[0]).Children[1];
			}
		}

		private ILine Line2
        {
			get
            {
				return (ILine) Group14.Children[1];
			}
		}

		private IGrouping Group11
        {
			get
            {
				return m_Group11;
			}
		}
		private IGrouping Group12
        {
			get
            {
				// Group11 is one level shallower than Group9 and Group14: its child 0 is a group
				// of two bitmaps and its child 1 is a label, with no line.
				return (IGrouping) Group11.Children[0];
			}
		}

		private IBitmap Image15
        {
			get
            {
				return (IBitmap) ((IGrouping) Group11.Children[0]).Children[0];
			}
		}

		private IBitmap Image16
        {
			get
            {
				return (IBitmap) ((IGrouping) Group11.Children[0]).Children[1];
			}
		}

		private ILabel Label26
        {
			get
            {
				return (ILabel) Group11.Children[1];
			}
		}

		private ILine Line13
        {
			get
            {
				return m_Line13;
			}
		}

		private ILabel Label8
        {
			get
            {
				return m_Label8;
			}
		}

		private ILabel Label9
        {
			get
            {
				return m_Label9;
			}
		}

		private ILabel Label10
        {
			get
            {
				return m_Label10;
			}
		}

		private IGrouping Group2
        {
			get
            {
				return m_Group2;
			}
		}
		private IBitmap Image3
        {
			get
            {
				// Group2 holds three children in the order bitmap, label, bitmap, while Group3
				// below orders them bitmap, bitmap, label, so the same index holds a different
				// type in each.
				return (IBitmap) Group2.Children[0];
			}
		}

		private ILabel Label12
        {
			get
            {
				return (ILabel) Group2.Children[1];
			}
		}

		private IBitmap Image5
        {
			get
            {
				return (IBitmap) Group2.Children[2];
			}
		}

		private IGrouping Group3
        {
			get
            {
				return m_Group3;
			}
		}
		private IBitmap Bitmap33
        {
			get
            {
				return (IBitmap) Group3.Children[0];
			}
		}

		private IBitmap Image4
        {
			get
            {
				return (IBitmap) Group3.Children[1];
			}
		}

		private ILabel Label4
        {
			get
            {
				return (ILabel) Group3.Children[2];
			}
		}

		private ILabel Label11
        {
			get
            {
				return m_Label11;
			}
		}

		private ILabel Label1
        {
			get
            {
				return m_Label1;
			}
		}

		private ILabel Label6
        {
			get
            {
				return m_Label6;
			}
		}

		private ILabel Label7
        {
			get
            {
				return m_Label7;
			}
		}

		private ILabel Label14
        {
			get
            {
				return m_Label14;
			}
		}

		private ILabel Label16
        {
			get
            {
				return m_Label16;
			}
		}

		private ILabel Label17
        {
			get
            {
				return m_Label17;
			}
		}

		private ILabel Label22
        {
			get
            {
				return m_Label22;
			}
		}

		private IGrouping Group5
        {
			get
            {
				return m_Group5;
			}
		}
		/// <summary>
		/// Group5 and Group7 hold only two bitmaps each, at indexes 0 and 1.
		/// </summary>
		private IBitmap Image7
        {
			get
            {
				return (IBitmap) Group5.Children[0];
			}
		}

		private IBitmap Image9
        {
			get
            {
				return (IBitmap) Group5.Children[1];
			}
		}

		private IGrouping Group7
        {
			get
            {
				return m_Group7;
			}
		}
		private IBitmap Image11
        {
			get
            {
				return (IBitmap) Group7.Children[0];
			}
		}

		private IBitmap Image12
        {
			get
            {
				return (IBitmap) Group7.Children[1];
			}
		}

		private IGrouping Group15
        {
			get
            {
				return m_Group15;
			}
		}
		/// <summary>
		/// Group15, Group18, Group22, Group16, Group17 and several groups further down share one
		/// layout: a label at index 0 and a line at index 1.
		/// </summary>
		private ILabel Label18
        {
			get
            {
				return (ILabel) Group15.Children[0];
			}
		}

		private ILine Line3
        {
			get
            {
				return (ILine) Group15.Children[1];
			}
		}

		private IGrouping Group18
        {
			get
            {
				return m_Group18;
			}
		}
		private ILabel Label19
        {
			get
            {
				return (ILabel) Group18.Children[0];
			}
		}

		private ILine Line4
        {
			get
            {
				return (ILine) Group18.Children[1];
			}
		}

		private IGrouping Group22
        {
			get
            {
				return m_Group22;
			}
		}
		private ILabel Label20
        {
			get
            {
				return (ILabel) Group22.Children[0];
			}
		}

		private ILine Line5
        {
			get
            {
				return (ILine) Group22.Children[1];
			}
		}

		private ILine Line1
        {
			get
            {
				return m_Line1;
			}
		}

		private IGrouping Group16
        {
			get
            {
				return m_Group16;
			}
		}
		private ILabel Label21
        {
			get
            {
				return (ILabel) Group16.Children[0];
			}
		}

		private ILine Line6
        {
			get
            {
				return (ILine) Group16.Children[1];
			}
		}

		private ILine Line7
        {
			get
            {
				return m_Line7;
			}
		}

		private IGrouping Group17
        {
			get
            {
				return m_Group17;
			}
		}
		private ILabel Label15
        {
			get
            {
				return (ILabel) Group17.Children[0];
			}
		}

		private ILine Line9
        {
			get
            {
				return (ILine) Group17.Children[1];
			}
		}

		private ILine Line8
        {
			get
            {
				return m_Line8;
			}
		}

		private ILine Line10
        {
			get
            {
				return m_Line10;
			}
		}

		private ILine Line11
        {
			get
            {
				return m_Line11;
			}
		}

		private IBitmap Image1
        {
			get
            {
				return m_Image1;
			}
		}

		private IGrouping Group1
        {
			get
            {
				return m_Group1;
			}
		}
		/// <summary>
		/// Group1, Group21, Group19 and Group20 pair a bitmap at index 0 with a label at index 1.
		/// </summary>
		private IBitmap Image17
        {
			get
            {
				return (IBitmap) Group1.Children[0];
			}
		}

		private ILabel Label29
        {
			get
            {
				return (ILabel) Group1.Children[1];
			}
		}

		private IGrouping Group21
        {
			get
            {
				return m_Group21;
			}
		}
		private IBitmap Image6
        {
			get
            {
				return (IBitmap) Group21.Children[0];
			}
		}

		private ILabel Label30
        {
			get
            {
				return (ILabel) Group21.Children[1];
			}
		}

		private IGrouping Group19
        {
			get
            {
				return m_Group19;
			}
		}
		private IBitmap Image18
        {
			get
            {
				return (IBitmap) Group19.Children[0];
			}
		}

		private ILabel Label31
        {
			get
            {
				return (ILabel) Group19.Children[1];
			}
		}

		private ILine Line19
        {
			get
            {
				return m_Line19;
			}
		}

		private IGrouping Group20
        {
			get
            {
				return m_Group20;
			}
		}
		private IBitmap Image19
        {
			get
            {
				return (IBitmap) Group20.Children[0];
			}
		}

		private ILabel Label32
        {
			get
            {
				return (ILabel) Group20.Children[1];
			}
		}

		private ILine Line14
        {
			get
            {
				return m_Line14;
			}
		}

		private ILine Line15
        {
			get
            {
				return m_Line15;
			}
		}

		private IGrouping Group4
        {
			get
            {
				return m_Group4;
			}
		}
		private IBitmap Bitmap32
        {
			get
            {
				// Group4 and Group23 pair a bitmap at index 0 with a symbol at index 1.
				return (IBitmap) Group4.Children[0];
			}
		}

		private ISymbol Symbol1
        {
			get
            {
				return (ISymbol) Group4.Children[1];
			}
		}

		private ILine Line16
        {
			get
            {
				return m_Line16;
			}
		}

		private ISymbol Symbol2
        {
			get
            {
				return m_Symbol2;
			}
		}

		private ILine Line17
        {
			get
            {
				return m_Line17;
			}
		}

		private IGrouping Group23
        {
			get
            {
				return m_Group23;
			}
		}
		private IBitmap Image2
        {
			get
            {
				return (IBitmap) Group23.Children[0];
			}
		}

		private ISymbol Symbol3
        {
			get
            {
				return (ISymbol) Group23.Children[1];
			}
		}

		private ISymbol Symbol4
        {
			get
            {
				return m_Symbol4;
			}
		}

		private ILine Line18
        {
			get
            {
				return m_Line18;
			}
		}

		private ILabel Label13
        {
			get
            {
				return m_Label13;
			}
		}

		private ILabel Label25
        {
			get
            {
				return m_Label25;
			}
		}

		private ILabel Label27
        {
			get
            {
				return m_Label27;
			}
		}

		private ILabel Label28
        {
			get
            {
				return m_Label28;
			}
		}

		private ILine Line20
        {
			get
            {
				return m_Line20;
			}
		}

		private ILine Line21
        {
			get
            {
				return m_Line21;
			}
		}

		private ILine Line22
        {
			get
            {
				return m_Line22;
			}
		}

		private ILine Line23
        {
			get
            {
				return m_Line23;
			}
		}

		private IGrouping Group25
        {
			get
            {
				return m_Group25;
			}
		}
		/// <summary>
		/// Group25, Group26 and Group27 follow the label-then-line layout.
		/// </summary>
		private ILabel Label35
        {
			get
            {
				return (ILabel) Group25.Children[0];
			}
		}

		private ILine Line24
        {
			get
            {
				return (ILine) Group25.Children[1];
			}
		}

		private IGrouping Group28
        {
			get
            {
				return m_Group28;
			}
		}
		/// <summary>
		/// Group28 has four children and holds the only ellipse reached here: ellipse, label, label
		/// and line at indexes 0 to 3.
		/// </summary>
		private IEllipse Ellipse1
        {
			get
            {
				return (IEllipse) Group28.Children[0];
			}
		}

		private ILabel Label33
        {
			get
            {
				return (ILabel) Group28.Children[1];
			}
		}

		private ILabel Label34
        {
			get
            {
				return (ILabel) Group28.Children[2];
			}
		}

		private ILine Line26
        {
			get
            {
				return (ILine) Group28.Children[3];
			}
		}

		private IGrouping Group26
        {
			get
            {
				return m_Group26;
			}
		}
		private ILabel Label36
        {
			get
            {
				return (ILabel) Group26.Children[0];
			}
		}

		private ILine Line25
        {
			get
            {
				return (ILine) Group26.Children[1];
			}
		}

		private IGrouping Group27
        {
			get
            {
				return m_Group27;
			}
		}
		private ILabel Label37
        {
			get
            {
				return (ILabel) Group27.Children[0];
			}
		}

		private ILine Line27
        {
			get
            {
				return (ILine) Group27.Children[1];
			}
		}

		private IBitmap Image20
        {
			get
            {
				return m_Image20;
			}
		}

		private IGrouping Group29
        {
			get
            {
				return m_Group29;
			}
		}
		private IBitmap Image21
        {
			get
            {
				// Group29 and Group33 hold a bitmap then a label, like Group1.
				return (IBitmap) Group29.Children[0];
			}
		}

		private ILabel Label39
        {
			get
            {
				return (ILabel) Group29.Children[1];
			}
		}

		private ILabel Label38
        {
			get
            {
				return m_Label38;
			}
		}

		private IGrouping Group30
        {
			get
            {
				return m_Group30;
			}
		}
		/// <summary>
		/// Group30, Group31, Group32 and Group34 again hold a label at index 0 and a line at index
		/// 1.
		/// </summary>
		private ILabel Label40
        {
			get
            {
				return (ILabel) Group30.Children[0];
			}
		}

		private ILine Line30
        {
			get
            {
				return (ILine) Group30.Children[1];
			}
		}

		private IGrouping Group31
        {
			get
            {
				return m_Group31;
			}
		}
		private ILabel Label41
        {
			get
            {
				return (ILabel) Group31.Children[0];
			}
		}

		private ILine Line31
        {
			get
            {
				return (ILine) Group31.Children[1];
			}
		}

		private IGrouping Group32
        {
			get
            {
				return m_Group32;
			}
		}
		private ILabel Label42
        {
			get
            {
				return (ILabel) Group32.Children[0];
			}
		}

		private ILine Line32
        {
			get
            {
				return (ILine) Group32.Children[1];
			}
		}

		private IGrouping Group33
        {
			get
            {
				return m_Group33;
			}
		}
		private IBitmap Image23
        {
			get
            {
				return (IBitmap) Group33.Children[0];
			}
		}

		private ILabel Label44
        {
			get
            {
				return (ILabel) Group33.Children[1];
			}
		}

		private ILine Line33
        {
			get
            {
				return m_Line33;
			}
		}

		private IGrouping Group34
        {
			get
            {
				return m_Group34;
			}
		}
		private ILabel Label43
        {
			get
            {
				return (ILabel) Group34.Children[0];
			}
		}

		private ILine Line34
        {
			get
            {
				return (ILine) Group34.Children[1];
			}
		}

		public void setScreenTag(string varName, ScriptTagWrapper tag)
        {
			
		}

		public ScriptTagWrapper getScreenTag(string varName)
        {
			return null;
		}

		/// <summary>
		/// Resolves an expression of the form tag or tag.member.member, where the tag part may
		/// carry '#', into a path built from the tag wrapper's name followed by the member
		/// segments.
		/// </summary>
		public object getScreenTagValue(string screenTagExpr)
        {
			// Any exception during the lookup is caught below and turned into a null result. That
			// covers a null expression, a null wrapper or a failing runtime call.
			try
			{
				// Starting with a one-element array lets an expression without a dot take the same
				// path: tmp[0] is the whole expression and the append loop below does not run.
				var tmp = new string[] { screenTagExpr };
				if (screenTagExpr.Contains('.'))
				{
					// Split keeps empty segments, so "A..B" gives A, an empty string and B, and
					// the rebuild below restores the doubled dot.
					tmp = screenTagExpr.Split('.');
				}

				// Only the first segment names the tag, and every '#' in it is removed, so
				// "#Motor.Speed" looks up "Motor" and keeps "Speed" as a member segment.
				var scriptTagsWrapper = this.getScreenTag(tmp[0].Replace('#'.ToString(), ""));

				string nameVar = scriptTagsWrapper._Name;

				// A wrapper with a null or empty name returns null here, before the runtime call
				// is made.
				if (String.IsNullOrEmpty(nameVar))
					return null;

				// Only the part after the last '/' is kept: a wrapper name "Area/Line/Motor"
				// becomes "Motor", and a name with no '/' stays whole.
				nameVar = nameVar.Split('/').Last();

				// The member segments are appended back with dots; for "#Motor.Speed.Max" and a
				// wrapper named "Area/Motor", nameVar ends as "Motor.Speed.Max".
				if (tmp.Length > 1)
					for (int i = 1; i < tmp.Length; i++)
					{
						nameVar += "." + tmp[i];
					}

				// The rebuilt path, not the original expression, is what reaches
				// NormalizeRuntimeCall, so neither the '#' nor the folder part of the wrapper name
				// is passed on.
				object retValue = ScreenTagItem.NormalizeRuntimeCall(nameVar);

				return retValue;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Subscribers added through RegisterOnScreenTagChanging are held once per method and
		/// target, but adding to the public event directly bypasses that check.
		/// </summary>
		public event ScreenTagChangingHandler ScreenTagChanging;

		public void RegisterOnScreenTagChanging(ScreenTagChangingHandler handler)
        {
			// When the event already has subscribers, any entry matching the handler is removed
			// first, so registering the same handler twice leaves a single entry. A null handler
			// is ignored while the event is empty. Once the event has subscribers, a null handler
			// throws NullReferenceException from the comparison in UnregisterOnScreenTagChanging.
			if (ScreenTagChanging == null)
			{
				ScreenTagChanging += handler;
			}
			else
			{
				UnregisterOnScreenTagChanging(handler);
				ScreenTagChanging += handler;
			}
		}

		/// <summary>
		/// Removes every entry whose method and target match the handler; nothing happens when the
		/// event is empty or when no entry matches.
		/// </summary>
		public void UnregisterOnScreenTagChanging(ScreenTagChangingHandler handler)
        {
			if (ScreenTagChanging != null)
			{
				// GetInvocationList returns a separate array, so removing entries from the event
				// inside the loop does not disturb the iteration.
				var handlers = ScreenTagChanging.GetInvocationList();

				foreach (var hndlr in handlers)
				{
					// Matching on Method and Target rather than delegate identity lets a newly
					// created delegate over the same method and object remove an earlier
					// registration; each matching entry is removed, not only the first.
					if ((hndlr.Method == handler.Method) && (hndlr.Target == handler.Target))
						ScreenTagChanging -= (ScreenTagChangingHandler)hndlr;
				}
			}
		}

		private void OnScreenTagChanging(string screenTag)
		{
			if (ScreenTagChanging != null)
				ScreenTagChanging(screenTag);
		}

		/// <summary>
		/// Same rule as ScreenTagChanging: only the register method below keeps a handler to one
		/// entry.
		/// </summary>
		public event ScreenTagChangedHandler ScreenTagChanged;

		/// <summary>
		/// Same pattern as the Changing registration: a repeated handler is first removed by method
		/// and target, then added once.
		/// </summary>
		public void RegisterOnScreenTagChanged(ScreenTagChangedHandler handler)
        {
			if (ScreenTagChanged == null)
			{
				ScreenTagChanged += handler;
			}
			else
			{
				UnregisterOnScreenTagChanged(handler);
				ScreenTagChanged += handler;
			}
		}

		public void UnregisterOnScreenTagChanged(ScreenTagChangedHandler handler)
        {
			if (ScreenTagChanged != null)
			{
				// The invocation list is again a snapshot, so the removals inside the loop are
				// applied to the event without affecting which entries are visited.
				var handlers = ScreenTagChanged.GetInvocationList();

				foreach (var hndlr in handlers)
				{
					if ((hndlr.Method == handler.Method) && (hndlr.Target == handler.Target))
						ScreenTagChanged -= (ScreenTagChangedHandler)hndlr;
				}
			}
		}

		private void OnScreenTagChanged(string screenTag)
		{
			if (ScreenTagChanged != null)
				ScreenTagChanged(screenTag);
		}
		
		/// <summary>
		/// Releases each bound top-level object once and nulls the field, so a second Dispose call
		/// does nothing. Children reached by position are not released one by one; they are only
		/// reachable through their parent groups. The window is cleared for this instance only.
		/// </summary>
		public void Dispose()
        {
	      	// Release order follows the setter's binding order. If one object's Dispose throws,
	      	// that field and every later one stay set.
	      	if (m_Rectangle4 != null)
			{
				m_Rectangle4.Dispose();
				m_Rectangle4 = null;
			}
	      	if (m_Line29 != null)
			{
				m_Line29.Dispose();
				m_Line29 = null;
			}
	      	if (m_Line28 != null)
			{
				m_Line28.Dispose();
				m_Line28 = null;
			}
	      	if (m_Rectangle2 != null)
			{
				m_Rectangle2.Dispose();
				m_Rectangle2 = null;
			}
	      	if (m_Rectangle3 != null)
			{
				m_Rectangle3.Dispose();
				m_Rectangle3 = null;
			}
	      	if (m_Rectangle1 != null)
			{
				m_Rectangle1.Dispose();
				m_Rectangle1 = null;
			}
	      	if (m_Label2 != null)
			{
				m_Label2.Dispose();
				m_Label2 = null;
			}
	      	// Once m_Group9 is null, Group13, Group6, Image8, Image10, Label24 and Line12 throw
	      	// NullReferenceException, since each reads Group9.Children.
	      	if (m_Group9 != null)
			{
				m_Group9.Dispose();
				m_Group9 = null;
			}
	      	if (m_Label3 != null)
			{
				m_Label3.Dispose();
				m_Label3 = null;
			}
	      	if (m_Label5 != null)
			{
				m_Label5.Dispose();
				m_Label5 = null;
			}
	      	// From here on Group10, Group8, Image13, Image14, Label23 and Line2 throw in the same
	      	// way, as they all start from Group14.
	      	if (m_Group14 != null)
			{
				m_Group14.Dispose();
				m_Group14 = null;
			}
	      	if (m_Group11 != null)
			{
				m_Group11.Dispose();
				m_Group11 = null;
			}
	      	if (m_Line13 != null)
			{
				m_Line13.Dispose();
				m_Line13 = null;
			}
	      	if (m_Label8 != null)
			{
				m_Label8.Dispose();
				m_Label8 = null;
			}
	      	if (m_Label9 != null)
			{
				m_Label9.Dispose();
				m_Label9 = null;
			}
	      	if (m_Label10 != null)
			{
				m_Label10.Dispose();
				m_Label10 = null;
			}
	      	if (m_Group2 != null)
			{
				m_Group2.Dispose();
				m_Group2 = null;
			}
	      	if (m_Group3 != null)
			{
				m_Group3.Dispose();
				m_Group3 = null;
			}
	      	if (m_Label11 != null)
			{
				m_Label11.Dispose();
				m_Label11 = null;
			}
	      	if (m_Label1 != null)
			{
				m_Label1.Dispose();
				m_Label1 = null;
			}
	      	if (m_Label6 != null)
			{
				m_Label6.Dispose();
				m_Label6 = null;
			}
	      	if (m_Label7 != null)
			{
				m_Label7.Dispose();
				m_Label7 = null;
			}
	      	if (m_Label14 != null)
			{
				m_Label14.Dispose();
				m_Label14 = null;
			}
	      	if (m_Label16 != null)
			{
				m_Label16.Dispose();
				m_Label16 = null;
			}
	      	if (m_Label17 != null)
			{
				m_Label17.Dispose();
				m_Label17 = null;
			}
	      	if (m_Label22 != null)
			{
				m_Label22.Dispose();
				m_Label22 = null;
			}
	      	if (m_Group5 != null)
			{
				m_Group5.Dispose();
				m_Group5 = null;
			}
	      	if (m_Group7 != null)
			{
				m_Group7.Dispose();
				m_Group7 = null;
			}
	      	if (m_Group15 != null)
			{
				m_Group15.Dispose();
				m_Group15 = null;
			}
	      	if (m_Group18 != null)
			{
				m_Group18.Dispose();
				m_Group18 = null;
			}
	      	if (m_Group22 != null)
			{
				m_Group22.Dispose();
				m_Group22 = null;
			}
	      	if (m_Line1 != null)
			{
				m_Line1.Dispose();
				m_Line1 = null;
			}
	      	if (m_Group16 != null)
			{
				m_Group16.Dispose();
				m_Group16 = null;
			}
	      	if (m_Line7 != null)
			{
				m_Line7.Dispose();
				m_Line7 = null;
			}
	      	if (m_Group17 != null)
			{
				m_Group17.Dispose();
				m_Group17 = null;
			}
	      	if (m_Line8 != null)
			{
				m_Line8.Dispose();
				m_Line8 = null;
			}
	      	if (m_Line10 != null)
			{
				m_Line10.Dispose();
				m_Line10 = null;
			}
	      	if (m_Line11 != null)
			{
				m_Line11.Dispose();
				m_Line11 = null;
			}
	      	if (m_Image1 != null)
			{
				m_Image1.Dispose();
				m_Image1 = null;
			}
	      	if (m_Group1 != null)
			{
				m_Group1.Dispose();
				m_Group1 = null;
			}
	      	if (m_Group21 != null)
			{
				m_Group21.Dispose();
				m_Group21 = null;
			}
	      	if (m_Group19 != null)
			{
				m_Group19.Dispose();
				m_Group19 = null;
			}
	      	if (m_Line19 != null)
			{
				m_Line19.Dispose();
				m_Line19 = null;
			}
	      	if (m_Group20 != null)
			{
				m_Group20.Dispose();
				m_Group20 = null;
			}
	      	if (m_Line14 != null)
			{
				m_Line14.Dispose();
				m_Line14 = null;
			}
	      	if (m_Line15 != null)
			{
				m_Line15.Dispose();
				m_Line15 = null;
			}
	      	if (m_Group4 != null)
			{
				m_Group4.Dispose();
				m_Group4 = null;
			}
	      	if (m_Line16 != null)
			{
				m_Line16.Dispose();
				m_Line16 = null;
			}
	      	if (m_Symbol2 != null)
			{
				m_Symbol2.Dispose();
				m_Symbol2 = null;
			}
	      	if (m_Line17 != null)
			{
				m_Line17.Dispose();
				m_Line17 = null;
			}
	      	if (m_Group23 != null)
			{
				m_Group23.Dispose();
				m_Group23 = null;
			}
	      	if (m_Symbol4 != null)
			{
				m_Symbol4.Dispose();
				m_Symbol4 = null;
			}
	      	if (m_Line18 != null)
			{
				m_Line18.Dispose();
				m_Line18 = null;
			}
	      	if (m_Label13 != null)
			{
				m_Label13.Dispose();
				m_Label13 = null;
			}
	      	if (m_Label25 != null)
			{
				m_Label25.Dispose();
				m_Label25 = null;
			}
	      	if (m_Label27 != null)
			{
				m_Label27.Dispose();
				m_Label27 = null;
			}
	      	if (m_Label28 != null)
			{
				m_Label28.Dispose();
				m_Label28 = null;
			}
	      	if (m_Line20 != null)
			{
				m_Line20.Dispose();
				m_Line20 = null;
			}
	      	if (m_Line21 != null)
			{
				m_Line21.Dispose();
				m_Line21 = null;
			}
	      	if (m_Line22 != null)
			{
				m_Line22.Dispose();
				m_Line22 = null;
			}
	      	if (m_Line23 != null)
			{
				m_Line23.Dispose();
				m_Line23 = null;
			}
	      	if (m_Group25 != null)
			{
				m_Group25.Dispose();
				m_Group25 = null;
			}
	      	if (m_Group28 != null)
			{
				m_Group28.Dispose();
				m_Group28 = null;
			}
	      	if (m_Group26 != null)
			{
				m_Group26.Dispose();
				m_Group26 = null;
			}
	      	if (m_Group27 != null)
			{
				m_Group27.Dispose();
				m_Group27 = null;
			}
	      	if (m_Image20 != null)
			{
				m_Image20.Dispose();
				m_Image20 = null;
			}
	      	if (m_Group29 != null)
			{
				m_Group29.Dispose();
				m_Group29 = null;
			}
	      	if (m_Label38 != null)
			{
				m_Label38.Dispose();
				m_Label38 = null;
			}
	      	if (m_Group30 != null)
			{
				m_Group30.Dispose();
				m_Group30 = null;
			}
	      	if (m_Group31 != null)
			{
				m_Group31.Dispose();
				m_Group31 = null;
			}
	      	if (m_Group32 != null)
			{
				m_Group32.Dispose();
				m_Group32 = null;
			}
	      	if (m_Group33 != null)
			{
				m_Group33.Dispose();
				m_Group33 = null;
			}
	      	if (m_Line33 != null)
			{
				m_Line33.Dispose();
				m_Line33 = null;
			}
	      	if (m_Group34 != null)
			{
				m_Group34.Dispose();
				m_Group34 = null;
			}
			
	      	// Clearing the window makes this instance's window helpers unusable until another
	      	// document is assigned.
	      	if (m_oWindow != null)
			{
	      		m_oWindow = null;
			}
		}

   		/// <summary>
   		/// The sender is not used; the literal "Services1" is the only input given to
   		/// RunServiceClientHelper, so the helper receives the same name whichever logical unit
   		/// makes the call.
   		/// </summary>
   		public void Services1(ILogicalUnit sender)
   		{
			RunServiceClientHelper.RunServiceClient("Services1");
		}
		
   		/// <summary>
   		/// Startup follows the same pattern with the literal "Startup". It reads no field of this
   		/// class, so nothing here requires Document to be set first.
   		/// </summary>
   		public void Startup(ILogicalUnit sender)
   		{
			RunServiceClientHelper.RunServiceClient("Startup");
		}
		
	}
}
