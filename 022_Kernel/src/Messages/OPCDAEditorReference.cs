/*
 * Holds one reference in editor text to an OPC DA item: the reference string that GetReferenceInfo
 * returns, a start column and length marking its span, a tag name and a flag. Column, length and
 * tag name are fixed by whichever constructor is used, with -1 in column or length meaning no
 * position was given. The DataContract attributes serialize Column, Length, TagName and Flag under
 * those names, while the reference string has no DataMember mark and is not part of the contract.
 */
using ConfigSuite;
using ServiceCommonTypes;
using System.Runtime.Serialization;

namespace Kernel.Messages
{
    /// <summary>
    /// 引用要素(OPCDA)
    /// </summary>
    [DataContract(Name = "OPCDAEditorReference", Namespace = "Kernel.Messages")]
    public class OPCDAEditorReference : EditorReference
    {
        /// <summary>
        /// Starts empty, so a parameterless instance returns "" from GetReferenceInfo rather than
        /// null.
        /// </summary>
        private string m_sInfo = "";
        /// <summary>
        /// -1 stands for no start column; length below uses the same marker.
        /// </summary>
        [DataMember(Name = "Column")]
        private int columm = -1;
        [DataMember(Name = "Length")]
        private int length = -1;
        [DataMember(Name = "TagName")]
        private string tagName;
        /// <summary>
        /// Defaults to true, so every constructor that takes no flag leaves it set.
        /// </summary>
        [DataMember(Name = "Flag")]
        private bool flag = true;

        /// <summary>
        /// 构造函数
        /// </summary>
        public OPCDAEditorReference()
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
        public OPCDAEditorReference(string info)
        {
            // Only the text is stored; column and length keep -1, flag keeps true and tag name
            // stays null from the field initializers.
            this.m_sInfo = info;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public OPCDAEditorReference(string info, string tagName)
        {
            // Column and length stay -1 here, so the tag is known but not its place in the text.
            this.m_sInfo = info;
            this.tagName = tagName;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="info">引用对象的字符串</param>
        /// <param name="column">起始位置</param>
        /// <param name="length">长度</param>
        public OPCDAEditorReference(string info, int column, int length)
        {
            this.m_sInfo = info;
            this.length = length;
            this.columm = column;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public OPCDAEditorReference(string info, int column, int length, string tagName, bool flag)
        {
            this.m_sInfo = info;
            this.columm = column;
            // Length comes from the tag name, one more than its character count, rather than from
            // the length argument: tag "Tank1" gives 6. A null tagName fails here.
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
                // Flag is the only value that can be changed once the object is built.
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
            // Returns the text exactly as stored by the constructor, with no formatting.
            return this.m_sInfo;
        }
    }
}
