/*
 * Shows a paged list of activities fetched from App.ServiceManager.SearchActivityList, filtered by
 * the category, type, area, state and sort values given to the constructor. The first appearance
 * starts LoadData, which fetches page 1 and replaces ActivityList. When the last row scrolls into
 * view, LastAppear calls LoadMoreData to append the next page. Pull-to-refresh goes back through
 * LoadData. ActivityList, PageIndex and LoadControl.IsRunning are shared by all these paths, and
 * tapping a row opens its detail page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using DALVANIX.Models;
using DALVANIX.Helper;
using System.Threading.Tasks;
using DALVANIX.Extended;
using FFImageLoading.Forms;

namespace DALVANIX.Modules.Activity
{
    /// <summary>
    /// 文化活动列表
    /// </summary>
    public partial class List : ContentPage
    {
        /// <summary>
        /// The view model is rebuilt on each refresh and is also the page's BindingContext.
        /// </summary>
        ListViewModel _vm;
        // 传入参数
        public string CategoryID { get; set; }
        /// <summary>
        /// The category name only sets the page title; the other filters are passed unchanged to
        /// every search call.
        /// </summary>
        public string CategoryName { get; set; }
        public string Type { get; set; }
        public string Area { get; set; }
        public string State { get; set; }
        public string Sort { get; set; }
        /// <summary>
        /// Stays null until the first load finishes, and OnAppearing uses that null to decide
        /// whether to fetch.
        /// </summary>
        public ObservableCollection<CMSExtend_Activity> ActivityList { get; set; }

        // 分页参数
        public int PageSize = 20;
        /// <summary>
        /// The number of the last page loaded, starting at 1; LoadData resets it and LoadMoreData
        /// raises it after a non-empty page.
        /// </summary>
        public int PageIndex = 1;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_CategoryID"></param>
        /// <param name="_CategoryName"></param>
        public List(string _CategoryID, string _CategoryName , string _Type, string _Area, string _State, string _Sort)
        {
            CategoryID = _CategoryID;
            CategoryName = _CategoryName;
            Type = _Type;
            Area = _Area;
            State = _State;
            Sort = _Sort;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            _vm = new ListViewModel(this);
            BindingContext = _vm;

            // An empty category name shows the fixed default title; any other value, including
            // null, is used as given.
            if (CategoryName == "")
            {
                lbl_title.Text = "文化活动";
            }
            else
            {
                lbl_title.Text = CategoryName;
            }
        }

        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps with no item are ignored.
            if (e.Item == null)
                return;

            // The activity is read from the list's SelectedItem, then selection is cleared so the
            // row does not stay highlighted and can be tapped again.
            var DetailItem = (sender as ListView).SelectedItem as CMSExtend_Activity;
            (sender as ListView).SelectedItem = null;
            await Navigation.PushAsync(new Modules.Activity.Detail(DetailItem.ActivityID));
        }
        /// <summary>
        /// 加载数据
        /// </summary>
        async void LoadData()
        {
            
                PageIndex = 1;
                LoadControl.IsRunning = true;
                // The fetched page replaces the whole collection, so earlier pages are dropped.
                ActivityList = await App.ServiceManager.SearchActivityList(CategoryID, Type, Area, State, Sort, PageSize, PageIndex);

                foreach (var item in ActivityList)
                {
                    string State = "";
                    string Color = "";

                    // Only activities in the normal state get a time-based label. Ongoing means
                    // now is between begin and end inclusive, ended means now is after end, and
                    // before begin the label depends on capacity. Any other state is shown as its
                    // own text in grey.
                    if (item.ActivityState == "正常")
                    {
                        //进行中
                        if (DateTime.Now >= item.ActivityBeginTime && DateTime.Now <= item.ActivityEndTime)
                        {
                            Color = "#e22335";
                            State = "进行中";
                        }
                        //已结束
                        if (DateTime.Now > item.ActivityEndTime)
                        {
                            Color = "#808080";
                            State = "已结束";
                        }
                        //预约中
                        if (DateTime.Now < item.ActivityBeginTime)
                        {
                            // A LimitNum of zero means no booking is needed. Otherwise the
                            // remaining places are LimitNum minus JoinNum; for example, 50 minus
                            // 48 leaves 2 and shows booking open, while 50 minus 50 leaves 0 and
                            // shows booking full.
                            if (item.LimitNum != 0)
                            {
                                if (item.LimitNum - item.JoinNum > 0)
                                {
                                    Color = "#fb7a52";
                                    State = "预约中";
                                }
                                else
                                {
                                    Color = "#e8b88f";
                                    State = "预约已满";
                                }

                            }
                            else {
                                Color = "#fb7a52";
                                State = "无需预约";
                            }
                        }
                    }
                    else {
                        Color = "#808080";
                        State = item.ActivityState;
                    }

                    // Color and State are set on each item for the list's row template.
                    item.Color = Color;
                    item.State = State;
                    // Each item's image URL is replaced by the result of
                    // ImageHelper.GetSmallImage. Every item comes from a fresh fetch, so no URL is
                    // converted twice.
                    item.ActivityImageUrl = DALVANIX.Helper.ImageHelper.GetSmallImage(item.ActivityImageUrl);

                }


            
            MyListView.ItemsSource = ActivityList;
            LoadControl.IsRunning = false;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if (ActivityList == null)
            {
                // ContinueWith runs on a worker thread, so LoadData is sent back to the main
                // thread, where it touches controls.
                await Task.Delay(300).ContinueWith((t) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Runs only while ActivityList is null, so returning from a detail page
                        // keeps the loaded pages and scroll position.
                        LoadData();
                    });
                });
            }
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void RefreshData(object sender, EventArgs e)
        {
            _vm = new ListViewModel(this);
            BindingContext = _vm;
            // The pull-to-refresh spinner is stopped at once, and LoadControl shows progress while
            // LoadData runs.
            MyListView.IsRefreshing = false;
            LoadData();
        }
        /// <summary>
        /// 滚动加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void LastAppear(object sender, ItemVisibilityEventArgs e)
        {
            // This handler fires for every row that appears, and only the row holding the last
            // item of ActivityList triggers paging.
            CMSExtend_Activity item =
             ActivityList
             .Last();

            if (item.Equals(e.Item))
            {
                //没有任何数据
                if (ActivityList.Count < PageIndex * PageSize)
                {
                    // Fewer items than PageIndex times PageSize means the last fetch came back
                    // short, so there are no more pages. For example, 33 items with PageIndex 2
                    // and PageSize 20 is below 40. On the first page a short list just stays
                    // quiet.
                    if (PageIndex != 1)
                    {
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                    }
                }
                else
                {
                    LoadMoreData(); //加载数据

                }
            }
        }

        public async void LoadMoreData()
        {
            // A page still loading would be asked for twice.
            if (LoadControl.IsRunning) return;
            try {
                // The same page-count check runs again here because LoadMoreData can also be
                // called without going through LastAppear.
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
                        // Asks for the page after the last one loaded, with the same filters as
                        // the first page.
                        var newList = await App.ServiceManager.SearchActivityList(CategoryID, Type, Area, State, Sort, PageSize, PageIndex + 1);
                        if (newList.Count > 0)
                        {
                            foreach (var item in newList)
                            {
                                string State = "";
                                string Color = "";

                                // Uses the same status and color rules as LoadData, applied only
                                // to the newly fetched items.
                                if (item.ActivityState == "正常")
                                {
                                    //进行中
                                    if (DateTime.Now >= item.ActivityBeginTime && DateTime.Now <= item.ActivityEndTime)
                                    {
                                        Color = "#e22335";
                                        State = "进行中";
                                    }
                                    //已结束
                                    if (DateTime.Now > item.ActivityEndTime)
                                    {
                                        Color = "#808080";
                                        State = "已结束";
                                    }
                                    //预约中
                                    if (DateTime.Now < item.ActivityBeginTime)
                                    {
                                        if (item.LimitNum != 0)
                                        {
                                            if (item.LimitNum - item.JoinNum > 0)
                                            {
                                                Color = "#fb7a52";
                                                State = "预约中";
                                            }
                                            else
                                            {
                                                Color = "#e8b88f";
                                                State = "预约已满";
                                            }

                                        }
                                        else
                                        {
                                            Color = "#fb7a52";
                                            State = "无需预约";
                                        }
                                    }
                                }
                                else
                                {
                                    Color = "#808080";
                                    State = item.ActivityState;
                                }

                                item.Color = Color;
                                item.State = State;
                                item.ActivityImageUrl = DALVANIX.Helper.ImageHelper.GetSmallImage(item.ActivityImageUrl);

                                // Added to the existing ObservableCollection, so earlier rows stay
                                // in place.
                                ActivityList.Add(item);
                            }

                            // PageIndex moves on only when the page had items; an empty page
                            // leaves it as it was.
                            PageIndex++;

                        }

                        // Assigning the same collection again keeps the list on the grown
                        // collection.
                        MyListView.ItemsSource = ActivityList;

                        LoadControl.IsRunning = false;

                        

                    }

                }
            catch (Exception) {
                
                    // Any error in the fetch or the item processing shows a retry toast and hides
                    // the loading indicator.
                    DependencyService.Get<IToast>().ShortAlert("操作失败,请稍后重试！");

                    LoadControl.IsRunning = false;
                    // PageIndex stays, so the next scroll asks for the failed page again.
                
            }
            

        }
    }
}
