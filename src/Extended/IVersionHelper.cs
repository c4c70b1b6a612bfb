namespace DALVANIX.Extended
{
    /// <summary>
    /// 获取当前安装的APP的版本信息
    /// </summary>
    public interface IVersionHelper
    {
        /// <summary>
        /// 获取当前版本信息
        /// </summary>
        /// <returns></returns>
        string GetCurrentVersion();
    }
}
