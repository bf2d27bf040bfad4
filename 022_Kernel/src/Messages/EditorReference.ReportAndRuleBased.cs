/*
 * Two data-contract message types describe a location inside an editor: one for reports and one
 * for rule-based systems. Each yields a display text through GetReferenceInfo. Unset integer
 * coordinates hold -1, and the report type checks for that value to decide whether a location can
 * be formatted. Constructors fill only the coordinates they receive and leave the rest at their
 * initial values. Only the fields marked as data members belong to the serialized contract, so the
 * type and info strings are not carried along with the coordinates.
 */
using System.Runtime.Serialization;

namespace Kernel.Messages
{
    /// <summary>
    /// Reference for the report editing
    /// </summary>
    [DataContract(Name = "ReportEditorReference", Namespace = "Kernel.Messages")]
    public class ReportEditorReference : EditorReference
    {
        /// <summary>
        /// Kind tag that GetReferenceInfo compares against "FDocument" and "Table". Any other
        /// value, including the empty default, is returned as the info text itself. It carries no
        /// DataMember attribute, so it is not part of the serialized contract.
        /// </summary>
        private string type = "";

        /// <summary>
        /// Every integer coordinate starts at -1, meaning not set. GetReferenceInfo tests line, row
        /// and cell against -1 before using them.
        /// </summary>
        [DataMember(Name = "Line")]
        private int line = -1;

        [DataMember(Name = "Column")]
        private int column = -1;

        [DataMember(Name = "Length")]
        private int length = -1;

        [DataMember(Name = "Name")]
        private string name = "";

        [DataMember(Name = "Position")]
        private int position = -1;

        [DataMember(Name = "RowGroup")]
        private int rowgroup = -1;

        [DataMember(Name = "Row")]
        private int row = -1;

        [DataMember(Name = "Cell")]
        private int cell = -1;

        [DataMember(Name = "Inline")]
        private int inline = -1;

        [DataMember(Name = "CellInline")]
        private int cellInline = -1;

        /// <summary>
        /// Empty editor reference
        /// </summary>
        public ReportEditorReference() 
            : base()
        {
            // Restates the field initializers, so an instance made this way has empty strings and
            // -1 in every coordinate.
            type = "";
            line = -1;
            column = -1;
            length = -1;
            name = "";
            position = -1;
            rowgroup = -1;
            row = -1;
            cell = -1;
            inline = -1;
            cellInline = -1;
        }

        /// <summary>
        /// Referenz auf ein gesamtes Blatt
        /// </summary>
        /// <param name="line"></param>
        public ReportEditorReference(int line)
            : base()
        {
            // Only the line is set and type stays empty, so GetReferenceInfo returns the empty
            // string, because a line is formatted only when type is "FDocument".
            this.line = line;
        }

        /// <summary>
        /// Referenz auf eine Tabellenzelle
        /// </summary>
        /// <param name="row">Zeilenindex</param>
        /// <param name="cell">Zellenindex</param>
        public ReportEditorReference(int row, int cell)
            : base()
        {
            // Row and cell are set but type stays empty, so GetReferenceInfo returns the empty
            // string rather than the table text. Only the ten-argument constructor sets row, cell
            // and the tag together.
            this.row = row;
            this.cell = cell;
        }

        /// <summary>
        /// Parameterisierter Konstruktor
        /// </summary>
        /// <param name="line">Zeilenindex</param>
        /// <param name="column">Spaltenindex</param>
        /// <param name="length">Länge</param>
        public ReportEditorReference(int line, int column, int length, string name, int position)
            : base()
        {
            // This overload is chosen when the fifth argument is an int. Type stays empty, so
            // GetReferenceInfo returns the empty string.
            this.position = position;
            this.name = name;
            this.column = column;
            this.length = length;
            this.line = line;
        }

        /// <summary>
        /// Parameterisierter Konstruktor
        /// </summary>
        /// <param name="line">Zeilenindex</param>
        /// <param name="column">Spaltenindex</param>
        /// <param name="length">Länge</param>
        /// <param name="info">Information</param>
        public ReportEditorReference(int line, int column, int length, string name, string info)
            : base()
        {
            this.line = line;
            this.column = column;
            this.length = length;
            this.name = name;

            // This overload is chosen when the fifth argument is a string, which becomes the kind
            // tag. Passing "FDocument" with a line other than -1 makes GetReferenceInfo format
            // that line.
            type = info;
        }

        /// <summary>
        /// Parameterisierter Konstruktor
        /// </summary>
        /// <param name="line">Zeilenindex</param>
        /// <param name="column">Spaltenindex</param>
        /// <param name="length">Länge</param>
        /// <param name="info">Information</param>
        public ReportEditorReference(int line, int column, int length, string name, int position, string info)
            : base()
        {
            this.position = position;
            this.column = column;
            this.length = length;
            this.line = line;
            this.name = name;
            
            type = info;
        }

        /// <summary>
        /// Parameterisierter Konstruktor
        /// </summary>
        /// <param name="info">Information</param>
        public ReportEditorReference(string info)
            : base()
        {
            // Only the tag is set. With line, row and cell all at -1, GetReferenceInfo returns
            // this string unchanged.
            type = info;
        }

        /// <summary>
        /// Parameterisierter Konstruktor
        /// </summary>
        /// <param name="info">Information</param>
        public ReportEditorReference(string info, int line, int column, int length, string name)
            : base()
        {
            // Sets the same fields as the (line, column, length, name, info) overload, but takes
            // the tag as the first argument.
            type = info;
            this.line = line;
            this.column = column;
            this.length = length;
            this.name = name;
        }

        /// <summary>
        /// Parameterisierter Konstruktor
        /// </summary>
        /// <param name="info">Information</param>
        public ReportEditorReference(int line, int column, int rowGroup, int length, int row, int cell, int inline, int cellInline, string name, string info)
            : base()
        {
            // Parameter order differs from the other overloads: rowGroup comes before length, so
            // callers must pass them in that order. This is the only constructor that can set row,
            // cell and a "Table" tag together.
            this.line = line;
            this.column = column;
            this.rowgroup = rowGroup;
            this.length = length;
            this.row = row;
            this.cell = cell;
            this.inline = inline;
            this.cellInline = cellInline;
            this.name = name;
            this.type = info;
        }

        #region properties

        /// <summary>
        /// ZEilenindex
        /// </summary>
	    public int Line
	    {
		    get 
		    { 
			    return line;
		    }
	    }

        /// <summary>
        /// Inline
        /// </summary>
        public int Inline
        {
            get
            {
                return inline;
            }
        }

        /// <summary>
        /// Zell-Inline
        /// </summary>
        public int CellInline
        {
            get
            {
                return cellInline;
            }
        }

        /// <summary>
        /// Spaltenindex
        /// </summary>
        public int Column
        {
            get 
            { 
                return column;
            }
        }

        /// <summary>
        /// Länge
        /// </summary>
        public int Length
        {
            get 
            { 
                return length;
            }
        }
        
        /// <summary>
        /// Reihungsgruppe
        /// </summary>
        public int RowGroup
        {
            get
            {
                return rowgroup;
            }
        }

        /// <summary>
        /// Zeilenindex
        /// </summary>
        public int Row
        {
            get
            {
                return row;
            }
        }

        /// <summary>
        /// Zellenindex
        /// </summary>
        public int Cell
        {
            get
            {
                return cell;
            }
        }

        /// <summary>
        /// Der Name
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            // Name and Position are the only report fields with setters; every other coordinate is
            // fixed after construction.
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Die Position
        /// </summary>
        public int Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }
        #endregion properties




        #region methods

        /// <summary>
        /// Return the informationstring
        /// </summary>
        /// <returns></returns>
        public override string GetReferenceInfo()
        {
            if (this.line != -1 && type == "FDocument") {
                return string.Format(ConfigSuite.Internationalization.StringTable.ReportEditorReference_Info, this.line.ToString());
            }

            // Row and cell must both be set. For row 3 and cell 4 with type "Table", "3" and "4"
            // fill the two placeholders of TableReportEditorReference_Info. The branch order does
            // not matter, since one tag cannot equal both strings.
            if (this.row != -1 && this.cell != -1 && type == "Table") {
                return string.Format(ConfigSuite.Internationalization.StringTable.TableReportEditorReference_Info, this.row.ToString(), this.cell.ToString());
            }

            // Fallback for any other tag or for unset coordinates: the raw tag string.
            return type;
        }

        #endregion methods
    }

    /// <summary>
    /// Reference for the rule based system editing
    /// </summary>
    [DataContract(Name = "RuleBasedSystemEditorReference", Namespace = "Kernel.Messages")]
    public class RuleBasedSystemEditorReference : EditorReference
    {
        /// <summary>
        /// Text returned unchanged by GetReferenceInfo. Like the report type's tag, it has no
        /// DataMember attribute and so is not serialized.
        /// </summary>
        private string sinfo = "";

        [DataMember(Name = "Column")]
        private int column = -1;

        [DataMember(Name = "Length")]
        private int length = -1;

        [DataMember(Name = "Line")]
        private int line = -1;

        [DataMember(Name = "Flag")]
        private bool flag;

        /// <summary>
        /// Empty editor reference
        /// </summary>
        public RuleBasedSystemEditorReference()
            : base()
        {
            // Restates the initial values; flag is not touched and keeps its default of false.
            sinfo = "";
            column = -1;
            length = -1;
            line = -1;
        }

        /// <summary>
        /// Parameterisierter Konstruktor
        /// </summary>
        /// <param name="info">Information</param>
        public RuleBasedSystemEditorReference(string info)
            : base()
        {
            this.sinfo = info;
        }

        /// <summary>
        /// Parameterisierter Konstruktor
        /// Dient als Referenz für die Rule-Based-System-Editoren
        /// </summary>
        /// <param name="info">Information</param>
        /// <param name="line">Zeilenindex</param>
        /// <param name="column">Spaltenindex</param>
        /// <param name="length">Länge</param>
        public RuleBasedSystemEditorReference(string info, int line, int column, int length, bool flag)
            : base()
        {
            // Unlike the report overloads, there is no name here; the flag is stored exactly as
            // passed.
            this.sinfo = info;
            this.column = column;
            this.length = length;
            this.line = line;
            this.flag = flag;
        }

        /// <summary>
        /// Das Flag
        /// </summary>
        public bool Flag
	    {
		    get 
		    { 
			    return flag;
		    }
            set
            {
                flag = value;
            }
	    }

        /// <summary>
        /// Spaltenindex
        /// </summary>
	    public int Column
	    {
		    get 
		    { 
			    return column;
		    }
	    }

        /// <summary>
        /// Länge
        /// </summary>
	    public int Length
	    {
		    get 
		    { 
			    return length;
		    }
	    }

        /// <summary>
        /// Zeilenindex
        /// </summary>
	    public int Line
	    {
		    get 
		    { 
			    return line;
		    }
            // Line and Flag can be changed after construction, while Column and Length stay as
            // constructed.
            set
            {
                line = value;
            }
	    }

        /// <summary>
        /// Erhältliche Informationen
        /// </summary>
        /// <returns></returns>
	    public override string GetReferenceInfo()
	    {
		    // Returns the stored text regardless of line, column, length or flag, so the
		    // coordinates never change the displayed info.
		    return sinfo;
	    }
    }
}
