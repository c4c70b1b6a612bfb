/*
 * Wraps the server's Api/WebApi endpoints for the app: every public method builds a URI from
 * App.ServiceUrl, sends exactly one request through the shared HttpClient that the constructor
 * sets up with a Basic authorization header, and turns the reply into a plain result. Commands are
 * POSTs whose body is a flat JSON object built by JsonBody. Reads are GETs that carry their
 * arguments in the query string. Commands return a ReturnMessage whose IsSuccess mirrors the HTTP
 * status and whose Message is the body read as a JSON string. List reads fall back to an empty
 * ObservableCollection, and single-record reads fall back to null; only failures inside each try
 * block are absorbed this way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using Xamarin.Forms;
using Newtonsoft.Json;
using DALVANIX.Models;

namespace DALVANIX.Services
{
    /// <summary>
    /// Implements IRestService with one method per server endpoint. The methods share nothing but
    /// the client field, so once the object is constructed they can be called in any order. No
    /// method keeps a login token or other session state on the instance, so every token-based call
    /// needs the caller to pass the token in again.
    /// </summary>
    public class RestService : IRestService
    {
        /// <summary>
        /// Created once in the constructor and reused by every request below. The authorization
        /// header and the buffer limit set there therefore apply to all calls made through this
        /// instance, including calls that run at the same time.
        /// </summary>
        HttpClient client;

        /// <summary>
        /// 构造函数
        /// </summary>
        public RestService()
        {
            // Basic authentication expects the user name and the password joined by a single colon
            // before encoding. This pair is fixed in the constructor and is the same for every
            // user. It is separate from the per-user Token values that individual methods put in
            // their query strings or bodies.
            string authInfo = string.Format("{0}:{1}", "<API_USER>", "<API_PASSWORD>");
            // The Basic scheme carries the Base64 of the UTF-8 bytes. For example, "a:b" is the
            // bytes 61 3A 62, which regroup into the 6-bit values 24, 19, 41, 34 and encode as
            // "YTpi".
            authInfo = Convert.ToBase64String(Encoding.UTF8.GetBytes(authInfo));

            client = new HttpClient();
            // Caps the number of response bytes the client will buffer at 256000. A larger reply
            // makes the request throw, and each method's catch turns that into its own failure
            // result. An image over that size, for instance, comes back from GetImage as null, and
            // an oversized list comes back empty.
            client.MaxResponseContentBufferSize = 256000;
            // Set on DefaultRequestHeaders so that the header goes out with every GET and POST
            // below without each method having to add it.
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", authInfo);
        }

        /// <summary>
        /// Builds the flat JSON object that every POST method in this class sends as its body, from
        /// alternating key and value arguments. Keys sit at even indexes and each value at the next
        /// odd index. The loop stops when no value follows a key, so an odd trailing key is
        /// dropped. With ("id", "7", "x"), the loop runs once at i = 0; at i = 2 the test 3 &lt; 3
        /// fails, and the result is {"id":"7"}.
        /// </summary>
        private static StringContent JsonBody(params string[] pairs)
        {
            var body = new Dictionary<string, string>();
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                // Assigning through the indexer, rather than calling Add, means a repeated key
                // keeps its last value instead of throwing. A null value is stored as an empty
                // string, so the server receives every key the caller listed. A null key would
                // still throw from the dictionary, but every caller passes literal keys.
                body[pairs[i]] = pairs[i + 1] ?? "";
            }
            // StringContent built from a string alone is sent as text/plain with UTF-8 encoding.
            // The body text is the serialized object, for example
            // {"module":"CMS_Content","id":"12"} for a Zan call.
            return new StringContent(JsonConvert.SerializeObject(body));
        }

        #region 系统基础
        /// <summary>
        /// 发送验证码
        /// </summary>
        /// <param name="telephone">手机号</param>
        /// <returns></returns>
        public async Task<ReturnMessage> SMSCode(string telephone)
        {
            // The telephone number travels only in the query string of a GET. The Uri is built
            // before the try block, so a base address that Uri cannot parse throws to the caller
            // instead of becoming a failed ReturnMessage. The same holds for every method in this
            // class.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SMSCode?telephone={0}", telephone));
            try
            {
                // By default GetAsync waits until the whole body has been buffered. That is when
                // the 256000-byte limit is checked, so an oversized reply throws here rather than
                // at the later read.
                HttpResponseMessage response = await client.GetAsync(uri);
                ReturnMessage message = new ReturnMessage();
                // IsSuccess follows only the HTTP status and is true for 2xx. The body is read in
                // either case, so a 4xx or 5xx reply still delivers the server's text in Message.
                message.IsSuccess = response.IsSuccessStatusCode;
                string content = await response.Content.ReadAsStringAsync();
                // The body is parsed as a JSON string literal, so a reply of "sent" in quotes
                // yields sent. A body that is not a JSON string makes DeserializeObject throw. The
                // catch then reports IsSuccess false even when the status was 2xx.
                message.Message = JsonConvert.DeserializeObject<string>(content);
                return message;
            }
            catch (Exception ex)
            {
                // Network errors, timeouts, the buffer limit and parse errors inside the try all
                // end here. The caller then sees the exception's own message in place of the
                // server's text.
                return new ReturnMessage() { IsSuccess=false,Message=ex.Message};
            }
        }

        /// <summary>
        /// 获取后台的图片
        /// </summary>
        /// <param name="url">文件的完整路径</param>
        /// <returns></returns>
        public async Task<byte[]> GetImage(string url)
        {
            // The file path goes to the GetImage endpoint as a query value, not as a direct
            // download. The request therefore passes through the shared client with its Basic
            // header and its buffer limit.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/GetImage?url={0}",url));
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    // The bytes are returned exactly as received, with no decoding or conversion.
                    return await response.Content.ReadAsByteArrayAsync();
                }
            }
            catch (Exception ex)
            {
            }

            // Reached both for a non-2xx status and for any exception, including an image over the
            // buffer limit. Null therefore means no image, whatever the cause.
            return null;
        }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        /// <returns></returns>
        public async Task<string> GetLastVersion()
        {
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/GetLastVersion"));
            try
            {
                // This GET does not check the status code. The body of any reply, error or not, is
                // passed straight to the JSON string parse below.
                HttpResponseMessage response = await client.GetAsync(uri);
                string date = await response.Content.ReadAsStringAsync();
                // A reply whose body is a JSON string, such as a quoted timestamp, is returned as
                // that text.
                return JsonConvert.DeserializeObject<string>(date);
            }
            catch (Exception ex)
            {
                // Any exception, including a body that is not a JSON string, yields an empty
                // string. Callers that compare this value should treat "" as no answer rather than
                // as a version.
                return "";
            }
        }
        #endregion

        #region 会员中心
        /// <summary>
        /// 忘记密码
        /// </summary>
        /// <param name="LoginID"></param>
        /// <param name="LoginPwd"></param>
        /// <param name="Code">短信验证码，由服务端校验</param>
        /// <returns></returns>
        public async Task<ReturnMessage> FindPwd(string LoginID, string LoginPwd, string Code)
        {
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/FindPwd"));
            // The body is built before the try block. JsonBody turns a null LoginID, LoginPwd or
            // Code into an empty string, so the server always receives all three keys, even when
            // the caller leaves one unset.
            StringContent content = JsonBody("LoginID", LoginID, "LoginPwd", LoginPwd, "Code", Code);
            try
            {
                HttpResponseMessage response = await client.PostAsync(uri, content);
                ReturnMessage message = new ReturnMessage();
                // As in every command below, IsSuccess reflects only the HTTP status. Whether the
                // password was actually reset is whatever the server says in its reply text.
                message.IsSuccess = response.IsSuccessStatusCode;
                string data = await response.Content.ReadAsStringAsync();
                message.Message = JsonConvert.DeserializeObject<string>(data);
                return message;
            }
            catch(Exception ex)
            {
                return new ReturnMessage() { IsSuccess=false,Message = ex.Message};
            }
        }

        /// <summary>
        /// 登陆
        /// </summary>
        /// <param name="LoginID">账号</param>
        /// <param name="LoginPwd">MD5加密后的密码</param>
        /// <returns></returns>
        public async Task<ReturnMessage> Login(string LoginID, string LoginPwd)
        {
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/Login"));
            // Only LoginID and LoginPwd are posted. Whatever the server sends back on success
            // reaches the caller only as the Message string, because this method stores nothing on
            // the instance.
            StringContent content = JsonBody("LoginID", LoginID, "LoginPwd", LoginPwd);
            try
            {
                HttpResponseMessage response = await client.PostAsync(uri, content);
                ReturnMessage message = new ReturnMessage();
                // A rejected login shows up as a non-2xx status, with the server's reason in
                // Message. An exception shows up as IsSuccess false with the exception text
                // instead.
                message.IsSuccess = response.IsSuccessStatusCode;
                string data = await response.Content.ReadAsStringAsync();
                message.Message = JsonConvert.DeserializeObject<string>(data);
                return message;
            }
            catch (Exception ex)
            {
                return new ReturnMessage() { IsSuccess=false,Message=ex.Message};
            }
        }

        /// <summary>
        /// 注册
        /// </summary>
        /// <param name="LoginID"></param>
        /// <param name="LoginPwd"></param>
        /// <param name="address"></param>
        /// <param name="cardid"></param>
        /// <param name="name"></param>
        /// <param name="Code">短信验证码，由服务端校验</param>
        /// <returns></returns>
        public async Task<ReturnMessage> Register(string LoginID, string LoginPwd,string address,string cardid,string name,string Code)
        {
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/Register"));
            // All six arguments go into one JSON object, and the keys keep the casing written
            // here. For example, LoginID and Code are mixed-case, while address, cardid and name
            // are lower-case.
            StringContent content = JsonBody("LoginID", LoginID, "LoginPwd", LoginPwd, "address", address, "cardid", cardid, "name", name, "Code", Code);
            try
            {
                HttpResponseMessage response = await client.PostAsync(uri, content);
                ReturnMessage message = new ReturnMessage();
                message.IsSuccess = response.IsSuccessStatusCode;
                string data = await response.Content.ReadAsStringAsync();
                message.Message = JsonConvert.DeserializeObject<string>(data);
                return message;
            }
            catch (Exception ex)
            {
                return new ReturnMessage() { IsSuccess=false,Message=ex.Message};
            }
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="Token">用户token</param>
        /// <param name="LoginPwd">MD5密码</param>
        /// <returns></returns>
        public async Task<ReturnMessage> UpdatePassword(string Token, string LoginPwd)
        {
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/UpdatePassword"));
            // The token identifies the user inside the JSON body rather than in a header. Every
            // token-based POST in this class works the same way.
            StringContent content = JsonBody("Token", Token, "LoginPwd", LoginPwd);
            try
            {
                HttpResponseMessage response = await client.PostAsync(uri, content);
                ReturnMessage message = new ReturnMessage();
                message.IsSuccess = response.IsSuccessStatusCode;
                string data = await response.Content.ReadAsStringAsync();
                message.Message = JsonConvert.DeserializeObject<string>(data);
                return message;
            }
            catch (Exception ex)
            {
                return new ReturnMessage() { IsSuccess = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// 修改会员资料
        /// </summary>
        /// <param name="Token">用户token</param>
        /// <param name="entity">编辑用户实体</param>
        /// <returns></returns>
        public async Task<ReturnMessage> UpdateMemberInfo(string Token, Usr_Member entity)
        {
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/UpdateMemberInfo"));
            // Convert.ToString turns each member field into text, whatever its type, and JsonBody
            // then maps a null to an empty string. An unset field is therefore posted as "" rather
            // than being left out. The entity is read here, before the try block, so a null entity
            // throws NullReferenceException to the caller instead of returning a failed
            // ReturnMessage.
            StringContent content = JsonBody("Token", Token,
                "MemberAddress", Convert.ToString(entity.MemberAddress),
                "MemberCardID", Convert.ToString(entity.MemberCardID),
                "MemberName", Convert.ToString(entity.MemberName),
                "MemberAge", Convert.ToString(entity.MemberAge),
                "MemberSex", Convert.ToString(entity.MemberSex),
                "MemberSign", Convert.ToString(entity.MemberSign));
            try
            {
                HttpResponseMessage response = await client.PostAsync(uri, content);
                ReturnMessage message = new ReturnMessage();
                message.IsSuccess = response.IsSuccessStatusCode;
                string data = await response.Content.ReadAsStringAsync();
                message.Message = JsonConvert.DeserializeObject<string>(data);
                return message;
            }
            catch (Exception ex)
            {
                return new ReturnMessage() { IsSuccess = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// 会员预约列表
        /// </summary>
        /// <param name="Token"></param>
        /// <param name="PageSize">每页记录数</param>
        /// <param name="Page">当前页</param>
        /// <returns></returns>
        public async Task<ObservableCollection<Usr_MemberOrder>> SearchMyOrderList(string Token, int PageSize, int Page)
        {
            // Token, page size and page number are inserted into the query through string.Format.
            // The paging values are passed through without any range check, so the server alone
            // decides what a Page of 0 or a negative PageSize means.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchMyOrderList?Token={0}&&PageSize={1}&&Page={2}", Token,PageSize,Page));
            // Starts as an empty collection so that a non-2xx reply or an exception leaves the
            // caller something it can bind to instead of null.
            ObservableCollection<Usr_MemberOrder> entity = new ObservableCollection<Usr_MemberOrder>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    // A successful reply replaces the empty collection outright. If the body is
                    // the JSON literal null, DeserializeObject returns null, and that null is what
                    // this method returns.
                    entity = JsonConvert.DeserializeObject<ObservableCollection<Usr_MemberOrder>>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return entity;
        }
        #endregion
        
        #region 信息互动
        /// <summary>
        /// 点赞
        /// </summary>
        /// <param name="module">模块名称 如：CMS_Content</param>
        /// <param name="id">文章的ID</param>
        /// <returns></returns>
        public async Task<ReturnMessage> Zan(string module, string id)
        {
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/Zan"));
            // The body carries just the module name and the record id, with no Token. The only
            // credential sent is the shared Basic header, which is the same for every user.
            StringContent content = JsonBody("module", module, "id", id);
            try
            {
                HttpResponseMessage response = await client.PostAsync(uri, content);
                ReturnMessage message = new ReturnMessage();
                message.IsSuccess = response.IsSuccessStatusCode;
                string data = await response.Content.ReadAsStringAsync();
                message.Message = JsonConvert.DeserializeObject<string>(data);
                return message;
            }
            catch (Exception ex)
            {
                return new ReturnMessage() { IsSuccess = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// 踩
        /// </summary>
        /// <param name="module">模块名称 如：CMS_Content</param>
        /// <param name="id">文章的ID</param>
        /// <returns></returns>
        public async Task<ReturnMessage> Cai(string module, string id)
        {
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/Cai"));
            // Posts the same two keys as Zan, but to the Cai endpoint. IsSuccess and Message are
            // derived from the reply in the same way.
            StringContent content = JsonBody("module", module, "id", id);
            try
            {
                HttpResponseMessage response = await client.PostAsync(uri, content);
                ReturnMessage message = new ReturnMessage();
                message.IsSuccess = response.IsSuccessStatusCode;
                string data = await response.Content.ReadAsStringAsync();
                message.Message = JsonConvert.DeserializeObject<string>(data);
                return message;
            }
            catch (Exception ex)
            {
                return new ReturnMessage() { IsSuccess = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// 收藏
        /// </summary>
        /// <param name="Token">用户token</param>
        /// <param name="module">模块名称 如：CMS_Content</param>
        /// <param name="id">文章的ID</param>
        /// <returns></returns>
        public async Task<ReturnMessage> Shoucang(string Token, string module, string CategoryID,string id, string MemberCollectionTitle, string MemberCollectionImage, string MemberCollectionUrl)
        {
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/Shoucang"));
            // All seven arguments become keys of one JSON object under their parameter names.
            // CategoryID and the three MemberCollection values arrive exactly as named, and any
            // that are null arrive as empty strings.
            StringContent content = JsonBody("Token", Token, "module", module, "CategoryID", CategoryID, "id", id, "MemberCollectionTitle", MemberCollectionTitle, "MemberCollectionImage", MemberCollectionImage, "MemberCollectionUrl", MemberCollectionUrl);
            try
            {
                HttpResponseMessage response = await client.PostAsync(uri, content);
                ReturnMessage message = new ReturnMessage();
                message.IsSuccess = response.IsSuccessStatusCode;
                string data = await response.Content.ReadAsStringAsync();
                message.Message = JsonConvert.DeserializeObject<string>(data);
                return message;
            }
            catch (Exception ex)
            {
                return new ReturnMessage() { IsSuccess = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// 购买
        /// </summary>
        /// <param name="Token">用户token</param>
        /// <param name="module">模块名称 如：CMS_Content</param>
        /// <param name="id">文章的ID</param>
        /// <returns></returns>
        public async Task<ReturnMessage> Order(string Token, string module, string CategoryID,string id, string OrderTitle, string OrderImage,string OrderBeginTime, string OrderUrl)
        {
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/Order"));
            // OrderBeginTime is already a string, so it is posted exactly as the caller formatted
            // it. Nothing here parses or reformats the date.
            StringContent content = JsonBody("Token", Token, "module", module, "CategoryID", CategoryID, "id", id, "OrderTitle", OrderTitle, "OrderImage", OrderImage, "OrderBeginTime", OrderBeginTime, "OrderUrl", OrderUrl);
            try
            {
                HttpResponseMessage response = await client.PostAsync(uri, content);
                ReturnMessage message = new ReturnMessage();
                message.IsSuccess = response.IsSuccessStatusCode;
                string data = await response.Content.ReadAsStringAsync();
                message.Message = JsonConvert.DeserializeObject<string>(data);
                return message;
            }
            catch (Exception ex)
            {
                return new ReturnMessage() { IsSuccess = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// 取消已预约订单
        /// </summary>
        /// <param name="Token">用户token</param>
        /// <param name="id">订单ID</param>
        /// <returns></returns>
        public async Task<ReturnMessage> DeleteMyOrder(string Token, string id)
        {
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/DeleteMyOrder"));
            // Token and the order id are the only keys. As with the other commands, a non-2xx
            // status leaves IsSuccess false but still carries the server's text in Message.
            StringContent content = JsonBody("Token", Token, "id", id);
            try
            {
                HttpResponseMessage response = await client.PostAsync(uri, content);
                ReturnMessage message = new ReturnMessage();
                message.IsSuccess = response.IsSuccessStatusCode;
                string data = await response.Content.ReadAsStringAsync();
                message.Message = JsonConvert.DeserializeObject<string>(data);
                return message;
            }
            catch (Exception ex)
            {
                return new ReturnMessage() { IsSuccess = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// 发表评论
        /// </summary>
        /// <param name="Token">用户token</param>
        /// <param name="CommentContent">评论内容</param>
        /// <returns></returns>
        public async Task<ReturnMessage> Comment(string Token,string CategoryID,string CategoryType, string TableObject,string InstanceObject,string CommentContent)
        {
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/Comment"));
            // The comment text is posted together with CategoryID, CategoryType, TableObject and
            // InstanceObject. Because it sits in the JSON body, quotes or line breaks in the text
            // are escaped by the serializer. CommentList reads comments back using a parameter
            // with the same InstanceObject name.
            StringContent content = JsonBody("Token", Token, "CategoryID", CategoryID, "CategoryType", CategoryType, "TableObject", TableObject, "InstanceObject", InstanceObject, "CommentContent", CommentContent);
            try
            {
                HttpResponseMessage response = await client.PostAsync(uri, content);
                ReturnMessage message = new ReturnMessage();
                message.IsSuccess = response.IsSuccessStatusCode;
                string data = await response.Content.ReadAsStringAsync();
                message.Message = JsonConvert.DeserializeObject<string>(data);
                return message;
            }
            catch (Exception ex)
            {
                return new ReturnMessage() { IsSuccess = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// 评论列表
        /// </summary>
        /// <param name="InstanceObject"></param>
        /// <param name="PageSize"></param>
        /// <param name="Page"></param>
        /// <returns></returns>
        public async Task<ObservableCollection<CMS_Comment>> CommentList(string InstanceObject, int PageSize, int Page)
        {
            // Comments are listed by InstanceObject alone, with paging and no Token. The usual
            // list rules apply: the result is empty on a non-2xx reply or an exception, and null
            // for a JSON null body.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/CommentList?InstanceObject={0}&&PageSize={1}&&Page={2}", InstanceObject,PageSize,Page));
            ObservableCollection<CMS_Comment> entity = new ObservableCollection<CMS_Comment>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    entity = JsonConvert.DeserializeObject<ObservableCollection<CMS_Comment>>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return entity;
        }
        #endregion

        #region 会员中心
        /// <summary>
        /// 获取幻灯片
        /// </summary>
        /// <param name="CategoryID">栏目ID</param>
        /// <returns></returns>
        public async Task<ObservableCollection<Sys_Banner>> SearchBannerList(string CategoryID)
        {
            // There is no paging here. Every banner for the CategoryID comes back in one reply,
            // and that whole reply has to fit within the client's 256000-byte buffer limit.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchBannerList?CategoryID={0}", CategoryID));
            ObservableCollection<Sys_Banner> entity = new ObservableCollection<Sys_Banner>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    entity = JsonConvert.DeserializeObject<ObservableCollection<Sys_Banner>>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return entity;
        }

        /// <summary>
        /// 查询用户实体
        /// </summary>
        /// <param name="Token">用户token</param>
        /// <returns></returns>
        public async Task<Usr_Member> SearchUserEntity(string Token)
        {
            // No default object is prepared, so a non-2xx reply, a thrown exception or a JSON null
            // body all return null. Callers must check for null before reading fields of the
            // member.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchUserEntity?Token={0}", Token));
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    // Returns from inside the try, so the final return null is reached only on the
                    // failure paths.
                    return JsonConvert.DeserializeObject<Usr_Member>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }

        /// <summary>
        /// 会员收藏列表
        /// </summary>
        /// <param name="Token"></param>
        /// <param name="PageSize">每页记录数</param>
        /// <param name="Page">当前页</param>
        /// <returns></returns>
        public async Task<ObservableCollection<Usr_MemberCollection>> MemberCollectionList(string Token, int PageSize, int Page)
        {
            // The endpoint is named MemberCollection, not MemberCollectionList. Token, PageSize
            // and Page fill placeholders 0, 1 and 2 in that order.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/MemberCollection?Token={0}&&PageSize={1}&&Page={2}", Token, PageSize, Page));
            ObservableCollection<Usr_MemberCollection> entity = new ObservableCollection<Usr_MemberCollection>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    entity = JsonConvert.DeserializeObject<ObservableCollection<Usr_MemberCollection>>(content);
                }
            }
            catch (Exception ex)
            {
            }
            return entity;
        }

        /// <summary>
        /// 删除收藏
        /// </summary>
        /// <param name="id">收藏的ID</param>
        /// <returns></returns>
        public async Task<ReturnMessage> MemberCollectionDelete(string id)
        {
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/MemberCollectionDelete"));
            // Only the collection id is posted, with no Token; the one credential sent is the
            // shared Basic header. The result is built the same way as for every other command.
            StringContent content = JsonBody("id", id);
            try
            {
                HttpResponseMessage response = await client.PostAsync(uri, content);
                ReturnMessage message = new ReturnMessage();
                message.IsSuccess = response.IsSuccessStatusCode;
                string data = await response.Content.ReadAsStringAsync();
                message.Message = JsonConvert.DeserializeObject<string>(data);
                return message;
            }
            catch (Exception ex)
            {
                return new ReturnMessage() { IsSuccess=false,Message=ex.Message};
            }
        }

        /// <summary>
        /// 消息中心列表
        /// </summary>
        /// <param name="Token"></param>
        /// <param name="PageSize">每页记录数</param>
        /// <param name="Page">当前页</param>
        /// <returns></returns>
        public async Task<ObservableCollection<Usr_Message>> MemberMessageList(string Token, int PageSize, int Page)
        {
            // The endpoint is named MemberMessage. The method otherwise follows the paged list
            // pattern, starting empty and being replaced only by a 2xx body.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/MemberMessage?Token={0}&&PageSize={1}&&Page={2}", Token, PageSize, Page));
            ObservableCollection<Usr_Message> entity = new ObservableCollection<Usr_Message>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    entity = JsonConvert.DeserializeObject<ObservableCollection<Usr_Message>>(content);
                }
            }
            catch (Exception ex)
            {
            }
            return entity;
        }

        /// <summary>
        /// 获取未读的消息记录数
        /// </summary>
        /// <param name="Token"></param>
        /// <returns></returns>
        public async Task<int> MemberMessageUnRead(string Token)
        {
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/MemberMessageUnRead?Token={0}", Token));
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    // The raw body, not a JSON-decoded value, goes to int.Parse. A body of 3
                    // yields 3. A quoted "3", non-numeric text or a number beyond int range
                    // throws, and that lands in the catch.
                    return int.Parse(content);
                }
            }
            catch (Exception ex)
            {
            }
            // Reached for a non-2xx status and for any exception. A result of 0 therefore cannot
            // be told apart from a real count of zero unread messages.
            return 0;
        }

        /// <summary>
        /// 删除消息记录
        /// </summary>
        /// <param name="id">消息的ID</param>
        /// <returns></returns>
        public async Task<ReturnMessage> MemberMessageDelete(string id)
        {
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/MemberMessageDelete"));
            // As with MemberCollectionDelete, only the message id is posted and no Token is sent.
            StringContent content = JsonBody("id", id);
            try
            {
                HttpResponseMessage response = await client.PostAsync(uri, content);
                ReturnMessage message = new ReturnMessage();
                message.IsSuccess = response.IsSuccessStatusCode;
                string data = await response.Content.ReadAsStringAsync();
                message.Message = JsonConvert.DeserializeObject<string>(data);
                return message;
            }
            catch (Exception ex)
            {
                return new ReturnMessage() { IsSuccess = false, Message = ex.Message };
            }
        }
        #endregion
        
        #region 朋友
        /// <summary>
        /// 获取我的朋友列表
        /// </summary>
        /// <param name="Token"></param>
        /// <param name="PageSize"></param>
        /// <param name="Page"></param>
        /// <returns></returns>
        public async Task<ObservableCollection<Usr_Member>> SearchMyFriendList(string Token,int PageSize, int Page)
        {
            // Sends the caller's Token with paging. SearchFriendList below instead queries by
            // LoginID, without a token and without paging.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchMyFriendList?Token={0}&&PageSize={1}&&Page={2}", Token,PageSize,Page));
            ObservableCollection<Usr_Member> entity = new ObservableCollection<Usr_Member>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    entity = JsonConvert.DeserializeObject<ObservableCollection<Usr_Member>>(content);
                }
            }
            catch (Exception ex)
            {
            }
            return entity;
        }
        /// <summary>
        /// 查询朋友的列表
        /// </summary>
        /// <param name="LoginID"></param>
        /// <returns></returns>
        public async Task<ObservableCollection<Usr_Member>> SearchFriendList(string LoginID)
        {
            // Queries by LoginID with no paging and no Token. The whole result must fit within the
            // client's buffer limit, or the method returns the empty collection.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchFriendList?LoginID={0}", LoginID));
            ObservableCollection<Usr_Member> entity = new ObservableCollection<Usr_Member>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    entity = JsonConvert.DeserializeObject<ObservableCollection<Usr_Member>>(content);
                }
            }
            catch (Exception ex)
            {
            }
            return entity;
        }

        /// <summary>
        /// 添加好友(弹出确认框后调用)
        /// </summary>
        /// <param name="Token">用户token</param>
        /// <param name="MyFriendID">朋友memberid</param>
        /// <returns></returns>
        public async Task<ReturnMessage> AddFriend(string Token, string MyFriendID)
        {
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/AddFriend"));
            // Posts the same two keys as DeleteFriend, Token and MyFriendID. Only the endpoint
            // decides whether the friendship is requested or removed.
            StringContent content = JsonBody("Token", Token, "MyFriendID", MyFriendID);
            try
            {
                HttpResponseMessage response = await client.PostAsync(uri, content);
                ReturnMessage message = new ReturnMessage();
                message.IsSuccess = response.IsSuccessStatusCode;
                string data = await response.Content.ReadAsStringAsync();
                message.Message = JsonConvert.DeserializeObject<string>(data);
                return message;
            }
            catch (Exception ex)
            {
                return new ReturnMessage() {IsSuccess=false,Message = ex.Message};
            }
        }

        /// <summary>
        /// 添加好友操作
        /// </summary>
        /// <param name="Token">用户token</param>
        /// <param name="MyFriendID">朋友memberid</param>
        /// <param name="State">0删除好友 2:拒绝加为好友 4:同意加为好友</param>
        /// <returns></returns>
        public async Task<ReturnMessage> AddFriendOperate(string Token, string MyFriendID,string State)
        {
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/AddFriendOperate"));
            // State is a string, so the codes listed above are posted as text such as "4", not as
            // JSON numbers. Nothing here checks that State is one of the documented codes.
            StringContent content = JsonBody("Token", Token, "MyFriendID", MyFriendID, "State", State);
            try
            {
                HttpResponseMessage response = await client.PostAsync(uri, content);
                ReturnMessage message = new ReturnMessage();
                message.IsSuccess = response.IsSuccessStatusCode;
                string data = await response.Content.ReadAsStringAsync();
                message.Message = JsonConvert.DeserializeObject<string>(data);
                return message;
            }
            catch (Exception ex)
            {
                return new ReturnMessage() { IsSuccess=false,Message=ex.Message};
            }
        }

        /// <summary>
        /// 删除好友
        /// </summary>
        /// <param name="Token">用户token</param>
        /// <param name="MyFriendID">朋友memberid</param>
        /// <returns></returns>
        public async Task<ReturnMessage> DeleteFriend(string Token, string MyFriendID)
        {
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/DeleteFriend"));
            // The AddFriendOperate doc lists State 0 as deleting a friend as well. This method
            // reaches a separate DeleteFriend endpoint with a body that has no State key.
            StringContent content = JsonBody("Token", Token, "MyFriendID", MyFriendID);
            try
            {
                HttpResponseMessage response = await client.PostAsync(uri, content);
                ReturnMessage message = new ReturnMessage();
                message.IsSuccess = response.IsSuccessStatusCode;
                string data = await response.Content.ReadAsStringAsync();
                message.Message = JsonConvert.DeserializeObject<string>(data);
                return message;
            }
            catch (Exception ex)
            {
                return new ReturnMessage() {IsSuccess=false,Message = ex.Message};
            }
        }

        /// <summary>
        /// 获取与好友的聊天记录
        /// </summary>
        /// <param name="Token">用户token</param>
        /// <param name="myFriendID">朋友memberid</param>
        /// <param name="PageSize"></param>
        /// <param name="Page"></param>
        /// <returns></returns>
        public async Task<ObservableCollection<Usr_Message>> SearchMyFriendMessageList(string Token,string myFriendID, int PageSize, int Page)
        {
            // Sends four query values: Token, the friend's member id under the key myFriendID
            // (with a lower-case m, unlike the MyFriendID key in the POST bodies), then page size
            // and page.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchMyFriendMessageList?Token={0}&&myFriendID={1}&&PageSize={2}&&Page={3}", Token, myFriendID, PageSize, Page));
            ObservableCollection<Usr_Message> entity = new ObservableCollection<Usr_Message>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    entity = JsonConvert.DeserializeObject<ObservableCollection<Usr_Message>>(content);
                }
            }
            catch (Exception ex)
            {
            }
            return entity;
        }

        /// <summary>
        /// 获取与好友在若干天之前的聊天记录
        /// </summary>
        /// <param name="Token">用户token</param>
        /// <param name="myFriendID">朋友memberid</param>
        /// <param name="beginDate">开始时间</param>
        /// <returns></returns>
        public async Task<ObservableCollection<Usr_Message>> SearchFriendMessageListByBeginDate(string Token, string myFriendID,DateTime beginDate)
        {
            // string.Format writes beginDate using the current culture's default DateTime format,
            // which includes the time part. The exact query text therefore depends on the device's
            // culture settings.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchFriendMessageListByBeginDate?Token={0}&&myFriendID={1}&&beginDate={2}", Token, myFriendID, beginDate));
            ObservableCollection<Usr_Message> entity = new ObservableCollection<Usr_Message>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    // Messages come back as Usr_Message, the same type MemberMessageList uses, so
                    // one view model shape can hold both kinds of result.
                    entity = JsonConvert.DeserializeObject<ObservableCollection<Usr_Message>>(content);
                }
            }
            catch (Exception ex)
            {
            }
            return entity;
        }

        /// <summary>
        /// 发送信息给好友
        /// </summary>
        /// <param name="Token">用户token</param>
        /// <param name="MyFriendID">朋友memberid</param>
        /// <param name="Message">消息内容</param>
        /// <returns></returns>
        public async Task<ReturnMessage> AddMessage(string Token, string MyFriendID,string Message)
        {
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/AddMessage"));
            // The message text goes in the JSON body, where the serializer escapes it. A null
            // message is posted as an empty string.
            StringContent content = JsonBody("Token", Token, "MyFriendID", MyFriendID, "Message", Message);
            try
            {
                HttpResponseMessage response = await client.PostAsync(uri, content);
                ReturnMessage message = new ReturnMessage();
                message.IsSuccess = response.IsSuccessStatusCode;
                string data = await response.Content.ReadAsStringAsync();
                message.Message = JsonConvert.DeserializeObject<string>(data);
                return message;
            }
            catch (Exception ex)
            {
                return new ReturnMessage() {IsSuccess = false,Message = ex.Message };
            }
        }
        #endregion

        public async Task<ObservableCollection<RecommendModel>> SearchRecommendList(string Token)
        {
            // Fetches RecommendModel items for the given Token in one unpaged reply. The method
            // starts with an empty collection and replaces it only on a 2xx reply.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchRecommendList?Token={0}",Token));
            ObservableCollection<RecommendModel> entity = new ObservableCollection<RecommendModel>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    entity = JsonConvert.DeserializeObject<ObservableCollection<RecommendModel>>(content);
                }
            }
            catch (Exception ex)
            {
            }
            return entity;
        }

        /// <summary>
        /// 文惠活动列表
        /// </summary>
        /// <param name="CategoryID">栏目ID</param>
        /// <param name="TypeInfo">活动类型</param>
        /// <param name="Area">活动区域</param>
        /// <param name="State">结束状态 0未结束  1已结束</param>
        /// <param name="Sort">排序 0按活动时间  1按拥抱值</param>
        /// <param name="PageSize">记录数</param>
        /// <param name="Page">页码</param>
        /// <returns></returns>
        public async Task<ObservableCollection<CMSExtend_Activity>> SearchActivityList(string CategoryID, string TypeInfo,string Area,string State,string Sort, int PageSize, int Page)
        {
            // TypeInfo is sent under the query key Type. The seven values fill placeholders 0 to 6
            // in order, so adding a parameter means renumbering the format string and the argument
            // list together.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchActivityList?CategoryID={0}&&Type={1}&&Area={2}&&State={3}&&Sort={4}&&PageSize={5}&&Page={6}", CategoryID, TypeInfo, Area,State,Sort,PageSize, Page));
            ObservableCollection<CMSExtend_Activity> entity = new ObservableCollection<CMSExtend_Activity>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    entity = JsonConvert.DeserializeObject<ObservableCollection<CMSExtend_Activity>>(content);
                }
            }
            catch (Exception ex)
            {
            }
            return entity;
        }


        /// <summary>
        /// 文惠活动详情
        /// </summary>
        /// <param name="id">文惠活动ID</param>
        /// <returns></returns>
        public async Task<CMSExtend_Activity> SearchActivityEntity(string id)
        {
            // Looks the activity up by id alone. The method returns null, not an empty
            // CMSExtend_Activity, for a non-2xx reply, an exception or a JSON null body.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchActivityEntity?id={0}", id));
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<CMSExtend_Activity>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }

        /// <summary>
        /// 演出列表
        /// </summary>
        /// <param name="CategoryID">栏目ID</param>
        /// <param name="TypeInfo">演出类型</param>
        /// <param name="State">结束状态 0未结束  1已结束</param>
        /// <param name="PageSize">记录数</param>
        /// <param name="Page">页码</param>
        /// <returns></returns>
        public async Task<ObservableCollection<CMSExtend_Train>> SearchTrainList(string CategoryID, string TypeInfo, string State, int PageSize, int Page)
        { 
            // Has the same shape as SearchActivityList, but without Area and Sort. Placeholders 0
            // to 4 take CategoryID, TypeInfo (as Type), State, PageSize and Page.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchTrainList?CategoryID={0}&&Type={1}&&State={2}&&PageSize={3}&&Page={4}",
                CategoryID, TypeInfo, State,   PageSize, Page));
            ObservableCollection<CMSExtend_Train> entity = new ObservableCollection<CMSExtend_Train>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    entity = JsonConvert.DeserializeObject<ObservableCollection<CMSExtend_Train>>(content);
                }
            }
            catch (Exception ex)
            {
            }
            return entity;
        }


        /// <summary>
        /// 演出详情
        /// </summary>
        /// <param name="id">演出ID</param>
        /// <returns></returns>
        public async Task<CMSExtend_Train> SearchTrainEntity(string id)
        {
            // Calls the SearchTrainDetail endpoint, whose name differs from this method's. Returns
            // null on failure, like the other single-record reads.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchTrainDetail?id={0}", id));
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<CMSExtend_Train>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }


        /// <summary>
        /// 通知公告列表
        /// </summary>
        /// <param name="CategoryID">栏目ID</param>
        /// <param name="State">结束状态 0未结束  1已结束</param>
        /// <param name="PageSize">记录数</param>
        /// <param name="Page">页码</param>
        /// <returns></returns>
        public async Task<ObservableCollection<CMSExtend_TrainCollect>> SearchCollectList(string CategoryID,  string State, int PageSize, int Page)
        {
            // Filters by CategoryID and State only; this list has no type parameter. Placeholders
            // 0 to 3 take CategoryID, State, PageSize and Page.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchCollectList?CategoryID={0}&&State={1}&&PageSize={2}&&Page={3}",
                CategoryID,  State, PageSize, Page));
            ObservableCollection<CMSExtend_TrainCollect> entity = new ObservableCollection<CMSExtend_TrainCollect>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    entity = JsonConvert.DeserializeObject<ObservableCollection<CMSExtend_TrainCollect>>(content);
                }
            }
            catch (Exception ex)
            {
            }
            return entity;
        }


        /// <summary>
        /// 通知公告详情
        /// </summary>
        /// <param name="id">通知公告ID</param>
        /// <returns></returns>
        public async Task<CMSExtend_TrainCollect> SearchCollectEntity(string id)
        {
            // Calls the SearchCollectDetail endpoint and returns a single CMSExtend_TrainCollect,
            // or null on failure.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchCollectDetail?id={0}", id));
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<CMSExtend_TrainCollect>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }


        /// <summary>
        /// 系列电影列表
        /// </summary>
        /// <param name="CategoryID">栏目ID</param>
        /// <param name="TypeInfo">电影类型</param>
        /// <param name="State">结束状态 0未结束  1已结束</param>
        /// <param name="PageSize">记录数</param>
        /// <param name="Page">页码</param>
        /// <returns></returns>
        public async Task<ObservableCollection<CMSExtend_Film>> SearchFilmList(string CategoryID, string TypeInfo, string State, int PageSize, int Page)
        {
            // Uses the same query layout as SearchTrainList (CategoryID, Type, State, PageSize,
            // Page) against the SearchFilmList endpoint.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchFilmList?CategoryID={0}&&Type={1}&&State={2}&&PageSize={3}&&Page={4}",
                CategoryID, TypeInfo, State, PageSize, Page));
            ObservableCollection<CMSExtend_Film> entity = new ObservableCollection<CMSExtend_Film>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    entity = JsonConvert.DeserializeObject<ObservableCollection<CMSExtend_Film>>(content);
                }
            }
            catch (Exception ex)
            {
            }
            return entity;
        }


        /// <summary>
        /// 系列电影详情
        /// </summary>
        /// <param name="id">系列电影ID</param>
        /// <returns></returns>
        public async Task<CMSExtend_Film> SearchFilmEntity(string id)
        {
            // Here the endpoint name matches the method's. As elsewhere, the result is null on a
            // non-2xx reply or an exception.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchFilmEntity?id={0}", id));
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<CMSExtend_Film>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }

        /// <summary>
        /// 书香文化列表
        /// </summary>
        /// <param name="CategoryID">栏目ID</param>
        /// <param name="TypeInfo">书籍类型</param>
        /// <param name="State">结束状态 0未结束  1已结束</param>
        /// <param name="PageSize">记录数</param>
        /// <param name="Page">页码</param>
        /// <returns></returns>
        public async Task<ObservableCollection<CMSExtend_Book>> SearchBookList(string CategoryID, string TypeInfo, string State, int PageSize, int Page)
        {
            // Uses the same five-placeholder layout as SearchFilmList, with TypeInfo again sent as
            // Type.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchBookList?CategoryID={0}&&Type={1}&&State={2}&&PageSize={3}&&Page={4}",
                CategoryID, TypeInfo, State,   PageSize, Page));
            ObservableCollection<CMSExtend_Book> entity = new ObservableCollection<CMSExtend_Book>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    entity = JsonConvert.DeserializeObject<ObservableCollection<CMSExtend_Book>>(content);
                }
            }
            catch (Exception ex)
            {
            }
            return entity;
        }


        /// <summary>
        /// 书香文化详情
        /// </summary>
        /// <param name="id">书香文化ID</param>
        /// <returns></returns>
        public async Task<CMSExtend_Book> SearchBookEntity(string id)
        {
            // Returns a single CMSExtend_Book, or null when the request fails or the body is JSON
            // null.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchBookEntity?id={0}", id));
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<CMSExtend_Book>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }

        /// <summary>
        /// 文物鲸宝列表
        /// </summary>
        /// <param name="SearchType">搜索类型</param>
        /// <param name="Title">搜索标题</param>
        /// <param name="PageSize">记录数</param>
        /// <param name="Page">页码</param>
        /// <returns></returns>
        public async Task<ObservableCollection<CMSExtend_BookExtend.BookEntity>> SearchWXFWList(string SearchType,string Title, int PageSize, int Page)
        {
            // Searches by SearchType and Title with paging. Items deserialize into the BookEntity
            // type under CMSExtend_BookExtend.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchWXFWList?SearchType={0}&&Title={1}&&PageSize={2}&&Page={3}", SearchType,Title, PageSize, Page));
            ObservableCollection<CMSExtend_BookExtend.BookEntity> entity = new ObservableCollection<CMSExtend_BookExtend.BookEntity>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    entity = JsonConvert.DeserializeObject<ObservableCollection<CMSExtend_BookExtend.BookEntity>>(content);
                }
            }
            catch (Exception ex)
            {
            }
            return entity;
        }


        /// <summary>
        /// 文物鲸宝详情
        /// </summary>
        /// <param name="id">文物鲸宝ID</param>
        /// <returns></returns>
        public async Task<ObservableCollection<CMSExtend_BookExtend.BookEntityDetail>> SearchWXFWEntity(string id, string title)
        {
            // Although this is a detail call, it returns a collection of BookEntityDetail items
            // for the id and title. Like the list calls, and unlike the other detail calls, it
            // returns an empty collection rather than null on failure.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchWXFWEntity?id={0}&&title={1}", id, title));
            ObservableCollection<CMSExtend_BookExtend.BookEntityDetail> entity = new ObservableCollection<CMSExtend_BookExtend.BookEntityDetail>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    entity = JsonConvert.DeserializeObject<ObservableCollection<CMSExtend_BookExtend.BookEntityDetail>>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return entity;
        }

        /// <summary>
        /// 往来资讯列表
        /// </summary>
        /// <param name="PageSize"></param>
        /// <param name="Page"></param>
        /// <returns></returns>
        public async Task<ObservableCollection<CMS_Content>> SearchInformationList(int PageSize, int Page)
        {
            // Calls the SearchWHZXContentList endpoint with paging only. No category or token is
            // sent.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchWHZXContentList?PageSize={0}&&Page={1}",PageSize,Page));
            ObservableCollection<CMS_Content> entity = new ObservableCollection<CMS_Content>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    entity = JsonConvert.DeserializeObject<ObservableCollection<CMS_Content>>(content);
                }
            }
            catch (Exception ex)
            {
            }
            return entity;
        }

        /// <summary>
        /// 档案列表
        /// </summary>
        /// <param name="PageSize"></param>
        /// <param name="Page"></param>
        /// <returns></returns>
        public async Task<ObservableCollection<CMS_Content>> SearchDossierList(int PageSize, int Page)
        {
            // Calls the SearchWHDAContentList endpoint and returns the same CMS_Content type as
            // SearchInformationList, with paging only.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchWHDAContentList?PageSize={0}&&Page={1}", PageSize, Page));
            ObservableCollection<CMS_Content> entity = new ObservableCollection<CMS_Content>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    entity = JsonConvert.DeserializeObject<ObservableCollection<CMS_Content>>(content);
                }
            }
            catch (Exception ex)
            {
            }
            return entity;
        }

        /// <summary>
        /// 文化遗址列表
        /// </summary>
        /// <param name="Level">遗址类型 1：国家级，2：省级，3：市级</param>
        /// <param name="TypeInfo">文化遗产类别</param>
        /// <param name="State">结束状态 0未结束  1已结束</param>
        /// <param name="PageSize">记录数</param>
        /// <param name="Page">页码</param>
        /// <returns></returns>
        public async Task<ObservableCollection<CMSExtend_Heritage>> SearchHeritageList(string Level, string TypeInfo, string State, int PageSize, int Page)
        {
            // Level goes in placeholder 0 as a string, so the level codes listed above travel as
            // text. TypeInfo is sent as Type, followed by State and the paging values.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchHeritageList?Level={0}&&Type={1}&&State={2}&&PageSize={3}&&Page={4}",
                Level, TypeInfo, State, PageSize, Page));
            ObservableCollection<CMSExtend_Heritage> entity = new ObservableCollection<CMSExtend_Heritage>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    entity = JsonConvert.DeserializeObject<ObservableCollection<CMSExtend_Heritage>>(content);
                }
            }
            catch (Exception ex)
            {
            }
            return entity;
        }


        /// <summary>
        /// 文化遗址详情
        /// </summary>
        /// <param name="id">文化遗址ID</param>
        /// <returns></returns>
        public async Task<CMSExtend_Heritage> SearchHeritageEntity(string id)
        {
            // Returns a single CMSExtend_Heritage by id, or null on failure.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchHeritageEntity?id={0}", id));
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<CMSExtend_Heritage>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }

        /// <summary>
        /// 文体场馆列表
        /// </summary>
        /// <param name="CategoryID">栏目ID</param>
        /// <param name="TypeInfo">运动类型</param>
        /// <param name="PageSize">记录数</param>
        /// <param name="Page">页码</param>
        /// <returns></returns>
        public async Task<ObservableCollection<CMSExtend_Stadium>> SearchStadiumList(string CategoryID, string TypeInfo, int PageSize, int Page)
        {
            // Filters by CategoryID and TypeInfo (sent as Type) with paging. Unlike most lists
            // here, it has no State filter.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchStadiumList?CategoryID={0}&&Type={1}&&PageSize={2}&&Page={3}",
                CategoryID, TypeInfo, PageSize, Page));
            ObservableCollection<CMSExtend_Stadium> entity = new ObservableCollection<CMSExtend_Stadium>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    entity = JsonConvert.DeserializeObject<ObservableCollection<CMSExtend_Stadium>>(content);
                }
            }
            catch (Exception ex)
            {
            }
            return entity;
        }


        /// <summary>
        /// 文体场馆详情
        /// </summary>
        /// <param name="id">文体场馆ID</param>
        /// <returns></returns>
        public async Task<CMSExtend_Stadium> SearchStadiumEntity(string id)
        {
            // Returns a single CMSExtend_Stadium, or null for a non-2xx reply, an exception or a
            // JSON null body.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchStadiumEntity?id={0}", id));
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<CMSExtend_Stadium>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }

        /// <summary>
        /// 工坊列表
        /// </summary>
        /// <param name="TypeInfo">作品类型</param>
        /// <param name="Trade">作品行业</param>
        /// <param name="PageSize">记录数</param>
        /// <param name="Page">页码</param>
        /// <returns></returns>
        public async Task<ObservableCollection<Usr_MemberWorks>> MemberWorkList(string TypeInfo, string Trade, int PageSize, int Page)
        {
            // Calls the SearchWorksList endpoint. TypeInfo is sent as Type and Trade keeps its own
            // name.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchWorksList?Type={0}&&Trade={1}&&PageSize={2}&&Page={3}",
                TypeInfo, Trade, PageSize, Page));
            ObservableCollection<Usr_MemberWorks> entity = new ObservableCollection<Usr_MemberWorks>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    entity = JsonConvert.DeserializeObject<ObservableCollection<Usr_MemberWorks>>(content);
                }
            }
            catch (Exception ex)
            {
            }
            return entity;
        }


        /// <summary>
        /// 工坊详情
        /// </summary>
        /// <param name="id">工坊作品ID</param>
        /// <returns></returns>
        public async Task<Usr_MemberWorks> MemberWorkEntity(string id)
        {
            // Calls the SearchWorksEntity endpoint and returns one Usr_MemberWorks, or null on
            // failure.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchWorksEntity?id={0}", id));
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<Usr_MemberWorks>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }
        
        #region 首页推荐信息

        /// <summary>
        /// 内容列表
        /// </summary>
        /// <param name="CategoryID">栏目ID</param>
        /// <param name="PageSize"></param>
        /// <param name="Page"></param>
        /// <returns></returns>
        public async Task<ObservableCollection<CMS_Content>> SearchContentList(string CategoryID, int PageSize, int Page)
        {
            // Lists CMS_Content by CategoryID with paging. It follows the usual rule: the result
            // starts empty and is replaced only by a 2xx body.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchContentList?CategoryID={0}&&PageSize={1}&&Page={2}", CategoryID, PageSize, Page));
            ObservableCollection<CMS_Content> entity = new ObservableCollection<CMS_Content>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    entity = JsonConvert.DeserializeObject<ObservableCollection<CMS_Content>>(content);
                }
            }
            catch (Exception ex)
            {
            }
            return entity;
        }

        public async Task<ObservableCollection<CMS_Content>> SearchContentListOrderBySortID(string CategoryID, int PageSize, int Page)
        {
            // Takes the same arguments as SearchContentList and differs only in the endpoint it
            // calls. Any difference in ordering comes from the server.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchContentListOrderBySortID?CategoryID={0}&&PageSize={1}&&Page={2}", CategoryID, PageSize, Page));
            ObservableCollection<CMS_Content> entity = new ObservableCollection<CMS_Content>();
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    entity = JsonConvert.DeserializeObject<ObservableCollection<CMS_Content>>(content);
                }
            }
            catch (Exception ex)
            {
            }
            return entity;
        }

        /// <summary>
        /// 内容详情
        /// </summary>
        /// <param name="id">内容ID</param>
        /// <returns></returns>
        public async Task<CMS_Content> SearchContentEntity(string id)
        {
            // Calls the SearchContentDetail endpoint and returns one CMS_Content. Null comes back
            // on every failure path, so callers should check before use.
            var uri = new Uri(string.Format(App.ServiceUrl + "Api/WebApi/SearchContentDetail?id={0}", id));
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<CMS_Content>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }
        #endregion
    }
}
