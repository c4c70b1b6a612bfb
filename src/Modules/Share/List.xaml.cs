/*
 * Pages a category's content list from App.ServiceManager.SearchContentList into MyListView,
 * twenty items at a time. LoadData runs on first appearance and on pull-to-refresh, resetting
 * PageIndex to 1 and replacing ContentList. As rows scroll in, LastAppear watches for the last one
 * and calls LoadMoreData, which appends the next page. These paths share ContentList, PageIndex
 * and the LoadControl running flag, and every fetched item's ImageUrl is replaced by its
 * small-image form before display.
 */
using DALVANIX.Extended;
using DALVANIX.Helper;
using DALVANIX.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.Share
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class List : ContentPage
    {
        ListViewModel _vm;
        public string CategoryID { get; set; }
        public string CategoryName { get; set; }
        public string Type { get; set; }
        public string State { get; set; }
        public ObservableCollection<CMS_Content> ContentList { get; set; }

        /// <summary>
        /// PageSize times PageIndex gives the count a run of full pages would hold, which is how
        /// the page tells whether another page may exist.
        /// </summary>
        public int PageSize = 20;
        public int PageIndex = 1;

        public List(string _CategoryID, string _CategoryName, string _Type, string _State)
        {
            CategoryID = _CategoryID;
            CategoryName = _CategoryName;
            Type = _Type;
            State = _State;

            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            _vm = new ListViewModel(this);
            this.BindingContext = _vm;

            // An empty category name falls back to a fixed title, while a null name does not match
            // and is assigned as is.
            if (CategoryName == "")
            {
                lbl_title.Text = "培训创研";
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

            // The item is read before the selection is cleared, since clearing first would leave
            // Item null.
            var Item = ((ListView)sender).SelectedItem as CMS_Content;
            ((ListView)sender).SelectedItem = null;

            await Navigation.PushAsync(new CMS.Detail(Item.ContentID));
        }

        async void LoadData()
        {
            // Resetting to 1 makes later scroll loads request page 2 onward for this fresh list.
            PageIndex = 1;
            LoadControl.IsRunning = true;

            ContentList = await App.ServiceManager.SearchContentList(CategoryID, PageSize, PageIndex);
            foreach (var item in ContentList)
            {
                item.ImageUrl = ImageHelper.GetSmallImage(item.ImageUrl);
            }

            MyListView.ItemsSource = ContentList;

            LoadControl.IsRunning = false;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (ContentList == null)
            {
                // ContentList is null only before the first load, so returning to the page keeps
                // what is shown; the load is marshalled to the main thread because it touches
                // controls.
                await Task.Delay(300).ContinueWith(t => {

                    Device.BeginInvokeOnMainThread(() => {
                        LoadData();
                    });
                });
            }
        }

        public void RefreshData(object sender, EventArgs e)
        {
            // A new view model is bound before reloading, and IsRefreshing is cleared at once
            // rather than after the fetch.
            _vm = new ListViewModel(this);
            this.BindingContext = _vm;
            MyListView.IsRefreshing = false;
            LoadData();
        }

        public void LastAppear(object sender, ItemVisibilityEventArgs e)
        {
            if (ContentList.Last().Equals(e.Item))
            {
                // Fewer items than PageIndex times PageSize means the last page came back short:
                // with PageIndex 2 and 35 items, 35 < 40, so nothing more is fetched. A short
                // first page shows no toast.
                if (ContentList.Count < (PageIndex * PageSize))
                {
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
                if (ContentList.Count < (PageIndex * PageSize))
                {
                    if (PageIndex != 1)
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                }
                else
                {
                    LoadControl.IsRunning = true;
                    // PageIndex advances only after a non-empty page is appended, so after an
                    // empty page the count still equals PageIndex times PageSize and the next
                    // scroll to the end requests the same page again.
                    var NextIndex = PageIndex + 1;

                    var tempList = await App.ServiceManager.SearchContentList(CategoryID, PageSize, NextIndex);
                    if (tempList.Count > 0)
                    {
                        foreach (var item in tempList)
                        {
                            item.ImageUrl = ImageHelper.GetSmallImage(item.ImageUrl);
                            ContentList.Add(item);
                        }
                        PageIndex++;
                    }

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
