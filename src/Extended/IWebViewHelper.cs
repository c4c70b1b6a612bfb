namespace DALVANIX.Extended
{
    /// <summary>
    /// 调用浏览器
    /// </summary>
    public interface IWebViewHelper
    {
        /// <summary>
        /// 调用浏览器打开url
        /// </summary>
        /// <param name="url">待打开的url</param>
        void OpenWebView(string url);
    }
}
