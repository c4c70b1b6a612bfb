/*
 * Shows a carousel and a paged list of activities fetched from App.ServiceManager, labelling each
 * row with a state text and colour. On first appearance it waits half a second, loads page one on
 * the main thread, then creates the MainViewModel and starts a three-second timer that advances
 * the carousel. Scrolling to the last row appends the next page to the same ActivityList, and
 * pull-to-refresh rebuilds the view model and reloads from page one. PageIndex, PageSize,
 * ActivityList and LoadControl.IsRunning are shared by all the loading paths.
 */
using DALVANIX.Extended;
using DALVANIX.Helper;
using DALVANIX.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.Book
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Index : ContentPage
    {
        /// <summary>
        /// Created on first appearance and again on every refresh; OnTimer reads its MyItemsSource
        /// to drive the carousel.
        /// </summary>
        MainViewModel _vm;
        /// <summary>
        /// Starts null, and OnAppearing loads data only while it is still null; after that it holds
        /// every page loaded so far and is the list's ItemsSource.
        /// </summary>
        public ObservableCollection<CMSExtend_Activity> ActivityList { get; set; }
        /// <summary>
        /// PageSize is the number of rows asked for per request; PageIndex is the last page
        /// appended, so a full list holds PageIndex * PageSize rows.
        /// </summary>
        public int PageSize = 20;
        public int PageIndex = 1;

        public Index()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();           
        }
        /// <summary>
        /// Guards the one-time view model and timer setup in OnAppearing, so returning to the page
        /// does not start a second timer.
        /// </summary>
        bool IsFirst = true;
        bool OnTimer()
        {

            if (_vm.MyItemsSource != null && _vm.MyItemsSource.Count > 0)
            {
                // Wraps around, for example with 4 items position 3 goes back to 0 instead of to
                // 4.
                if (carousel.Position == (_vm.MyItemsSource.Count - 1))
                {
                    carousel.Position = 0;
                }
                else
                {
                    carousel.Position++;
                }
            }

            // The timer repeats every three seconds until the page has left the navigation stack.
            return Navigation.NavigationStack.Contains(this);
        }
        /// <summary>
        /// Ignores the tap when no item is given.
        /// </summary>
        private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;
            // The row is read from SelectedItem and the selection is then cleared, so tapping the
            // same row again raises the event again.
            CMSExtend_Activity item = ((Xamarin.Forms.ListView)sender).SelectedItem as CMSExtend_Activity;
            ((Xamarin.Forms.ListView)sender).SelectedItem = null;
            await Navigation.PushAsync(new Modules.Activity.Detail(item.ActivityID));
        }
        private async void LoadData()
        {
            // A reload always restarts paging at the first page.
            PageIndex = 1;
            LoadControl.IsRunning = true;
            // The null-coalescing fallback leaves an empty collection rather than null, so the
            // loop, the Count below and LastAppear have a list to use.
            ActivityList = await App.ServiceManager.SearchActivityList("8174a48a-aed6-4f54-b08d-2beda839443e", "", "", "预告中", "", PageSize, PageIndex) ?? new ObservableCollection<CMSExtend_Activity>();

            foreach (var item in ActivityList)
            {
                string labelState = "";
                string buttonstyle = "";
                // Only activities whose state is the normal value get a computed label; any other
                // state is shown as its own text in grey.
                if (item.ActivityState == "正常")
                {
                    // The three date checks are separate ifs, and the result of the last one that
                    // matches wins.
                    if (DateTime.Now >= item.ActivityBeginTime && DateTime.Now <= item.ActivityEndTime)
                    {
                        buttonstyle = "#e22335";
                        labelState = "进行中";
                    }
                    if (DateTime.Now > item.ActivityEndTime)
                    {
                        buttonstyle = "#808080";
                        labelState = "已结束";
                    }
                    if (DateTime.Now < item.ActivityBeginTime)
                    {
                        if (item.LimitNum != 0)
                        {
                            // For example LimitNum 30 and JoinNum 30 give 0, so the full branch is
                            // taken; if a nullable count is null the difference is null, null > 0
                            // is false, and the full branch is taken as well.
                            int? leftChecknum = item.LimitNum - item.JoinNum;
                            if (leftChecknum > 0)
                            {
                                buttonstyle = "#fb7a52";
                                labelState = "我要预约";
                            }
                            else
                            {
                                buttonstyle = "#e8b88f";
                                labelState = "预约已满";
                            }

                        }
                        else
                        {
                            buttonstyle = "#fb7a52";
                            labelState = "无需预约";
                        }
                    }
                }
                else
                {
                    buttonstyle = "#808080";
                    labelState = item.ActivityState;
                }
                item.Color = buttonstyle;
                item.State = labelState;
                // The image URL is replaced by whatever ImageHelper.GetSmallImage returns for it.
                item.ActivityImageUrl = ImageHelper.GetSmallImage(item.ActivityImageUrl);
            }

            MyListView.ItemsSource = ActivityList;
            LoadControl.IsRunning = false;
            if (ActivityList != null)
            {
                // Each row is given 170 units, so 20 rows make the list 3400 high.
                MyListView.HeightRequest = ActivityList.Count * 170;
            }
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (ActivityList == null)
            {
                // The awaited task finishes once the load has been posted to the main thread, so
                // on first appearance the view model below is created about half a second later.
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

        /// <summary>
        /// listview刷新功能事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void RefreshData(object sender, EventArgs e)
        {
            // A new view model replaces the old one; the timer is not restarted and keeps reading
            // _vm.
            _vm = new MainViewModel(this);
            this.BindingContext = _vm;
            // The refresh spinner is cleared at once, while LoadControl shows progress during the
            // reload.
            MyListView.IsRefreshing = false;
            LoadData();

        }
        /// <summary>
        /// listview上拉获取
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void LastAppear(object sender, ItemVisibilityEventArgs e)
        {
            // Only the appearance of the last row triggers paging.
            if (ActivityList.Last().Equals(e.Item))
            {
                // A list shorter than PageIndex * PageSize means the last page came back short,
                // for example 35 rows with PageIndex 2 is under 40; nothing is loaded, and the
                // toast is skipped on page one.
                if (ActivityList.Count < PageIndex * PageSize)
                {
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
        public async void LoadMoreData()        //上拉刷新
        {
            // A page still loading would be asked for twice.
            if (LoadControl.IsRunning) return;
            try
            {
                // The same end-of-data check as in LastAppear, repeated because this method is
                // public.
                if (ActivityList.Count < PageIndex * PageSize)
                {
                    if (PageIndex != 1)
                    {
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                    }
                }
                else
                {
                    LoadControl.IsRunning = true;

                    // PageIndex advances only after a non-empty page arrives; an empty page leaves
                    // it as it was, so the next scroll to the end asks for the same page again.
                    int newPageIndex = PageIndex + 1;
                    ObservableCollection<CMSExtend_Activity> DataList = await App.ServiceManager.SearchActivityList("8174a48a-aed6-4f54-b08d-2beda839443e", "", "", "预告中", "", PageSize, newPageIndex);

                    if (DataList.Count > 0)
                    {
                        foreach (var item in DataList)
                        {
                            string labelState = "";
                            string buttonstyle = "";
                            if (item.ActivityState == "正常")
                            {
                                if (DateTime.Now >= item.ActivityBeginTime && DateTime.Now <= item.ActivityEndTime)
                                {
                                    buttonstyle = "#e22335";
                                    labelState = "进行中";
                                }
                                if (DateTime.Now > item.ActivityEndTime)
                                {
                                    buttonstyle = "#808080";
                                    labelState = "已结束";
                                }
                                if (DateTime.Now < item.ActivityBeginTime)
                                {
                                    if (item.LimitNum != 0)
                                    {
                                        int? leftChecknum = item.LimitNum - item.JoinNum;
                                        if (leftChecknum > 0)
                                        {
                                            buttonstyle = "#fb7a52";
                                            labelState = "我要预约";
                                        }
                                        else
                                        {
                                            buttonstyle = "#e8b88f";
                                            labelState = "预约已满";
                                        }
                                    }
                                    else
                                    {
                                        buttonstyle = "#fb7a52";
                                        labelState = "无需预约";
                                    }
                                }
                            }
                            else
                            {
                                buttonstyle = "#808080";
                                labelState = item.ActivityState;
                            }
                            item.Color = buttonstyle;
                            item.State = labelState;
                            item.ActivityImageUrl = ImageHelper.GetSmallImage(item.ActivityImageUrl);
                            // Rows are appended to the collection that is already bound, so
                            // earlier rows stay in place.
                            ActivityList.Add(item);
                        }
                        PageIndex++;
                    }
                    // The ItemsSource is set again and the height is recomputed from the grown
                    // count, for example 40 rows give 6800.
                    MyListView.ItemsSource = ActivityList;
                    MyListView.HeightRequest = ActivityList.Count * 170;
                    LoadControl.IsRunning = false;
                }
            }
            catch
            {
                // Any exception from the request or the row loop lands here, and the spinner is
                // cleared so the next scroll can try again.
                DependencyService.Get<IToast>().ShortAlert("操作失败,请稍后重试！");
                LoadControl.IsRunning = false;
                // PageIndex stays, so the next scroll asks for the failed page again.
            }
        }

    }
}
