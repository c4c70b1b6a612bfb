/*
 * Shows a paged list of content items from App.ServiceManager above a carousel that advances on
 * its own and is bound to a MainViewModel. On first appearance, OnAppearing creates the view model
 * and starts a 3-second timer; whenever no list exists yet, it also schedules the first load after
 * 500 ms. Pull-to-refresh replaces the view model and reloads page 1. Reaching the last row calls
 * LoadMoreData, which appends the next page. LoadControl.IsRunning marks a load in progress, and
 * the list height is set to 170 per row after each load.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using DALVANIX.Models;
using DALVANIX.Modules.CMS;
using DALVANIX.Extended;
using CarouselView.FormsPlugin.Abstractions;
using DALVANIX.Helper;

namespace DALVANIX.Modules.Information

{
    public partial class Index : ContentPage
    {
        /// <summary>
        /// Replaced on each refresh and read again by OnTimer on every tick.
        /// </summary>
        MainViewModel _vm;
        public ObservableCollection<CMS_Content> ContentList { get; set; }

        public int PageSize = 20;
        /// <summary>
        /// The last page loaded, counted from 1; with PageSize 20, a list of 40 items has PageIndex
        /// 2.
        /// </summary>
        public int PageIndex = 1;

        /// <summary>
        /// Keeps a return to this page from creating a second view model and starting a second
        /// timer.
        /// </summary>
        private bool IsFirst = true;

        public Index()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

        /// <summary>
        /// The timer repeats while the page is on the navigation stack. Each tick reads the current
        /// _vm, so it follows a view model replaced by a refresh.
        /// </summary>
        private bool OnTimer()
        {
            if (_vm.MyItemsSource != null && _vm.MyItemsSource.Count > 0)
            {
                // Wraps around, so with 5 items, position 4 goes back to 0.
                if (carousel.Position == _vm.MyItemsSource.Count - 1)
                {
                    carousel.Position = 0;
                }
                else
                {
                    carousel.Position++;
                }
            }
            // Stops once the page has left the navigation stack.
            return Navigation.NavigationStack.Contains(this);
        }

        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            //不要已选中项
            var item = (sender as ListView).SelectedItem as CMS_Content;
            (sender as ListView).SelectedItem = null;
            // The item was read before the selection was cleared, and clearing it lets the same
            // row be tapped again.
            await Navigation.PushAsync(new CMS.Detail(item.ContentID));
        }

        async void LoadData()
        {
            // Restarts at page 1 and replaces the whole list; a null result becomes an empty list.
            PageIndex = 1;
            LoadControl.IsRunning = true;
            ContentList = await App.ServiceManager.SearchInformationList(PageSize, PageIndex) ?? new ObservableCollection<CMS_Content>();

            foreach (var item in ContentList)
            {
                // Swaps each image URL for its small version before binding.
                item.ImageUrl = ImageHelper.GetSmallImage(item.ImageUrl);
            }
            MyListView.ItemsSource = ContentList;
            LoadControl.IsRunning = false;
            if (ContentList != null)
            {
                // At 170 per row, 12 items give a height of 2040.
                MyListView.HeightRequest = (ContentList.Count * 170);
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (ContentList == null)
            {
                // The continuation runs off the UI thread, so LoadData is sent back to the main
                // thread.
                await Task.Delay(500).ContinueWith(t =>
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

        public void RefreshData(object sender, EventArgs e)
        {
            _vm = new MainViewModel(this);
            this.BindingContext = _vm;
            // Stops the pull spinner at once, and LoadControl shows the reload instead.
            MyListView.IsRefreshing = false;
            LoadData();
        }

        public void LastAppear(object sender, ItemVisibilityEventArgs e)
        {
            if (ContentList.Last().Equals(e.Item))
            {
                // A list shorter than PageIndex*PageSize means the last page came back short: 35
                // items at PageIndex 2 is below 40, so no more pages are requested. On page 1
                // nothing is shown.
                if (ContentList.Count < PageIndex * PageSize)
                {
                    if (PageIndex != 1)
                    {
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                        return;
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
                //当资源小于当前页码时，提示内容。（当前页码肯定不会小于1）
                if (ContentList.Count < PageIndex * PageSize)
                {
                    if (PageIndex != 1)
                    {
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                        return;
                    }
                }
                else
                {
                    LoadControl.IsRunning = true;
                    // PageIndex changes only when items arrive; after an empty page the count
                    // still equals PageIndex*PageSize, so the next scroll asks again.
                    int PageIndexTemp = PageIndex + 1;
                    var newList = await App.ServiceManager.SearchInformationList(PageSize, PageIndexTemp);
                    if (newList.Count > 0)
                    {
                        foreach (var item in newList)
                        {

                            item.ImageUrl = ImageHelper.GetSmallImage(item.ImageUrl);
                            ContentList.Add(item);
                        }
                        PageIndex++;
                    }
                    MyListView.ItemsSource = ContentList;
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
