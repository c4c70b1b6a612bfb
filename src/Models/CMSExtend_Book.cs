/*
 * Holds one book record as plain settable properties with no logic, keeping every value exactly as
 * assigned.
 */
using System;

namespace DALVANIX.Models
{
    public class CMSExtend_Book
    {
        public string BookID { get; set; }
        public string CategoryID { get; set; }
        public string AreaID { get; set; }
        public string StadiumID { get; set; }
        public string BookType { get; set; }
        public string BookTitle { get; set; }
        public string BookAuthor { get; set; }
        public string ISBN { get; set; }
        public string BookPublishHouse { get; set; }
        /// <summary>
        /// BookPublishTime is a string, not a DateTime, so its text is stored without any date
        /// parsing or format check.
        /// </summary>
        public string BookPublishTime { get; set; }
        public string BookDescription { get; set; }
        public string BookIntroduce { get; set; }
        public string BookImage { get; set; }
        /// <summary>
        /// BookAllowBrrow is a nullable int rather than a bool, so null and any integer value can
        /// be stored.
        /// </summary>
        public int? BookAllowBrrow { get; set; }
        public string Remark { get; set; }
        public int? LimitNum { get; set; }
        public int? JoinNum { get; set; }
        public int? Integral { get; set; }
        public DateTime? CreateDate { get; set; }
        public DateTime? UpdateDate { get; set; }
        public string CreateUser { get; set; }
        public int? CommentNum { get; set; }
        public int? LikeNum { get; set; }
        public int? ClickNum { get; set; }
        public int? UnLikeNum { get; set; }

        /// <summary>
        /// Virtual, so a derived class may override State and Color.
        /// </summary>
        public virtual string State { get; set; }
        public virtual string Color { get; set; }
    }
}
