/*
 * Shows one category's content items as a paged, scrollable list and opens a detail page for a
 * tapped item. On first appearance it waits 300 ms and then fetches page 1 on the main thread, and
 * pulling to refresh rebuilds the view model and fetches page 1 again. When the last row becomes
 * visible, LastAppear and LoadMoreData compare the item count with PageIndex times PageSize to
 * decide whether another page exists, append it to ContentList and advance PageIndex.
 * LoadControl.IsRunning is the busy flag that both loaders share. Both loaders cut each
 * description to 150 and pass each image URL through ImageHelper.GetSmallImage before display.
 */
using DALVANIX.Extended;
using DALVANIX.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.CMS
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class List : ContentPage
	{
        ListViewModel _vm;
        public string CategoryID { get; set; }
        public string CategoryName { get; set; }
        public string Type { get; set; }
        public string State { get; set; }

        public ObservableCollection<DALVANIX.Models.CMS_Content> ContentList { get; set; }
        /// <summary>
        /// Together these give how many items would be held if every page came back full; PageIndex
        /// counts the pages loaded so far, starting at 1.
        /// </summary>
        public int PageSize = 20;
        public int PageIndex = 1;

        public List (string _CategoryID,string _CategoryName,string _Type,string _State)
        {
            CategoryID = _CategoryID;
            CategoryName = _CategoryName;
            Type = _Type;
            State = _State;

            InitializeComponent();
            this.SetValue(NavigationPage.HasNavigationBarProperty, false);

            _vm = new ListViewModel(this);
            this.BindingContext = _vm;

            // An empty name falls back to a fixed title; a null name is not equal to "" and so
            // goes to the else branch.
            if (CategoryName == "")
            {
                lbl_title.Text = "信息列表";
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

            // The item is read before the selection is cleared on the next line.
            var item = ((ListView)sender).SelectedItem as DALVANIX.Models.CMS_Content;

            //取消选择
            ((ListView)sender).SelectedItem = null;
            await Navigation.PushAsync(new Detail(item.ContentID));
        }

        async void LoadData()
        {
            // Resetting to page 1 makes a refresh start over rather than continue from a later
            // page.
            PageIndex = 1;
            LoadControl.IsRunning = true;
            // The returned collection replaces ContentList, so items that LoadMoreData appended
            // are dropped.
            ContentList = await App.ServiceManager.SearchContentList(CategoryID, PageSize, PageIndex);
            foreach(var m in ContentList)
            {
                m.Description = StringHelper.CutString(m.Description, 150);
                m.ImageUrl = ImageHelper.GetSmallImage(m.ImageUrl);
            }
            MyListView.ItemsSource = ContentList;
            LoadControl.IsRunning = false;
        }

        //重写OnAppearing方法。页面加载
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Only the first appearance loads, so coming back from Detail keeps the list already
            // loaded.
            if (ContentList == null)
            {
                await Task.Delay(300).ContinueWith(
                    (t) =>
                    {
                        // The continuation runs off the UI thread, so LoadData, which touches
                        // controls, is sent back to the main thread.
                        Device.BeginInvokeOnMainThread(
                            () =>
                            {
                                LoadData();
                            });
                    });
            }
        }

        public void RefreshData(object sender,EventArgs e)
        {
            _vm = new ListViewModel(this);
            this.BindingContext = _vm;
            // IsRefreshing is cleared at once, before LoadData finishes, and LoadControl shows the
            // progress instead.
            MyListView.IsRefreshing=false;

            LoadData();
        }

        public void LastAppear(object sender, ItemVisibilityEventArgs e)
        {
            if (ContentList.Last().Equals(e.Item))
            {
                // With PageSize 20 and PageIndex 2, a count of 35 is below 40, so the last page
                // came back short and no request is made; the notice appears only after page 1.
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

                    // PageIndex advances only after a non-empty page has been appended, so an
                    // empty reply leaves it unchanged.
                    int _pageIndex = PageIndex + 1;
                    var newList = await App.ServiceManager.SearchContentList(CategoryID, PageSize, _pageIndex);

                    if (newList.Count > 0)
                    {
                        foreach (var content in newList)
                        {
                            content.Description = StringHelper.CutString(content.Description, 150);
                            content.ImageUrl = ImageHelper.GetSmallImage(content.ImageUrl);
                            ContentList.Add(content);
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
