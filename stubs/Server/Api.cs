// Part of the web API replacement: the endpoints, one per RestService call.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using static DALVANIX.Server.Store;

namespace DALVANIX.Server
{
    public static class Api
    {
        /// <summary>What each module name the app sends stands for.</summary>
        record Module(string Collection, string Id, string CategoryType, string TableObject);

        static readonly Dictionary<string, Module> Modules = new Dictionary<string, Module>
        {
            ["Activity"] = new Module("activities", "ActivityID", "文化活动", "CMSExtend_Activity"),
            ["Train"] = new Module("trains", "TrainID", "培训创研", "CMSExtend_Train"),
            ["Film"] = new Module("films", "FilmID", "影视剧场", "CMSExtend_Film"),
            ["Book"] = new Module("books", "BookID", "图书服务", "CMSExtend_Book"),
            ["Heritage"] = new Module("heritages", "HeritageID", "文化遗产", "CMSExtend_Heritage"),
            ["Book2"] = new Module("catalogue", "doc_number", "图书服务", "CMSExtend_BookExtend"),
        };

        static IResult Msg(string message, int status = 200) => Results.Json(message, statusCode: status);

        static IResult Entity(JsonNode node) => node == null ? Results.NotFound() : Results.Json(node);

        static IResult List(IEnumerable<JsonNode> items) => Results.Json(new JsonArray(items.Select(i => i.DeepClone()).ToArray()));

        static string Q(HttpRequest request, string name) => request.Query[name].ToString();

        /// <summary>An empty value, or 全部, means no filter.</summary>
        static bool Match(JsonNode item, string field, string value) =>
            string.IsNullOrEmpty(value) || value == "全部" || Text(item, field) == value;

        /// <summary>Pages by PageSize and Page (1-based).</summary>
        static IEnumerable<JsonNode> Paged(HttpRequest request, IEnumerable<JsonNode> items)
        {
            int size = int.TryParse(Q(request, "PageSize"), out var s) && s > 0 ? s : 20;
            int page = int.TryParse(Q(request, "Page"), out var p) && p > 0 ? p : 1;
            return items.Skip((page - 1) * size).Take(size);
        }

        static async Task<Dictionary<string, string>> Body(HttpRequest request)
        {
            using var reader = new StreamReader(request.Body);
            var text = await reader.ReadToEndAsync();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(string.IsNullOrWhiteSpace(text) ? "{}" : text);
        }

        static string Get(this Dictionary<string, string> body, string key) => body.TryGetValue(key, out var v) ? v ?? "" : "";

        /// <summary>The body's Code is the last SMS code sent to its LoginID.</summary>
        static bool SmsCodeMatches(Store store, Dictionary<string, string> body) =>
            store.SmsCodes.TryGetValue(body.Get("LoginID"), out var code) && code == body.Get("Code");

        /// <summary>A member as the app sees it: without the password.</summary>
        static JsonObject Public(JsonObject member)
        {
            var copy = (JsonObject)member.DeepClone();
            copy.Remove("LoginPwd");
            return copy;
        }

        public static void Map(WebApplication app, Store store)
        {
            var api = app.MapGroup("/Api/WebApi");

            // ---- sign-in, register, password, profile
            api.MapGet("/SMSCode", (HttpRequest r) =>
            {
                var phone = Q(r, "telephone");
                if (string.IsNullOrEmpty(phone)) return Msg("手机号码不能为空", 400);
                // The code is only written to the console, not sent by text message, so a tester
                // reads it from the server output.
                var code = Random.Shared.Next(100000, 1000000).ToString();
                lock (store.Lock) store.SmsCodes[phone] = code;
                Console.WriteLine($"SMS to {phone}: {code}");
                return Msg("验证码已发送");
            });
            api.MapGet("/GetLastVersion", () => Msg(store.LastVersion));
            api.MapPost("/Login", async (HttpRequest r) =>
            {
                var b = await Body(r);
                lock (store.Lock)
                {
                    var member = store.Find("members", "LoginID", b.Get("LoginID"));
                    if (member == null || Text(member, "LoginPwd") != b.Get("LoginPwd")) return Msg("用户名或密码错误", 400);
                    return Msg(store.SignIn(member));
                }
            });
            api.MapPost("/Register", async (HttpRequest r) =>
            {
                var b = await Body(r);
                lock (store.Lock)
                {
                    if (string.IsNullOrEmpty(b.Get("LoginID"))) return Msg("手机号码不能为空", 400);
                    if (!SmsCodeMatches(store, b)) return Msg("短信码不正确！", 400);
                    if (store.Find("members", "LoginID", b.Get("LoginID")) != null) return Msg("该手机号码已注册", 400);
                    var member = new JsonObject
                    {
                        ["MemberID"] = NewId(), ["LoginID"] = b.Get("LoginID"), ["LoginPwd"] = b.Get("LoginPwd"),
                        ["MemberName"] = b.Get("name"), ["MemberRealName"] = b.Get("name"), ["MemberCardID"] = b.Get("cardid"),
                        ["MemberAddress"] = b.Get("address"), ["MemberTelephone"] = b.Get("LoginID"), ["MemberPhoto"] = "upload/member/default.jpg",
                        ["MemberSex"] = "", ["MemberSign"] = "", ["MemberAge"] = 0, ["MemberIntegral"] = 0, ["MemberState"] = "正常", ["CreateDate"] = Now(),
                    };
                    store["members"].Add(member);
                    return Msg(store.SignIn(member));
                }
            });
            api.MapPost("/FindPwd", async (HttpRequest r) =>
            {
                var b = await Body(r);
                lock (store.Lock)
                {
                    var member = store.Find("members", "LoginID", b.Get("LoginID"));
                    if (member == null) return Msg("该手机号码未注册", 400);
                    if (!SmsCodeMatches(store, b)) return Msg("短信码不正确！", 400);
                    member["LoginPwd"] = b.Get("LoginPwd");
                    return Msg("密码修改成功");
                }
            });
            api.MapPost("/UpdatePassword", async (HttpRequest r) =>
            {
                var b = await Body(r);
                lock (store.Lock)
                {
                    var member = store.MemberOf(b.Get("Token"));
                    if (member == null) return Msg("请先登录", 401);
                    member["LoginPwd"] = b.Get("LoginPwd");
                    return Msg("密码修改成功");
                }
            });
            api.MapPost("/UpdateMemberInfo", async (HttpRequest r) =>
            {
                var b = await Body(r);
                lock (store.Lock)
                {
                    var member = store.MemberOf(b.Get("Token"));
                    if (member == null) return Msg("请先登录", 401);
                    foreach (var key in new[] { "MemberAddress", "MemberCardID", "MemberName", "MemberSex", "MemberSign" }) member[key] = b.Get(key);
                    member["MemberAge"] = int.TryParse(b.Get("MemberAge"), out var age) ? age : 0;
                    // 基本资料's 真实姓名 is the name the member centre shows.
                    member["MemberRealName"] = b.Get("MemberName");
                    return Msg("修改成功");
                }
            });
            api.MapGet("/SearchUserEntity", (HttpRequest r) =>
            {
                lock (store.Lock)
                {
                    var member = store.MemberOf(Q(r, "Token"));
                    return member == null ? Results.NotFound() : Results.Json(Public(member));
                }
            });

            // ---- likes, collections, orders, comments
            api.MapPost("/Zan", async (HttpRequest r) => Count(store, await Body(r), "LikeNum"));
            api.MapPost("/Cai", async (HttpRequest r) => Count(store, await Body(r), "UnLikeNum"));
            api.MapPost("/Shoucang", async (HttpRequest r) =>
            {
                var b = await Body(r);
                lock (store.Lock)
                {
                    var member = store.MemberOf(b.Get("Token"));
                    if (member == null) return Msg("-1");
                    if (!Modules.TryGetValue(b.Get("module"), out var module) || store.Find(module.Collection, module.Id, b.Get("id")) == null) return Msg("0");
                    var memberId = Text(member, "MemberID");
                    if (store["collections"].Any(c => Text(c, "MemberID") == memberId && Text(c, "InstanceObject") == b.Get("id"))) return Msg("-3");
                    store["collections"].Add(new JsonObject
                    {
                        ["MemberCollectionID"] = NewId(), ["MemberID"] = memberId, ["CategoryID"] = b.Get("CategoryID"),
                        ["CategoryType"] = module.CategoryType, ["TableObject"] = module.TableObject, ["InstanceObject"] = b.Get("id"),
                        ["MemberCollectionTitle"] = b.Get("MemberCollectionTitle"), ["MemberCollectionImage"] = b.Get("MemberCollectionImage"),
                        ["MemberCollectionUrl"] = b.Get("MemberCollectionUrl"), ["CreateDate"] = Now(),
                    });
                    return Msg("1");
                }
            });
            api.MapPost("/MemberCollectionDelete", async (HttpRequest r) =>
            {
                var b = await Body(r);
                lock (store.Lock)
                {
                    var item = store.Find("collections", "MemberCollectionID", b.Get("id"));
                    if (item == null) return Msg("0", 404);
                    store["collections"].Remove(item);
                    return Msg("1");
                }
            });
            api.MapPost("/Order", async (HttpRequest r) =>
            {
                var b = await Body(r);
                lock (store.Lock)
                {
                    var member = store.MemberOf(b.Get("Token"));
                    if (member == null) return Msg("-1");
                    if (!Modules.TryGetValue(b.Get("module"), out var module)) return Msg("0");
                    var record = store.Find(module.Collection, module.Id, b.Get("id"));
                    if (record == null) return Msg("0");
                    var memberId = Text(member, "MemberID");
                    if (store["orders"].Any(o => Text(o, "MemberID") == memberId && Text(o, "InstanceObject") == b.Get("id")
                        && Text(o, "OrderTitle") == b.Get("OrderTitle") && Text(o, "OrderState") != "已取消")) return Msg("-3");
                    int limit = Number(record, "LimitNum"), joined = Number(record, "JoinNum");
                    // Books are lent by post: "-2" is a missing mailing address, "-5" a missing ID card
                    // (Book) or reader card (Book2). Elsewhere "-2" is a full house.
                    if (b.Get("module").StartsWith("Book"))
                    {
                        if (string.IsNullOrEmpty(Text(member, "MemberAddress"))) return Msg("-2");
                        if (string.IsNullOrEmpty(Text(member, b.Get("module") == "Book" ? "MemberCardID" : "MemberBookID"))) return Msg("-5");
                    }
                    else if (limit > 0 && joined >= limit) return Msg("-2");
                    if (record["JoinNum"] != null || limit > 0) record["JoinNum"] = joined + 1;
                    store["orders"].Add(new JsonObject
                    {
                        ["OrderID"] = NewId(), ["MemberID"] = memberId, ["CategoryID"] = b.Get("CategoryID"),
                        ["CategoryType"] = module.CategoryType, ["TableObject"] = module.TableObject, ["InstanceObject"] = b.Get("id"),
                        ["OrderTitle"] = b.Get("OrderTitle"), ["OrderImage"] = b.Get("OrderImage"), ["OrderUrl"] = b.Get("OrderUrl"),
                        ["OrderBeginTime"] = b.Get("OrderBeginTime"), ["OrderDetail"] = "", ["OrderState"] = "未处理",
                        ["OrderYZM"] = Random.Shared.Next(100000, 1000000).ToString(), ["CreateDate"] = Now(),
                    });
                    return Msg("1");
                }
            });
            api.MapPost("/DeleteMyOrder", async (HttpRequest r) =>
            {
                var b = await Body(r);
                lock (store.Lock)
                {
                    var member = store.MemberOf(b.Get("Token"));
                    if (member == null) return Msg("请先登录", 401);
                    var order = store.Find("orders", "OrderID", b.Get("id"));
                    if (order == null || Text(order, "MemberID") != Text(member, "MemberID")) return Msg("0");
                    if (Text(order, "OrderState") == "已取消") return Msg("-1");
                    if (Text(order, "OrderState") != "未处理") return Msg("-2");
                    order["OrderState"] = "已取消";
                    if (Record(store, Text(order, "TableObject"), Text(order, "InstanceObject")) is JsonObject record && Number(record, "JoinNum") > 0)
                        record["JoinNum"] = Number(record, "JoinNum") - 1;
                    return Msg("1");
                }
            });
            api.MapGet("/SearchMyOrderList", (HttpRequest r) => Mine(store, r, "orders"));
            api.MapGet("/MemberCollection", (HttpRequest r) => Mine(store, r, "collections"));
            api.MapPost("/Comment", async (HttpRequest r) =>
            {
                var b = await Body(r);
                lock (store.Lock)
                {
                    var member = store.MemberOf(b.Get("Token"));
                    if (member == null) return Msg("请先登录", 401);
                    if (string.IsNullOrWhiteSpace(b.Get("CommentContent"))) return Msg("评论内容不能为空", 400);
                    store["comments"].Add(new JsonObject
                    {
                        ["CommentID"] = NewId(), ["CategoryID"] = b.Get("CategoryID"), ["CategoryType"] = b.Get("CategoryType"),
                        ["TableObject"] = b.Get("TableObject"), ["InstanceObject"] = b.Get("InstanceObject"), ["CommentContent"] = b.Get("CommentContent"),
                        ["CommentUserID"] = Text(member, "MemberID"), ["CommentUserName"] = Text(member, "MemberName"),
                        ["CommentUserPhoto"] = Text(member, "MemberPhoto"), ["CommentDate"] = Now(), ["CommentState"] = "正常",
                    });
                    if (Record(store, b.Get("TableObject"), b.Get("InstanceObject")) is JsonObject record)
                        record["CommentNum"] = Number(record, "CommentNum") + 1;
                    return Msg("评论成功");
                }
            });
            api.MapGet("/CommentList", (HttpRequest r) =>
            {
                lock (store.Lock)
                    return List(Paged(r, store["comments"].Where(c => Text(c, "InstanceObject") == Q(r, "InstanceObject"))
                        .OrderByDescending(c => Text(c, "CommentDate"))));
            });

            // ---- messages and friends
            api.MapGet("/MemberMessage", (HttpRequest r) =>
            {
                lock (store.Lock)
                {
                    var member = store.MemberOf(Q(r, "Token"));
                    if (member == null) return Results.Unauthorized();
                    return List(Paged(r, OwnMessages(store, member).OrderByDescending(m => Text(m, "CreateDate"))));
                }
            });
            api.MapGet("/MemberMessageUnRead", (HttpRequest r) =>
            {
                lock (store.Lock)
                {
                    var member = store.MemberOf(Q(r, "Token"));
                    if (member == null) return Results.Unauthorized();
                    return Results.Text(OwnMessages(store, member).Count(m => Number(m, "ReadState") == 0).ToString(), "application/json");
                }
            });
            api.MapPost("/MemberMessageDelete", async (HttpRequest r) =>
            {
                var b = await Body(r);
                lock (store.Lock)
                {
                    var message = store.Find("messages", "MessageID", b.Get("id"));
                    if (message == null) return Msg("消息不存在", 404);
                    store["messages"].Remove(message);
                    return Msg("删除成功");
                }
            });
            api.MapGet("/SearchFriendList", (HttpRequest r) =>
            {
                var loginId = Q(r, "LoginID");
                lock (store.Lock)
                    return List(string.IsNullOrEmpty(loginId) ? new JsonNode[0]
                        : store["members"].OfType<JsonObject>().Where(m => Text(m, "LoginID").Contains(loginId)).Select(Public));
            });
            api.MapPost("/AddFriend", async (HttpRequest r) =>
            {
                var b = await Body(r);
                lock (store.Lock)
                {
                    var member = store.MemberOf(b.Get("Token"));
                    if (member == null) return Msg("请先登录", 401);
                    string me = Text(member, "MemberID"), friend = b.Get("MyFriendID");
                    if (store.Find("members", "MemberID", friend) == null) return Msg("该用户不存在", 404);
                    if (friend == me) return Msg("不能添加自己为好友", 400);
                    var existing = Friendship(store, me, friend);
                    if (existing != null && Text(existing, "State") != "已拒绝") return Msg(Text(existing, "State") == "已同意" ? "你们已经是好友" : "好友申请已发送，请等待对方验证", 400);
                    if (existing != null) store["friends"].Remove(existing);
                    store["friends"].Add(new JsonObject { ["MemberID"] = me, ["FriendID"] = friend, ["State"] = "申请中", ["CreateDate"] = Now() });
                    return Msg("好友申请已发送");
                }
            });
            api.MapPost("/AddFriendOperate", async (HttpRequest r) =>
            {
                var b = await Body(r);
                lock (store.Lock)
                {
                    var member = store.MemberOf(b.Get("Token"));
                    if (member == null) return Msg("请先登录", 401);
                    var request = store["friends"].FirstOrDefault(f => Text(f, "MemberID") == b.Get("MyFriendID")
                        && Text(f, "FriendID") == Text(member, "MemberID") && Text(f, "State") == "申请中");
                    if (request == null) return Msg("好友申请不存在", 404);
                    if (b.Get("State") != "已同意" && b.Get("State") != "已拒绝") return Msg("操作无效", 400);
                    request["State"] = b.Get("State");
                    return Msg(b.Get("State") == "已同意" ? "已添加为好友" : "已拒绝好友申请");
                }
            });
            api.MapPost("/DeleteFriend", async (HttpRequest r) =>
            {
                var b = await Body(r);
                lock (store.Lock)
                {
                    var member = store.MemberOf(b.Get("Token"));
                    if (member == null) return Msg("请先登录", 401);
                    var friendship = Friendship(store, Text(member, "MemberID"), b.Get("MyFriendID"));
                    if (friendship == null) return Msg("好友不存在", 404);
                    store["friends"].Remove(friendship);
                    return Msg("删除成功");
                }
            });
            api.MapGet("/SearchMyFriendList", (HttpRequest r) =>
            {
                lock (store.Lock)
                {
                    var member = store.MemberOf(Q(r, "Token"));
                    if (member == null) return Results.Unauthorized();
                    var me = Text(member, "MemberID");
                    var rows = new List<JsonNode>();
                    foreach (var f in store["friends"])
                    {
                        bool asked = Text(f, "MemberID") == me, askedOfMe = Text(f, "FriendID") == me;
                        if (!asked && !askedOfMe) continue;
                        var state = Text(f, "State");
                        // The one asked sees an open request as a request, and a refused one not at all.
                        string shown = state == "已同意" ? "进入聊天" : asked ? state : state == "申请中" ? "好友申请" : null;
                        var other = store.Find("members", "MemberID", Text(f, asked ? "FriendID" : "MemberID"));
                        if (shown == null || other == null) continue;
                        var row = Public(other);
                        row["FriendState"] = shown;
                        rows.Add(row);
                    }
                    return List(Paged(r, rows));
                }
            });
            api.MapPost("/AddMessage", async (HttpRequest r) =>
            {
                var b = await Body(r);
                lock (store.Lock)
                {
                    var member = store.MemberOf(b.Get("Token"));
                    if (member == null) return Msg("请先登录", 401);
                    var friendship = Friendship(store, Text(member, "MemberID"), b.Get("MyFriendID"));
                    if (friendship == null || Text(friendship, "State") != "已同意") return Msg("对方不是您的好友", 400);
                    if (string.IsNullOrWhiteSpace(b.Get("Message"))) return Msg("消息不能为空", 400);
                    store["messages"].Add(new JsonObject
                    {
                        ["MessageID"] = NewId(), ["MessageType"] = "好友消息", ["MessageContent"] = b.Get("Message"), ["CreateDate"] = Now(),
                        ["UserID"] = b.Get("MyFriendID"), ["ReplyUserID"] = Text(member, "MemberID"), ["ReadState"] = 0,
                    });
                    return Msg("发送成功");
                }
            });
            api.MapGet("/SearchMyFriendMessageList", (HttpRequest r) =>
            {
                lock (store.Lock)
                {
                    var member = store.MemberOf(Q(r, "Token"));
                    if (member == null) return Results.Unauthorized();
                    return List(Paged(r, Conversation(store, Text(member, "MemberID"), Q(r, "myFriendID")).OrderByDescending(m => Text(m, "CreateDate"))));
                }
            });
            api.MapGet("/SearchFriendMessageListByBeginDate", (HttpRequest r) =>
            {
                lock (store.Lock)
                {
                    var member = store.MemberOf(Q(r, "Token"));
                    if (member == null) return Results.Unauthorized();
                    if (!DateTime.TryParse(Q(r, "beginDate"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var begin)
                        && !DateTime.TryParse(Q(r, "beginDate"), out begin)) return Results.BadRequest();
                    return List(Conversation(store, Text(member, "MemberID"), Q(r, "myFriendID"))
                        .Where(m => DateTime.Parse(Text(m, "CreateDate"), CultureInfo.InvariantCulture) >= begin)
                        .OrderBy(m => Text(m, "CreateDate")));
                }
            });

            // ---- content lists and entities
            api.MapGet("/SearchBannerList", (HttpRequest r) =>
            {
                lock (store.Lock)
                    return List(store["banners"].Where(b => Text(b, "CategoryID") == Q(r, "CategoryID")).OrderBy(b => Number(b, "SortID")));
            });
            api.MapGet("/SearchRecommendList", () =>
            {
                lock (store.Lock) return List(store["recommends"].Select(x => Recommend(store, x)).Where(x => x != null));
            });
            MapList(api, store, "SearchActivityList", "activities", "ActivityBeginTime", ("CategoryID", "CategoryID"), ("Type", "ActivityType"), ("Area", "AreaID"), ("State", "State"));
            MapList(api, store, "SearchTrainList", "trains", "TrainBeginTime", ("CategoryID", "CategoryID"), ("Type", "TrainType"), ("State", "State"));
            MapList(api, store, "SearchCollectList", "collects", "TrainCollectBeginTime", ("CategoryID", "CategoryID"), ("State", "State"));
            MapList(api, store, "SearchFilmList", "films", "FilmBeginDate", ("CategoryID", "CategoryID"), ("Type", "FilmType"), ("State", "State"));
            MapList(api, store, "SearchBookList", "books", "CreateDate", ("CategoryID", "CategoryID"), ("Type", "BookType"), ("State", "State"));
            MapList(api, store, "SearchHeritageList", "heritages", "CreateDate", ("Level", "HeritageLevel"), ("Type", "HeritageType"), ("State", "HeritageState"));
            MapList(api, store, "SearchStadiumList", "stadiums", "CreateDate", ("CategoryID", "CategoryID"), ("Type", "StadiumType"));
            MapList(api, store, "SearchWorksList", "works", "CreateDate", ("Type", "WorksType"), ("Trade", "WorksCanTrade"));
            MapList(api, store, "SearchContentList", "contents", "PublishDate", ("CategoryID", "CategoryID"));
            api.MapGet("/SearchContentListOrderBySortID", (HttpRequest r) =>
            {
                lock (store.Lock)
                    return List(Paged(r, store["contents"].Where(c => Text(c, "CategoryID") == Q(r, "CategoryID")).OrderBy(c => Number(c, "SortID"))));
            });
            api.MapGet("/SearchWHZXContentList", (HttpRequest r) => Section(store, r, "whzxCategories"));
            api.MapGet("/SearchWHDAContentList", (HttpRequest r) => Section(store, r, "whdaCategories"));
            MapEntity(api, store, "SearchActivityEntity", "activities", "ActivityID");
            MapEntity(api, store, "SearchTrainDetail", "trains", "TrainID");
            MapEntity(api, store, "SearchCollectDetail", "collects", "TrainCollectID");
            MapEntity(api, store, "SearchFilmEntity", "films", "FilmID");
            MapEntity(api, store, "SearchBookEntity", "books", "BookID");
            MapEntity(api, store, "SearchHeritageEntity", "heritages", "HeritageID");
            MapEntity(api, store, "SearchStadiumEntity", "stadiums", "StadiumID");
            MapEntity(api, store, "SearchWorksEntity", "works", "WorksID");
            MapEntity(api, store, "SearchContentDetail", "contents", "ContentID");

            // ---- library catalogue
            api.MapGet("/SearchWXFWList", (HttpRequest r) =>
            {
                var title = Q(r, "Title");
                string[] fields = SearchFields(Q(r, "SearchType"));
                lock (store.Lock)
                    return List(Paged(r, store["catalogue"].Where(c => string.IsNullOrEmpty(title) || fields.Any(f => f == "barcode"
                        ? c["holdings"].AsArray().Any(h => (Text(h, "barcode") ?? "").Contains(title))
                        : (Text(c, f) ?? "").Contains(title, StringComparison.OrdinalIgnoreCase)))
                        .Select(c => { var copy = (JsonObject)c.DeepClone(); copy.Remove("holdings"); return copy; })));
            });
            api.MapGet("/SearchWXFWEntity", (HttpRequest r) =>
            {
                lock (store.Lock)
                {
                    var record = store.Find("catalogue", "doc_number", Q(r, "id"));
                    return List(record == null ? new JsonNode[0] : record["holdings"].AsArray());
                }
            });
        }

        /// <summary>Which catalogue fields each search way looks in; wrd (any word) and "" look in all.</summary>
        static string[] SearchFields(string way)
        {
            var map = new Dictionary<string, string>
            {
                ["wti"] = "a", ["wau"] = "f", ["wpu"] = "c", ["isb"] = "isbn", ["iss"] = "issn",
                ["cal"] = "callno", ["clc"] = "clc", ["wsu"] = "subject", ["bar"] = "barcode",
            };
            return map.TryGetValue(way ?? "", out var field) ? new[] { field } : map.Values.Where(f => f != "barcode").ToArray();
        }

        static void MapList(RouteGroupBuilder api, Store store, string path, string collection, string dateField, params (string query, string field)[] filters)
        {
            api.MapGet("/" + path, (HttpRequest r) =>
            {
                lock (store.Lock)
                {
                    // Upcoming things come soonest first; published things newest first.
                    var items = store[collection].Where(item => filters.All(f => Match(item, f.field, Q(r, f.query))));
                    return List(Paged(r, dateField.Contains("Begin") ? items.OrderBy(item => Text(item, dateField)) : items.OrderByDescending(item => Text(item, dateField))));
                }
            });
        }

        static void MapEntity(RouteGroupBuilder api, Store store, string path, string collection, string idField)
        {
            api.MapGet("/" + path, (HttpRequest r) =>
            {
                lock (store.Lock)
                {
                    var record = store.Find(collection, idField, Q(r, "id"));
                    if (record != null) record["ClickNum"] = Number(record, "ClickNum") + 1;
                    return Entity(record?.DeepClone());
                }
            });
        }

        static IResult Section(Store store, HttpRequest r, string categories)
        {
            lock (store.Lock)
            {
                var ids = store[categories].Select(c => c.ToString()).ToList();
                return List(Paged(r, store["contents"].Where(c => ids.Contains(Text(c, "CategoryID"))).OrderByDescending(c => Text(c, "PublishDate"))));
            }
        }

        static IResult Count(Store store, Dictionary<string, string> b, string field)
        {
            lock (store.Lock)
            {
                if (!Modules.TryGetValue(b.Get("module"), out var module)) return Msg("0", 404);
                var record = store.Find(module.Collection, module.Id, b.Get("id"));
                if (record == null) return Msg("0", 404);
                record[field] = Number(record, field) + 1;
                return Msg("1");
            }
        }

        /// <summary>The record that a table name and an id point at.</summary>
        static JsonObject Record(Store store, string table, string id) =>
            Modules.Values.FirstOrDefault(m => m.TableObject == table) is Module module ? store.Find(module.Collection, module.Id, id) : null;

        static IResult Mine(Store store, HttpRequest r, string collection)
        {
            lock (store.Lock)
            {
                var member = store.MemberOf(Q(r, "Token"));
                if (member == null) return Results.Unauthorized();
                return List(Paged(r, store[collection].Where(o => Text(o, "MemberID") == Text(member, "MemberID")).OrderByDescending(o => Text(o, "CreateDate"))));
            }
        }

        static IEnumerable<JsonNode> OwnMessages(Store store, JsonNode member) =>
            store["messages"].Where(m => Text(m, "UserID") == Text(member, "MemberID") && Text(m, "MessageType") != "好友消息");

        static JsonNode Friendship(Store store, string a, string b) =>
            store["friends"].FirstOrDefault(f => (Text(f, "MemberID") == a && Text(f, "FriendID") == b) || (Text(f, "MemberID") == b && Text(f, "FriendID") == a));

        static IEnumerable<JsonNode> Conversation(Store store, string me, string friend) =>
            store["messages"].Where(m => Text(m, "MessageType") == "好友消息"
                && ((Text(m, "UserID") == me && Text(m, "ReplyUserID") == friend) || (Text(m, "UserID") == friend && Text(m, "ReplyUserID") == me)));

        /// <summary>A recommendation built from the record it points at.</summary>
        static JsonNode Recommend(Store store, JsonNode x)
        {
            var table = Text(x, "TableObject");
            var module = Modules.Values.FirstOrDefault(m => m.TableObject == table);
            var record = module == null ? null : store.Find(module.Collection, module.Id, Text(x, "InstanceObject"));
            if (record == null) return null;
            string pick(params string[] fields) => fields.Select(f => Text(record, f)).FirstOrDefault(v => v != null) ?? "";
            return new JsonObject
            {
                ["CategoryID"] = Text(record, "CategoryID"), ["CategoryType"] = module.CategoryType, ["TableObject"] = table,
                ["InstanceObject"] = Text(x, "InstanceObject"),
                ["Title"] = pick("ActivityTitle", "TrainTitle", "FilmName"), ["Image"] = pick("ActivityImageUrl", "TrainImage", "FilmImage"),
                ["BeginTime"] = pick("ActivityBeginTime", "TrainBeginTime", "FilmBeginDate"), ["Address"] = pick("ActivityAddress", "TrainAddress", "FilmTime"),
                ["Sponsor"] = pick("ActivitySponsor", "TrainSponsor", "FilmType"), ["JoinNum"] = Number(record, "JoinNum"),
                ["LimitNum"] = Number(record, "LimitNum"), ["ClickNum"] = Number(record, "ClickNum"), ["LikeNum"] = Number(record, "LikeNum"),
            };
        }
    }
}
