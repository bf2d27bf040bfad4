using System.Collections.Specialized;

namespace Kernel.Collections
{
    /// <summary>
    /// Notify Collection Changed Event Args
    /// </summary>
    public class PHINotifyCollectionChangedEventArgs : NotifyCollectionChangedEventArgs
    {
        /// <summary>
        /// 变化属性名
        /// </summary>
        private string sPropertyName = "";

        /// <summary>
        /// -1 means the whole collection.
        /// </summary>
        private int _itemIndex = -1;

        /// <summary>
        /// 改变属性名
        /// </summary>
        public string PropertyName
        {
            get 
            { 
                return sPropertyName; 
            }
        }

        /// <summary>
        /// 项目下标  -1: 全部集合 其他： 集合对应位置
        /// </summary>
        public int ItemIndex
        {
            get { return _itemIndex; }
        }

        /// <summary>
        /// Notify Collection Changed Event Args
        /// </summary>
        /// <param name="action">NotifyCollectionChangedAction</param>
        /// <param name="newItem">object</param>
        /// <param name="propertyName">Property Name of string</param>
        /// <param name="item">object</param>
        /// <param name="itemIndex">The item index of int</param>
        public PHINotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, object newItem,string propertyName,object item,int itemIndex) : base(action, newItem)
        {
            // The operation name, such as "Add" or "RemoveAt", travels alongside the base Action.
            // The base class has no property name of its own.
            sPropertyName = propertyName;
            // This position is kept apart from the base NewStartingIndex and OldStartingIndex. The
            // base constructor used here takes no index, so those stay -1, and handlers must read
            // ItemIndex instead.
            _itemIndex = itemIndex;
        }
    }
}
