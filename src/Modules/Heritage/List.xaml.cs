/*
 * Shows a paged list of heritage items filtered by category, type and state, loading the first
 * page when the page first appears and adding further pages as the last row scrolls into view.
 * Each fetch asks the service for PageSize items, then reshapes each item's description, name and
 * image before binding. PageIndex and HeritageList are the shared paging state: LoadData resets
 * the index to 1 and replaces the list, while LoadMoreData appends. LoadControl.IsRunning marks a
 * fetch in progress. Tapping a row opens a detail page for that item's ID.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using DALVANIX.Extended;
using DALVANIX.Models;
using DALVANIX.Helper;

using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.Heritage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class List : ContentPage
    {
        //定义viewmodel
        private ListViewModel _vm;

        //页面传递属性
        public string CategoryID { get; set; }
        public string CategoryName { get; set; }
        public string Type { get; set; }
        public string State { get; set; }

        //数据集
        public ObservableCollection<CMSExtend_Heritage> HeritageList { get; set; }
        //每页显示条数
        public int PageSize = 10;
        //页码
        public int PageIndex = 1;

        //构造函数
        public List(string _CategoryID,string _CategoryName,string _Type,string _State)
        {
            //获取页面传值
            CategoryID = _CategoryID;
            CategoryName = _CategoryName;
            Type = _Type;
            State = _State;

            // Named XAML controls such as lbl_title exist only after InitializeComponent, so the
            // title is set after this call.
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            //关联模型
            _vm = new ListViewModel(this);
            BindingContext = _vm;
            // Only an empty string takes the fixed title; any other value, null included, is used
            // as it stands.
            if (CategoryName=="")
            {
                lbl_title.Text = "非遗项目";
            }
            else
            {
                lbl_title.Text = CategoryName;
            }
        }

        //点击事件
        private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;            
            CMSExtend_Heritage _item = ((ListView)sender).SelectedItem as CMSExtend_Heritage;
            ((ListView)sender).SelectedItem = null;
            await this.Navigation.PushAsync(new Detail(_item.HeritageID));
        }

        //页面加载事件
        private async void LoadData()
        {
            PageIndex = 1;//初始都是第一页
            LoadControl.IsRunning = true;

            // The page's CategoryID is the search's first filter, the level.
            HeritageList = await App.ServiceManager.SearchHeritageList(CategoryID, Type, State, PageSize, PageIndex);
            // Each item is changed in place before binding: the description is passed through
            // CutString with 60, the image goes through GetSmallImage, and the type is put in
            // brackets before the name, so type A with name B becomes [A]B.
            foreach (var item in HeritageList)
            {                
                item.HeritageDescription = StringHelper.CutString(item.HeritageDescription, 60);
                item.HeritageName = "[" + item.HeritageType + "]" + item.HeritageName;
                item.HeritageImage = ImageHelper.GetSmallImage(item.HeritageImage);
            }
            MyListView.ItemsSource = HeritageList;
            LoadControl.IsRunning = false;
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // A list that is already loaded is kept, so coming back from Detail does not reload
            // the list or reset paging.
            if (HeritageList == null)
            {
                // The continuation may run off the UI thread, so LoadData is sent to the main
                // thread because it updates controls.
                await Task.Delay(300).ContinueWith(t =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        LoadData();
                    });

                });
            }
        }

        //下拉刷新事件
        public void RefreshData(object sender, EventArgs e)
        {
            _vm = new ListViewModel(this);
            BindingContext = _vm;
            // The pull indicator stops at once, and LoadControl shows progress while LoadData
            // runs.
            MyListView.IsRefreshing = false;
            LoadData();
        }

        //上拉刷新
        public void LastAppear(object sender, ItemVisibilityEventArgs e)
        {
            // Paging is triggered only when the last row appears.
            if (HeritageList.Last().Equals(e.Item))
            {
                // With PageIndex 2 and PageSize 10, fewer than 20 items means the last page came
                // back short, so there is nothing left to fetch. The toast is skipped on page 1 so
                // that a short first page gives no message.
                if (HeritageList.Count< PageIndex*PageSize)
                {
                    if (PageIndex!=1)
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

        //加载更多信息
        public async void LoadMoreData()
        {
            // A page still loading would be asked for twice.
            if (LoadControl.IsRunning) return;
            try
            {
                if (HeritageList.Count < PageIndex * PageSize)
                {
                    if (PageIndex != 1)
                    {
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                    }
                }
                else
                {
                    LoadControl.IsRunning = true;
                    // The next page number is kept local so that PageIndex goes up only when that
                    // page returns items. For example, with 20 items, page 3 is requested; if it
                    // returns 7, there are 27 items and PageIndex becomes 3, so the next check (27
                    // < 30) stops paging.
                    int _pageIndex = PageIndex + 1;
                    ObservableCollection<CMSExtend_Heritage> _HeritageList = await App.ServiceManager.SearchHeritageList(CategoryID, Type, State, PageSize, _pageIndex);
                    // An empty page leaves PageIndex unchanged, so the item count still equals
                    // PageIndex*PageSize and the next scroll requests that page again.
                    if (_HeritageList.Count > 0)
                    {
                        foreach (CMSExtend_Heritage _item in _HeritageList)
                        {
                            _item.HeritageDescription = StringHelper.CutString(_item.HeritageDescription, 60);
                            _item.HeritageName = "[" + _item.HeritageType + "]" + _item.HeritageName;
                            _item.HeritageImage = ImageHelper.GetSmallImage(_item.HeritageImage);
                            HeritageList.Add(_item);
                        }
                        PageIndex = PageIndex + 1;
                    }
                    MyListView.ItemsSource = HeritageList;
                    LoadControl.IsRunning = false;
                }
            }              
            catch
            {
                // A failure in the fetch or in reshaping items ends up here, and clearing
                // IsRunning lets the next load run.
                DependencyService.Get<IToast>().ShortAlert("操作失败,请稍后重试！");
                LoadControl.IsRunning = false;
                // PageIndex stays, so the next scroll asks for the failed page again.
            }
        }
    }

}
