/*
 * Holds one training record as plain settable properties with no logic; values, including null,
 * are stored exactly as assigned.
 */
using System;

namespace DALVANIX.Models
{
    public class CMSExtend_Train
    {
        public string TrainID { get; set; }
        public string CategoryID { get; set; }
        public string AreaID { get; set; }
        public string StadiumID { get; set; }
        public string TrainType { get; set; }
        public string TrainTitle { get; set; }
        public string TrainSponsor { get; set; }
        public string TrainTeacher { get; set; }
        public string TrainAddress { get; set; }
        public string TrainMap { get; set; }
        public string TrainPhone { get; set; }
        /// <summary>
        /// The course span and the sign-up window (TrainSignBeginTime to TrainSignEndTime) are
        /// separate nullable pairs, and nothing here orders them against each other.
        /// </summary>
        public DateTime? TrainBeginTime { get; set; }
        public DateTime? TrainEndTime { get; set; }
        public DateTime? TrainSignBeginTime { get; set; }
        public DateTime? TrainSignEndTime { get; set; }
        public DateTime? TrainComeTime { get; set; }
        public string TrainComeAddress { get; set; }
        public string TrainTimes { get; set; }
        /// <summary>
        /// LimitNum and JoinNum are independent nullable counts; nothing here keeps JoinNum within
        /// LimitNum.
        /// </summary>
        public int? LimitNum { get; set; }
        public int? JoinNum { get; set; }
        public string TrainRemark { get; set; }
        public string TrainDescription { get; set; }
        public string TrainIntroduce { get; set; }
        public string TrainImage { get; set; }
        /// <summary>
        /// TrainAllowEnroll is a nullable int rather than a bool, so null and any integer value are
        /// accepted.
        /// </summary>
        public int? TrainAllowEnroll { get; set; }
        public int? Integral { get; set; }
        public DateTime? CreateDate { get; set; }
        public DateTime? UpdateDate { get; set; }
        public string CreateUser { get; set; }
        public int? CommentNum { get; set; }
        public int? LikeNum { get; set; }
        public int? ClickNum { get; set; }
        public int? UnLikeNum { get; set; }
        /// <summary>
        /// IsTopDate holds a nullable DateTime, not a bool, so it can be null or any date.
        /// </summary>
        public DateTime? IsTopDate { get; set; }

        /// <summary>
        /// Virtual, so a derived class may override State and Color.
        /// </summary>
        public virtual string State { get; set; }
        public virtual string Color { get; set; }
    }
}
