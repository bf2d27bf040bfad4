/*
 * Holds one reference in editor text to an OPC HDA object identified by a Guid, together with the
 * reference string, a start column and length, a line number, a flag and a full tag name. Column
 * and length are fixed at construction, -1 meaning not given, while Line, Tag and Flag are set
 * afterwards through their properties. The data contract serializes the id, column, length, line,
 * flag and tag; the public reference string field has no DataMember mark.
 */
using ConfigSuite;
using ServiceCommonTypes;
using System;
using System.Runtime.Serialization;

namespace Kernel.Messages
{
    /// <summary>
    /// 引用要素(OPCHDA)
    /// </summary>
    [DataContract(Name = "OPCHDAEditorReference", Namespace = "Kernel.Messages")]
    public class OPCHDAEditorReference : EditorReference
    {
        /// <summary>
        /// Public as well as exposed through GetReferenceInfo, so callers may replace the text
        /// directly.
        /// </summary>
        public string m_sInfo = "";
        [DataMember(Name = "OPCHDAId")]
        private Guid opchdaId;
        [DataMember(Name = "Column")]
        private int columm = -1;
        [DataMember(Name = "Length")]
        private int length = -1;
        /// <summary>
        /// No initializer and no constructor assigns it, so Line is 0 until set through the
        /// property.
        /// </summary>
        [DataMember(Name = "Line")]
        private int line;
        /// <summary>
        /// Unlike the DA and UA references, flag starts false and only the five-argument
        /// constructor can set it to true.
        /// </summary>
        [DataMember(Name = "Flag")]
        private bool flag;
        [DataMember(Name = "Tag")]
        private string tag = "";

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="info">引用对象的字符串</param>
        /// <param name="oOPCHDAId">OPCHDA的Id</param>
        public OPCHDAEditorReference(string info, Guid oOPCHDAId)
        {
            // Column and length are reset to -1 and tag to empty, the same values the field
            // initializers already give.
            this.m_sInfo = info;
            this.opchdaId = oOPCHDAId;
            this.columm = -1;
            this.length = -1;
            this.tag = "";
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="oOPCHDAId">OPCHDA的Id</param>
        /// <param name="column">起始位置</param>
        /// <param name="length">长度</param>
        public OPCHDAEditorReference(Guid oOPCHDAId, int column, int length,string info,bool flag)
        {
            // Here the given length is stored as passed, not derived from a tag; tag stays empty
            // and line stays 0.
            this.opchdaId = oOPCHDAId;
            this.m_sInfo = info;
            this.columm = column;
            this.length = length;
            this.flag = flag;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public OPCHDAEditorReference()
        {
            // Leaves the id as Guid.Empty and flag false.
            this.m_sInfo = "";
            this.columm = -1;
            this.length = -1;
            this.tag = "";
        }

        /// <summary>
        /// OPCHDA的Id
        /// </summary>
        public Guid OPCHDAId
        {
            get
            {
                return this.opchdaId;
            }
        }

        /// <summary>
        /// 标识
        /// </summary>
        public bool Flag
        {
            get
            {
                return this.flag;
            }
            set
            {
                this.flag = value;
            }
        }

        /// <summary>
        /// 起始位置
        /// </summary>
        public int Column
        {
            get
            {
                return this.columm;
            }

        }

        /// <summary>
        /// 长度
        /// </summary>
        public int Length
        {
            get
            {
                return this.length;
            }

        }

        /// <summary>
        /// 变量全名
        /// </summary>
        public string Tag
        {
            get
            {
                return this.tag;
            }
            // Tag and Line are filled in after construction, since no constructor accepts them.
            set
            {
                this.tag = value;
            }
        }

        /// <summary>
        /// 行号
        /// </summary>
        public int Line
        {
            get
            {
                return this.line;
            }
            set
            {
                this.line = value;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="info">引用对象的字符串</param>
        public OPCHDAEditorReference(string info)
        {
            // The id stays Guid.Empty, so under Equals this object matches every other reference
            // built without an id.
            this.m_sInfo = info;
        }

        /// <summary>
        /// 重写比较对象对等方法
        /// </summary>
        /// <param name="obj">比较对象</param>
        public override bool Equals(object obj)
        {
            // A null obj also fails the is test, so Equals(null) returns false.
            if(!(obj is OPCHDAEditorReference))
            {
                return false;
            }
            // An object of another type is never equal. Only the id is compared; column, length,
            // line, tag and text are ignored.
            if (this.opchdaId.CompareTo(((OPCHDAEditorReference)obj).opchdaId) != 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 取得哈希代码
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// 得到引用对象的字符串集
        /// </summary>
        /// <returns>返回字符串集</returns>
        public override string GetReferenceInfo()
        {
            // Returns the text given to the constructor, or "" when the parameterless constructor
            // was used.
            return this.m_sInfo;
        }
    }
}
