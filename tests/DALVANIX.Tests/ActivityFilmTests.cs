/*
 * Drives the app through the cultural-activity and film pages, checking both the screen and the
 * in-memory store that AppTest serves it from. Each test starts the app, signed in as Member1 or
 * signed out, taps elements by their on-screen text, and then asserts toasts, row counts or
 * records in Server. The row counts show these lists are expected to page by 20 rows. MoreTwice
 * checks that a second scroll made while the first page is still loading does not add rows twice.
 * Actions that need a member are tried again after ForgetSignIn, which makes the next Start signed
 * out.
 */
using System.Linq;
using Xunit;

namespace DALVANIX.Tests
{
    public class ActivityFilmTests : AppTest
    {
        /// <summary>
        /// ID of the seeded 品牌活动活动1 record, used to look it up in the store and to match the
        /// collections and comments that point at it.
        /// </summary>
        const string Activity1 = "acacacac-0000-4000-8000-000000000001";

        /// <summary>
        /// Starts the app, signed out when loginId is null, and opens an activity's detail through
        /// the 文化活动 tile; the default title is the record that Activity1 names.
        /// </summary>
        void OpenActivityDetail(string loginId = null, string title = "品牌活动活动1")
        {
            Start(loginId);
            Tap("<文化活动>");
            AssertPage("Activity.Index");
            Tap(title);
            AssertPage("Activity.Detail");
        }

        [Fact]
        public void ActivityHomeShowsBannersShortcutsAndPagedUpcomingList()
        {
            Start();
            Tap("<文化活动>");
            AssertShows("carousel 1/2");
            AssertShows("list (20 rows)");
            // That row must not be on the first page.
            AssertNotShows("品牌活动活动3 | 主办单位");
            // The upcoming list holds 22 activities: the first page shows 20, both overlapping
            // scrolls together add only the 2 left, and a third scroll finds nothing more.
            MoreTwice("SearchActivityList");
            AssertShows("list (22 rows)");
            Do("more");
            AssertShows("toast: 没有更多数据");
            // Refresh goes back to the first page of 20 rows.
            Do("refresh");
            AssertShows("list (20 rows)");
            Tap("<image");
            AssertPage("WebView");
            AssertShows("文化活动横幅");
            Do("back");
            // The 梦想剧场 list holds 3 seeded activities. The 18 copies of 梦想剧场活动1 keep its category,
            // each with a distinct ActivityID, so the list grows to 21: 20 rows at first, then 21
            // after the overlapping scrolls.
            AddCopies(Server["activities"], 18, (copy, i) => copy["ActivityID"] = "extra-" + i, Server.Find("activities", "ActivityTitle", "梦想剧场活动1"));
            Tap("<梦想剧场>");
            AssertPage("Activity.List");
            AssertShows("梦想剧场活动1");
            AssertNotShows("品牌活动活动1");
            AssertShows("list (20 rows)");
            MoreTwice("SearchActivityList");
            AssertShows("list (21 rows)");
        }

        [Fact]
        public void ActivityListFiltersThroughTheMenu()
        {
            Start();
            Tap("<梦想剧场>");
            AssertPage("Activity.List");
            AssertShows("list (3 rows)");
            Tap("<栏目导航>");
            AssertPage("Activity.Menu");
            // Choosing 品牌活动 swaps the second level of the menu, so 梦想剧场 disappears and 文化节
            // appears.
            Tap("[品牌活动]");
            AssertShows("[文化节]");
            AssertNotShows("[梦想剧场]");
            Tap("[文化节]");
            // Category and status combine: 文化节 plus 预告中 leaves 2 rows, and 文化节活动3 is filtered out.
            Tap("[预告中]");
            AssertShows("文化节");
            AssertShows("预告中");
            Tap("[确定]");
            AssertPage("Activity.List");
            AssertShows("list (2 rows)");
            AssertShows("文化节活动1");
            AssertNotShows("文化节活动3");

            // Back on the menu, 重置 clears the choices and brings the 梦想剧场 option back before the
            // next filter.
            Do("back");
            Tap("[重置]");
            AssertShows("[梦想剧场]");
            Tap("[各类赛事]");
            Tap("[已结束]");
            Tap("[确定]");
            AssertShows("list (1 rows)");
            AssertShows("各类赛事活动3");
        }

        [Fact]
        public void ActivityDetailLikesAndDislikes()
        {
            Start();
            Tap("<文化活动>");
            // SearchActivityEntity is delayed 1.5 s, and 赞 is tapped 0.5 s after the row, before
            // the detail data arrives; the page must show no error, and the counts must still
            // start from 0.
            TapWhileLoading("品牌活动活动1", "SearchActivityEntity", "<赞>");
            AssertNotShows("error:");
            AssertPage("Activity.Detail");
            AssertShows("品牌活动活动1的详细介绍");
            // Counts change on screen at once: one like and one dislike give <赞1> and <踩1>.
            Tap("<赞0>");
            AssertShows("toast: 点赞成功！");
            AssertShows("<赞1>");
            Tap("<踩0>");
            AssertShows("<踩1>");
            // The store changed as well, not only the screen.
            var record = Server.Find("activities", "ActivityID", Activity1);
            Assert.Equal(1, (int)record["LikeNum"]);
            Assert.Equal(1, (int)record["UnLikeNum"]);
        }

        [Fact]
        public void ActivityDetailCollectsOnceAndNeedsASignIn()
        {
            OpenActivityDetail(Member1);
            Tap("<我要收藏>");
            AssertShows("toast: 收藏成功！");
            // The second tap is refused, and the Single check below shows that no second
            // collection record was stored.
            Tap("<我要收藏>");
            AssertShows("toast: 您已收藏过，去我的收藏看看吧！");
            Assert.Single(Server["collections"], c => c["InstanceObject"].ToString() == Activity1);

            // Deleting Auth.txt makes the next Start signed out, so the same tap now asks for a
            // sign-in.
            ForgetSignIn();
            OpenActivityDetail();
            Tap("<我要收藏>");
            AssertShows("toast: 您还未登录！");
        }

        [Fact]
        public void ActivityDetailBooksAPlace()
        {
            OpenActivityDetail(Member1);
            // Booking asks for confirmation first, and ok answers the alert; a second booking by
            // the same member is refused.
            Tap("[我要预约]");
            AssertShows("alert: 操作提示 / 您确定进行预约操作吗？");
            Do("ok");
            AssertShows("toast: 预约成功！");
            Tap("[我要预约]");
            Do("ok");
            AssertShows("toast: 您已预约过，去我的预约中看看吧！");
            Do("back");
            // The booking appears in the member's bookings with its title, module and category.
            Tap("<预约>");
            AssertShows("品牌活动活动1 | 预约模块： | 文化活动");
        }

        [Fact]
        public void ActivityBookingRefusedWhenFullOrSignedOut()
        {
            OpenActivityDetail(Member1, "品牌活动活动2");
            // JoinNum is raised in the store after the page is already open, so the refusal shows
            // that the check happens when booking, not when the page loads.
            Server.Find("activities", "ActivityID", "acacacac-0000-4000-8000-000000000002")["JoinNum"] = 1;
            Tap("[我要预约]");
            Do("ok");
            AssertShows("toast: 注意：该活动预约人数已满，无法继续预约！");

            ForgetSignIn();
            OpenActivityDetail();
            Tap("[我要预约]");
            Do("ok");
            AssertShows("toast: 您还未登录！");
            // Both refused bookings leave the order count at 2.
            Assert.Equal(2, Server["orders"].Count);
        }

        [Fact]
        public void ActivityCommentsListAndPost()
        {
            OpenActivityDetail(Member1);
            // The label carries the comment count: 2 seeded comments for Activity1.
            Tap("<评论2>");
            AssertPage("CMS.Comment");
            AssertShows("活动很精彩");
            AssertShows("感谢参与");
            Type("想评论点什么？", "很好的活动");
            Tap("[评论]");
            // The new comment is stored at once, and the reopened detail counts it, so <评论2>
            // becomes <评论3>.
            AssertShows("toast: 评论成功，待管理员审核通过后显示！");
            Assert.Contains(Server["comments"], c => c["CommentContent"].ToString() == "很好的活动" && c["InstanceObject"].ToString() == Activity1);
            // Two backs leave the comments and the detail for the list; reopening the activity
            // reloads its counts.
            Do("back");
            Do("back");
            Tap("品牌活动活动1");
            AssertShows("<评论3>");
        }

        [Fact]
        public void CommentRefusedWhenSignedOutOrBlank()
        {
            // While signed out, the typed comment is refused for want of a sign-in.
            OpenActivityDetail();
            Tap("<评论2>");
            Type("想评论点什么？", "匿名评论");
            Tap("[评论]");
            AssertShows("toast: 您还未登录！");

            // Signed in but with nothing typed, the post is refused as empty; 2 comments remain,
            // so neither attempt stored one.
            OpenActivityDetail(Member1);
            Tap("<评论2>");
            Tap("[评论]");
            AssertShows("toast: 评论内容不能为空！");
            Assert.Equal(2, Server["comments"].Count);
        }

        [Fact]
        public void AMissingActivityGoesBack()
        {
            Start();
            // The record is removed after the home page has listed it, so the tap asks for an ID
            // that no longer exists; the app shows the toast and stays on Index.
            Server["activities"].Remove(Server.Find("activities", "ActivityID", Activity1));
            Tap("[文化活动]品牌活动活动1");
            AssertShows("toast: 该信息已不存在！");
            AssertPage("Index");
        }

        [Fact]
        public void FilmHomeShowsBannersShortcutsAndList()
        {
            Start();
            Tap("<影视剧场>");
            AssertPage("Film.Index");
            AssertShows("carousel 1/2");
            // The film home lists 3 films and leaves out 电影4, while the 在线预订 list shows all 4.
            AssertShows("list (3 rows)");
            AssertShows("电影1");
            AssertNotShows("电影4");
            Do("refresh");
            AssertShows("list (3 rows)");
            Tap("<片目介绍>");
            AssertPage("CMS.ImageList");
            AssertShows("片目介绍1");
            Do("back");
            Tap("<影视预告>");
            AssertShows("影视预告1");
            Do("back");
            Tap("<在线预订>");
            AssertPage("Film.List");
            AssertShows("list (4 rows)");
            Do("back");
            Tap("电影2");
            AssertPage("Film.Detail");
        }

        [Fact]
        public void FilmListPagesAndFilters()
        {
            Start();
            Tap("<影视预约>");
            AssertPage("Film.List");
            AssertShows("list (4 rows)");
            // With only 4 films, scrolling to the end adds no rows.
            Do("more");
            AssertShows("list (4 rows)");
            // 17 copies of the first film make 21 films: refresh shows 20, the overlapping scrolls
            // add just the 21st, and 电影4 can still be tapped afterwards.
            AddCopies(Server["films"], 17, (film, i) => film["FilmID"] = "extra-" + i);
            Do("refresh");
            AssertShows("list (20 rows)");
            MoreTwice("SearchFilmList");
            AssertShows("list (21 rows)");
            Tap("电影4");
            AssertPage("Film.Detail");
        }

        [Fact]
        public void FilmDetailLikesCollectsBooksAndComments()
        {
            Start(Member1);
            Tap("<影视剧场>");
            // As on the activity page, 赞 is tapped while SearchFilmEntity is held back.
            TapWhileLoading("电影1", "SearchFilmEntity", "<赞>");
            AssertNotShows("error:");
            AssertPage("Film.Detail");
            AssertShows("电影1的剧情介绍");
            LikeDislikeAndCollect();
            // Booking a film stores an order with the film's title and 影视剧场 as its category type.
            Tap("[我要预约]");
            Do("ok");
            AssertShows("toast: 预约成功！");
            Assert.Contains(Server["orders"], o => o["OrderTitle"].ToString() == "电影1" && o["CategoryType"].ToString() == "影视剧场");
            Tap("<评论0>");
            AssertPage("CMS.Comment");
            Type("想评论点什么？", "好看");
            Tap("[评论]");
            // Film comments are stored against the CMSExtend_Film table.
            Assert.Contains(Server["comments"], c => c["CommentContent"].ToString() == "好看" && c["TableObject"].ToString() == "CMSExtend_Film");
        }
    }
}
