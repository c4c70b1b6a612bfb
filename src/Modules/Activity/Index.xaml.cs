/*
 * Shows a Xamarin.Forms page that lists activities fetched page by page from App.ServiceManager
 * and moves a carousel forward every three seconds. On the first OnAppearing it loads page 1 after
 * a short delay, creates the view model and starts the timer once. RefreshData builds a new view
 * model and reloads page 1. LastAppear runs as rows come into view and, once the last row shows
 * and the last page came back full, calls LoadMoreData to append the next page. Both loaders set
 * each item's State and Color from its ActivityState, time window and booking counts, and keep
 * PageIndex, ActivityList and LoadControl.IsRunning in step.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DALVANIX.Extended;
using DALVANIX.Helper;
using DALVANIX.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.Activity
{
    /// <summary>
    /// 首页
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Index : ContentPage
    {
        /// <summary>
        /// Bound as BindingContext, and OnTimer reads its MyItemsSource, so it must exist before
        /// the timer starts; OnAppearing creates it first.
        /// </summary>
        MainViewModel _vm;
        public ObservableCollection<CMSExtend_Activity> ActivityList { get; set; }
        /// <summary>
        /// PageIndex is the last page loaded. A page counts as full when ActivityList.Count has
        /// reached PageIndex * PageSize.
        /// </summary>
        public int PageSize = 20;
        public int PageIndex = 1;
        /// <summary>
        /// Makes the view model and timer setup happen once, so coming back to the page does not
        /// start a second timer.
        /// </summary>
        bool IsFirst = true;

        public Index()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            // Every row is built by ListItemTemplate, which gets this page as an argument.
            MyListView.ItemTemplate = new DataTemplate(new ListItemTemplate(this).LoadDataTemplate);
        }

        bool OnTimer()
        {
            if (_vm.MyItemsSource != null && _vm.MyItemsSource.Count > 0)
            {
                // Wraps from the last slide to the first; with 4 items, position 3 goes back to 0.
                if (carousel.Position == _vm.MyItemsSource.Count - 1)
                {
                    carousel.Position = 0;
                }
                else
                {
                    carousel.Position++;
                }
            }
            //返回 true 表示继续循环执行，如果返回 false 表示停止循环执行：页面离开导航栈后停止
            return Navigation.NavigationStack.Contains(this);
        }

        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;
            var listView = (ListView)sender;
            // The tapped item is read from SelectedItem, and the selection is cleared so the row
            // is not left highlighted and can be tapped again.
            var data = listView.SelectedItem as CMSExtend_Activity;
            listView.SelectedItem = null;

            await Navigation.PushAsync(new Detail(data.ActivityID));
        }

        /// <summary>
        /// Always restarts from page 1 and replaces the whole list.
        /// </summary>
        private async void LoadData()
        {
            // Resetting to page 1 makes later paging checks count from the first page again.
            PageIndex = 1;
            LoadControl.IsRunning = true;
            // A null result is replaced by an empty collection so the loop and the Count checks
            // below still work.
            ActivityList = await App.ServiceManager.SearchActivityList("", "", "", "预告中", "", PageSize, PageIndex) ?? new ObservableCollection<CMSExtend_Activity>();
            foreach (var item in ActivityList)
            {
                string state = "";
                string color = "";
                // For a "正常" item the text depends on the current time: inside the begin–end
                // window, after the end, or before the begin. Before the begin, a LimitNum of 0
                // takes its own branch; otherwise free places decide. For example, LimitNum 50 and
                // JoinNum 50 leaves 0, which is not > 0, so the "预约已满" branch is taken.
                if (item.ActivityState == "正常")//活动状态
                {
                    if (DateTime.Now >= item.ActivityBeginTime && DateTime.Now <= item.ActivityEndTime)
                    {
                        color = "#e22335";
                        state = "进行中";
                    }
                    if (DateTime.Now > item.ActivityEndTime)
                    {
                        color = "#808080";
                        state = "已结束";
                    }
                    if (DateTime.Now < item.ActivityBeginTime)
                    {
                        if (item.LimitNum != 0)
                        {
                            if (item.LimitNum - item.JoinNum > 0)
                            {
                                color = "#fb7a52";
                                state = "我要预约";
                            }
                            else
                            {
                                color = "#e8b88f";
                                state = "预约已满";
                            }
                        }
                        else
                        {
                            color = "#fb7a52";
                            state = "无需预约";
                        }
                    }
                }
                else
                {
                    color = "#808080";
                    // Any other ActivityState is shown as its own text.
                    state = item.ActivityState;
                }
                item.Color = color;
                item.State = state;
                // The item's image URL is overwritten with the one from ImageHelper.GetSmallImage.
                item.ActivityImageUrl = ImageHelper.GetSmallImage(item.ActivityImageUrl);
            }
            this.MyListView.ItemsSource = ActivityList;
            LoadControl.IsRunning = false;
            if (ActivityList != null)
            {
                // The list height is fixed at 170 per row, so 20 rows give 3400.
                this.MyListView.HeightRequest = ActivityList.Count * 170;
            }
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if (ActivityList == null)
            {
                // The first load waits 500 ms. ContinueWith does not run on the UI thread, so
                // LoadData, which touches controls, is sent back to the main thread. ActivityList
                // is null only before the first load.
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
                BindingContext = _vm;
                // The timer keeps running for as long as OnTimer returns true.
                Device.StartTimer(TimeSpan.FromSeconds(3), OnTimer);
                IsFirst = false;
            }
        }
        public void RefreshData(object sender, EventArgs e)
        {
            _vm = new MainViewModel(this);
            BindingContext = _vm;
            // The pull-to-refresh spinner is stopped at once, and LoadControl shows the reload
            // instead.
            MyListView.IsRefreshing = false;
            LoadData();
        }
        public void LastAppear(object sender, ItemVisibilityEventArgs e)
        {
            // Only the last row triggers paging. For example, with PageIndex 2, PageSize 20 and
            // Count 35, 35 < 40 means the last page was short, so nothing more is fetched. The
            // toast appears only after page 1.
            if (ActivityList.Last().Equals(e.Item))
            {
                if (ActivityList.Count < PageIndex * PageSize)
                {
                    if (PageIndex != 1)
                    {
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                    }
                    return;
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
                // The same full-page check is repeated here because LoadMoreData is public and can
                // be called directly.
                if (ActivityList.Count < PageIndex * PageSize)
                {
                    if (PageIndex != 1)
                    {
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                    }
                    return;
                }
                else
                {
                    LoadControl.IsRunning = true;
                    // The next page number is kept in a local, so PageIndex moves only after rows
                    // actually arrive.
                    var newIndex = PageIndex + 1;
                    var data = await App.ServiceManager.SearchActivityList("", "", "", "预告中", "", PageSize, newIndex);
                    if (data.Count > 0)
                    {
                        foreach (var item in data)
                        {
                            string state = "";
                            string color = "";
                            if (item.ActivityState == "正常")//活动状态
                            {
                                if (DateTime.Now >= item.ActivityBeginTime && DateTime.Now <= item.ActivityEndTime)
                                {
                                    color = "#e22335";
                                    state = "进行中";
                                }
                                if (DateTime.Now > item.ActivityEndTime)
                                {
                                    color = "#808080";
                                    state = "已结束";
                                }
                                if (DateTime.Now < item.ActivityBeginTime)
                                {
                                    if (item.LimitNum != 0)
                                    {
                                        if (item.LimitNum - item.JoinNum > 0)
                                        {
                                            color = "#fb7a52";
                                            state = "我要预约";
                                        }
                                        else
                                        {
                                            color = "#e8b88f";
                                            state = "预约已满";
                                        }
                                    }
                                    else
                                    {
                                        color = "#fb7a52";
                                        state = "无需预约";
                                    }
                                }
                            }
                            else
                            {
                                color = "#808080";
                                state = item.ActivityState;
                            }
                            item.Color = color;
                            item.State = state;
                            item.ActivityImageUrl = ImageHelper.GetSmallImage(item.ActivityImageUrl);
                            ActivityList.Add(item);
                        }
                        // An empty result leaves PageIndex unchanged, so the count still equals
                        // PageIndex * PageSize and a later scroll asks for the same page again.
                        PageIndex++;
                    }
                    this.MyListView.ItemsSource = ActivityList;
                    // The height is recomputed for the grown list at 170 per row.
                    MyListView.HeightRequest = ActivityList.Count * 170;
                    LoadControl.IsRunning = false;
                }

            }
            catch
            {
                DependencyService.Get<IToast>().ShortAlert("操作失败,请稍后重试！");
                // Clearing the busy flag lets the next scroll try again.
                LoadControl.IsRunning = false;
                // PageIndex stays, so the next scroll asks for the failed page again.
            }
        }
    }
}
