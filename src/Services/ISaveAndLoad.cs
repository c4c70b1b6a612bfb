using System.Threading.Tasks;

namespace DALVANIX.Services
{
    /// <summary>
    /// 文件流保存和读取
    /// </summary>
    public interface ISaveAndLoad
    {
        /// <summary>
        /// 保存本地文件
        /// </summary>
        /// <param name="filename">文件名</param>
        /// <param name="text">内容</param>
        /// <returns></returns>
        Task SaveTextAsync(string filename, string text);

        /// <summary>
        /// 读取本地文件
        /// </summary>
        /// <param name="filename">文件名</param>
        /// <returns></returns>
        Task<string> LoadTextAsync(string filename);

        /// <summary>
        /// 判断本地文件是否存在
        /// </summary>
        /// <param name="filename">文件名</param>
        /// <returns></returns>
        bool FileExists(string filename);
    }
}
