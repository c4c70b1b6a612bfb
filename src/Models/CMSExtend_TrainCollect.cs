/*
 * Holds one record of this kind as plain settable properties with no logic; its counts are
 * nullable, so unset counts read as null.
 */
using System;

namespace DALVANIX.Models
{
    public class CMSExtend_TrainCollect
    {
        public string TrainCollectID { get; set; }
        public string AreaID { get; set; }
        public string CategoryID { get; set; }
        public string TrainCollectTitle { get; set; }
        public string TrainCollectImage { get; set; }
        public string TrainCollectDescription { get; set; }
        public string TrainCollectIntroduce { get; set; }
        /// <summary>
        /// TrainCollectResult is a string, so any text is stored with no format enforced here.
        /// </summary>
        public string TrainCollectResult { get; set; }
        public DateTime? TrainCollectBeginTime { get; set; }
        public DateTime? TrainCollectEndTime { get; set; }
        public DateTime? CreateDate { get; set; }
        public string CreateUser { get; set; }

        public int? ClickNum { get; set; }
        public int? JoinNum { get; set; }
        public int? CommentNum { get; set; }
    }
}
