/*
 * Shows one category's content as a paged list. Items come from App.ServiceManager ordered by sort
 * ID. LoadData fetches page 1 on first appearance or on pull-to-refresh. LastAppear fires when the
 * final row becomes visible and hands off to LoadMoreData, which appends the next page. Both trim
 * descriptions to 100 and switch to small image URLs. LoadControl.IsRunning is the busy spinner
 * and also the guard against overlapping page requests. Tapping a row opens its detail page.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DALVANIX.Extended;
using DALVANIX.Helper;

using DALVANIX.Models;

namespace DALVANIX.Modules.GovPublish {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageList : ContentPage {
        /// <summary>
        /// Replaced with a fresh instance and rebound on every pull-to-refresh.
        /// </summary>
        ImageListViewModel _vm;

        public string CategoryID { get; set; }
        public string CategoryName { get; set; }
        public string Type { get; set; }
        public string State { get; set; }

        public ObservableCollection<CMS_Content> ContentList { get; set; }

        public int PageSize = 20;       //每页显示的数量
        /// <summary>
        /// Holds the last page loaded. More is requested only when the list is full up to it: with
        /// PageSize 20 and PageIndex 2, 40 items asks for page 3, while 39 means the last page came
        /// back short.
        /// </summary>
        public int PageIndex = 1;       //当前显示的页码

        /// <summary>
        /// 初始化页面
        /// </summary>
        /// <param name="_CategoryID">栏目的ID</param>
        public ImageList(String _CategoryID, String _CategoryName, String _Type, String _State) {
            CategoryID = _CategoryID;
            CategoryName = _CategoryName;
            Type = _Type;
            State = _State;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            _vm = new ImageListViewModel(this);
            this.BindingContext = _vm;

            // Only an empty string gets the fixed title; a null name falls to the else branch.
            if (CategoryName == "") {
                lbl_title.Text = "培训创研";
            } else {
                lbl_title.Text = CategoryName;
            }
        }

        #region 列表按钮点击处理
        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e) {
            if (e.Item == null) {
                return;
            }
            // The row is read from SelectedItem, and the selection is then cleared so the same row
            // can be tapped again.
            var item = ((ListView)sender).SelectedItem as CMS_Content;
            ((ListView)sender).SelectedItem = null;

            await Navigation.PushAsync(new CMS.Detail(item.ContentID));
        }
        #endregion

        #region 数据及滚动加载
        async void LoadData() {
            // Resets paging so that later scroll loads continue from page 2.
            PageIndex = 1;

            LoadControl.IsRunning = true;

            // Replaces the whole collection rather than adding to the existing one.
            ContentList = await App.ServiceManager.SearchContentListOrderBySortID(CategoryID, PageSize, PageIndex);

            foreach (var item in ContentList) {
                item.Description = StringHelper.CutString(item.Description, 100);
                item.ImageUrl = ImageHelper.GetSmallImage(item.ImageUrl);
            }

            MyListView.ItemsSource = ContentList;

            LoadControl.IsRunning = false;
        }

        protected override async void OnAppearing() {
            base.OnAppearing();

            // Data loads only while nothing has been loaded yet, so returning from a detail page
            // keeps the current list.
            if (ContentList == null) {
                await Task.Delay(300)
                    .ContinueWith(t => {
                        Device.BeginInvokeOnMainThread(() => {
                            LoadData();
                        });
                    });
            }
        }

        /// <summary>
        /// 下拉刷新
        /// </summary>
        public void RefreshData(object sender, EventArgs e) {
            _vm = new ImageListViewModel(this);
            this.BindingContext = _vm;
            // The pull-to-refresh spinner is stopped at once; LoadControl shows progress during
            // the reload instead.
            MyListView.IsRefreshing = false;
            LoadData();
        }

        /// <summary>
        /// 滚动到尾部
        /// </summary>
        public void LastAppear(object sender, ItemVisibilityEventArgs e) {
            if (ContentList.Last().Equals(e.Item)) {
                // 如果系统已有的数据等于PageSize，继续增加数据，否则，没必要增加
                if (ContentList.Count < (PageIndex) * PageSize) {
                    // A short first page stays silent; the toast appears only after at least one
                    // extra page has loaded.
                    if (PageIndex != 1) {
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                    }
                } else {
                    LoadMoreData();
                }
            }
        }

        /// <summary>
        /// 加载下页数据
        /// </summary>
        public async void LoadMoreData() {
            // A page still loading would be asked for twice.
            if (LoadControl.IsRunning) return;
            try {
                // 如果系统已有的数据等于PageSize，继续增加数据，否则，没必要增加
                if (ContentList.Count < (PageIndex) * PageSize) {
                    if (PageIndex != 1) {
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                    }
                } else {
                    LoadControl.IsRunning = true;

                    // Kept separate so PageIndex advances only when rows actually arrive.
                    int NextPageIndex = PageIndex + 1;

                    var NextContentList = await App.ServiceManager.SearchContentListOrderBySortID(CategoryID, PageSize, NextPageIndex);

                    // An empty page leaves PageIndex unchanged, so the count still matches a full
                    // list and the next scroll to the end asks for the same page again.
                    if (NextContentList.Count > 0) {
                        foreach (var item in NextContentList) {
                            item.Description = StringHelper.CutString(item.Description, 100);
                            item.ImageUrl = ImageHelper.GetSmallImage(item.ImageUrl);
                            ContentList.Add(item);
                        }

                        PageIndex += 1;
                    }

                    MyListView.ItemsSource = ContentList;

                    LoadControl.IsRunning = false;
                }
            } catch {
                DependencyService.Get<IToast>().ShortAlert("操作失败,请稍后重试！");
                LoadControl.IsRunning = false;
                // PageIndex stays, so the next scroll asks for the failed page again.
            }
        }
        #endregion
    }
}
