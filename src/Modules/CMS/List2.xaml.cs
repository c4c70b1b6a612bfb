/*
 * Shows a paged list of content items for one category. The first page loads when the page first
 * appears, and later pages are appended as the user scrolls to the last row. LoadData resets to
 * page one and replaces ContentList, while LoadMoreData requests the next page and adds to it.
 * Both shorten each description to 150 and swap in the small image URL before display.
 * LoadControl.IsRunning is the busy flag shared by both loads.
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

namespace DALVANIX.Modules.CMS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class List2 : ContentPage
    {
        /// <summary>
        /// Recreated on each pull-to-refresh.
        /// </summary>
        private ListViewModel2 _vm;

        public string CategoryID { get; set; }
        public string CategoryName { get; set; }
        public string Type { get; set; }
        public string State { get; set; }
        public ObservableCollection<CMS_Content> ContentList { get; set; }

        /// <summary>
        /// PageIndex counts the pages already loaded, so a full list holds exactly PageIndex *
        /// PageSize items; with PageIndex 2 and 35 items, 35 &lt; 40 marks the end.
        /// </summary>
        public int PageSize = 20;
        public int PageIndex = 1;

        public List2(string _CategoryID, string _CategoryName,string _Type,string _State)
        {
            this.CategoryID = _CategoryID;
            this.CategoryName = _CategoryName;
            this.Type = _Type;
            this.State = _State;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            _vm = new ListViewModel2(this);
            BindingContext = _vm;
            if (CategoryName == "")
            {
                lbl_title.Text = "信息列表";
            }
            else
            {
                lbl_title.Text = CategoryName;
            }
        }

        async void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            // Reads SelectedItem rather than e.Item, then clears the selection so the same row can
            // be tapped again.
            var data = (sender as ListView).SelectedItem as CMS_Content;

            ((ListView)sender).SelectedItem = null;

            await Navigation.PushAsync(new Detail(data.ContentID));
        }

        private async void LoadData()
        {
            // A fresh load always restarts at the first page.
            PageIndex = 1;
            LoadControl.IsRunning = true;
            ContentList = await App.ServiceManager.SearchContentList(CategoryID,PageSize, PageIndex);
            foreach (var item in ContentList)
            {
                item.Description = StringHelper.CutString(item.Description, 150);
                item.ImageUrl = ImageHelper.GetSmallImage(item.ImageUrl);
            }
            MyListView.ItemsSource = ContentList;
            LoadControl.IsRunning = false;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Loads only when nothing is loaded yet, so returning from Detail keeps the current
            // list.
            if(ContentList == null)
            {
                // ContinueWith runs off the UI thread, so LoadData is marshalled back to the main
                // thread because it touches controls.
                await Task.Delay(300).ContinueWith(t =>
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
            _vm = new ListViewModel2(this);
            BindingContext = _vm;
            // The pull indicator is cleared at once; LoadControl shows progress instead.
            MyListView.IsRefreshing = false;
            LoadData();
        }

        public void LastAppear(object sender, Xamarin.Forms.ItemVisibilityEventArgs e)
        {
            // Only the last row coming into view triggers paging.
            if (ContentList.Last().Equals(e.Item))
            {
                // A short list means the last page has been reached. The toast is skipped on page
                // one, so a single short list raises no alert.
                if (ContentList.Count < (PageIndex * PageSize))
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
                if (ContentList.Count < (PageIndex * PageSize))
                {
                    if (PageIndex != 1)
                    {
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                    }
                }
                else
                {
                    LoadControl.IsRunning = true;
                    // PageIndex advances only after a non-empty page arrives, so an empty result
                    // leaves it unchanged.
                    int PageIndex_new = PageIndex + 1;
                    var oneItems = await App.ServiceManager.SearchContentList(CategoryID,PageSize, PageIndex_new);
                    if (oneItems.Count > 0)
                    {
                        foreach (var item in oneItems)
                        {
                            item.Description = StringHelper.CutString(item.Description, 150);
                            item.ImageUrl = ImageHelper.GetSmallImage(item.ImageUrl);
                            ContentList.Add(item);
                        }
                        PageIndex++;
                    }
                    // Reassigned even when nothing was added; the items already went into the
                    // bound collection.
                    MyListView.ItemsSource = ContentList;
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
