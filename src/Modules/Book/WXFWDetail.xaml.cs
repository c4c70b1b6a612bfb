/*
 * Shows one category's books in a list, filled from App.ServiceManager.SearchWXFWEntity, and lets
 * the user order a book. OnAppearing starts the first load only while BookList is null, and
 * LoadData replaces the list. LastAppear fires when the last row becomes visible, then
 * LoadMoreData appends rows and advances PageIndex. LoadControl.IsRunning doubles as a busy flag
 * that stops overlapping page loads. Order relies on the display text LoadData writes into
 * hold_allowed, then sends the request and turns the returned code into a toast.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALVANIX.Extended;
using static DALVANIX.Models.CMSExtend_BookExtend;

namespace DALVANIX.Modules.Book
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WXFWDetail : ContentPage
	{
        /// <summary>
        /// Built with this page and rebuilt on every pull-to-refresh.
        /// </summary>
        WXFWDetailViewModel _vm;
        public string CategoryID { get; set; }
        public string CategoryName { get; set; }
        public string Type { get; set; }
        public ObservableCollection<BookEntityDetail> BookList { get; set; }
        /// <summary>
        /// The list counts as full while Count &gt;= PageIndex * PageSize: with 20 rows on page 1,
        /// 20 &lt; 20 is false, so more are fetched; with 15 rows, 15 &lt; 20 shows the
        /// no-more-data toast.
        /// </summary>
        public int PageSize = 20;
        public int PageIndex = 1;
        public WXFWDetail(string _CategoryID,string _CategoryName)
		{
            CategoryID = _CategoryID;
            CategoryName = _CategoryName;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            _vm = new WXFWDetailViewModel(this);
            BindingContext = _vm;

            if (CategoryName == "")
            {
                lbl_title.Text = "";
            }
            else
            {
                lbl_title.Text = CategoryName;
            }
        }
        private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // A null item ends the handler; otherwise the selection is cleared so no row stays
            // marked as selected.
            if (e.Item == null)
                return;

            //Deselect Item
            ((ListView)sender).SelectedItem = null;
        }

        private async void LoadData()
        {
            // Paging starts again from the first page, because this call replaces the whole list.
            PageIndex = 1;
            // Setting the spinner running also makes LoadMoreData return at once until this load
            // ends.
            LoadControl.IsRunning = true;
            BookList = await App.ServiceManager.SearchWXFWEntity(CategoryID, CategoryName);
            // hold_allowed is overwritten with display text: "Y" becomes "可借阅", and any other
            // value, null included, becomes "不可借阅". Order compares against that text, so this
            // mapping must run first.
            foreach (var item in BookList)
            {
                if (item.hold_allowed == "Y")
                {
                    item.hold_allowed = "可借阅";
                }
                else
                {
                    item.hold_allowed = "不可借阅";
                }
            }
            // BookList is a new collection after the await, so ItemsSource has to be set again.
            MyListView.ItemsSource = BookList;
            LoadControl.IsRunning = false;
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The list loads only the first time, and coming back to the page keeps the rows
            // already shown.
            if (BookList == null)
            {
                await Task.Delay(300).ContinueWith(t =>
                {
                    // The continuation runs off the UI thread, so LoadData, which touches
                    // controls, is sent back to the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        LoadData();
                    });
                });
            }

        }
        public void RefreshData(System.Object sender,System.EventArgs e)
        {
            _vm = new WXFWDetailViewModel(this);
            BindingContext = _vm;
            // The pull indicator is stopped straight away, and the LoadControl spinner shows
            // progress instead.
            MyListView.IsRefreshing = false;
            LoadData();
        }
        public void LastAppear(System.Object sender, ItemVisibilityEventArgs e)
        {
            // Needs BookList loaded and non-empty, since Last() throws on an empty sequence.
            if (BookList.Last().Equals(e.Item))
            {
                if (BookList.Count < PageIndex * PageSize)
                {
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
                if (BookList.Count < PageIndex * PageSize)
                {
                    DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                }
                else
                {
                    LoadControl.IsRunning = true;




                    // The service is queried with the same category arguments on every page.
                    ObservableCollection<BookEntityDetail> _collection = await App.ServiceManager.SearchWXFWEntity(CategoryID, CategoryName);
                    // An empty result leaves PageIndex as it is, so the same count check runs on
                    // the next scroll.
                    if (_collection.Count > 0)
                    {
                        foreach (BookEntityDetail item in _collection)
                        {
                            BookList.Add(item);
                        }
                        // For example, 20 rows plus 20 new ones gives PageIndex 2 and Count 40,
                        // and 40 < 40 is false, so loading can go on. With 15 new rows, 35 < 40
                        // stops further pages.
                        PageIndex = PageIndex+1;
                    }
                    MyListView.ItemsSource = BookList;
                    LoadControl.IsRunning = false;
                }
            }
            catch
            {
                //发生异常提示操作失败          
                DependencyService.Get<IToast>().ShortAlert("操作失败,请稍后重试！");
                LoadControl.IsRunning = false;
                // PageIndex stays, so the next scroll asks for the failed page again.
            }
        }
        public async void Order(BookEntityDetail entity)
        {
            // Only rows whose hold_allowed holds the borrowable display text can be ordered.
            if (entity.hold_allowed != "可借阅")
            {
                DependencyService.Get<IToast>().ShortAlert("注意：该图书不可借阅！");
                return;
            }
            bool answer = await DisplayAlert("操作提示", "您确定进行借阅操作吗？", "确定", "取消");
            if (!answer)
                return;

            // Without a token no request is sent.
            if (!string.IsNullOrEmpty(App.Token))
            {
                LoadControl.IsRunning = true;
                // The description is CategoryName plus the barcode, for example "X" and "123" give
                // "X(条形码:123)"; the last three arguments are empty strings.
                var _message = await App.ServiceManager.Order(App.Token, "Book2", "21cb1815-0f7b-428b-84c9-ae2eec533d13", CategoryID, CategoryName +"(条形码:"+ entity.barcode + ")","","","");
                LoadControl.IsRunning = false;
                // IsSuccess marks a completed call, and Message then carries a result code. "1" is
                // success, "0" is failure, and each negative code maps to its own refusal, such as
                // not logged in, no mailing address or already reserved. Any other code gets the
                // generic failure toast.
                if (_message.IsSuccess)
                {
                    if (_message.Message == "1")
                    {
                        DependencyService.Get<IToast>().ShortAlert("预约成功！");
                    }
                    else if (_message.Message == "0")
                    {
                        DependencyService.Get<IToast>().ShortAlert("注意：预约失败，请稍后重试！");
                    }
                    else if (_message.Message == "-1")
                    {
                        DependencyService.Get<IToast>().ShortAlert("您还未登录，请先登录！");
                    }
                    else if (_message.Message == "-2")
                    {
                        DependencyService.Get<IToast>().ShortAlert("注意：邮寄地址未设置，请在基本信息中设置！");
                    }
                    else if (_message.Message == "-3")
                    {
                        DependencyService.Get<IToast>().ShortAlert("您已预约过，去我的预约中看看吧！");
                    }
                    else if (_message.Message == "-4")
                    {
                        DependencyService.Get<IToast>().ShortAlert("请用个人用户身份登录预约！");
                    }
                    else if (_message.Message == "-5")
                    {
                        DependencyService.Get<IToast>().ShortAlert("您还未绑定读者卡信息，请到个人中心进行设置！");
                    }
                    else if (_message.Message == "-9")
                    {
                        DependencyService.Get<IToast>().ShortAlert("不在报名时间内，无法进行报名操作！");
                    }
                    else if (_message.Message == "-10")
                    {
                        DependencyService.Get<IToast>().ShortAlert("您在平台预约次数过多，请先参与活动！");
                    }
                    else if (_message.Message == "-11")
                    {
                        DependencyService.Get<IToast>().ShortAlert("您在该栏目下预约次数过多，请先参与活动！");
                    }
                    else if (_message.Message == "-12")
                    {
                        DependencyService.Get<IToast>().ShortAlert("您有不良使用记录，已被例入黑名单，请与管理员联系！");
                    }
                    else
                    {
                        DependencyService.Get<IToast>().ShortAlert("操作失败,请稍后重试！");
                    }
                }
                else
                {
                    // On an unsuccessful call, the service's Message is added to the end of the
                    // toast text.
                    DependencyService.Get<IToast>().ShortAlert("注意：预约失败！"+_message.Message);
                }
            }
            else
            {
                DependencyService.Get<IToast>().ShortAlert("您还未登录！");
            }
        }
    }
}
