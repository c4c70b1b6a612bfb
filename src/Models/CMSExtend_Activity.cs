/*
 * Holds one activity record as plain settable properties with no logic of its own, so any value,
 * including null, is kept exactly as assigned. Nullable dates and counts can stay unset, while
 * Integral is a plain int that defaults to zero.
 */
using System;

namespace DALVANIX.Models
{
    public class CMSExtend_Activity
    {
        public string ActivityID { get; set; }
        public string AreaID { get; set; }
        public string StadiumID { get; set; }
        public string CategoryID { get; set; }
        public string ActivityType { get; set; }
        public string ActivityTitle { get; set; }
        public string ActivitySponsor { get; set; }
        public string ActivityUndertake { get; set; }
        public string ActivitySpeaker { get; set; }
        public string ActivityTeam { get; set; }
        public string ActivityAddress { get; set; }
        public string ActivityMap { get; set; }
        public string ActivityPhone { get; set; }
        /// <summary>
        /// Both times are nullable, and nothing here checks that the begin time comes before the
        /// end time.
        /// </summary>
        public DateTime? ActivityBeginTime { get; set; }
        public DateTime? ActivityEndTime { get; set; }
        /// <summary>
        /// LimitNum and JoinNum are separate nullable counts; nothing here keeps JoinNum at or
        /// below LimitNum.
        /// </summary>
        public int? LimitNum { get; set; }
        public int? JoinNum { get; set; }
        public string ActivityRemark { get; set; }
        public string ActivityDescription { get; set; }
        public string ActivityIntroduce { get; set; }
        public string ActivityScene { get; set; }
        public string ActivityImageUrl { get; set; }
        public string ActivityState { get; set; }
        public int Integral { get; set; }
        public string Merchant { get; set; }
        public DateTime? CreateDate { get; set; }
        public DateTime? UpdateDate { get; set; }
        public string CreateUser { get; set; }
        public int? CommentNum { get; set; }
        public int? LikeNum { get; set; }
        public int? ClickNum { get; set; }
        public int? UnLikeNum { get; set; }
        public DateTime? IsTopDate { get; set; }

        /// <summary>
        /// State and Color are virtual, so a derived class may replace their getters and setters.
        /// </summary>
        public virtual string State { get; set; }
        public virtual string Color { get; set; }
    }
}
