namespace DALVANIX.Modules.Book
{
    /// <summary>
    /// 搜索方式
    /// </summary>
    public class SearchWay
    {
        /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 显示选项值
        /// </summary>
        public string DisplayValue { get; set; }
    }
}
