using System.ComponentModel;

namespace Kernel.Collections
{
    /// <summary>
    /// Notify Collection Changing Event Args
    /// </summary>
    public class PHINotifyCollectionChangingEventArgs : PropertyChangingEventArgs
    {
        /// <summary>
        /// The property added.
        /// </summary>
        public const string PROP_CHANGING_ADD = "Add";
        /// <summary>
        /// The property added range.
        /// </summary>
        public const string PROP_CHANGING_ADD_RANGE = "AddRange";
        /// <summary>
        /// The property inserted.
        /// </summary>
        public const string PROP_CHANGING_INSERT = "Insert";
        /// <summary>
        /// The property removed.
        /// </summary>
        public const string PROP_CHANGING_REMOVE = "Remove";
        /// <summary>
        /// The property removed at.
        /// </summary>
        public const string PROP_CHANGING_REMOVE_AT = "RemoveAt";
        /// <summary>
        /// The property removed range.
        /// </summary>
        public const string PROP_CHANGING_REMOVE_RANGE = "RemoveRange";
        /// <summary>
        /// The property adding removing.
        /// </summary>
        public const string PROP_CHANGING_ADD_REMOVE_RANGE = "AddRemoveRange";
        /// <summary>
        /// The property count.
        /// </summary>
        public const string PROP_CHANGING_COUNT = "Count";

        /// <summary>
        /// 项目下标  -1: 全部集合 其他： 集合对应位置
        /// </summary>
        private int _itemIndex = -1;

        /// <summary>
        /// 项目下标  -1: 全部集合 其他： 集合对应位置
        /// </summary>
        public int ItemIndex
        {
            // Read-only after construction, so every handler of the same event sees the same
            // index.
            get { return _itemIndex; }
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="propertyName">属性名</param>
        /// <param name="itemIndex">项目下标</param>
        public PHINotifyCollectionChangingEventArgs(string propertyName,int itemIndex) : base(propertyName)
        {
            // Stored exactly as given, with no range check. -1 means the change affects the whole
            // collection, for example a Count change; 0 or more is a position in the collection.
            // Callers pair it with one of the PROP_CHANGING_* names, which travel in the base
            // PropertyName.
            _itemIndex = itemIndex;
        }
    }
}
