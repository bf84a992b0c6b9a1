/*
 * Adds an untyped lookup that fetches any table by name as its base type.
 */
namespace AssemblyCSharp
{
    public partial class DataTableMgr
    {
        /// <summary>
        /// 按名字取数据表（调用者自己转换成具体的表类型）
        /// </summary>
        public DataTableBase GetDataTable(DataTableName name)
        {
            return GetDataTable<DataTableBase>(name);
        }
    }
}
