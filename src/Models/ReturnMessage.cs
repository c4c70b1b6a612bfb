/*
 * Pairs a success flag with a message text; IsSuccess defaults to false.
 */
namespace DALVANIX.Models
{
    /// <summary>
    /// 返回消息
    /// </summary>
    public class ReturnMessage
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
    }
}
