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
    public partial class MyFriend : ContentPage
    {
        MyFriendViewModel _vm;
        public ObservableCollection<Usr_Member> FriendList { get; set; }
        public int PageSize = 20;
        public int PageIndex = 1;

        public MyFriend()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            _vm = new MyFriendViewModel(this);
            BindingContext = _vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            LoadData();
        }

        /// <summary>
        /// Starts again from the first page and replaces the whole list. It runs on every
        /// appearing, so coming back to this page drops any extra pages loaded before.
        /// </summary>
        public async void LoadData()
        {
            PageIndex = 1;
            LoadControl.IsRunning = true;
            FriendList = await App.ServiceManager.SearchMyFriendList(App.Token, PageSize, PageIndex);
            foreach (var f in FriendList)
            {
                // Photo paths are made absolute by putting App.FileUrl in front. Each item is
                // prefixed once, as it is fetched.
                f.MemberPhoto = App.FileUrl + f.MemberPhoto;
            }
            MyListView.ItemsSource = FriendList;
            LoadControl.IsRunning = false;
        }

        public void RefreshData(object sender, EventArgs e)
        {
            // The pull indicator is stopped at once, and LoadControl shows the loading instead.
            MyListView.IsRefreshing = false;
            LoadData();
        }

        public async void LoadMoreData()
        {
            // A page still loading would be asked for twice.
            if (LoadControl.IsRunning) return;
            // A page shorter than PageSize means nothing is left: with 20 per page and 2 pages
            // loaded, fewer than 40 items stops here. On the first page it stops without a toast.
            if (FriendList.Count < PageIndex * PageSize)
            {
                if (PageIndex != 1)
                {
                    DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                }
                return;
            }
            LoadControl.IsRunning = true;
            var data = await App.ServiceManager.SearchMyFriendList(App.Token, PageSize, PageIndex + 1);
            foreach (var f in data)
            {
                f.MemberPhoto = App.FileUrl + f.MemberPhoto;
                FriendList.Add(f);
            }
            // Raised only after the page has arrived, so the count check above compares against
            // pages actually loaded.
            PageIndex++;
            LoadControl.IsRunning = false;
        }
    }
}
