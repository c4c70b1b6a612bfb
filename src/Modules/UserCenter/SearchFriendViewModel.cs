using DALVANIX.Helper;
using System.Windows.Input;

namespace DALVANIX.Modules.UserCenter
{
    /// <summary>
    /// 搜索方式
    /// </summary>
    public class SearchWay
    {
        /// <summary>
        /// 显示的名称
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName { get; set; }
        /// <summary>
        /// 需显示的值
        /// </summary>
        /// <value>The display value.</value>
        public string DisplayValue { get; set; }
    }
    /// <summary>
    /// 搜索添加好友视图模型
    /// </summary>
    public class SearchFriendViewModel : ObservableObject
    {
        /// <summary>
        /// 绑定的页面
        /// </summary>
        /// <value>The page.</value>
        SearchFriend _page;
        /// <summary>
        /// 加载更多数据
        /// </summary>
        public System.Windows.Input.ICommand LoadMoreCommand { get; set; }

        /// <summary>
        /// Gets or sets the click command.
        /// </summary>
        /// <value>The click command.</value>
        public Xamarin.Forms.Command ClickCommand { get; set; }


        /// <summary>
        /// Gets or sets the detail command.
        /// </summary>
        /// <value>The detail command.</value>
        public Xamarin.Forms.Command DetailCommand { get; set; }

        /// <summary>
        /// 初始化<see cref="T:DALVANIX.Modules.UserCenter.SearchFriendViewModel"/>类的新实例
        /// </summary>
        /// <param name="page">Page.</param>
        public SearchFriendViewModel(SearchFriend page)
        {
            // The page is kept so later commands can reach its navigation and loading methods.
            _page = page;
            // Paging is delegated to the bound page, which owns the loaded results; this view
            // model keeps no list of its own.
            LoadMoreCommand = new Xamarin.Forms.Command(LoadMoreData);
            ClickCommand = new Xamarin.Forms.Command(
                    parameter =>
                    {
                        // Only the exact string "btn_back" pops the page; any other or null
                        // parameter is ignored, since a non-string parameter becomes null under
                        // the "as" cast.
                        if (parameter as string == "btn_back")
                        {
                            // The returned task is not awaited, so the command returns before the
                            // pop animation finishes.
                            page.Navigation.PopAsync();
                        }
                    });
            // The command accepts any parameter and currently does nothing when executed.
            DetailCommand = new Xamarin.Forms.Command(
                    parameter =>
                    {
                    });
        }
        /// <summary>
        /// Loads the more data.
        /// </summary>
        void LoadMoreData()
        {
            _page.LoadMoreData();
        }

    }
}
