/*
 * Holds one heritage record as plain settable properties with no logic; every count is nullable,
 * so an unset count is null rather than zero.
 */
using System;

namespace DALVANIX.Models
{
    public class CMSExtend_Heritage
    {
        public string HeritageID { get; set; }
        public string AreaID { get; set; }
        public string HeritageName { get; set; }
        public string HeritageType { get; set; }
        /// <summary>
        /// HeritageLevel and HeritageState are strings, so any text is accepted with no fixed set
        /// of values enforced here.
        /// </summary>
        public string HeritageLevel { get; set; }
        public string HeritageUnits { get; set; }
        public string HeritageImage { get; set; }
        public string HeritageDescription { get; set; }
        public string HeritageIntroduce { get; set; }
        public string HeritageState { get; set; }
        public DateTime? CreateDate { get; set; }
        public string CreateUser { get; set; }
        public int? CommentNum { get; set; }
        public int? ClickNum { get; set; }
        public int? LikeNum { get; set; }
        public int? UnLikeNum { get; set; }
    }
}
