/*
 * Shows a paged list of activities fetched from App.ServiceManager.SearchActivityList using the
 * filters passed to the constructor, and pushes a detail page when an item is tapped. LoadData
 * fetches page 1 and replaces List. LastAppear and LoadMoreData append later pages when the last
 * row scrolls into view. PageIndex, PageSize and LoadControl.IsRunning are shared state that
 * decide which page comes next and block overlapping requests. Each fetched item gets a display
 * Color and State string and a smaller image URL before it is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using DALVANIX.Helper;
using DALVANIX.UserControls;
using DALVANIX.Extended;
using System.Collections.ObjectModel;
using DALVANIX.Models;
using FFImageLoading.Forms;

namespace DALVANIX.Modules.Book
{
	public partial class ActivityList : ContentPage
	{
        /// <summary>
        /// Recreated on every pull-to-refresh, so the page never keeps an older view model after
        /// RefreshData.
        /// </summary>
        ActivityListViewModel _vm;
        public string CategoryID { get; set; }
        public string CategoryName { get; set; }
        public string Type { get; set; }
        public string Area { get; set; }
        public string State { get; set; }
        public string Sort { get; set; }
        /// <summary>
        /// Stays null until the first LoadData finishes; OnAppearing treats null as "never loaded".
        /// </summary>
        public ObservableCollection<CMSExtend_Activity> List { get; set; }
        /// <summary>
        /// PageSize and PageIndex together give the item count a full set of pages would have; see
        /// LastAppear.
        /// </summary>
        public int PageSize = 20;
        public int PageIndex = 1;
        public ActivityList (string _CategoryID,string _CategoryName,string _Type, string _Area, string _State, string _Sort)
		{
            this.CategoryID = _CategoryID;
            this.CategoryName = _CategoryName;
            this.Type = _Type;
            this.Area = _Area;
            this.State = _State;
            this.Sort = _Sort;
			InitializeComponent ();

			NavigationPage.SetHasNavigationBar (this, false);

            _vm = new ActivityListViewModel(this);
            this.BindingContext = _vm;

            // Only an exact empty string picks the fixed title; a null name goes to the else
            // branch.
            if(CategoryName == "")
            {
                lbl_title.Text = "文化活动";
            }
            else
            {
                lbl_title.Text = CategoryName;
            }
        }
        private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;
            var listView = sender as ListView;
            // Reads SelectedItem rather than e.Item, then clears the selection so tapping the same
            // row again fires ItemTapped again.
            var item = listView.SelectedItem as CMSExtend_Activity;
            listView.SelectedItem = null;
            await this.Navigation.PushAsync(new Activity.Detail(item.ActivityID));

        }
        private async void LoadData()
        {
            // A reload always starts again from the first page, so paging after a refresh
            // continues from page 2.
            PageIndex = 1;
            LoadControl.IsRunning = true;
            List = await App.ServiceManager.SearchActivityList(CategoryID, Type, Area, State, Sort, PageSize, PageIndex);
            foreach (var item in List)
            {
                string States = "";
                string Color = "";
                // Status rules apply only to state "正常"; any other state is shown as it is, in
                // grey. Of the three time checks below, at most one can match for a given moment.
                if (item.ActivityState == "正常")
                {
                    if (DateTime.Now >= item.ActivityBeginTime && DateTime.Now <= item.ActivityEndTime)
                    {
                        Color = "#e22335";
                        States = "进行中";
                    }
                    if (DateTime.Now > item.ActivityEndTime)
                    {
                        Color = "#808080";
                        States = "已结束";
                    }
                    if (DateTime.Now < item.ActivityBeginTime)
                    {
                        if (item.LimitNum != 0)
                        {
                            // Seats left before the start; e.g. LimitNum 30 and JoinNum 30 gives
                            // 0, so the full branch. If the difference is null, k > 0 is false and
                            // the full branch is taken too.
                            int? k = item.LimitNum - item.JoinNum;
                            if (k > 0)
                            {
                                Color = "#fb7a52";
                                States = "我要预约";
                            }
                            else
                            {
                                Color = "#e8b88f";
                                States = "预约已满";
                            }
                        }
                        else
                        {
                            Color = "#fb7a52";
                            States = "无需预约";
                        }
                    }
                }
                else
                {
                    Color = "#808080";
                    States = item.ActivityState;
                }
                item.Color = Color;
                item.State = States;
                // The URL is replaced in place, so the item keeps only the small-image form.
                item.ActivityImageUrl = ImageHelper.GetSmallImage(item.ActivityImageUrl);
            }
            MyListView.ItemsSource = List;
            LoadControl.IsRunning = false;
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Loads only on the first appearance, so returning from the detail page keeps the list
            // and the scroll position.
            if (List == null)
            {
                // The 300 ms delay finishes on a background thread, so LoadData is sent back to
                // the main thread because it touches controls.
                await System.Threading.Tasks.Task.Delay(300).ContinueWith(_ =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        LoadData();
                    });
                });
            }
        }

        public void RefreshData(object sender, EventArgs e)
        {
            _vm = new ActivityListViewModel(this);
            this.BindingContext = _vm;
            // The spinner is cleared before LoadData runs, and LoadControl then shows its own
            // progress indicator.
            MyListView.IsRefreshing = false;
            LoadData();
        }
        public void LastAppear(object sender, ItemVisibilityEventArgs e)
        {
            // Acts only when the row that came into view is the last loaded item.
            if (List.Last().Equals(e.Item))
            {
                // Fewer items than PageIndex * PageSize means the last page was short, so nothing
                // more exists. With PageIndex 1 and 13 items no toast shows. With PageIndex 2 and
                // 35 items (35 < 40) the toast shows. With 40 items the next page is requested.
                if (List.Count < PageIndex * PageSize)
                {
                    if (PageIndex != 1)
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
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
                // Repeats the check from LastAppear so a direct call also stops after a short
                // page.
                if (List.Count < PageIndex * PageSize)
                {
                    if (PageIndex != 1)
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                    return;
                }
                else
                {
                    LoadControl.IsRunning = true;
                    // PageIndex is advanced only after a non-empty result.
                    ObservableCollection<CMSExtend_Activity> lists = await App.ServiceManager.SearchActivityList(CategoryID, Type, Area, State, Sort, PageSize, PageIndex + 1);

                    // An empty page leaves List and PageIndex as they are and only clears the busy
                    // flag.
                    if (lists.Count > 0)
                    {
                        foreach (var item in lists)
                        {
                            string States = "";
                            string Color = "";
                            // Same status rules as in LoadData.
                            if (item.ActivityState == "正常")
                            {
                                if (DateTime.Now >= item.ActivityBeginTime && DateTime.Now <= item.ActivityEndTime)
                                {
                                    Color = "#e22335";
                                    States = "进行中";
                                }
                                if (DateTime.Now > item.ActivityEndTime)
                                {
                                    Color = "#808080";
                                    States = "已结束";
                                }
                                if (DateTime.Now < item.ActivityBeginTime)
                                {
                                    if (item.LimitNum != 0)
                                    {
                                        int? k = item.LimitNum - item.JoinNum;
                                        if (k > 0)
                                        {
                                            Color = "#fb7a52";
                                            States = "我要预约";
                                        }
                                        else
                                        {
                                            Color = "#e8b88f";
                                            States = "预约已满";
                                        }
                                    }
                                    else
                                    {
                                        Color = "#fb7a52";
                                        States = "无需预约";
                                    }
                                }
                            }
                            else
                            {
                                Color = "#808080";
                                States = item.ActivityState;
                            }
                            item.Color = Color;
                            item.State = States;
                            item.ActivityImageUrl = ImageHelper.GetSmallImage(item.ActivityImageUrl);
                            // Appends to the existing ObservableCollection instead of replacing
                            // it, so rows already shown stay in place.
                            List.Add(item);

                        }
                        PageIndex++;
                    }
                    MyListView.ItemsSource = List;
                    LoadControl.IsRunning = false;
                }
            }
            catch (Exception)
            {
                // Clearing the busy flag here lets a later scroll try again.
                DependencyService.Get<IToast>().ShortAlert("操作失败,请稍后重试！");
                LoadControl.IsRunning = false;
                // PageIndex stays, so the next scroll asks for the failed page again.
            }
        }
    }
}
