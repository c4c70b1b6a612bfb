/*
 * Shows a paged list of collection entries for one category and state, fetched 20 at a time
 * through App.ServiceManager.SearchCollectList. On first appearance LoadData loads page 1; when
 * the last row scrolls into view, LastAppear calls LoadMoreData to append the next page.
 * TrainCollectList, PageIndex and LoadControl.IsRunning are shared between these methods: the busy
 * flag blocks overlapping page requests. Tapping a row opens CollectDetail for that entry.
 */
using System;
using DALVANIX.Models;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DALVANIX.Extended;
using DALVANIX.Helper;
using System.Linq;

namespace DALVANIX.Modules.Train
{
    public partial class CollectList : ContentPage
    {
        public string CategoryID { get; set; }
        public string CategoryName { get; set; }
        public string Type { get; set; }
        public string State { get; set; }
        public ObservableCollection<CMSExtend_TrainCollect> TrainCollectList { get; set; }
        CollectListViewModel _vm;
        /// <summary>
        /// PageIndex is the last page loaded; a list shorter than PageIndex * PageSize means the
        /// last page came back short, so there is nothing more, e.g. 35 items after page 2 is under
        /// 40.
        /// </summary>
        public int PageSize = 20, PageIndex = 1;

        public CollectList(string _CategoryID, string _CategoryName, string _Type, string _State)
        {
            CategoryID = _CategoryID;
            CategoryName = _CategoryName;
            Type = _Type;
            State = _State;

            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            _vm = new CollectListViewModel(this);
            this.BindingContext = _vm;

            // Only an empty name gets the fixed title; a null name goes to the else branch.
            if (CategoryName == "")
            {
                lbl_title.Text = "艺术创作";

            }
            else
            {
                lbl_title.Text = CategoryName;
            }
        }

        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            // The item is read before the selection is cleared, since SelectedItem is null
            // afterwards.
            var item = ((ListView)sender).SelectedItem as CMSExtend_TrainCollect;
            ((ListView)sender).SelectedItem = null;
            await Navigation.PushAsync(new CollectDetail(item.TrainCollectID));
        }

        async void LoadData()
        {
            // A reload starts again from page 1 and replaces the list rather than appending to it.
            PageIndex = 1;
            LoadControl.IsRunning = true;

            // A new collection is assigned here, so ItemsSource must be set again below or the
            // ListView keeps showing the old one.
            TrainCollectList = await App.ServiceManager.SearchCollectList(CategoryID, State, PageSize, PageIndex);

            foreach (var item in TrainCollectList)
            {
                // Entries whose end time is now or earlier get the ended tag; all others get the
                // in-progress tag.
                if (DateTime.Now >= item.TrainCollectEndTime)
                {
                    item.TrainCollectTitle = "[已结束]" + item.TrainCollectTitle;
                }
                else
                {
                    item.TrainCollectTitle = "[进行中]" + item.TrainCollectTitle;
                }

                item.TrainCollectImage = ImageHelper.GetSmallImage(item.TrainCollectImage);
            }

            MyListView.ItemsSource = TrainCollectList;
            LoadControl.IsRunning = false;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Loads only while nothing has been fetched yet, so coming back from a detail page
            // keeps the pages already loaded; the continuation may not run on the UI thread, so
            // LoadData, which touches controls, is posted to the main thread.
            if (TrainCollectList == null)
            {
                await Task.Delay(300).ContinueWith((t) =>
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        LoadData();
                    });
                });
            }
        }
        public void RefreshData(object sender, EventArgs e)
        {
            // The pull-to-refresh spinner is stopped at once; LoadData then runs on its own
            // without being awaited.
            _vm = new CollectListViewModel(this);
            this.BindingContext = _vm;
            MyListView.IsRefreshing = false;
            LoadData();
        }
        public void LastAppear(object sender, ItemVisibilityEventArgs e)
        {
            // Paging is triggered only by the last row appearing, e.g. 20 rows on page 1 is not
            // under 20, so the next page is requested.
            if (TrainCollectList.Last().Equals(e.Item))
            {
                if (TrainCollectList.Count < PageIndex * PageSize)
                {
                    // On the first page a short result is simply the whole list, so no toast is
                    // shown.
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
                if (TrainCollectList.Count < PageIndex * PageSize)
                {
                    if (PageIndex != 1)
                    {
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                    }
                }
                else
                {
                    LoadControl.IsRunning = true;
                    // The next page number is kept in a local so PageIndex advances only after a
                    // non-empty page arrives.
                    int _PageIndex = PageIndex + 1;
                    var result = await App.ServiceManager.SearchCollectList(CategoryID, State, PageSize, _PageIndex);
                    if (result.Count > 0)
                    {
                        foreach (var item in result)
                        {
                            if (DateTime.Now >= item.TrainCollectEndTime)
                            {
                                item.TrainCollectTitle = "[已结束]" + item.TrainCollectTitle;
                            }
                            else
                            {
                                item.TrainCollectTitle = "[进行中]" + item.TrainCollectTitle;
                            }

                            item.TrainCollectImage = ImageHelper.GetSmallImage(item.TrainCollectImage);
                            TrainCollectList.Add(item);
                        }
                        // An empty page leaves PageIndex unchanged, e.g. 40 rows at page 2 stay a
                        // full multiple, so the next scroll asks for page 3 again.
                        PageIndex++;
                    }
                    MyListView.ItemsSource = TrainCollectList;
                    LoadControl.IsRunning = false;
                }
            }
            catch
            {
                // Any failure in the fetch or the title and image processing ends here and clears
                // the busy flag.
                DependencyService.Get<IToast>().ShortAlert("操作失败,请稍后重试！");
                LoadControl.IsRunning = false;
                // PageIndex stays, so the next scroll asks for the failed page again.
            }
        }
    }
}
