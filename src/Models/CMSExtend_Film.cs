/*
 * Holds one film record as plain settable properties with no logic; values, including null, are
 * stored exactly as assigned.
 */
using System;

namespace DALVANIX.Models
{
    public class CMSExtend_Film
    {
        public string FilmID { get; set; }//影片活动
        public string CategoryID { get; set; }//分类
        public string StadiumID { get; set; }//广场
        public string AreaID { get; set; }//区域
        public string FilmName { get; set; }//影片名
        public string FilmType { get; set; }//影片类型
        /// <summary>
        /// Both dates are nullable and nothing here orders them, so an end date before the begin
        /// date is kept as given.
        /// </summary>
        public DateTime? FilmBeginDate { get; set; }//开始时间
        public DateTime? FilmEndDate { get; set; }//结束时间
        public string FilmTimeLength { get; set; }//影片时长
        public string FilmImage { get; set; }//影片封面
        public string FilmDescription { get; set; }//描述
        public string FilmIntroduce { get; set; }//简介
        public string FilmRemark { get; set; }//备注
        public string FilmTime { get; set; }//观影时间
        /// <summary>
        /// FilmPrice and FilmTimePrice are strings, so prices are stored as text without numeric
        /// parsing or validation.
        /// </summary>
        public string FilmPrice { get; set; }//影票价格
        public string FilmTimePrice { get; set; }//活动价格
        public int? Integral { get; set; }//获得积分
        /// <summary>
        /// LimitNum and JoinNum are independent nullable counts with no check tying one to the
        /// other.
        /// </summary>
        public int? LimitNum { get; set; }
        public int? JoinNum { get; set; }
        public DateTime? CreateDate { get; set; }
        public DateTime? UpdateDate { get; set; }
        public string CreateUser { get; set; }
        public int? ClickNum { get; set; }
        public int? LikeNum { get; set; }
        public int? UnLikeNum { get; set; }
        public int? CommentNum { get; set; }

        public virtual string State { get; set; }
        public virtual string Color { get; set; }
    }
}
