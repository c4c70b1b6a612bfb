/*
 * Holds one saved item for a member, pairing MemberID with the same CategoryID, CategoryType,
 * TableObject and InstanceObject fields used by CMS_Comment, plus the title, image and link to
 * show.
 */
using System;

namespace DALVANIX.Models
{
    /// <summary>
    /// 用户收藏
    /// </summary>
    public class Usr_MemberCollection
    {
        public string MemberCollectionID { get; set; }
        public string MemberID { get; set; }
        public string CategoryID { get; set; }
        public string CategoryType { get; set; }
        public string TableObject { get; set; }
        public string InstanceObject { get; set; }
        public string MemberCollectionTitle { get; set; }
        public string MemberCollectionImage { get; set; }
        public string MemberCollectionUrl { get; set; }
        public DateTime? CreateDate { get; set; }
    }
}
