/*
 * Holds one content item as plain settable properties with no logic; its counts and dates are
 * nullable, while SortID is a plain int that defaults to zero.
 */
using System;

namespace DALVANIX.Models
{
    /// <summary>
    /// 内容
    /// </summary>
    public class CMS_Content
    {
        public string ContentID { get; set; }
        public string CategoryID { get; set; }
        public string AreaID { get; set; }
        public string Title { get; set; }
        public string ImageUrl { get; set; }
        public string Description { get; set; }
        public string HyperLink { get; set; }
        public string Introduce { get; set; }
        public string Remark { get; set; }
        public int? CommentNum { get; set; }
        public int? LikeNum { get; set; }
        public int? UnLikeNum { get; set; }
        public int? ClickNum { get; set; }
        public DateTime? PublishDate { get; set; }
        public DateTime? CreateDate { get; set; }
        public string CreateUser { get; set; }
        /// <summary>
        /// SortID cannot be null, so an item whose SortID is never set holds zero.
        /// </summary>
        public int SortID { get; set; }
        public string ExtendType { get; set; }
        public string ExtendType2 { get; set; }
    }
}
