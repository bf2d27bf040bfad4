/*
 * Holds a reference to a VXL editor location: an info string that GetReferenceInfo returns, plus
 * an optional column, length and tag name, which are carried through data contract serialization.
 */
namespace Kernel.Messages
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    [DataContract(Namespace = "Kernel.Messages", Name = "VXLEditorReference")]
    public class VXLEditorReference : EditorReference
    {
        /// <summary>
        /// Not a data member, so the data contract serializer does not write it, and it is null
        /// after deserialization because that serializer skips constructors.
        /// </summary>
        private string sInfo;

        [DataMember(Name = "Column")]
        private int column;

        [DataMember(Name = "Length")]
        private int length;

        /// <summary>
        /// Null unless a constructor taking tagName is used.
        /// </summary>
        [DataMember(Name = "TagName")]
        private string tagname;

        public VXLEditorReference()
            : base()
        {
            this.sInfo = "";
            // -1 marks column and length as not given, the same default every constructor without
            // them uses.
            this.column = -1;
            this.length = -1;
        }

        public VXLEditorReference(string info)
            : base()
        {
            this.column = -1;
            this.length = -1;
            this.sInfo = info;
        }

        public VXLEditorReference(string info, string tagName)
            : base()
        {
            this.column = -1;
            this.length = -1;
            this.sInfo = info;
            this.tagname = tagName;
        }

        /// <summary>
        /// Column and length are stored as given, without range checks.
        /// </summary>
        public VXLEditorReference(string info, int column, int length)
            : base()
        {
            this.sInfo = info;
            this.column = column;
            this.length = length;
        }

        public VXLEditorReference(string info, int column, int length, string tagName)
          : base()
        {
            this.sInfo = info;
            this.column = column;
            this.length = length;
            this.tagname = tagName;
        }

        public int Column { get { return this.column; } }

        public int Length { get { return this.length; } }

        public string TagName { get { return this.tagname; } }

        public override string GetReferenceInfo() { return this.sInfo; }
    }
}
