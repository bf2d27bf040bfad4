using System.Data.SqlTypes;
using System.Data.SqlClient;

namespace Kernel.DataBaseHelper
{
    /// <summary>
    /// 数据库字段管理器
    /// </summary>
    public class DataBaseItems
    {
        /// <summary>
        /// 表示列名
        /// </summary>
        public string ColumnName { get; set; }
        /// <summary>
        /// 表示值
        /// </summary>
        public object ColumnValue { get; set; }
        /// <summary>
        /// 表示数据类型名称
        /// </summary>
        public string ColumnType { get; set; }
        /// <summary>
        /// 表示数据库类型
        /// </summary>
        public System.Data.DbType DbType { get; set; }
        /// <summary>
        /// 是否非空
        /// </summary>
        public bool IsNotNull { get; set; }
        /// <summary>
        /// 是否自增字段(必须是primarykey)
        /// </summary>
        public bool IsIdentity { get; set; }
        /// <summary>
        /// 创建数据库插入项
        /// </summary>
        /// <param name="columName">列名</param>
        /// <param name="columValue">列值</param>
        /// <param name="columnType">数据类型名称</param>
        /// <param name="dbType">数据库类型</param>
        /// <param name="isNotNull">是否非空</param>
        /// <param name="isIdentity">是否自增字段(必须是primarykey)</param>
        public DataBaseItems(string columName, object columValue, string columnType, System.Data.DbType dbType,bool isNotNull=false,bool isIdentity=false)
        {
            // Every argument is stored as given; nothing is checked, so a null name or value, or a
            // type name that does not match dbType, reaches the command builder unchanged.
            ColumnName = columName;
            ColumnValue = columValue;
            ColumnType = columnType;
            // ColumnType is free text for table-creation commands, while DbType types the
            // parameter; the two are kept separately and never reconciled here.
            DbType = dbType;
            IsNotNull = isNotNull;
            // Flags default to false, so a column is nullable and not auto-incrementing unless
            // stated.
            IsIdentity = isIdentity;
        }
    }
}
