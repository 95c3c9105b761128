namespace Ralnovex.Battery
{    
    /// <summary>
    /// Progress is count out of totalcount lines; both start at zero, so guard the ratio before
    /// dividing.
    /// </summary>
    public class UpdateInfo
    {
        /// <summary>
        /// 在主程序中判断是否有自动更新的选项
        /// </summary>
        public const string CheckType = "Sum Check";

        /// <summary>
        /// 数据包的大小
        /// </summary>
        public int pktNum;

        /// <summary>
        /// 已升级行数
        /// </summary>
        public int count;

        /// <summary>
        /// 需要升级的总行数
        /// </summary>
        public int totalcount;
    }
}
