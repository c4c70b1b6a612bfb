/*
 * Covers the home page for signed-out and signed-in users: the banner carousel, three
 * recommendation lists, navigation tiles, footer tabs, the version check and refreshing. Most
 * tests edit the server's seeded collections or LastVersion before Start, so the first load
 * already sees the change. The empty-list and refresh tests change data after the page is open, to
 * show which steps reload it.
 */
using System.Linq;
using System.Threading;
using Xunit;

namespace DALVANIX.Tests
{
    public class HomeTests : AppTest
    {
        [Fact]
        public void HomeShowsBannersAndRecommendations()
        {
            Start();
            AssertPage("Index");
            // The carousel starts on the first of the two seeded banners.
            AssertShows("carousel 1/2");
            AssertShows("upload/banner/1.jpg");
            AssertShows("[文化活动]品牌活动活动1");
            AssertShows("[培训创研]培训讲座课程1");
            AssertShows("[影视剧场]电影1");
            AssertNotShows("alert:");
            // A count of one means a single start requests the banner list only once.
            Assert.Equal(1, CountOf("SearchBannerList"));
        }

        [Fact]
        public void TheBannerAdvancesAndOpensItsPage()
        {
            // Giving the second banner a link lets the test open a web view from the carousel once
            // it has advanced.
            Server["banners"][1]["HyperLink"] = "https://www.org-site.example/news/2.html";
            Start();
            AssertShows("carousel 1/2");
            // Waiting three and a half seconds lets the carousel move by itself from banner 1 to
            // banner 2 before the screen is read again.
            Thread.Sleep(3500);
            Do("");
            AssertShows("carousel 2/2");
            Tap("<image");
            AssertPage("WebView");
            AssertShows("web: 首页横幅2的介绍");
            Do("back");
            AssertPage("Index");
        }

        [Fact]
        public void RecommendationsOpenTheirDetailPages()
        {
            Start();
            Tap("[文化活动]品牌活动活动1");
            AssertPage("Activity.Detail");
            Do("back");
            // Index 1 picks a 我要预约 button other than the first. Since it lands on Train.Detail, it
            // belongs to the training recommendation.
            Tap("[我要预约]", 1);
            AssertPage("Train.Detail");
            AssertShows("培训讲座课程1");
            Do("back");
            Tap("[影视剧场]电影1");
            AssertPage("Film.Detail");
        }

        [Fact]
        public void AnEmptyRecommendedListShowsNoRows()
        {
            // Copies are taken before Clear so the list can be refilled once the empty state has
            // been checked.
            var recommends = Server["recommends"].Select(r => r.DeepClone()).ToList();
            Server["recommends"].Clear();
            Start();
            // With nothing recommended, the list shows zero rows while the carousel still works,
            // so an empty list does not block the rest of the page.
            AssertShows("list (0 rows)");
            AssertShows("carousel 1/2");
            // Refilling the server only shows after leaving the page and coming back, which is
            // when the home page reloads its list and shows all three rows.
            foreach (var r in recommends) Server["recommends"].Add(r);
            Tap("<文化活动>");
            Do("back");
            AssertShows("list (3 rows)");
        }

        [Fact]
        public void EachTileOpensItsPage()
        {
            Start();
            // Each tuple is the tile label, the page it must open and the title expected there.
            // Several tiles lead to a page another tile also opens: 文化场馆 goes to Activity.Index
            // titled 文化活动, and 档案查询 goes to Dossier.Index.
            foreach (var (tile, page, title) in new[]
            {
                ("文化活动", "Activity.Index", "文化活动"), ("培训创研", "Train.Index", "培训创研"), ("图书服务", "Book.Index", "图书服务"),
                ("影视剧场", "Film.Index", "影视剧场"), ("文化资讯", "Information.Index", "文化资讯"), ("政务公开", "GovPublish.Index", "政务公开"),
                ("文化档案", "Dossier.Index", "文化档案"), ("非遗文化", "Heritage.Index", "非遗文化"), ("文化场馆", "Activity.Index", "文化活动"),
                ("场馆", "Stadium.Index", "文化场馆"), ("共享工程", "Share.List", "共享工程"), ("艺术学堂", "Train.List", "艺术学堂"),
                ("梦想剧场", "Activity.List", "梦想剧场"), ("影视预约", "Film.List", "影视剧场"), ("信息公开", "GovPublish.Index", "政务公开"),
                ("图书查询", "Book.WXFWList", "文献服务"), ("文化动态", "CMS.List", "文化动态"), ("原创天地", "Works.Index", "原创天地"),
                ("档案查询", "Dossier.Index", "文化档案"),
            })
            {
                Tap($"<{tile}>");
                AssertPage(page);
                // Every tile must show its title and return to Index before the next one, so a
                // broken back step stops the loop at that tile.
                AssertShows("2. " + title);
                Do("back");
                AssertPage("Index");
            }
        }

        [Fact]
        public void TheFooterSendsASignedOutUserToLogin()
        {
            Start();
            AssertShows("<登录>");
            // Signed out, both member tabs and the login tab lead to the login page; the home tab
            // then returns to Index.
            foreach (var tab in new[] { "<预约>", "<好友>", "<登录>" })
            {
                Tap(tab);
                AssertPage("UserCenter.Login");
                Do("back");
            }
            Tap("<首页>");
            AssertPage("Index");
        }

        [Fact]
        public void TheFooterOpensTheMembersPagesWhenSignedIn()
        {
            Start(Member1);
            AssertShows("<我>");
            // Once signed in, the login tab is replaced by 我, and each tab opens its member page
            // instead of the login page.
            foreach (var (tab, page) in new[] { ("<预约>", "UserCenter.MyOrder"), ("<好友>", "UserCenter.MyFriend"), ("<我>", "UserCenter.Index") })
            {
                Tap(tab);
                AssertPage(page);
                Do("back");
            }
        }

        [Fact]
        public void ANewVersionIsOffered()
        {
            // LastVersion holds a version and a forced flag separated by a comma. With false, the
            // update dialog offers both 确定 and 取消.
            Server.LastVersion = "2.2.0,false";
            Start();
            AssertShows("alert: 版本更新 / 发现新版本，点击去下载安装！ [确定] [取消]");
            Do("ok");
            AssertShows("browser: https://www.org-site.example/download/index.html");
        }

        [Fact]
        public void AForcedUpdateOffersOkOnly()
        {
            // With the flag true, the dialog offers 确定 alone.
            Server.LastVersion = "2.2.0,true";
            Start();
            AssertShows("alert: 版本更新 / 发现新版本，点击去下载安装！ [确定]");
            AssertNotShows("[取消]");
            Do("ok");
            AssertShows("browser: https://www.org-site.example/download/index.html");
        }

        [Fact]
        public void PullToRefreshReloadsTheBanners()
        {
            Start();
            // Both changes are made after the page opened. The new image and the two remaining
            // rows (three seeded, one removed) must appear after the refresh, so refreshing
            // reloads banners and recommendations alike.
            Server["banners"][0]["BannerImage"] = "upload/banner/new.jpg";
            Server["recommends"].RemoveAt(0);
            Do("refresh");
            AssertShows("upload/banner/new.jpg");
            AssertShows("list (2 rows)");
        }
    }
}
