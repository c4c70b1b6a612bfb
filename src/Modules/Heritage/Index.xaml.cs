/*
 * Shows a paged list of content items under a carousel that turns on its own. OnAppearing loads
 * the first page once no list exists yet. On the first appearance only, it also binds a new
 * MainViewModel and starts a 3-second timer that moves the carousel. Reaching the last row calls
 * LoadMoreData, which fetches the next page and appends it. PageIndex counts the pages loaded, and
 * LoadControl.IsRunning marks a fetch in progress. Pull-to-refresh binds a new view model and
 * reloads page one.
 */
using DALVANIX.Extended;
using DALVANIX.Models;
using DALVANIX.UserControls;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.Heritage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Index : ContentPage
    {
        MainViewModel _vm;
        
        public Index()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

        public ObservableCollection<CMS_Content> ContentList { get; set; }
        public int PageSize = 20;
        public int PageIndex = 1;
        bool IsFirst = true;
        private bool OnTimer()
        {
            if (_vm.MyItemsSource != null && _vm.MyItemsSource.Count > 0)
            {
                // On the last slide the position wraps back to 0, so the carousel loops.
                if (carousel.Position == _vm.MyItemsSource.Count - 1)
                {
                    carousel.Position = 0;
                }
                else
                {
                    carousel.Position++;
                }
            }

            // The 3-second timer runs until the page has left the navigation stack.
            return Navigation.NavigationStack.Contains(this);
        }

        async void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            //判断是否有选中的项目
            if (e.Item == null)
            {
                return;
            }
            // Clearing the selection removes the row's highlight before the detail page opens.
            var item = (sender as ListView).SelectedItem as CMS_Content;
            (sender as ListView).SelectedItem = null; //释放选项
            await Navigation.PushAsync(new CMS.Detail(item.ContentID));
        }

        async void LoadData()
        {
            // A reload always restarts from page one, and the list that comes back replaces the
            // old one.
            PageIndex = 1;
            LoadControl.IsRunning = true;

            // A null result becomes an empty collection, so the loop and the later Count calls
            // still have a list to work on.
            this.ContentList = await App.ServiceManager.SearchContentList("de108f82-820b-4001-a018-9fab36a39007", PageSize, PageIndex) ?? new ObservableCollection<CMS_Content>();
            foreach (var item in this.ContentList)
            {
                item.ImageUrl = Helper.ImageHelper.GetSmallImage(item.ImageUrl);
            }
            MyListView.ItemsSource = this.ContentList;
            LoadControl.IsRunning = false;
            if (ContentList != null)
            {
                // Each row gets a fixed 170 units, so 20 items set a height of 3400.
                MyListView.HeightRequest = (this.ContentList.Count * 170);

            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            if (this.ContentList == null)
            {
                // ContinueWith runs on a pool thread, and LoadData touches controls, so the call
                // is moved back to the main thread.
                await Task.Delay(500).ContinueWith(t =>
                 {
                     Device.BeginInvokeOnMainThread(() =>
                     {
                         LoadData();


                     });
                 });
            }


            // Without this flag, every appearance would start one more timer.
            if (IsFirst)
            {
                _vm = new MainViewModel(this);
                this.BindingContext = _vm;

                Device.StartTimer(TimeSpan.FromSeconds(3), OnTimer);

                IsFirst = false;
            }
        }

        public void RefreshData(object sender, EventArgs e)
        {
            _vm = new MainViewModel(this);
            this.BindingContext = _vm;
            MyListView.IsRefreshing = false;
            LoadData();
        }

        public void LastAppear(object sender, ItemVisibilityEventArgs e)
        {

            if (ContentList.Last().Equals(e.Item))
            {

                // With PageSize 20 and PageIndex 2, a list of 35 means the last page came back
                // short, so nothing more is asked for. A list of 40 asks for page 3.
                if (ContentList.Count < PageSize * PageIndex)
                {
                    // A short first page stays silent; the toast only shows once more than one
                    // page has been loaded.
                    if (PageIndex != 1)
                    {
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                    }

                }
                else
                {
                    LoadMoreData();
                }




            }

        }

        public async void LoadMoreData()
        {
            // A page still loading would be asked for twice.
            if (LoadControl.IsRunning) return;
            try
            {

                if (ContentList.Count < PageSize * PageIndex)
                {
                    if (PageIndex != 1)
                    {
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                    }

                }
                else
                {
                    LoadControl.IsRunning = true;
                    // The next page number is kept in a local. PageIndex moves only when items
                    // arrive, so an empty page leaves it unchanged.
                    var pageindex = this.PageIndex + 1;
                    var newList = await App.ServiceManager.SearchContentList("de108f82-820b-4001-a018-9fab36a39007", PageSize, pageindex);
                    if (newList.Count > 0)
                    {
                        foreach (var item in newList)
                        {
                            item.ImageUrl = Helper.ImageHelper.GetSmallImage(item.ImageUrl);
                            ContentList.Add(item);
                        }
                        PageIndex++;
                    }

                    MyListView.ItemsSource = ContentList;
                    // The height is recalculated from the grown list, using the same 170 units per
                    // row.
                    MyListView.HeightRequest = ContentList.Count * 170;
                    LoadControl.IsRunning = false;
                }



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
