/*
 * Shows a paged list of member works in a Xamarin.Forms page, with thumbnails turned into full
 * URLs by prefixing App.FileUrl. The first page loads on first appearance. More pages load when
 * the last row scrolls into view, and pull-to-refresh starts again from page one. Tapping a row
 * opens its Detail page. WorksList, PageIndex and LoadControl.IsRunning are shared by every load
 * path, with IsRunning acting as the busy flag.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Linq;
using System.Collections.ObjectModel;
using DALVANIX.Models;
using DALVANIX.Helper;
using Newtonsoft.Json;
using DALVANIX.Extended;

namespace DALVANIX.Modules.Works
{
    public partial class Index : ContentPage
    {
        IndexViewModel _vm;
        public ObservableCollection<Usr_MemberWorks> WorksList { get; set; }
        
        public int PageSize = 20;
        public int PageIndex = 1;

        public Index()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            _vm = new IndexViewModel(this);
            this.BindingContext = _vm;
        }
        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null) return;
            // The row is read from SelectedItem, then the selection is cleared so the same row can
            // be tapped again.
            Usr_MemberWorks model = (sender as ListView).SelectedItem as Usr_MemberWorks;
            (sender as ListView).SelectedItem = null;
            await this.Navigation.PushAsync(new Detail(model.WorksID));
        }

        async void LoadData()
        {
            // Resets paging, and WorksList is replaced rather than appended to.
            PageIndex = 1;
            LoadControl.IsRunning = true;
            WorksList = await App.ServiceManager.MemberWorkList("", "", PageSize, PageIndex);
            foreach (Usr_MemberWorks item in WorksList)
            {
                item.WorksThumb = App.FileUrl + item.WorksThumb;
            }
            MyListView.ItemsSource = WorksList;
            LoadControl.IsRunning = false;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Loads only while WorksList is null, so returning from Detail keeps the loaded pages.
            if (WorksList == null)
            {
                // ContinueWith may resume off the UI thread, so LoadData, which touches controls,
                // is posted back to the main thread.
                await Task.Delay(300)
                          .ContinueWith(t => Device.BeginInvokeOnMainThread(() => LoadData()));
                return;
            }
        }

        public void RefreshData(object sender, EventArgs e)
        {
            _vm = new IndexViewModel(this);
            this.BindingContext = _vm;
            // Hides the pull indicator at once, and LoadControl shows progress instead.
            MyListView.IsRefreshing = false;
            LoadData();
        }

        public void LastAppear(object sender, ItemVisibilityEventArgs e)
        {
            if (WorksList.Last().Equals(e.Item))
            {
                // A short last page means the end: with PageSize 20 and PageIndex 2, 35 items
                // gives 35 < 40 and stops, while 40 items loads page 3.
                if (WorksList.Count < PageIndex * PageSize)
                {
                    // A first page that is already short ends quietly, without a toast.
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
                if (WorksList.Count < PageIndex * PageSize)
                {
                    if (PageIndex != 1)
                    {
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                    }
                }
                else
                {
                    LoadControl.IsRunning = true;
                    int Page = PageIndex + 1;
                    ObservableCollection<Usr_MemberWorks> moreworks = await App.ServiceManager.MemberWorkList("", "", PageSize, Page);
                    if (moreworks.Count > 0)
                    {
                        foreach (Usr_MemberWorks item in moreworks)
                        {
                            item.WorksThumb = App.FileUrl + item.WorksThumb;
                            WorksList.Add(item);
                        }
                        // An empty page leaves PageIndex as it is, so the next page number stays
                        // the same.
                        PageIndex++;
                    }
                    MyListView.ItemsSource = WorksList;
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
