/*
 * Shows a paged list of content items fetched from App.ServiceManager under one fixed category
 * key, plus a carousel bound to a MainViewModel that a timer advances. OnAppearing loads the first
 * page after a short delay and, on first appearance only, builds the view model and starts the
 * timer; RefreshData rebuilds the view model and reloads page one. Reaching the last row calls
 * LastAppear, which hands off to LoadMoreData for the next page. PageIndex counts pages held, and
 * LoadControl.IsRunning marks a fetch in progress.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DALVANIX.Extended;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.GovPublish
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Index : ContentPage
    {
        MainViewModel _vm;
        public ObservableCollection<Models.CMS_Content> ContentList { get; set; }

        public int PageSize = 20;
        /// <summary>
        /// Number of pages held. A short page leaves ContentList.Count below PageIndex * PageSize,
        /// which the paging methods read as the end of the data.
        /// </summary>
        public int PageIndex = 1;

        /// <summary>
        /// Guards the timer start so that returning to this page does not start a second timer.
        /// </summary>
        private bool IsFirst = true;

        /// <summary>
        /// 无参数构造函数
        /// </summary>
        public Index()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }


        bool OnTimer()
        {
            if (_vm.MyItemsSource != null && _vm.MyItemsSource.Count > 0)
            {
                // Wraps from the last slide to the first: with 4 items, position 3 goes to 0.
                if (carousel.Position == (_vm.MyItemsSource.Count - 1))
                {
                    carousel.Position = 0;
                }
                else
                {
                    carousel.Position += 1;
                }
            }
            // Device.StartTimer fires every 3 seconds until the page has left the navigation stack.
            return Navigation.NavigationStack.Contains(this);
        }


        private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null) return;

            Models.CMS_Content selectedItem = ((ListView)sender).SelectedItem as Models.CMS_Content;
            ((ListView)sender).SelectedItem = null;// de-select the row

            await Navigation.PushAsync(new CMS.Detail(selectedItem.ContentID));
        }

        private async void LoadData()
        {
            // Restarts paging at page one; ContentList is replaced by the new collection, not
            // appended to.
            PageIndex = 1;
            LoadControl.IsRunning = true;
            ContentList = await App.ServiceManager.SearchContentList("f828a2e8-228d-4df6-80e5-a4cf4d98d99e", PageSize, PageIndex);
            foreach (Models.CMS_Content item in ContentList)
            {
                // Each image URL is rewritten by GetSmallImage before the list is bound.
                item.ImageUrl = Helper.ImageHelper.GetSmallImage(item.ImageUrl);
            }
            MyListView.ItemsSource = ContentList;
            LoadControl.IsRunning = false;
        }
        /// <summary>
        /// 页面生命周期方法
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // ContentList is null only before the first load, so coming back from a detail page
            // keeps the loaded rows and scroll state.
            if (ContentList == null)
            {
                // The continuation may run off the UI thread, so LoadData, which touches controls,
                // is queued onto the main thread.
                await System.Threading.Tasks.Task.Delay(500).ContinueWith(t =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        LoadData();
                    });
                });
            }
            if (IsFirst)
            {
                _vm = new MainViewModel(this);
                this.BindingContext = _vm;

                Device.StartTimer(TimeSpan.FromSeconds(3), OnTimer);
                IsFirst = false;
            }
        }


        /// <summary>
        /// 刷新数据
        /// </summary>
        public void RefreshData(object sender, EventArgs e)
        {
            // OnTimer reads the _vm field on each tick, so the running timer moves on to this new
            // view model.
            _vm = new MainViewModel(this);
            this.BindingContext = _vm;
            // The pull-to-refresh spinner is cleared at once; LoadControl shows progress while
            // LoadData runs.
            MyListView.IsRefreshing = false;
            LoadData();
        }

        /// <summary>
        /// ItemAppearing事件调用
        /// </summary>
        public void LastAppear(object sender, ItemVisibilityEventArgs e)
        {
            if (ContentList.Last().Equals(e.Item))
            {
                // With PageIndex 2 and 35 items, 35 < 40 means the last page was short, so there
                // is nothing more to fetch.
                if (ContentList.Count < (PageIndex * PageSize))
                {
                    // On page one a short list just means little content, so no toast is shown.
                    if (PageIndex != 1)
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                    return;
                }
                LoadMoreData();
            }
        }

        /// <summary>
        /// 加载更多数据
        /// </summary>
        public async void LoadMoreData()
        {
            // A page still loading would be asked for twice.
            if (LoadControl.IsRunning) return;
            try
            {
                if (ContentList.Count < (PageIndex * PageSize))
                {
                    if (PageIndex != 1)
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                    return;
                }
                LoadControl.IsRunning = true;
                int pageIndexNew = PageIndex + 1;
                var data = await App.ServiceManager.SearchContentList("f828a2e8-228d-4df6-80e5-a4cf4d98d99e", PageSize, pageIndexNew);
                // PageIndex advances only when rows came back. After an empty page, Count still
                // equals PageIndex * PageSize, so the next scroll to the end asks for that page
                // again.
                if (data.Count > 0)
                {
                    foreach (Models.CMS_Content item in data)
                    {
                        item.ImageUrl = Helper.ImageHelper.GetSmallImage(item.ImageUrl);
                        ContentList.Add(item);
                    }
                    PageIndex++;
                }
                MyListView.ItemsSource = ContentList;
                LoadControl.IsRunning = false;
            }
            catch
            {
                DependencyService.Get<IToast>().ShortAlert("操作失败,请稍后重试！");
                LoadControl.IsRunning = false;
                // PageIndex stays, so the next scroll asks for the failed page again.
            }
        }
    }
}
