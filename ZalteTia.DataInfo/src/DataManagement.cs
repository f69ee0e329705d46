/*
 * Generic base whose GenerateDataInfo returns default(T), which is null for reference types,
 * unless a subclass overrides it.
 */
using ZalteTia.DataInfo.Package.OuputPackage;

namespace ZalteTia.DataInfo
{
    /// <summary>
    /// 数据管理，负责数据的集合
    /// </summary>
    public class DataManagement<T>
    {
        /// <summary>
        /// 产生待发送的数据信息类心
        /// </summary>
        public virtual T GenerateDataInfo()
        {
            return default(T);
        }
    }
}
