/*
 * Searches members by a text value, lists them, and sends a friend request for a tapped row. The
 * constructor takes the first search value and binds a view model. OnAppearing runs the first
 * LoadData once. The search button reruns LoadData with the trimmed text box value. Scrolling to
 * the last row calls LoadMoreData, which appends results and advances PageIndex.
 * LoadControl.IsRunning is both the spinner and the busy flag that LoadMoreData checks.
 */
using FFImageLoading.Forms;
using DALVANIX.Extended;
using DALVANIX.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.UserCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchFriend : ContentPage
    {
        /// <summary>
        /// Replaced by a new instance on each RefreshData.
        /// </summary>
        SearchFriendViewModel _vm;
        public string SearchValue { get; set; }

        public ObservableCollection<Usr_Member> MemberList { get; set; }
        /// <summary>
        /// The list counts as full when Count &gt;= PageIndex * PageSize. For example, with index
        /// 1, 20 rows allow another load, and 19 rows end paging.
        /// </summary>
        public int PageSize = 20;
        public int PageIndex = 1;

        public SearchFriend(string _SearchValue)
        {
            SearchValue = _SearchValue;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            _vm = new SearchFriendViewModel(this);
            this.BindingContext = _vm;            
            btn_search.Clicked += Btn_search_Clicked;
        }

        private void Btn_search_Clicked(object sender, EventArgs e)
        {
            SearchValue = txt_SearchValue.Text.Trim();            
            LoadData();
        }

        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
            {
                return;
            }
            // The item is read before SelectedItem is cleared, because clearing it makes
            // SelectedItem null.
            Usr_Member item = (sender as ListView).SelectedItem as Usr_Member;
            (sender as ListView).SelectedItem = null;
            LoadControl.IsRunning = true;
            var result = await App.ServiceManager.AddFriend(App.Token, item.MemberID);
            LoadControl.IsRunning = false;
            if (result.IsSuccess)
            {
                await DisplayAlert("提示", result.Message, "确定");
                // Only a successful request opens MyFriend. A failure just shows the returned
                // message.
                await Navigation.PushAsync(new MyFriend());
            }
            else
            {
                await DisplayAlert("提示", result.Message, "确定");
            }
        }

        async void LoadData()
        {
            // An empty search value skips the whole load and leaves the list as it was.
            if (SearchValue != "")
            {                               
                // A new search restarts paging from the first page.
                PageIndex = 1;
                LoadControl.IsRunning = true;
                MemberList = await App.ServiceManager.SearchFriendList(SearchValue);
                foreach (var _p in MemberList)
                {
                    // Each photo path is prefixed with App.FileUrl before the rows are bound.
                    _p.MemberPhoto = App.FileUrl + _p.MemberPhoto;
                }
                MyListView.ItemsSource = MemberList;
                if(MemberList == null || MemberList.Count == 0)
                {                    
                    DependencyService.Get<IToast>().ShortAlert("无相应数据！");
                }                
                LoadControl.IsRunning = false;
            }            
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // MemberList is null only before the first load, so coming back to this page does not
            // search again.
            if (MemberList == null)
            {
                // The delayed continuation hops back to the main thread, because LoadData sets UI
                // controls.
                await System.Threading.Tasks.Task.Delay(300).ContinueWith(t => Device.BeginInvokeOnMainThread(() =>
                {
                    LoadData();
                }));
            }            
        }        

        public void RefreshData(object sender, EventArgs e)
        {
            _vm = new SearchFriendViewModel(this);
            this.BindingContext = _vm;
            // The refresh indicator is cleared at once, and LoadControl shows progress instead.
            MyListView.IsRefreshing = false;
            LoadData();
        }

        public void LastAppear(object sender, ItemVisibilityEventArgs e)
        {
            // Only the last row reaching view can trigger paging.
            if (MemberList.Last().Equals(e.Item))
            {
                // For example, 35 rows at PageIndex 2 is below 40, so a no-more-data toast
                // appears. A short first page stays silent because PageIndex is 1.
                if (MemberList.Count < PageIndex * PageSize)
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

        public async void LoadMoreData()
        {
            // A page still loading would be asked for twice.
            if (LoadControl.IsRunning) return;
            try
            {
                // The same fullness test is repeated, so a direct call follows the same rule as
                // LastAppear.
                if (MemberList.Count < PageIndex * PageSize)
                {
                    if (PageIndex != 1)
                    {
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                    }
                }
                else
                {
                    LoadControl.IsRunning = true;
                    var newList = await App.ServiceManager.SearchFriendList(SearchValue);
                    if (newList.Count > 0)
                    {
                        foreach (var t in newList)
                        {
                            t.MemberPhoto = App.FileUrl + t.MemberPhoto;
                            MemberList.Add(t);
                        }
                        // PageIndex advances only when rows were actually added.
                        PageIndex++;
                    }
                    MyListView.ItemsSource = MemberList;
                    LoadControl.IsRunning = false;
                }
            }
            catch
            {
                // Any exception shows a retry toast and clears the busy flag, so later scrolls can
                // load again.
                DependencyService.Get<IToast>().ShortAlert("操作失败,请稍后重试！");
                LoadControl.IsRunning = false;
                // PageIndex stays, so the next scroll asks for the failed page again.
            }
        }
    }
}
