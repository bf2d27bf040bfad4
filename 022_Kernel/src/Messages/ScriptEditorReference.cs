/*
 * Points a script editor at a named script and, optionally, at a line, column and length, with
 * free text for display. Any position field a constructor does not set stays at -1. Only the name
 * and the position are serialized, and only they decide equality.
 */
using ConfigSuite.Internationalization;
using System;
using System.Runtime.Serialization;

namespace Kernel.Messages
{
    [DataContract(Name = "ScriptEditorReference", Namespace = "Kernel.Messages")]
    public class ScriptEditorReference : EditorReference
    {
        [DataMember(Name = "Name")]
        private string _name;
        /// <summary>
        /// -1 marks an unset position. Data contract deserialization does not run field
        /// initializers, so a member missing from the data stays 0, not -1.
        /// </summary>
        [DataMember(Name = "Line")]
        private int _line = -1;
        [DataMember(Name = "Column")]
        private int _column = -1;
        [DataMember(Name = "Length")]
        private int _length = -1;

        /// <summary>
        /// Not a data member, so a deserialized copy has null information text and GetReferenceInfo
        /// falls back to the name.
        /// </summary>
        private string _Information = "";

        /// <summary>
        /// Leaves the name null. The -1 assignments repeat the field initializers before the line
        /// is set.
        /// </summary>
        public ScriptEditorReference(int nLine)
        {
            _line = -1;
            _column = -1;
            _length = -1;
            _Information = "";
            _line = nLine;
        }
        public ScriptEditorReference(string name)
        {
            _name = name;
        }
        public ScriptEditorReference(string name, string info)
        {
            _name = name;
            _Information = info;
        }
        public ScriptEditorReference(string name, int line, int column, int lenght, string info)
        {
            _name = name;
            _line = line;
            _column = column;
            _length = lenght;
            _Information = info;
        }
        public ScriptEditorReference(string name, int line, int column, int lenght)
        {
            _name = name;
            _line = line;
            _column = column;
            _length = lenght;
        }
        public ScriptEditorReference(string name, int line, int column)
        {
            _name = name;
            _line = line;
            _column = column;
        }
        public string Name
        {
            get
            {
                return _name;
            }
        }
        public int Line
        {
            get
            {
                return _line;
            }
        }

        public int Column
        {
            get
            {
                return _column;
            }
        }

        public int Length
        {
            get
            {
                return _length;
            }
        }

        /// <summary>
        /// Compares name, line, column and length but not the information text. Returns false if the
        /// other object is not a ScriptEditorReference; a null name is allowed.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (!(obj is ScriptEditorReference) || String.Compare(_name, ((ScriptEditorReference)obj)._name) != 0)
                return false;
            else if (this._line != ((ScriptEditorReference)obj)._line)
                return false;
            else if (this._column != ((ScriptEditorReference)obj)._column)
                return false;
            else if (this._length != ((ScriptEditorReference)obj)._length)
                return false;
            return true;
        }
        public override string GetReferenceInfo()
        {
            return _Information == "Line: -1" ?
                String.Format(StringTable.ScriptEditorReference_Line, _line.ToString()) :
                String.IsNullOrEmpty(_Information) ?
                _name : _Information;

        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
