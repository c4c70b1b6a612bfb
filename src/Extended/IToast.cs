namespace DALVANIX.Extended
{
    /// <summary>
    /// Platform-specific toast messages; the two methods differ only in how long the message stays
    /// on screen.
    /// </summary>
    public interface IToast
    {
        /// <summary>
        /// 长时间显示的提示
        /// </summary>
        /// <param name="message">提示内容</param>
        void LongAlert(string message);

        /// <summary>
        /// 短时间显示的提示
        /// </summary>
        /// <param name="message">提示内容</param>
        void ShortAlert(string message);
    }
}
