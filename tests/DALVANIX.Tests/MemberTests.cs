/*
 * Exercises the pages a signed-in member reaches from the member centre and footer: profile
 * editing with ID-card checking, orders with paging and cancellation, collections, messages and
 * sign-out. OpenCentre brings the app to the member centre as Member1. Tests then check the screen
 * alongside the server's members, orders and messages collections, and the sign-out test reads
 * Auth.txt in the data folder. The paging tests add copies to server collections so lists run past
 * a first page of 20 rows.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using Xunit;

namespace DALVANIX.Tests
{
    /// <summary>The signed-in member's pages: member centre, info, orders, collections, messages.</summary>
    public class MemberTests : AppTest
    {
        void OpenCentre()
        {
            Start(Member1);
            Tap("<我>");
            AssertPage("UserCenter.Index");
        }

        [Fact]
        public void MemberCentreShowsNameAndPointsAndItsMenu()
        {
            OpenCentre();
            // 张明 and 120 are the name and points the centre must show for Member1.
            AssertShows("张明");
            AssertShows("120");
            foreach (var (item, page) in new[] { ("<基本资料>", "MyInfo"), ("<我的预约>", "MyOrder"), ("<我的收藏>", "MyCollection"), ("<我的消息>", "MyMessage") })
            {
                Tap(item);
                AssertPage("UserCenter." + page);
                Do("back");
            }
        }

        [Fact]
        public void SignOutClearsTheToken()
        {
            OpenCentre();
            Tap("[退出登录]");
            AssertPage("Index");
            AssertShows("<登录>");
            // ReadAllText requires the token file to still exist, so signing out must empty it
            // rather than delete it. A member tab then leads to login again.
            Assert.Equal("", File.ReadAllText(Path.Combine(DataFolder, "Auth.txt")));
            Tap("<好友>");
            AssertPage("UserCenter.Login");
        }

        [Fact]
        public void MyInfoLoadsAndSavesTheMember()
        {
            OpenCentre();
            Tap("<基本资料>");
            AssertShows("请输入真实姓名: 张明");
            Type("请输入真实姓名", "张明明");
            Type("请输入详细地址", "房山区良乡");
            Do($"type {N("{男|女}")} 女");
            // Saving writes name, address and sex to the server's member row and returns to the
            // member centre, which shows the new name.
            Tap("[修改资料]");
            AssertShows("toast: 修改成功");
            var member = Server.Find("members", "LoginID", Member1);
            Assert.Equal("张明明", member["MemberName"].ToString());
            Assert.Equal("房山区良乡", member["MemberAddress"].ToString());
            Assert.Equal("女", member["MemberSex"].ToString());
            AssertPage("UserCenter.Index");
            AssertShows("张明明");
        }

        [Fact]
        public void MyInfoRefusesABadIdCardNumber()
        {
            OpenCentre();
            Tap("<基本资料>");
            // The entered number differs from the stored one only in its last character. It is
            // refused with an alert, and the stored value stays as it was.
            Type("请输入真实身份证号码", "110105194912310021");
            Tap("[修改资料]");
            AssertShows("alert: 提示 / 不是有效的身份证号码！");
            Assert.Equal("11010519491231002X", Server.Find("members", "LoginID", Member1)["MemberCardID"].ToString());
        }

        [Fact]
        public void MyOrdersCancelShowCodeAndOpenDetail()
        {
            Start(Member1);
            Tap("<预约>");
            AssertPage("UserCenter.MyOrder");
            Tap("[查看验证码]");
            AssertShows("alert: 验证码 / 246810");
            Do("ok");
            Tap("[取消预约]");
            AssertShows("alert: 取消预约 / 您确定要取消预约操作吗？");
            Do("ok");
            // Cancelling sets the server order to 已取消 and removes that row's cancel button. The
            // title still opens the activity detail.
            Assert.Equal("已取消", Server.Find("orders", "OrderID", "orororor-0000-4000-8000-000000000002")["OrderState"].ToString());
            AssertShows("已取消");
            AssertNotShows("[取消预约]");
            Tap("年度重大活动活动1");
            AssertPage("Activity.Detail");
        }

        [Fact]
        public void MyOrdersPageToTheLastPage()
        {
            // Twenty extra orders plus the seeded two give 22 rows. The first page holds 20, the
            // second holds 2, and a third request finds nothing.
            AddCopies(Server["orders"], 20, (order, i) =>
            {
                order["OrderID"] = "extra-" + i;
                order["OrderTitle"] = "额外预约" + i;
                order["CreateDate"] = "2026-10-01T10:00:00";
            });
            Start(Member1);
            Tap("<预约>");
            AssertShows("list (20 rows)");
            Do("more");
            AssertShows("list (22 rows)");
            N("[查看验证码]", 20);
            Do("more");
            AssertShows("toast: 没有更多数据");
            AssertShows("list (22 rows)");
            // One more order, with a later creation time than the rest, must appear after refresh,
            // and the list drops back to a single page of 20.
            AddCopies(Server["orders"], 1, (order, i) => { order["OrderTitle"] = "新预约"; order["CreateDate"] = "2026-12-01T10:00:00"; });
            Do("refresh");
            AssertShows("新预约");
            AssertShows("list (20 rows)");
        }

        [Fact]
        public void MyCollectionsOpenTheDetailByCategory()
        {
            OpenCentre();
            Tap("<我的收藏>");
            AssertShows("list (2 rows)");
            Tap("电影3");
            AssertPage("Film.Detail");
            Do("back");
            Tap("非遗项目1");
            AssertPage("Heritage.Detail");
        }

        [Fact]
        public void MyMessagesListTheMembersMessages()
        {
            OpenCentre();
            Tap("<我的消息>");
            AssertShows("list (2 rows)");
            AssertShows("您预约的活动已通过审核");
            AssertShows("您获得了10积分");
            AssertNotShows("好啊，一起去");
            // An empty bracket pair is dropped, not the whole text, on the first page and the next.
            AddCopies(Server["messages"], 20, (message, i) =>
            {
                message["MessageID"] = "extra-" + i;
                // Copies 0 and 19 hold an empty bracket pair and get the latest and earliest
                // times, so one lands on the first page and the other only after the more step.
                // The remaining copies carry a filled bracket label.
                message["MessageContent"] = i == 0 ? "讲座[]改期" : i == 19 ? "展览[]延期" : "[积分]您获得了" + i + "积分";
                message["CreateDate"] = i == 0 ? "2026-12-30T09:00:00" : i == 19 ? "2026-11-01T09:00:00" : "2026-12-10T09:00:00";
            }, Server["messages"].Last());
            Do("refresh");
            AssertShows("讲座改期");
            Do("more");
            AssertShows("list (22 rows)");
            AssertShows("展览延期");
        }
    }
}
