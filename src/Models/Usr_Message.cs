/*
 * Message record returned by the message and friend-message list queries, with reply fields.
 */
using System;

namespace DALVANIX.Models
{
    public class Usr_Message
    {
        public string MessageID { get; set; }

        public string MessageType { get; set; }

        public string MessageContent { get; set; }

        public DateTime CreateDate { get; set; }

        public string UserID { get; set; }

        public string ReplyContent { get; set; }

        public string ReplyUserID { get; set; }

        /// <summary>
        /// Unlike CreateDate, ReplyDate is kept as a string.
        /// </summary>
        public string ReplyDate { get; set; }

        public int ReadState { get; set; }
    }
}
