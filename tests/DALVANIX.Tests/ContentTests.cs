/*
 * Checks the content pages, which are mostly lists of contents by category. Tests add extra
 * records to the in-memory store before Start, so that a list runs past its first page, and then
 * count rows after more and refresh. The counts show 20 rows a page for most lists and 10 for the
 * heritage items list. Banners are slowed, or given a malformed image address, to check that the
 * pages still show a carousel with no error line. Detail pages are checked by their body text, and
 * the heritage detail also by the likes and comment it writes to the store.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace DALVANIX.Tests
{
    /// <summary>News lists, shared culture, heritage, venues, members' works, web pages, archives, notices, culture news.</summary>
    public class ContentTests : AppTest
    {
        /// <summary>Adds contents to a category, so its list runs past one page.</summary>
        void AddContents(string categoryId, string title, int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Each copy clones the first seeded content and gets a distinct ContentID, the
                // target category, a numbered title such as 专家0, a SortID from 100 upward and one
                // fixed publish date.
                var content = (JsonObject)Server["contents"][0].DeepClone();
                content["ContentID"] = $"extra-{title}-{i}";
                content["CategoryID"] = categoryId;
                content["Title"] = title + i;
                content["SortID"] = 100 + i;
                content["PublishDate"] = "2025-01-01T08:00:00";
                Server["contents"].Add(content);
            }
        }

        /// <summary>Opens the tile's page with its banners slower than the banner timer's first tick.</summary>
        void OpenWithSlowBanners(string tile, string page)
        {
            // Banners are held back 4 s, longer than the banner timer's first tick. AssertShows
            // re-reads the screen for up to about 10 s (50 reads, 200 ms apart), so the carousel
            // still arrives in time.
            Slow["SearchBannerList"] = 4000;
            Tap(tile);
            AssertPage(page);
            AssertShows("carousel 1/2");
            AssertNotShows("error:");
            // Clear drops every delay, not only this one.
            Slow.Clear();
        }

        [Fact]
        public void NewsListPagesRefreshesAndOpensTheArticle()
        {
            Start();
            Tap("<文化动态>");
            AssertPage("CMS.List");
            AssertShows("list (20 rows)");
            // There are 23 articles, and the first page of 20 already holds the 21st one's
            // summary, so the list is not in article-number order; one scroll adds the last 3, and
            // a second scroll finds none.
            AssertShows("文化动态第21篇的摘要");
            Do("more");
            AssertShows("list (23 rows)");
            Do("more");
            AssertShows("toast: 没有更多数据");
            Do("refresh");
            AssertShows("list (20 rows)");
            Tap("文化动态10");
            AssertPage("CMS.Detail");
            // The article body is shown as web content.
            AssertShows("web: 文化动态第10篇的正文");
        }

        [Fact]
        public void ImageListAndList2OpenTheArticle()
        {
            // The 20 added experts plus the 2 seeded ones give 20 rows, then 22 after one scroll.
            AddContents("da797912-f640-4a53-971a-e63ce839284a", "专家", 20);
            Start();
            Tap("<培训创研>");
            Tap("<专家库>");
            AssertPage("CMS.ImageList");
            AssertShows("list (20 rows)");
            Do("more");
            AssertShows("list (22 rows)");
            // The first 查看详情 opens 专家库第2篇, so that seeded item heads the list.
            Tap("[查看详情]");
            AssertPage("CMS.Detail");
            AssertShows("web: 专家库第2篇的正文");
            // Three backs return from the article, the list and the 培训创研 page to the home page.
            Do("back");
            Do("back");
            Do("back");
            Tap("<文化资讯>");
            Tap("<活动预告>");
            AssertPage("CMS.List2");
            // 活动预告 holds 2 items in the List2 layout.
            AssertShows("list (2 rows)");
            Tap("活动预告1");
            AssertShows("web: 活动预告第1篇的正文");
        }

        [Fact]
        public void SharedCultureListOpensTheArticle()
        {
            Start();
            Tap("<共享工程>");
            AssertPage("Share.List");
            // Rows show the title and the publish date to the minute.
            AssertShows("共享工程2 | 2026-03-03 08:00");
            Tap("共享工程1");
            AssertPage("CMS.Detail");
            AssertShows("web: 共享工程第1篇的正文");
        }

        [Fact]
        public void HeritageHomeShowsBannersTilesAndItsNewsList()
        {
            // There are 22 heritage news items and a third banner with a malformed image address;
            // the carousel must count 3 banners and show no error.
            AddContents("de108f82-820b-4001-a018-9fab36a39007", "非遗新闻", 20);
            AddBannerWithABadAddress("6389356a-bcf2-47c0-a8e3-d3e4d1fe50a7");
            Start();
            // Banners are held back 1 s while the page opens.
            Slow["SearchBannerList"] = 1000;
            Tap("<非遗文化>");
            AssertPage("Heritage.Index");
            AssertShows("carousel 1/3");
            AssertNotShows("error:");
            Slow.Clear();
            AssertShows("list (20 rows)");
            Do("more");
            AssertShows("list (22 rows)");
            // Each tile opens its own page class showing its first item, and back returns to the
            // heritage home each time.
            foreach (var (tile, page, shows) in new[] { ("<政策法规>", "CMS.List2", "政策法规1"), ("<房山非遗概况>", "CMS.Detail", "房山区非物质文化遗产概况"),
                ("<非遗项目>", "Heritage.List", "非遗项目1"), ("<非遗展览展示>", "CMS.ImageList", "非遗展览展示1"), ("<非遗动态>", "CMS.List", "非遗动态1"), ("<传承人>", "CMS.List2", "传承人1") })
            {
                Tap(tile);
                AssertPage(page);
                AssertShows(shows);
                Do("back");
            }
            // The heritage home's own list opens an article.
            Tap("非遗动态2");
            AssertPage("CMS.Detail");
        }

        [Fact]
        public void HeritageListPagesAndItsDetailActs()
        {
            Start(Member1);
            Tap("<非遗文化>");
            Tap("<非遗项目>");
            // This list pages by 10: the 11 seeded items show as 10 rows, then 11, and then the
            // list reports no more.
            AssertShows("list (10 rows)");
            Do("more");
            AssertShows("list (11 rows)");
            Do("more");
            AssertShows("toast: 没有更多数据");
            // 赞 is tapped while SearchHeritageEntity is held back, as on the activity page.
            TapWhileLoading("非遗项目2", "SearchHeritageEntity", "<赞>");
            AssertNotShows("error:");
            AssertPage("Heritage.Detail");
            AssertShows("非遗项目2的详细介绍");
            Tap("<我要收藏>");
            AssertShows("toast: 收藏成功！");
            // These labels carry no count, so the like is checked by its toast and then by the
            // stored LikeNum and UnLikeNum.
            Tap("<赞>");
            AssertShows("toast: 点赞成功！");
            Tap("<踩>");
            var item = Server.Find("heritages", "HeritageID", "hehehehe-0000-4000-8000-000000000002");
            Assert.Equal(1, (int)item["LikeNum"]);
            Assert.Equal(1, (int)item["UnLikeNum"]);
            Tap("<评论>");
            AssertPage("CMS.Comment");
            Type("想评论点什么？", "传承得好");
            Tap("[评论]");
            // Heritage comments are stored with 文化遗产 as their category type.
            Assert.Contains(Server["comments"], c => c["CommentContent"].ToString() == "传承得好" && c["CategoryType"].ToString() == "文化遗产");
        }

        [Fact]
        public void AMissingHeritageItemGoesBack()
        {
            Start();
            Tap("<非遗文化>");
            Tap("<非遗项目>");
            // The item is removed after the list is shown. The trailing " |" keeps rows such as
            // 非遗项目10 or 非遗项目11 from matching, and the missing item leaves the app on the list.
            Server["heritages"].Remove(Server.Find("heritages", "HeritageID", "hehehehe-0000-4000-8000-000000000001"));
            Tap("非遗项目1 |");
            AssertShows("toast: 该信息已不存在！");
            AssertPage("Heritage.List");
        }

        [Fact]
        public void VenuesListAndDetail()
        {
            Start();
            Tap("<场馆>");
            AssertPage("Stadium.Index");
            // There are 3 seeded venues, and the first 查看详情 opens 场馆3, the first row.
            AssertShows("list (3 rows)");
            Tap("[查看详情]");
            AssertPage("Stadium.Detail");
            AssertShows("场馆3的详细介绍");
            Do("back");
            Tap("文化场馆1");
            AssertShows("场馆1的详细介绍");
            Do("back");
            // The 18 copies make 21 venues: refresh shows 20, and the overlapping scrolls add only
            // the 21st.
            AddCopies(Server["stadiums"], 18, (stadium, i) => stadium["StadiumID"] = "extra-" + i);
            Do("refresh");
            AssertShows("list (20 rows)");
            MoreTwice("SearchStadiumList");
            AssertShows("list (21 rows)");
        }

        [Fact]
        public void MembersWorksListAndDetail()
        {
            Start();
            Tap("<原创天地>");
            AssertPage("Works.Index");
            AssertShows("list (3 rows)");
            Tap("会员作品2");
            AssertPage("Works.Detail");
            // The work's body is shown as web content.
            AssertShows("web: 会员作品2的正文");
        }

        [Fact]
        public void WebViewShowsALinkOrTextAndGoesBack()
        {
            Start();
            // The carousel may be on either banner when tapped, so the web page may show a link
            // address or a banner's text; both are accepted.
            Tap("<image");
            AssertPage("WebView");
            Assert.True(Screen.Contains("web: https://www.org-site.example/news/1.html") || Screen.Contains("web: 首页横幅2的介绍"), Screen);
            // The WebView's own 返回 button goes back to the home page.
            Tap("<返回>");
            AssertPage("Index");
        }

        [Fact]
        public void ArchivesShowBannersTilesAndTheirList()
        {
            // The 15 added items bring the list to 23: 20 rows, then 23 after a scroll, and 20
            // again after refresh.
            AddContents("997fc172-9898-4c9d-bc59-c34bedc873a6", "纪事", 15);
            Start();
            OpenWithSlowBanners("<文化档案>", "Dossier.Index");
            Tap("<image");
            AssertPage("WebView");
            Do("back");
            AssertShows("list (20 rows)");
            Do("more");
            AssertShows("list (23 rows)");
            Do("refresh");
            AssertShows("list (20 rows)");
            // Each archive tile opens an image list headed by its first item.
            foreach (var tile in new[] { "文化纪事", "文化房山", "文化大事记", "荣誉殿堂" })
            {
                Tap($"<{tile}>");
                AssertPage("CMS.ImageList");
                AssertShows(tile + "1");
                Do("back");
            }
            Tap("荣誉殿堂2");
            AssertPage("CMS.Detail");
            AssertShows("荣誉殿堂第2篇的正文");
        }

        [Fact]
        public void GovernmentNoticesShowBannersTilesAndTheList()
        {
            // With the 20 added items, the list shows 20 rows, then 22 after a scroll.
            AddContents("f828a2e8-228d-4df6-80e5-a4cf4d98d99e", "职能", 20);
            Start();
            OpenWithSlowBanners("<信息公开>", "GovPublish.Index");
            Tap("<image");
            AssertPage("WebView");
            AssertShows("政务公开横幅");
            Do("back");
            AssertShows("list (20 rows)");
            Do("more");
            AssertShows("list (22 rows)");
            Do("refresh");
            AssertShows("list (20 rows)");
            // Each tile is paired with the page class it opens; 领导简介 has its own image list.
            foreach (var (tile, page) in new[] { ("中心简介", "CMS.List"), ("部门职能", "CMS.List"), ("服务指南", "CMS.List"), ("领导简介", "GovPublish.ImageList"),
                ("公示公告", "CMS.ImageList"), ("中心宣传片", "CMS.ImageList"), ("中心地图", "CMS.ImageList") })
            {
                Tap($"<{tile}>");
                AssertPage(page);
                AssertShows(tile + "1");
                Do("back");
            }
            Tap("部门职能2");
            AssertPage("CMS.Detail");
        }

        [Fact]
        public void LeadersAreOrderedBySortIdAndPaged()
        {
            // The 20 added leaders follow the 2 seeded ones: 领导简介2 and then 领导简介1 are expected
            // above 领导0, and a scroll reaches 22 rows.
            AddContents("f9442691-3ff5-4fd6-aa61-283cfd66435b", "领导", 20);
            Start();
            Tap("<政务公开>");
            Tap("<领导简介>");
            AssertPage("GovPublish.ImageList");
            AssertShows("list (20 rows)");
            Assert.True(Screen.IndexOf("领导简介2 |") < Screen.IndexOf("领导简介1 |") && Screen.IndexOf("领导简介1 |") < Screen.IndexOf("领导0 |"), Screen);
            Do("more");
            AssertShows("list (22 rows)");
            Tap("领导简介1");
            AssertPage("CMS.Detail");
        }

        [Fact]
        public void CultureNewsShowsItsOwnList()
        {
            Start();
            // No content is added: this list holds 27, shown as 20 and then 27 after one scroll,
            // and nothing titled 文化纪事 is on screen.
            OpenWithSlowBanners("<文化资讯>", "Information.Index");
            Tap("<image");
            AssertPage("WebView");
            Do("back");
            AssertShows("list (20 rows)");
            AssertNotShows("文化纪事");
            Do("more");
            AssertShows("list (27 rows)");
            Do("refresh");
            AssertShows("list (20 rows)");
            foreach (var tile in new[] { "文化动态", "活动预告", "宣传资讯" })
            {
                // Each tile opens a List2 page headed by its first item.
                Tap($"<{tile}>");
                AssertPage("CMS.List2");
                AssertShows(tile + "1");
                Do("back");
            }
            // 宣传资讯2 in the culture news list opens an article.
            Tap("宣传资讯2");
            AssertPage("CMS.Detail");
        }
    }
}
