/*
 * Gives the app's pages a single object through which server requests are made, by handing each
 * call straight to the IRestService supplied at construction. Each method passes its arguments on
 * in the same order and returns that service's Task untouched, without awaiting it, caching a
 * result or catching an error. Results, faults and nulls therefore all come from the rest service.
 * The only state held is the injected service, so tokens, page numbers and filters must be
 * supplied by the caller on every call.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using DALVANIX.Models;

namespace DALVANIX.Services
{
    /// <summary>
    /// The regions only group methods by area of the app. Each member follows the same pass-through
    /// pattern, so a new request is added by declaring it on IRestService and forwarding it here
    /// with matching arguments.
    /// </summary>
    public class ServiceManager
    {
        /// <summary>
        /// Set by the constructor and read by every method, with no other assignment in this class,
        /// so all calls made through one ServiceManager reach the same IRestService instance.
        /// </summary>
        IRestService restService;

        /// <summary>
        /// No null check is done. A null service is accepted here and only fails with a
        /// NullReferenceException when the first request method dereferences the field.
        /// </summary>
        public ServiceManager(IRestService service)
        {
            restService = service;
        }

        #region 门户接口

        /// <summary>
        /// 搜索首页Banner(根据栏目)
        /// </summary>
        /// <param name="CategoryID"></param>
        /// <returns></returns>
        public Task<ObservableCollection<Sys_Banner>> SearchBannerList(string CategoryID)
        {
            // The CategoryID is forwarded unchanged. A null or empty id is not filtered here, so
            // how it selects banners is decided by the rest service.
            return restService.SearchBannerList(CategoryID);
        }

        /// <summary>
        /// 获取服务器保存的最新版本
        /// </summary>
        /// <returns></returns>
        public Task<string> GetLastVersion()
        {
            // The version arrives as a plain string. Comparing it with the installed app's version
            // is left to the caller.
            return restService.GetLastVersion();
        }

        #endregion

        #region 用户接口

        /// <summary>
        /// 获取短信验证码
        /// </summary>
        /// <param name="telephone"></param>
        /// <returns></returns>
        public Task<ReturnMessage> SMSCode(string telephone)
        {
            // The phone number is not checked for format here. The returned ReturnMessage is the
            // only report of the outcome.
            return restService.SMSCode(telephone);
        }

        /// <summary>
        /// 网络请求 用户找回密码
        /// </summary>
        /// <param name="LoginID">用户名</param>
        /// <param name="LoginPwd">新密码</param>
        /// <param name="Code">短信验证码，由服务端校验</param>
        /// <returns>登录结果</returns>
        public Task<ReturnMessage> FindPwd(string LoginID, string LoginPwd, string Code)
        {
            // Nothing in this class links this call to an earlier SMSCode request, so pairing the
            // code with the right phone number is up to the caller. None of the three strings is
            // checked before forwarding.
            return restService.FindPwd(LoginID, LoginPwd, Code);
        }

        /// <summary>
        /// 网络请求 用户登录
        /// </summary>
        /// <param name="LoginID">用户名</param>
        /// <param name="LoginPwd">密码</param>
        /// <returns>登录结果</returns>
        public Task<ReturnMessage> Login(string LoginID, string LoginPwd)
        {
            // Nothing from the login result is kept in this class. The Token that later methods
            // require has to be held and passed in by the caller.
            return restService.Login(LoginID, LoginPwd);
        }

        /// <summary>
        /// 用户注册
        /// </summary>
        /// <param name="LoginID">用户名</param>
        /// <param name="LoginPwd">新密码</param>
        /// <param name="Code">短信验证码，由服务端校验</param>
        /// <returns>注册结果</returns>
        public Task<ReturnMessage> Register(string LoginID, string LoginPwd, string address, string cardid, string name, string Code)
        {
            // Argument order after the password is address, cardid, name, code, all strings.
            return restService.Register(LoginID, LoginPwd, address, cardid,name, Code);
        }

        /// <summary>
        /// 会员修改密码
        /// </summary>
        /// <param name="Token">会话标识</param>
        /// <param name="LoginPwd">新密码</param>
        /// <returns>修改结果</returns>
        public Task<ReturnMessage> UpdatePassword(string Token, string LoginPwd)
        {
            // Only the token and the new password are forwarded, so the old password is not part
            // of this request.
            return restService.UpdatePassword(Token, LoginPwd);
        }

        /// <summary>
        /// 修改用户基本资料
        /// </summary>
        /// <param name="Token"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public Task<ReturnMessage> UpdateMemberInfo(string Token, Usr_Member entity)
        {
            // The Usr_Member is handed over without validation. Which of its fields are sent is
            // decided by the rest service.
            return restService.UpdateMemberInfo(Token, entity);
        }

        /// <summary>
        /// 个人中心搜索我的预约列表
        /// </summary>
        /// <param name="PageSize"></param>
        /// <param name="Page"></param>
        /// <param name="Token"></param>
        /// <returns></returns>
        public Task<ObservableCollection<Usr_MemberOrder>> SearchMyOrderList(string Token, int PageSize, int Page)
        {
            // PageSize and Page are not range-checked, so zero or negative values reach the rest
            // service as they are. Because the method is not async, an exception thrown
            // synchronously by the rest service leaves this method at once, while a faulted task
            // only surfaces when the caller awaits it.
            return restService.SearchMyOrderList(Token, PageSize, Page);
        }

        public Task<Usr_Member> SearchUserEntity(string Token)
        {
            // A failed or empty lookup is not turned into an exception or a default member here.
            // Whatever the rest service yields is what the caller gets.
            return restService.SearchUserEntity(Token);
        }

        /// <summary>
        /// 我的收藏
        /// </summary>
        /// <param name="Token"></param>
        /// <param name="PageSize"></param>
        /// <param name="Page"></param>
        /// <returns></returns>
        public Task<ObservableCollection<Usr_MemberCollection>> MemberCollectionList(string Token, int PageSize, int Page)
        {
            // Takes the same Token, PageSize and Page triple as the other member lists and
            // forwards it in that order.
            return restService.MemberCollectionList(Token, PageSize, Page);
        }

        public Task<ReturnMessage> MemberCollectionDelete(string id)
        {
            // Only the entry id is forwarded. No Token is passed on from this layer for this
            // delete.
            return restService.MemberCollectionDelete(id);
        }

        /// <summary>
        /// 我的消息
        /// </summary>
        /// <param name="Token"></param>
        /// <param name="PageSize"></param>
        /// <param name="Page"></param>
        /// <returns></returns>
        public Task<ObservableCollection<Usr_Message>> MemberMessageList(string Token, int PageSize, int Page)
        {
            // Paging values pass through unchecked, as in the other list methods.
            return restService.MemberMessageList(Token, PageSize, Page);
        }

        /// <summary>
        /// 获取未读消息数
        /// </summary>
        /// <param name="Token"></param>
        /// <returns></returns>
        public Task<int> MemberMessageUnRead(string Token)
        {
            // Nothing is cached here, so each call goes to the rest service again for the count.
            return restService.MemberMessageUnRead(Token);
        }

        public Task<ReturnMessage> MemberMessageDelete(string id)
        {
            // As with MemberCollectionDelete, only the id is forwarded, with no Token.
            return restService.MemberMessageDelete(id);
        }

        /// <summary>
        /// 个人中心搜索我的好友列表
        /// </summary>
        /// <param name="PageSize"></param>
        /// <param name="Page"></param>
        /// <param name="Token"></param>
        /// <returns></returns>
        public Task<ObservableCollection<Usr_Member>> SearchMyFriendList(string Token, int PageSize, int Page)
        {
            // Forwards Token, PageSize and Page in that order.
            return restService.SearchMyFriendList(Token, PageSize, Page);
        }

        /// <summary>
        /// 个人中心搜索网站好友列表
        /// </summary>
        /// <param name="LoginID"></param>
        /// <returns></returns>
        public Task<ObservableCollection<Usr_Member>> SearchFriendList(string LoginID)
        {
            // Looks up by LoginID rather than Token, so no session value is needed from this
            // layer.
            return restService.SearchFriendList(LoginID);
        }
        public Task<ReturnMessage> AddFriend(string Token, string MyFriendID)
        {
            // The friend id is forwarded together with the caller's token. Whether the request
            // needs approval is reported only through the ReturnMessage.
            return restService.AddFriend(Token,  MyFriendID);
        }
        /// <summary>
        /// 处理业务人员列表
        /// </summary>
        /// <param name="Token"></param>
        /// <param name="MyFriendID"></param>
        /// <param name="State"></param>
        /// <returns></returns>
        public Task<ReturnMessage> AddFriendOperate(string Token, string MyFriendID, string State)
        {
            // State is a string forwarded verbatim. The values it may take are defined by the rest
            // service, not here.
            return restService.AddFriendOperate(Token, MyFriendID, State);
        }
        public Task<ReturnMessage> DeleteFriend(string Token, string MyFriendID)
        {
            // Both strings go on unchanged. The outcome is carried only in the returned
            // ReturnMessage.
            return restService.DeleteFriend(Token,MyFriendID);
        }
        /// <summary>
        /// 个人中心搜索好友消息列表
        /// </summary>
        /// <param name="PageSize"></param>
        /// <param name="Page"></param>
        /// <param name="Token"></param>
        /// <param name="myFriendID"></param>
        /// <returns></returns>
        public Task<ObservableCollection<Usr_Message>> SearchMyFriendMessageList(string Token, string myFriendID, int PageSize, int Page)
        {
            // The friend id comes before the paging values. Since both Token and myFriendID are
            // strings, swapping them still compiles.
            return restService.SearchMyFriendMessageList(Token, myFriendID, PageSize, Page);
        }
        public Task<ObservableCollection<Usr_Message>> SearchFriendMessageListByBeginDate(string Token, string myFriendID,DateTime beginDate)
        {
            // The DateTime is passed on as a value, including its Kind. Any conversion to a server
            // format happens in the rest service.
            return restService.SearchFriendMessageListByBeginDate(Token, myFriendID,beginDate);
        }
        public Task<ReturnMessage> AddMessage(string Token, string MyFriendID, string Message)
        {
            // The message text is not trimmed or length-checked here. An empty Message is
            // forwarded as is.
            return restService.AddMessage(Token, MyFriendID, Message);
        }


        #endregion
        
        #region 推荐

        public Task<ObservableCollection<RecommendModel>> SearchRecommendList(string Token)
        {
            // The only filter is the caller's Token, so the list depends on the session passed in.
            return restService.SearchRecommendList(Token);
        }

        #endregion

        #region 文化活动

        /// <summary>
        /// 文化活动列表
        /// </summary>
        /// <param name="CategoryID"></param>
        /// <param name="TypeInfo"></param>
        /// <param name="Area"></param>
        /// <param name="State"></param>
        /// <param name="Sort"></param>
        /// <param name="PageSize"></param>
        /// <param name="Page"></param>
        /// <returns></returns>
        public Task<ObservableCollection<CMSExtend_Activity>> SearchActivityList(string CategoryID, string TypeInfo, string Area, string State, string Sort, int PageSize, int Page)
        {
            // Seven filters are forwarded positionally. Five of them are strings, so swapping two
            // compiles without error; keep the order CategoryID, TypeInfo, Area, State, Sort when
            // editing.
            return restService.SearchActivityList(CategoryID, TypeInfo, Area, State, Sort, PageSize, Page);
        }

        public Task<CMSExtend_Activity> SearchActivityEntity(string id)
        {
            // The id is forwarded unchanged. A missing item is not turned into an exception here.
            return restService.SearchActivityEntity(id);
        }

        #endregion

        #region 视听

        public Task<ObservableCollection<CMSExtend_Train>> SearchTrainList(string CategoryID, string TypeInfo, string State, int PageSize, int Page)
        {
            // Same positional pattern as the activity list, but without the Area and Sort filters.
            return restService.SearchTrainList(CategoryID, TypeInfo, State, PageSize, Page);
        }

        public Task<CMSExtend_Train> SearchTrainEntity(string id)
        {
            return restService.SearchTrainEntity(id);
        }

        public Task<ObservableCollection<CMSExtend_TrainCollect>> SearchCollectList(string CategoryID, string State, int PageSize, int Page)
        {
            // Takes no TypeInfo, unlike the neighbouring train and film lists.
            return restService.SearchCollectList(CategoryID, State, PageSize, Page);
        }

        public Task<CMSExtend_TrainCollect> SearchCollectEntity(string id)
        {
            return restService.SearchCollectEntity(id);
        }

        public Task<ObservableCollection<CMSExtend_Film>> SearchFilmList(string CategoryID, string TypeInfo, string State, int PageSize, int Page)
        {
            // Filters go on as CategoryID, TypeInfo, State, then paging.
            return restService.SearchFilmList(CategoryID, TypeInfo, State, PageSize, Page);
        }

        public Task<CMSExtend_Film> SearchFilmEntity(string id)
        {
            return restService.SearchFilmEntity(id);
        }

        #endregion

        #region 典藏

        /// <summary>
        /// 经典导读列表
        /// </summary>
        /// <param name="CategoryID"></param>
        /// <param name="TypeInfo"></param>
        /// <param name="State"></param>
        /// <param name="PageSize"></param>
        /// <param name="Page"></param>
        /// <returns></returns>
        public Task<ObservableCollection<CMSExtend_Book>> SearchBookList(string CategoryID, string TypeInfo, string State, int PageSize, int Page)
        {
            // Forwards the same five arguments in the same order as the film and train lists.
            return restService.SearchBookList(CategoryID, TypeInfo, State, PageSize, Page);
        }

        public Task<CMSExtend_Book> SearchBookEntity(string id)
        {
            return restService.SearchBookEntity(id);
        }

        /// <summary>
        /// 我要读文列表/我要听书列表
        /// </summary>
        /// <param name="SearchType"></param>
        /// <param name="PageSize"></param>
        /// <param name="Page"></param>
        /// <returns></returns>
        public Task<ObservableCollection<CMSExtend_BookExtend.BookEntity>> SearchWXFWList(string SearchType, string Title, int PageSize, int Page)
        {
            // SearchType and Title are forwarded as given. A null or empty Title is not replaced
            // here.
            return restService.SearchWXFWList(SearchType, Title, PageSize, Page);
        }

        public Task<ObservableCollection<CMSExtend_BookExtend.BookEntityDetail>> SearchWXFWEntity(string id, string title)
        {
            // Returns a collection of detail entries rather than a single object. Callers
            // therefore receive a list even when asking by one id and title.
            return restService.SearchWXFWEntity(id, title);
        }

        public Task<ObservableCollection<CMS_Content>> SearchInformationList(int PageSize, int Page)
        {
            // Takes only paging values. No CategoryID is supplied from this layer, unlike
            // SearchContentList.
            return restService.SearchInformationList(PageSize, Page);
        }

        /// <summary>
        /// 档案列表
        /// </summary>
        /// <param name="PageSize"></param>
        /// <param name="Page"></param>
        /// <returns></returns>
        public Task<ObservableCollection<CMS_Content>> SearchDossierList(int PageSize, int Page)
        {
            // Like SearchInformationList, only paging values are forwarded, but to a different
            // rest service method.
            return restService.SearchDossierList(PageSize, Page);
        }

        #endregion

        #region 游览

        public Task<ObservableCollection<CMSExtend_Heritage>> SearchHeritageList(string Level, string TypeInfo, string State, int PageSize, int Page)
        {
            // Filters by Level instead of CategoryID. All three filters are strings passed
            // positionally.
            return restService.SearchHeritageList(Level, TypeInfo, State, PageSize, Page);
        }

        public Task<CMSExtend_Heritage> SearchHeritageEntity(string id)
        {
            return restService.SearchHeritageEntity(id);
        }

        #endregion

        #region 场馆

        /// <summary>
        /// 查询场馆列表
        /// </summary>
        /// <param name="CategoryID"></param>
        /// <param name="TypeInfo"></param>
        /// <param name="PageSize"></param>
        /// <param name="Page"></param>
        public Task<ObservableCollection<CMSExtend_Stadium>> SearchStadiumList(string CategoryID, string TypeInfo, int PageSize, int Page)
        {
            // Has no State filter, unlike most other list methods.
            return restService.SearchStadiumList(CategoryID, TypeInfo, PageSize, Page);
        }

        public Task<CMSExtend_Stadium> SearchStadiumEntity(string id)
        {
            return restService.SearchStadiumEntity(id);
        }

        #endregion

        #region 匠心

        public Task<ObservableCollection<Usr_MemberWorks>> MemberWorkList(string TypeInfo, string Trade, int PageSize, int Page)
        {
            // Filters by TypeInfo and Trade, then paging, in that order.
            return restService.MemberWorkList(TypeInfo, Trade, PageSize, Page);
        }

        public Task<Usr_MemberWorks> MemberWorkEntity(string id)
        {
            return restService.MemberWorkEntity(id);
        }


        #endregion

        #region 杂志和文章

        /// <summary>
        /// 根据栏目搜索资讯中心文章列表
        /// </summary>
        /// <param name="CategoryID"></param>
        /// <param name="PageSize"></param>
        /// <param name="Page"></param>
        /// <returns></returns>
        public Task<ObservableCollection<CMS_Content>> SearchContentList(string CategoryID, int PageSize, int Page)
        {
            return restService.SearchContentList(CategoryID, PageSize, Page);
        }

        public Task<ObservableCollection<CMS_Content>> SearchContentListOrderBySortID(string CategoryID, int PageSize, int Page)
        {
            // Takes the same arguments as SearchContentList and differs only in the IRestService
            // method it calls. The ordering of the results therefore comes from the rest service.
            return restService.SearchContentListOrderBySortID(CategoryID, PageSize, Page);
        }

        public Task<CMS_Content> SearchContentEntity(string id)
        {
            // The id is forwarded unchanged, as in the other entity lookups.
            return restService.SearchContentEntity(id);
        }

        #endregion

        #region 常用接口

        /// <summary>
        /// 内容点赞
        /// </summary>
        /// <param name="id">点赞业务实例编号</param>
        /// <returns>点赞结果</returns>
        public Task<ReturnMessage> Zan(string module, string id)
        {
            // The module argument names the kind of content and id names the item. Both strings go
            // on unchanged, and no Token is passed.
            return restService.Zan(module, id);
        }

        /// <summary>
        /// 内容踩
        /// </summary>
        /// <param name="id">踩业务实例编号</param>
        /// <returns>踩结果</returns>
        public Task<ReturnMessage> Cai(string module, string id)
        {
            // Mirrors Zan, with the same two strings in the same order.
            return restService.Cai(module, id);
        }

        /// <summary>
        /// 内容收藏
        /// </summary>
        /// <param name="id">收藏业务实例编号</param>
        /// <returns>收藏结果</returns>
        public Task<ReturnMessage> Shoucang(string Token, string module, string CategoryID, string id, string MemberCollectionTitle, string MemberCollectionImage, string MemberCollectionUrl)
        {
            // The caller supplies the title, image and url alongside the id. None of these is
            // checked or derived here, and swapping any two still compiles.
            return restService.Shoucang(Token, module, CategoryID, id, MemberCollectionTitle, MemberCollectionImage, MemberCollectionUrl);
        }

        /// <summary>
        /// 预约
        /// </summary>
        /// <param name="id">预约业务实例编号</param>
        /// <returns>预约结果</returns>
        public Task<ReturnMessage> Order(string Token, string module, string CategoryID, string id, string OrderTitle, string OrderImage, string OrderBeginTime, string OrderUrl)
        {
            // OrderBeginTime is a string, so formatting the start time is the caller's job. The
            // eight arguments keep the same positional order as the rest service call.
            return restService.Order(Token, module, CategoryID, id, OrderTitle, OrderImage, OrderBeginTime, OrderUrl);
        }

        /// <summary>
        /// 删除我预约
        /// </summary>
        /// <param name="Token"></param>
        /// <param name="id">订单编号</param>
        /// <returns></returns>
        public Task<ReturnMessage> DeleteMyOrder(string Token, string id)
        {
            // Unlike the collection and message deletes, this one forwards the Token along with
            // the id.
            return restService.DeleteMyOrder(Token, id);
        }

        /// <summary>
        /// 内容评论
        /// </summary>
        /// <returns>发送结果</returns>
        public Task<ReturnMessage> Comment(string Token, string CategoryID, string CategoryType, string TableObject, string InstanceObject, string CommentContent)
        {
            // CategoryType, TableObject and InstanceObject are forwarded as given. CommentList
            // takes an InstanceObject parameter as well.
            return restService.Comment(Token, CategoryID, CategoryType, TableObject, InstanceObject, CommentContent);
        }

        /// <summary>
        /// 搜索评论列表
        /// </summary>
        /// <param name="InstanceObject"></param>
        /// <returns></returns>
        public Task<ObservableCollection<CMS_Comment>> CommentList(string InstanceObject, int PageSize, int Page)
        {
            // Needs no Token, so comments can be listed without a session value from this layer.
            // Paging values pass through unchecked.
            return restService.CommentList(InstanceObject, PageSize, Page);
        }

        #endregion

        
    }
}
