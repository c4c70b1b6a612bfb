/*
 * Tests the training and book sections: home pages, paged lists, the training filter menu, detail
 * pages with like, collect, sign-up or borrow and comments, and the library catalogue search with
 * holdings. AddTrainings and the inline loops clone seeded rows into the server collections before
 * Start. Each copy gets its own ID, title and start time, so paging can be checked. OpenTrainHome
 * and OpenBookHome start the app, optionally as a member, and open the section from its home tile.
 * Detail tests then compare the screen with server fields such as JoinNum and the comments
 * collection.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace DALVANIX.Tests
{
    public class TrainBookTests : AppTest
    {
        /// <summary>Adds trainings cloned from the first, in the given state, so lists run past one page.</summary>
        void AddTrainings(int count, string state, string title)
        {
            for (int i = 0; i < count; i++)
            {
                // Cloning keeps every other field of the first seeded training, including its
                // category, unless a test overrides it. Because the state is part of the ID, calls
                // with different states never produce the same ID.
                var train = (JsonObject)Server["trains"][0].DeepClone();
                train["TrainID"] = $"extra-{state}-{i}";
                train["TrainTitle"] = $"{title}{i}";
                train["State"] = state;
                // The day is the index plus one in two digits, so copies get distinct start times.
                // A count above 31 would give days the date format does not have.
                train["TrainBeginTime"] = $"2028-01-{i + 1:00}T09:00:00";
                Server["trains"].Add(train);
            }
        }

        /// <summary>
        /// A null loginId is handed to Start for the signed-out tests.
        /// </summary>
        void OpenTrainHome(string loginId = null)
        {
            Start(loginId);
            Tap("<培训创研>");
            AssertPage("Train.Index");
        }

        [Fact]
        public void TrainingHomeShowsBannersTilesAndTheSignUpList()
        {
            OpenTrainHome();
            AssertShows("carousel 1/2");
            // The sign-up list shows 8 seeded trainings. 培训讲座课程3 is not among them, yet the 培训讲座
            // tile list below shows it.
            AssertShows("list (8 rows)");
            AssertNotShows("培训讲座课程3");
            Tap("<image");
            AssertPage("WebView");
            AssertShows("培训创研横幅");
            Do("back");
            foreach (var (tile, page, shows) in new[] { ("<培训讲座>", "Train.List", "培训讲座课程3"), ("<艺术学堂>", "Train.List", "艺术学堂课程1"),
                ("<艺术启蒙>", "Train.List", "艺术启蒙课程1"), ("<艺术创作>", "Train.CollectList", "原创剧目1"), ("<专家库>", "CMS.ImageList", "专家库1"), ("<栏目导航>", "Train.Menu", "[国画]") })
            {
                Tap(tile);
                AssertPage(page);
                AssertShows(shows);
                Do("back");
            }
            Tap("[我要预约]");
            AssertPage("Train.Detail");
            Do("back");
            Tap("培训讲座课程2");
            AssertPage("Train.Detail");
            AssertShows("培训讲座课程2的详细介绍");
        }

        [Fact]
        public void TrainingHomeLoadsMoreOfTheSignUpList()
        {
            // The 14 extra trainings in sign-up state join the 8 listed seeds, giving 22 after the
            // more step. The 3 finished ones never appear, so the home list only takes trainings
            // in sign-up state.
            AddTrainings(14, "报名中", "加开课程");
            AddTrainings(3, "已结束", "往期课程");
            OpenTrainHome();
            AssertShows("list (20 rows)");
            Do("more");
            AssertShows("list (22 rows)");
            AssertShows("加开课程13");
            AssertNotShows("往期课程");
            Do("more");
            AssertShows("toast: 没有更多数据");
            // After the list has run out, refresh brings it back to the first 20 rows.
            Do("refresh");
            AssertShows("list (20 rows)");
        }

        [Fact]
        public void TrainingListPagesToTheLastPage()
        {
            AddTrainings(20, "预告中", "艺术学堂加开");
            // Moving every copy into this category is what makes them appear under the 艺术学堂 tile.
            // 24 rows then means 20 copies plus 4 seeded art-school trainings.
            foreach (var t in Server["trains"].Where(t => t["TrainID"].ToString().StartsWith("extra"))) t["CategoryID"] = "a047ac1e-e67a-4349-8b68-8e4602bc21ba";
            Start();
            Tap("<艺术学堂>");
            AssertPage("Train.List");
            AssertShows("list (20 rows)");
            MoreTwice("SearchTrainList");
            AssertShows("list (24 rows)");
            Do("more");
            AssertShows("toast: 没有更多数据");
        }

        [Fact]
        public void TrainingMenuChoosesResetsAndSubmits()
        {
            OpenTrainHome();
            Tap("<栏目导航>");
            // Choosing a parent category narrows the subcategory buttons to its children. A
            // subcategory plus a state gives the 2-row result, and 重置 brings the full set back for
            // the second query.
            Tap("[培训讲座]");
            AssertShows("[公益讲座]");
            AssertNotShows("[艺术学堂]");
            Tap("[公益讲座]");
            Tap("[报名中]");
            Tap("[确定]");
            AssertPage("Train.List");
            AssertShows("list (2 rows)");
            AssertShows("公益讲座课程1");
            Do("back");
            Tap("[重置]");
            AssertShows("[艺术学堂]");
            Tap("[艺术启蒙]");
            Tap("[已结束]");
            Tap("[确定]");
            AssertShows("list (1 rows)");
            AssertShows("艺术启蒙课程4");
        }

        [Fact]
        public void TrainingDetailLikesCollectsSignsUpAndComments()
        {
            OpenTrainHome(Member1);
            Tap("培训讲座课程1");
            LikeDislikeAndCollect();
            Tap("[我要报名]");
            AssertShows("alert: 操作提示 / 您确定进行报名操作吗？");
            Do("ok");
            AssertShows("toast: 报名成功！");
            // A second sign-up by the same member is refused with a pointer to the orders page, so
            // JoinNum is still 1 afterwards.
            Tap("[我要报名]");
            Do("ok");
            AssertShows("toast: 您已报名过，去我的预约中看看吧！");
            Tap("<评论0>");
            AssertPage("CMS.Comment");
            Type("想评论点什么？", "老师讲得好");
            Tap("[评论]");
            // The comment is held for moderation, yet reopening the detail shows the comment count
            // raised from 0 to 1.
            AssertShows("toast: 评论成功，待管理员审核通过后显示！");
            Assert.Equal(1, (int)Server.Find("trains", "TrainID", "abababab-0000-4000-8000-000000000001")["JoinNum"]);
            Do("back");
            Do("back");
            Tap("培训讲座课程1");
            AssertShows("<评论1>");
        }

        [Fact]
        public void TrainingSignUpRefusedWhenFull()
        {
            OpenTrainHome(Member1);
            Tap("培训讲座课程2");
            // JoinNum is raised only after the detail has loaded, so the full check must happen
            // when signing up, not from the data shown on the page.
            Server.Find("trains", "TrainID", "abababab-0000-4000-8000-000000000002")["JoinNum"] = 1;
            Tap("[我要报名]");
            Do("ok");
            AssertShows("toast: 注意：该培训报名人数已满，无法继续报名！");
        }

        [Fact]
        public void TroupeWorksListAndDetail()
        {
            OpenTrainHome();
            Tap("<艺术创作>");
            AssertShows("list (3 rows)");
            Tap("原创剧目2");
            AssertPage("Train.CollectDetail");
            AssertShows("剧团作品2的详细介绍");
            Do("back");
            // Eighteen copies plus the three seeded works give 21: a refreshed first page of 20,
            // then one more row after MoreTwice.
            AddCopies(Server["collects"], 18, (collect, i) => collect["TrainCollectID"] = "extra-" + i);
            Do("refresh");
            AssertShows("list (20 rows)");
            MoreTwice("SearchCollectList");
            AssertShows("list (21 rows)");
        }

        void OpenBookHome(string loginId = null)
        {
            Start(loginId);
            Tap("<图书服务>");
            AssertPage("Book.Index");
        }

        [Fact]
        public void BookHomeShowsBannersTilesAndReaderActivities()
        {
            // The added banner makes three slides. The carousel must count it and the page must
            // show no error.
            AddBannerWithABadAddress("e9dc8184-5af8-4d1f-97b5-8fb658d69298");
            OpenBookHome();
            AssertShows("carousel 1/3");
            AssertNotShows("error:");
            // The book home shows only the first reader activities; 读者活动活动3 is reached through the
            // tile's own list.
            AssertShows("读者活动活动1");
            AssertNotShows("读者活动活动3");
            foreach (var (tile, page, shows) in new[] { ("<新书推荐>", "Book.List", "新书1"), ("<读者活动>", "Book.ActivityList", "读者活动活动3"),
                ("<文献服务>", "Book.WXFWList", "红楼梦"), ("<数字资源>", "CMS.List2", "数字资源1") })
            {
                Tap(tile);
                AssertPage(page);
                AssertShows(shows);
                Do("back");
            }
            Tap("读者活动活动2");
            AssertPage("Activity.Detail");
        }

        [Fact]
        public void ReaderActivitiesPageAndOpenTheActivity()
        {
            for (int i = 0; i < 20; i++)
            {
                // Copies of one seeded reader activity, each with its own ID, title and start
                // time. With the three seeded activities, the list reaches 23 after the more step.
                var activity = (JsonObject)Server.Find("activities", "ActivityID", "acacacac-0000-4000-8000-000000000019").DeepClone();
                activity["ActivityID"] = "extra-" + i;
                activity["ActivityTitle"] = "读者沙龙" + i;
                activity["ActivityBeginTime"] = $"2028-01-{i + 1:00}T19:00:00";
                Server["activities"].Add(activity);
            }
            OpenBookHome();
            Tap("<读者活动>");
            AssertShows("list (20 rows)");
            Do("more");
            AssertShows("list (23 rows)");
            AssertShows("读者沙龙19");
            // The organiser line is counted over the whole screen text, so every one of the 23
            // rows, copies included, must render it.
            Assert.Equal(23, Screen.Split('\n').Count(l => l.Contains("| 主办单位：")));
            Tap("读者活动活动1");
            AssertPage("Activity.Detail");
        }

        [Fact]
        public void BookDetailLikesCollectsBorrowsAndComments()
        {
            OpenBookHome(Member1);
            Tap("<新书推荐>");
            TapWhileLoading("新书1", "SearchBookEntity", "<赞>");
            AssertNotShows("error:");
            AssertPage("Book.Detail");
            AssertShows("新书1的内容介绍");
            LikeDislikeAndCollect();
            Tap("[我要借用]");
            Do("ok");
            AssertShows("toast: 预约成功！");
            Tap("[我要借用]");
            Do("ok");
            AssertShows("toast: 您已预约过，去我的预约中看看吧！");
            Tap("<评论0>");
            Type("想评论点什么？", "值得一读");
            Tap("[评论]");
            // TableObject CMSExtend_Book is what ties the stored comment to a book rather than to
            // a training.
            Assert.Contains(Server["comments"], c => c["CommentContent"].ToString() == "值得一读" && c["TableObject"].ToString() == "CMSExtend_Book");
        }

        [Fact]
        public void BorrowRefusedWithoutAMailingAddress()
        {
            // An empty address on the member blocks borrowing with a toast pointing to the profile
            // page.
            Server.Find("members", "LoginID", Member1)["MemberAddress"] = "";
            OpenBookHome(Member1);
            Tap("<新书推荐>");
            Tap("新书1");
            Tap("[我要借用]");
            Do("ok");
            AssertShows("toast: 邮寄地址未设置，请在基本信息中设置！");
        }

        [Fact]
        public void LibrarySearchFindsHoldingsAndBorrows()
        {
            Start(Member1);
            Tap("<图书查询>");
            AssertPage("Book.WXFWList");
            // The search mode starts on 任意词 and is switched to 著者 before querying 罗贯中, which
            // matches only 三国演义.
            AssertShows("查询方式: 任意词 {");
            Do($"type {N("{任意词|")} 著者");
            Type("请输入关键字", "罗贯中");
            Do("refresh");
            AssertShows("查询方式: 著者 {");
            Tap("[查 询]");
            AssertShows("list (1 rows)");
            AssertShows("三国演义");
            // Eighteen copies with barcodes B0 to B17 join the seeded A000021 and A000022, making
            // 20 holdings. The count stays at 20 after the more step.
            AddCopies(Server.Find("catalogue", "doc_number", "000000002")["holdings"].AsArray(), 18, (copy, i) => copy["barcode"] = "B" + i);
            Tap("三国演义");
            AssertPage("Book.WXFWDetail");
            AssertShows("A000021");
            AssertShows("A000022");
            AssertShows("list (20 rows)");
            Do("more");
            AssertShows("list (20 rows)");
            // Borrowing a holding creates an order titled with the book and its barcode, under the
            // 图书服务 module. Unlike the activity order in MemberTests, tapping it stays on the
            // orders page.
            Tap("[借用]");
            AssertShows("alert: 操作提示 / 您确定进行借阅操作吗？");
            Do("ok");
            AssertShows("toast: 预约成功！");
            Do("back");
            Do("back");
            Tap("<预约>");
            AssertShows("三国演义(条形码:A000021) | 预约模块： | 图书服务");
            Tap("三国演义(条形码:A000021)");
            AssertPage("UserCenter.MyOrder");
        }
    }
}
