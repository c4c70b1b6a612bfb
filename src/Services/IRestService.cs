using DALVANIX.Models;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace DALVANIX.Services
{
    /// <summary>
    /// Client calls to the cultural centre's server. Token is the logged-in member's session value.
    /// In the list methods, PageSize is the number of rows per page and Page selects which page to
    /// return.
    /// </summary>
    public interface IRestService
    {
        /// <summary>
        /// 发送短信验证码
        /// </summary>
        /// <returns></returns>
        Task<ReturnMessage> SMSCode(string telephone);

        /// <summary>
        /// 获取最新版本
        /// </summary>
        /// <returns></returns>
        Task<string> GetLastVersion();
        /// <summary>
        /// 重置用户密码
        /// </summary>
        /// <returns></returns>
        Task<ReturnMessage> FindPwd(string LoginID, string LoginPwd, string Code);
        /// <summary>
        /// 用户登录
        /// </summary>
        /// <returns></returns>
        Task<ReturnMessage> Login(string LoginID, string LoginPwd);

        /// <summary>
        /// 用户注册
        /// </summary>
        /// <returns></returns>
        Task<ReturnMessage> Register(string LoginID, string LoginPwd, string address, string cardid, string name, string Code);

        /// <summary>
        /// 用户修改密码
        /// </summary>
        /// <returns></returns>
        Task<ReturnMessage> UpdatePassword(string Token, string LoginPwd);

        /// <summary>
        /// 修改用户信息
        /// </summary>
        /// <returns></returns>
        Task<ReturnMessage> UpdateMemberInfo(string Token, Usr_Member entity);

        /// <summary>
        /// 获取用户
        /// </summary>
        /// <returns></returns>
        Task<Usr_Member> SearchUserEntity(string Token);

        /// <summary>
        /// 查询用户订单
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.Usr_MemberOrder>> SearchMyOrderList(string Token, int PageSize, int Page);

        /// <summary>
        /// 查询收藏列表
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.Usr_MemberCollection>> MemberCollectionList(string Token, int PageSize, int Page);

        /// <summary>
        /// 删除收藏
        /// </summary>
        Task<ReturnMessage> MemberCollectionDelete(string id);

        /// <summary>
        /// 查询消息列表
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.Usr_Message>> MemberMessageList(string Token, int PageSize, int Page);

        /// <summary>
        /// 消息未读数
        /// </summary>
        Task<int> MemberMessageUnRead(string Token);

        /// <summary>
        /// 删除消息
        /// </summary>
        Task<ReturnMessage> MemberMessageDelete(string id);

        /// <summary>
        /// 查询我的好友
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.Usr_Member>> SearchMyFriendList(string Token, int PageSize, int Page);

        /// <summary>
        /// 搜索好友
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.Usr_Member>> SearchFriendList(string LoginID);

        /// <summary>
        /// 添加好友
        /// </summary>
        Task<ReturnMessage> AddFriend(string Token, string MyFriendID);

        /// <summary>
        /// 处理好友申请
        /// </summary>
        Task<ReturnMessage> AddFriendOperate(string Token, string MyFriendID, string State);

        /// <summary>
        /// 删除好友
        /// </summary>
        Task<ReturnMessage> DeleteFriend(string Token, string MyFriendID);

        /// <summary>
        /// 我的好友留言
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.Usr_Message>> SearchMyFriendMessageList(string Token, string myFriendID, int PageSize, int Page);

        /// <summary>
        /// 我的好友留言加载更多
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.Usr_Message>> SearchFriendMessageListByBeginDate(string Token, string myFriendID, DateTime beginDate);

        /// <summary>
        /// 添加留言
        /// </summary>
        Task<ReturnMessage> AddMessage(string Token, string MyFriendID, string Message);

        /// <summary>
        /// 查询轮播列表
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.Sys_Banner>> SearchBannerList(string CategoryID);

        /// <summary>
        /// 查询推荐列表
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.RecommendModel>> SearchRecommendList(string Token);

        /// <summary>
        /// 查询活动列表
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.CMSExtend_Activity>> SearchActivityList(string CategoryID, string TypeInfo, string Area, string State, string Sort, int PageSize, int Page);

        /// <summary>
        /// 查询活动
        /// </summary>
        Task<DALVANIX.Models.CMSExtend_Activity> SearchActivityEntity(string id);

        /// <summary>
        /// 查询非遗列表
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.CMSExtend_Heritage>> SearchHeritageList(string Level, string TypeInfo, string State, int PageSize, int Page);

        /// <summary>
        /// 查询非遗
        /// </summary>
        Task<DALVANIX.Models.CMSExtend_Heritage> SearchHeritageEntity(string id);

        /// <summary>
        /// 查询培训列表
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.CMSExtend_Train>> SearchTrainList(string CategoryID, string TypeInfo, string State, int PageSize, int Page);

        /// <summary>
        /// 查询培训
        /// </summary>
        Task<DALVANIX.Models.CMSExtend_Train> SearchTrainEntity(string id);

        /// <summary>
        /// 查询剧团演出列表
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.CMSExtend_TrainCollect>> SearchCollectList(string CategoryID, string State, int PageSize, int Page);

        /// <summary>
        /// 查询剧团演出
        /// </summary>
        Task<DALVANIX.Models.CMSExtend_TrainCollect> SearchCollectEntity(string id);

        /// <summary>
        /// 查询电影列表
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.CMSExtend_Film>> SearchFilmList(string CategoryID, string TypeInfo, string State, int PageSize, int Page);

        /// <summary>
        /// 查询电影
        /// </summary>
        Task<DALVANIX.Models.CMSExtend_Film> SearchFilmEntity(string id);

        /// <summary>
        /// 查询图书列表
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.CMSExtend_Book>> SearchBookList(string CategoryID, string TypeInfo, string State, int PageSize, int Page);

        /// <summary>
        /// 查询图书
        /// </summary>
        Task<DALVANIX.Models.CMSExtend_Book> SearchBookEntity(string id);

        /// <summary>
        /// 查询文献服务列表
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.CMSExtend_BookExtend.BookEntity>> SearchWXFWList(string SearchType, string Title, int PageSize, int Page);

        /// <summary>
        /// 文献服务详细
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.CMSExtend_BookExtend.BookEntityDetail>> SearchWXFWEntity(string id,string title);

        /// <summary>
        /// 查询资讯列表
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.CMS_Content>> SearchInformationList( int PageSize, int Page);

        /// <summary>
        /// 查询档案列表
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.CMS_Content>> SearchDossierList( int PageSize, int Page);
        /// <summary>
        /// 查询场馆列表
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.CMSExtend_Stadium>> SearchStadiumList(string CategoryID, string TypeInfo, int PageSize, int Page);

        /// <summary>
        /// 查询场馆
        /// </summary>
        Task<DALVANIX.Models.CMSExtend_Stadium> SearchStadiumEntity(string id);

        /// <summary>
        /// 查询作品列表
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.Usr_MemberWorks>> MemberWorkList(string TypeInfo, string Trade, int PageSize, int Page);

        /// <summary>
        /// 查询作品
        /// </summary>
        Task<DALVANIX.Models.Usr_MemberWorks> MemberWorkEntity(string id);

        /// <summary>
        /// 查询文章列表
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.CMS_Content>> SearchContentList(string CategoryID, int PageSize, int Page);

        /// <summary>
        /// 查询文章列表根据序列排序
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.CMS_Content>> SearchContentListOrderBySortID(string CategoryID, int PageSize, int Page);

        /// <summary>
        /// 查询文章
        /// </summary>
        Task<DALVANIX.Models.CMS_Content> SearchContentEntity(string id);

        /// <summary>
        /// 顶
        /// </summary>
        /// <param name="module"></param>
        /// <param name="id"></param>
        Task<ReturnMessage> Zan(string module, string id);

        /// <summary>
        /// 踩
        /// </summary>
        /// <param name="id"></param>
        Task<ReturnMessage> Cai(string module, string id);

        /// <summary>
        /// 收藏
        /// </summary>
        /// <param name="CategoryID"></param>
        /// <param name="id"></param>
        Task<ReturnMessage> Shoucang(string Token, string module, string CategoryID, string id, string MemberCollectionTitle, string MemberCollectionImage, string MemberCollectionUrl);

        /// <summary>
        /// 预约
        /// </summary>
        Task<ReturnMessage> Order(string Token, string module, string CategoryID, string id, string OrderTitle, string OrderImage, string OrderBeginTime, string OrderUrl);

        /// <summary>
        /// 删除预约
        /// </summary>
        Task<ReturnMessage> DeleteMyOrder(string Token, string id);

        /// <summary>
        /// 评论
        /// </summary>
        /// <param name="CategoryID"></param>
        /// <param name="CategoryType"></param>
        /// <param name="TableObject"></param>
        /// <param name="InstanceObject"></param>
        /// <param name="CommentContent"></param>
        Task<ReturnMessage> Comment(string Token, string CategoryID, string CategoryType, string TableObject, string InstanceObject, string CommentContent);

        /// <summary>
        /// 查询评论列表
        /// </summary>
        Task<ObservableCollection<DALVANIX.Models.CMS_Comment>> CommentList(string InstanceObject, int PageSize, int Page);
    }
}
