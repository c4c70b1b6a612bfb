/*
 * Shows the member's saved collection items in a paged list: the first page loads when the page
 * first appears, and later pages are appended as the last row scrolls into view. LoadData,
 * RefreshData and LoadMoreData share CollectionList, PageIndex and the LoadControl running flag.
 * LoadMoreData returns early while that flag is set, so two appends are not fetched at once.
 * Before display, every loaded row's image is replaced with the result of
 * ImageHelper.GetSmallImage. Tapping a row opens a detail page chosen by the row's category text.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DALVANIX.Extended;
using DALVANIX.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.UserCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyCollection : ContentPage
    {
        MyCollectionViewModel _vm;
        public ObservableCollection<Usr_MemberCollection> CollectionList { get; set; }
        public int PageSize = 20;
        public int PageIndex = 1;

        public MyCollection()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            _vm = new MyCollectionViewModel(this);
            BindingContext = _vm;
      
        }

        private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;
            // The row is read from SelectedItem, and the selection is then cleared so the same row
            // can be tapped again.
            var entity = (sender as ListView).SelectedItem as Usr_MemberCollection;
            (sender as ListView).SelectedItem = null;
            // These are separate string checks against five fixed categories, and a row whose
            // CategoryType matches none of them opens nothing.
            if (entity.CategoryType == "文化活动")
            {
                await this.Navigation.PushAsync(new Activity.Detail(entity.InstanceObject));
            }
            if (entity.CategoryType == "培训创研")
            {
                await this.Navigation.PushAsync(new Train.Detail(entity.InstanceObject));
            }
            if (entity.CategoryType == "影视剧场")
            {
                await this.Navigation.PushAsync(new Film.Detail(entity.InstanceObject));
            }
            if (entity.CategoryType == "图书服务")
            {
                await this.Navigation.PushAsync(new Book.Detail(entity.InstanceObject));
            }
            if (entity.CategoryType == "文化遗产")
            {
                await this.Navigation.PushAsync(new Heritage.Detail(entity.InstanceObject));
            }
        }

        private async void LoadData()
        {
            // Every refresh restarts at page 1 and replaces CollectionList with a new collection, so
            // rows loaded earlier by paging are dropped.
            PageIndex = 1;
            LoadControl.IsRunning = true;
            CollectionList = await App.ServiceManager.MemberCollectionList(App.Token, PageSize, PageIndex);
            foreach (Usr_MemberCollection m in CollectionList)
            {
                m.MemberCollectionImage = DALVANIX.Helper.ImageHelper.GetSmallImage(m.MemberCollectionImage);
            }
            // ItemsSource is set in code, overriding the XAML binding, so the list shows
            // CollectionList rather than anything from the view model.
            MyListView.ItemsSource = CollectionList;
            LoadControl.IsRunning = false;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Data loads only while CollectionList is still null, so coming back from a detail
            // page keeps the rows already loaded.
            if (CollectionList == null)
            {
                await Task.Delay(300).ContinueWith(t =>
                {
                    // The ContinueWith callback may run off the UI thread, and LoadData sets
                    // controls, so the call is marshalled back to the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        LoadData();
                    });
                });
            }
            
        }
        public void RefreshData(object sender, EventArgs e)
        {
            _vm = new MyCollectionViewModel(this);
            BindingContext = _vm;
            // The pull-to-refresh spinner is cleared at once, and LoadControl shows progress while
            // LoadData runs.
            MyListView.IsRefreshing = false;
            LoadData();
        }

        public void LastAppear(object sender, ItemVisibilityEventArgs e)
        {
            if (CollectionList.Last().Equals(e.Item))
            {
                //最后一项的时候获取数据。
                if (CollectionList.Count < PageIndex * PageSize)
                {
                    // On the first page the end of the data is reached without a toast.
                    if (PageIndex != 1)
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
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
                // This repeats the check in LastAppear because LoadMoreData is public and can be
                // called directly.
                if (CollectionList.Count < PageIndex * PageSize)
                {
                    if (PageIndex != 1)
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                }
                else
                {
                    LoadControl.IsRunning = true;
                    // The next page number is held in a local, so PageIndex keeps the last page
                    // that actually returned rows.
                    int i = this.PageIndex + 1;
                    ObservableCollection<Usr_MemberCollection> newList = await App.ServiceManager.MemberCollectionList(App.Token, PageSize, i);

                    if (newList.Count > 0)
                    {
                        foreach (Usr_MemberCollection m in newList)
                        {
                            m.MemberCollectionImage = DALVANIX.Helper.ImageHelper.GetSmallImage(m.MemberCollectionImage);
                            CollectionList.Add(m);
                        }
                        // PageIndex advances only when rows came back, so an empty page leaves it
                        // unchanged and CollectionList.Count stays below PageIndex * PageSize.
                        PageIndex++;
                    }
                    MyListView.ItemsSource = CollectionList;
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
