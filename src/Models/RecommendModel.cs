/*
 * Holds one recommended item in a single flat shape with title, image, time, address and counts;
 * BeginTime and every count are non-nullable.
 */
using System;

namespace DALVANIX.Models
{
    public class RecommendModel
    {
        public string CategoryID { get; set; }
        public string CategoryType { get; set; }
        public string TableObject { get; set; }
        public string InstanceObject { get; set; }
        public string Title { get; set; }
        public string Image { get; set; }
        /// <summary>
        /// BeginTime cannot be null, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime BeginTime { get; set; }
        public string Address { get; set; }
        public string Sponsor { get; set; }
        public int JoinNum { get; set; }
        public int LimitNum { get; set; }
        public int ClickNum { get; set; }
        public int LikeNum { get; set; }
    }
}
