using System.IO;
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
            AssertShows("carousel 1/2");
            AssertShows("upload/banner/1.jpg");
            AssertShows("[文化活动]品牌活动活动1");
            AssertShows("[培训创研]培训讲座课程1");
            AssertShows("[影视剧场]电影1");
        }
    }
}
