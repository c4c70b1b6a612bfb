/*
 * Shows a paged, searchable list of books. The constructor fills the search-way picker, and
 * OnAppearing runs the first search once. The search button or pull-to-refresh runs it again from
 * page 1. Results come from App.ServiceManager.SearchWXFWList as an ObservableCollection that is
 * kept in BookList and bound to the ListView. When the last row scrolls into view, LastAppear
 * checks whether the pages so far came back full and, if so, LoadMoreData appends the next page.
 * The LoadControl spinner also serves as the busy flag that blocks overlapping page loads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Linq;
using static DALVANIX.Models.CMSExtend_BookExtend;
using CarouselView.FormsPlugin.Abstractions;
using DALVANIX.Extended;

namespace DALVANIX.Modules.Book
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WXFWList : ContentPage
    {
        #region 变量属性
        //搜索方式
        public string SearchType { get; set; }
        //分类
        public string CategoryName { get; set; }
        //搜索值
        public string SearchValue { get; set; }
        /// <summary>
        /// Stays null until the first load finishes, and OnAppearing uses that to load only once.
        /// </summary>
        public ObservableCollection<BookEntity> BookList { get; set; }
        public int PageSize = 20;
        /// <summary>
        /// This is 1-based and counts the pages loaded so far, so PageIndex * PageSize is the row
        /// count that full pages would give.
        /// </summary>
        public int PageIndex = 1;
        private WXFWListViewModel _vm;
        #endregion

        #region 构造函数
        public WXFWList(string _SearchType, string _CategoryName, string _SearchValue, string _State)
        {
            SearchType = _SearchType;
            CategoryName = _CategoryName;
            SearchValue = _SearchValue;//搜索值 
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            _vm = new WXFWListViewModel(this);
            BindingContext = _vm;
            if (CategoryName == "")
            {
                lbl_title.Text = "文献服务";
            }
            else
            {
                lbl_title.Text = CategoryName;
            }
            #region 设置查询方式
            var list = new List<SearchWay>();
            // DisplayValue is the code sent as SearchType. Index 0 makes "wrd" the default.
            list.Add(new SearchWay { DisplayName = "任意词", DisplayValue = "wrd" });
            list.Add(new SearchWay { DisplayName = "题名", DisplayValue = "wti" });
            list.Add(new SearchWay { DisplayName = "著者", DisplayValue = "wau" });
            list.Add(new SearchWay { DisplayName = "ISSN", DisplayValue = "iss" });
            list.Add(new SearchWay { DisplayName = "ISBN", DisplayValue = "isb" });
            list.Add(new SearchWay { DisplayName = "条码", DisplayValue = "bar" });
            list.Add(new SearchWay { DisplayName = "索书号", DisplayValue = "cal" });
            list.Add(new SearchWay { DisplayName = "中图分类号", DisplayValue = "clc" });
            list.Add(new SearchWay { DisplayName = "出版社", DisplayValue = "wpu" });
            list.Add(new SearchWay { DisplayName = "主题词", DisplayValue = "wsu" });
            ddl_SearchWay.ItemsSource = list;
            ddl_SearchWay.SelectedIndex = 0;
            btn_search.Clicked += Btn_search_Clicked;
            #endregion
        }

        private void Btn_search_Clicked(object sender, EventArgs e)
        {
            if (ddl_SearchWay.SelectedItem != null)
            {
                // This runs only while a search way is selected. LoadData then resets paging to
                // page 1.
                SearchType = ((SearchWay)ddl_SearchWay.SelectedItem).DisplayValue;
                SearchValue = txt_SearchValue.Text.Trim();
                LoadData();
            }
        }
        #endregion

        #region 列表Tap事件
        private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;
            var entity = (sender as ListView).SelectedItem as BookEntity;
            (sender as ListView).SelectedItem = null;
            // This passes doc_number and the entity's a member to the detail page.
            await Navigation.PushAsync(new WXFWDetail(entity.doc_number, entity.a));
        }
        #endregion

        #region 加载数据
        private async void LoadData()
        {
            // Each call replaces BookList with a new collection, so paging starts over.
            PageIndex = 1;
            // While the spinner runs, LoadMoreData returns at once, so no next page is requested
            // during this load.
            LoadControl.IsRunning = true;
            BookList = await App.ServiceManager.SearchWXFWList(SearchType, SearchValue, PageSize, PageIndex);
            MyListView.ItemsSource = BookList;
            LoadControl.IsRunning = false;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            //保证只加载一次数据
            if (BookList == null)
            {
                // The continuation runs off the UI thread, so LoadData is sent back to the main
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
        //下拉刷新
        public void RefreshData(object sender, EventArgs e)
        {
            _vm = new WXFWListViewModel(this);
            BindingContext = _vm;
            // The pull indicator is cleared at once, and the spinner shows the reload instead.
            MyListView.IsRefreshing = false;
            LoadData();
        }
        #endregion

        #region  让ListView最后一个Item显示的时候判断还有没有更多数据
        public void LastAppear(object sender, ItemVisibilityEventArgs e)
        {
            // This runs only when the last row appears.
            if (BookList.Last().Equals(e.Item))
            {
                //不足每页数量则直接返回
                if (BookList.Count < (PageIndex * PageSize))
                {
                    if (PageIndex != 1)
                    {
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                    }
                    return;
                }
                else
                {
                    LoadMoreData();
                }
            }
        }
        #endregion

        #region 加载更多数据
        public async void LoadMoreData()
        {
            // A page still loading would be asked for twice.
            if (LoadControl.IsRunning) return;
            try
            {
                //不足每页数量则直接返回
                if (BookList.Count < (PageIndex * PageSize))
                {
                    if (PageIndex != 1)
                    {
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                    }
                    return;
                }
                else
                {
                    LoadControl.IsRunning = true;
                    // The page after the last one loaded is requested. PageIndex is not advanced
                    // until rows arrive.
                    var index = PageIndex + 1;
                    var tempList = await App.ServiceManager.SearchWXFWList(SearchType, SearchValue, PageSize, index);
                    // If the page comes back empty, PageIndex stays. For example, 40 rows on page
                    // 2 is still not below 40, so the next scroll asks for page 3 again.
                    if (tempList.Count > 0)
                    {
                        foreach (var item in tempList)
                        {
                            BookList.Add(item);
                        }
                        PageIndex++;
                    }
                    MyListView.ItemsSource = BookList;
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
        #endregion
    }
}
