/*
 * Holds one comment and its reply as plain settable properties; the reply fields sit beside the
 * comment fields, so one instance carries at most one reply.
 */
using System;

namespace DALVANIX.Models
{
    /// <summary>
    /// 评论
    /// </summary>
    public class CMS_Comment
    {
        public string CommentID { get; set; }
        public string CategoryID { get; set; }
        /// <summary>
        /// CategoryType, TableObject and InstanceObject also appear, with the same string types, on
        /// Usr_MemberCollection and RecommendModel.
        /// </summary>
        public string CategoryType { get; set; }
        public string TableObject { get; set; }
        public string InstanceObject { get; set; }
        public string CommentContent { get; set; }
        public string CommentUserID { get; set; }
        public string CommentUserName { get; set; }
        public string CommentUserPhoto { get; set; }
        public DateTime? CommentDate { get; set; }
        public string CommentState { get; set; }
        public string ReplyContent { get; set; }
        public string ReplyUserID { get; set; }
        public string ReplyUserName { get; set; }
        public string ReplyUserPhoto { get; set; }
        public DateTime? ReplyDate { get; set; }
    }
}
