/*
 * Holds one member profile as plain settable properties with no logic, combining identity,
 * contact, points and role details.
 */
using System;

namespace DALVANIX.Models
{
    /// <summary>
    /// 用户
    /// </summary>
    public class Usr_Member
    {
        public string MemberID { get; set; } //用户ID
        public string LoginID { get; set; } //登录ID
        public string AreaID { get; set; } //区域ID
        public string MemberName { get; set; } //登录昵称
        public string MemberRealName { get; set; } //真实姓名
        public string MemberRealPhoto { get; set; } //真实照片
        public string MemberSex { get; set; } //用户性别
        public string MemberPhoto { get; set; } //用户照片
        public string MemberState { get; set; } //用户状态
        public string MemberProfession { get; set; } //用户职业
        /// <summary>
        /// MemberAge is the one non-nullable int here, so an unset age reads as zero rather than
        /// null.
        /// </summary>
        public int MemberAge { get; set; }
        public string MemberCardID { get; set; } //用户身份证
        public string MemberBookID { get; set; } //用户图书证
        public string MemberBookPwd { get; set; } //用户图书密码
        public string MemberQQ { get; set; } //用户QQ
        public string MemberTelephone { get; set; } //用户手机
        public string MemberEmail { get; set; } //用户邮箱
        public string MemberAddress { get; set; } //用户地址
        public string MemberPostCode { get; set; } //用户邮编
        public string MemberSign { get; set; } //用户签名
        /// <summary>
        /// MemberIntegral is nullable, so a member with no points recorded can hold null instead of
        /// zero.
        /// </summary>
        public int? MemberIntegral { get; set; } //累计积分
        public string MemberSpecialty { get; set; } //个人专长
        /// <summary>
        /// Each role flag (IsTeacher, IsExpert, IsCelebrity, IsVolunteer) is a nullable int, not a
        /// bool, so null and any integer are accepted; nothing here ties a flag's Description and
        /// Introduce pair to its value.
        /// </summary>
        public int? IsTeacher { get; set; } //是否老师
        public string TeacherDescription { get; set; } //教学描述
        public string TeacherIntroduce { get; set; } //教学简介
        public int? IsExpert { get; set; } //是否专家
        public string ExpertDescription { get; set; } //专长描述
        public string ExpertIntroduce { get; set; } //专长简介
        public int? IsCelebrity { get; set; } //是否大家
        public string CelebrityDescription { get; set; } //大家描述
        public string CelebrityIntroduce { get; set; } //大家简介
        public int? IsVolunteer { get; set; } //是否志愿者
        public string VolunteerDescription { get; set; } //志愿描述
        public string VolunteerIntroduce { get; set; } //志愿简介
        public DateTime? CreateDate { get; set; } //注册时间
        public DateTime? UpdateDate { get; set; } //更新时间

        /// <summary>
        /// FriendState and Color are virtual, so a derived class may override them.
        /// </summary>
        public virtual string FriendState { get; set; }
        public virtual string Color { get; set; }
    }
}
