/*
 * Holds one member-submitted work, the type returned by MemberWorkList and MemberWorkEntity, with
 * its author, files, state and counters.
 */
using System;

namespace DALVANIX.Models
{
    public class Usr_MemberWorks
    {
        public string WorksID { get; set; }

        public string WorksTitle { get; set; }

        public string WorksAuth { get; set; }

        public string WorksType { get; set; }

        public string WorksDescription { get; set; }

        public string WorksThumb { get; set; }

        public string WorksState { get; set; }

        /// <summary>
        /// Kept as text rather than bool.
        /// </summary>
        public string WorksCanTrade { get; set; }

        public string WorksFile { get; set; }

        public string WorksRemark { get; set; }

        /// <summary>
        /// Non-nullable, so it stays DateTime.MinValue unless set.
        /// </summary>
        public DateTime CreateDate { get; set; }

        public string MemberID { get; set; }
        public string MemberName { get; set; }
        /// <summary>
        /// Plain integer tallies of clicks, likes and unlikes.
        /// </summary>
        public int ClickNum { get; set; }
        public int LikeNum { get; set; }
        public int UnLikeNum { get; set; }
    }
}
