/*
 * Drives the friend pages end to end as the signed-in member: the friend list with its four
 * request states, accepting and refusing a request, searching by phone number to send one, and
 * chatting. Each test opens the list through OpenFriends. It then checks the screen together with
 * the server's friends and messages collections, which FriendshipOf reads by member and friend ID.
 * The chat test also posts a reply through the service as the other member, and checks that
 * fetching stops once the chat page is left.
 */
using System.Linq;
using System.Threading;
using System.Text.Json.Nodes;
using Xunit;

namespace DALVANIX.Tests
{
    /// <summary>Friends, friend search and chat.</summary>
    public class FriendTests : AppTest
    {
        /// <summary>
        /// Shared setup: starts the app with Member1's login and confirms the footer tab landed on
        /// the friend list before any test step runs.
        /// </summary>
        void OpenFriends()
        {
            Start(Member1);
            Tap("<好友>");
            AssertPage("UserCenter.MyFriend");
        }

        /// <summary>
        /// Direction matters: the row must have the asker as MemberID and the asked as FriendID. So
        /// FriendshipOf(Wangfang, Me) reads the request Wangfang sent to Me, not the reverse. It
        /// returns null when no row matches.
        /// </summary>
        JsonNode FriendshipOf(string asker, string asked) =>
            Server["friends"].FirstOrDefault(f => f["MemberID"].ToString() == asker && f["FriendID"].ToString() == asked);

        /// <summary>
        /// Me is the ID the tests treat as the signed-in member; Lihua is used to post the chat
        /// reply and Wangfang to find the pending request.
        /// </summary>
        const string Me = "aaaaaaaa-0000-4000-8000-000000000001";
        const string Lihua = "aaaaaaaa-0000-4000-8000-000000000002";
        const string Wangfang = "aaaaaaaa-0000-4000-8000-000000000003";

        [Fact]
        public void FriendListShowsEachState()
        {
            OpenFriends();
            // Each row ends with a label taken from the friendship state: 进入聊天 for an accepted
            // friend, 好友申请 for a request waiting on this member, 申请中 for one this member sent, and
            // 已拒绝 for one the other side refused.
            AssertShows("李华 | 手机号码： | 13800000002 | 个性签名： | 爱读书 | 进入聊天");
            AssertShows("王芳 | 手机号码： | 13800000003 | 个性签名： | 喜欢戏曲 | 好友申请");
            AssertShows("赵强 | 手机号码： | 13800000004 | 个性签名： | 摄影爱好者 | 申请中");
            AssertShows("孙丽 | 手机号码： | 13800000005 | 个性签名： | 舞蹈 | 已拒绝");
            // Tapping a pending or refused row does not open the chat; it raises an alert
            // explaining the state.
            Tap("赵强");
            AssertShows("alert: 提示 / 等待好友通过请求...");
            Do("ok");
            Tap("孙丽");
            AssertShows("alert: 提示 / 您的好友拒绝您的好友请求...");
        }

        [Fact]
        public void ARequestIsAccepted()
        {
            OpenFriends();
            Tap("王芳");
            // The incoming request asks for consent. Confirming writes 已同意 onto Wangfang's row
            // toward Me, and the row switches to the chat label.
            AssertShows("alert: 操作提示 / 您同意添加该好友吗！ [同意] [不同意]");
            Do("ok");
            AssertShows("toast: 已添加为好友");
            Assert.Equal("已同意", FriendshipOf(Wangfang, Me)["State"].ToString());
            AssertShows("王芳 | 手机号码： | 13800000003 | 个性签名： | 喜欢戏曲 | 进入聊天");
        }

        [Fact]
        public void ARequestIsRefused()
        {
            OpenFriends();
            Tap("王芳");
            // Declining sets the stored state to 已拒绝 and removes the requester from this list. A
            // refusal by the other side, by contrast, still shows as a row.
            Do("cancel");
            AssertShows("toast: 已拒绝好友申请");
            Assert.Equal("已拒绝", FriendshipOf(Wangfang, Me)["State"].ToString());
            AssertNotShows("王芳");
        }

        [Fact]
        public void SearchFriendSendsARequest()
        {
            OpenFriends();
            Tap("<添加好友>");
            AssertPage("UserCenter.SearchFriend");
            // Seventeen extra members, with distinct IDs and login numbers in the 139 range, join
            // the seeded ones, so the prefix query 13 matches 22 rows. The same count is expected
            // again after the more step.
            AddCopies(Server["members"], 17, (member, i) => { member["MemberID"] = "extra-" + i; member["LoginID"] = "1390000" + i.ToString("D4"); });
            Type("请输入对方手机号码", "13");
            Tap("[查 询]");
            AssertShows("list (22 rows)");
            Do("more");
            AssertShows("list (22 rows)");
            // A full number narrows the result to one member. Tapping it sends a request, and back
            // on the list that member then shows as 申请中.
            Type("请输入对方手机号码", "13800000005");
            Tap("[查 询]");
            AssertShows("孙丽 | 手机号码： | 13800000005");
            Tap("孙丽");
            AssertShows("alert: 提示 / 好友申请已发送");
            Do("ok");
            AssertPage("UserCenter.MyFriend");
            AssertShows("孙丽 | 手机号码： | 13800000005 | 个性签名： | 舞蹈 | 申请中");
        }

        [Fact]
        public void ChatLoadsSendsPollsAndDeletes()
        {
            OpenFriends();
            Tap("李华");
            AssertPage("UserCenter.Chat");
            AssertShows("你好，周末去看展览吗？");
            Type("想对他说点什么呢？", "周六上午见");
            Tap("[发送]");
            AssertShows("toast: 发送成功");
            AssertShows("周六上午见");

            // Signs in as Lihua on the server side and posts a reply to Me through the AddMessage
            // endpoint. The reply can only appear if the open chat page fetches new messages by
            // itself.
            var token = Server.SignIn(Server.Find("members", "MemberID", Lihua));
            using (var http = new System.Net.Http.HttpClient())
                http.PostAsync(ServiceUrl + "Api/WebApi/AddMessage",
                    new System.Net.Http.StringContent($"{{\"Token\":\"{token}\",\"MyFriendID\":\"{Me}\",\"Message\":\"好的，不见不散\"}}")).Wait();
            // The nine-second wait gives the chat page time to pick up the reply before the screen
            // is read again.
            Thread.Sleep(9000);
            Do("");
            AssertShows("好的，不见不散");

            // Tapping one's own message offers deletion. The server collection is checked too, so
            // the row must be removed there and not only hidden.
            Tap("周六上午见");
            AssertShows("alert: 操作提示 / 您确定要删除此消息吗！");
            Do("ok");
            AssertShows("toast: 删除成功");
            Assert.DoesNotContain(Server["messages"], m => m["MessageContent"].ToString() == "周六上午见");

            // After leaving the chat, the count of message-list requests must not change over
            // another nine seconds, so the repeated fetching has to stop when the page closes.
            Do("back");
            var polls = CountOf("SearchFriendMessageListByBeginDate");
            Thread.Sleep(9000);
            Assert.Equal(polls, CountOf("SearchFriendMessageListByBeginDate"));
        }
    }
}
