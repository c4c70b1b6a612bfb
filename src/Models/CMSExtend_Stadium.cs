/*
 * Holds one stadium record as plain settable properties with no logic.
 */
using System;

namespace DALVANIX.Models
{
    public class CMSExtend_Stadium
    {
        public string StadiumID { get; set; }
        public string CategoryID { get; set; }
        public string AreaID { get; set; }
        public string StadiumType { get; set; }
        public string StadiumName { get; set; }
        public string StadiumDescription { get; set; }
        public string StadiumIntroduce { get; set; }
        public string StadiumAddress { get; set; }
        public string StadiumMap { get; set; }
        /// <summary>
        /// StadiumOpenTime is a string, so opening hours are stored as free text rather than as
        /// times.
        /// </summary>
        public string StadiumOpenTime { get; set; }
        public string StadiumImage { get; set; }
        public string CreateUser { get; set; }
        public DateTime? CreateDate { get; set; }
        public DateTime? UpdateDate { get; set; }

        /// <summary>
        /// These four counts are non-nullable ints, so they default to zero and cannot hold null.
        /// </summary>
        public int CommentNum { get; set; }
        public int LikeNum { get; set; }
        public int ClickNum { get; set; }
        public int UnLikeNum { get; set; }
    }
}
