/*
 * Holds one reference in editor text to an OPC UA item, with the same fields, constructors and
 * accessors as the OPC DA reference: the reference string, a start column and length, a tag name
 * and a flag. Column, length and tag name are set only through the constructors, with -1 marking
 * an unknown position, while Flag stays writable. GetReferenceInfo returns the reference string
 * unchanged.
 */
using ConfigSuite;
using ServiceCommonTypes;
using System.Runtime.Serialization;

namespace Kernel.Messages
{
    /// <summary>
    /// 引用要素(OPCUA)
    /// </summary>
    public class OPCUAEditorReference : EditorReference
    {
        private string m_sInfo = "";
        /// <summary>
        /// -1 means no start column was supplied; length uses the same marker.
        /// </summary>
        [DataMember(Name = "Column")]
        private int columm = -1;
        [DataMember(Name = "Length")]
        private int length = -1;
        [DataMember(Name = "TagName")]
        private string tagName;
        /// <summary>
        /// Starts true, so constructors without a flag argument leave it set.
        /// </summary>
        [DataMember(Name = "Flag")]
        private bool flag = true;

        /// <summary>
        /// 构造函数
        /// </summary>
        public OPCUAEditorReference()
        {
            this.m_sInfo = "";
            this.columm = -1;
            this.length = -1;
            this.flag = true;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="info">引用对象的字符串</param>
        public OPCUAEditorReference(string info)
        {
            // Only the text is set; column and length remain -1, flag true and tag name null.
            this.m_sInfo = info;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public OPCUAEditorReference(string info, string tagName)
        {
            // The tag is recorded without a position, so column and length stay -1.
            this.m_sInfo = info;
            this.tagName = tagName;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="info">引用对象的字符串</param>
        /// <param name="column">起始位置</param>
        /// <param name="length">长度</param>
        public OPCUAEditorReference(string info, int column, int length)
        {
            this.m_sInfo = info;
            this.length = length;
            this.columm = column;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public OPCUAEditorReference(string info, int column, int length, string tagName, bool flag)
        {
            this.m_sInfo = info;
            this.columm = column;
            // Length is the tag name's character count plus one instead of the length argument:
            // tag "Level" gives 6. tagName must not be null.
            this.length = tagName.Length + 1;
            this.tagName = tagName;
            this.flag = flag;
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
                // Flag is the only value that can be changed after construction.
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
        /// 访问变量
        /// </summary>
        public string TagName
        {
            get
            {
                return this.tagName;
            }
        }
        /// <summary>
        /// 得到引用对象的字符串集
        /// </summary>
        /// <returns>返回字符串集</returns>
        public override string GetReferenceInfo()
        {
            // Returns the stored text as given, "" for the parameterless constructor.
            return this.m_sInfo;
        }
    }
}
