using Kernel.Tag;

namespace Kernel.Engine
{
	/// <summary>
	/// Register Server Event 時，可用來加入過濾條件，只有符合指定條件時才會被送回。
	/// </summary>
    public interface IListenerRule
    {
        /// <summary>
        /// 獲取條件名稱
        /// </summary>
        string	Name	{ get; }

        /// <summary>
        /// 獲取條件數值
        /// </summary>
        object  Value   { get; }

        /// <summary>
        /// 傳入的 tag 是否符合條件式
        /// </summary>
        /// <param name="tag">待檢查的 ITag 物件</param>
        /// <returns>符合條件則回傳true，否則回傳false</returns>
        bool IsValid(ITag tag);
        /// <summary>
        /// Overload for DynamicVector, so rules can also filter vector updates.
        /// </summary>
        bool IsValid(DynamicVector tag);
    }

	/// <summary>
	/// Base rule that accepts every tag and vector; subclasses override IsValid to narrow it down.
	/// </summary>
	public class AbstractListenerRule : IListenerRule
	{
        #region 變數
        private string _name;
        private object _value;
	    #endregion

        #region 建構式
        /// <summary>
        /// 建構式
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>         
        public AbstractListenerRule(string name, object value)
        {
            // Name and value are fixed at construction and have no setters.
            _name  = name;
            _value = value;
        }
        #endregion

        #region 公開屬性
        /// <summary>
        /// 條件名稱
        /// </summary>
        public string Name
        {
            get { return _name; }
        }
        /// <summary>
        /// 條件數值
        /// </summary>
        public object Value
        {
            get { return _value; }
        }
        #endregion

        #region 實作  IListenerRule interface
        /// <summary>
        /// 傳入的 tag 是否符合條件式
        /// </summary>
        /// <param name="tag">待檢查的 ITag 物件</param>
        /// <returns>符合條件則回傳true，否則回傳false</returns>
        public virtual bool IsValid(Tag.ITag tag)
        {
            return true;
        }
        public virtual bool IsValid(Tag.DynamicVector tag)
        {
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Passes only updates whose CommUri server matches the rule value.
    /// </summary>
    public class CommListenerRule : AbstractListenerRule
    {
        public CommListenerRule(string name, object value) : base(name, value)
        {
        }
        /// <summary>
        /// 傳入的 tag 是否符合條件式
        /// </summary>
        /// <param name="tag">待檢查的 ITag 物件</param>
        /// <returns>符合條件則回傳true，否則回傳false</returns>
        public override bool IsValid(Tag.ITag tag)
        {
            // Compares by string, so Value can be any object whose ToString gives the server name,
            // e.g. a value whose text is "S1" matches a server "S1". Matching is case-sensitive. A
            // null Value, tag or CommUri throws instead of returning false.
            return tag.CommUri.Server == this.Value.ToString();      
        }
        public override bool IsValid(Tag.DynamicVector tag)
        {
            // Same server match as the ITag overload, so tags and vectors are filtered alike.
            return tag.CommUri.Server == this.Value.ToString(); 
        }
    }
}
