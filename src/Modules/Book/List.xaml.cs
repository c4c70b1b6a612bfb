/*
 * Shows a paged list of books for one category, type and state, fetched through
 * App.ServiceManager.SearchBookList. The first appearance loads page 1 after a short delay,
 * pull-to-refresh reloads it, and reaching the last visible row appends the next page. Each
 * fetched book gets a colour, a state label and a small image path before display. PageIndex,
 * PageSize and the LoadControl spinner are the shared state that decides whether another page may
 * be requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALVANIX.Models;
using DALVANIX.Extended;
using DALVANIX.UserControls;
using DALVANIX.Modules.Book;
using DALVANIX.Helper;

namespace DALVANIX.Modules.Book
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class List : ContentPage
    {

        /// <summary>
        /// Bound as the page's BindingContext; RefreshData replaces it with a fresh instance.
        /// </summary>
        private ListViewModel _vm;

        public string CategoryID { get; set; }

        public string CategoryName { get; set; }

        public string Type { get; set; }

        public string State { get; set; }

        public ObservableCollection<CMSExtend_Book> BookList { get; set; }

        public int PageSize = 10;

        /// <summary>
        /// One-based number of the last page loaded. LoadData resets it to 1, and LoadMoreData
        /// raises it only when a later page returns rows.
        /// </summary>
        public int PageIndex = 1;


        public List(string _CategoryID, string _CategoryName, string _Type, string _State)
        {
            this.CategoryID = _CategoryID;
            this.CategoryName = _CategoryName;
            this.Type = _Type;
            this.State = _State;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            _vm = new ListViewModel(this);
            this.BindingContext = _vm;


            // An empty category name gets a fixed title. A null name falls to the else branch and
            // sets the title text to null.
            if (CategoryName == "")
            {
                lbl_title.Text = "新书推荐";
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

            // The book is read from SelectedItem before the next line clears it to null.
            var item = ((ListView)sender).SelectedItem as CMSExtend_Book;
            ((ListView)sender).SelectedItem = null;

            await Navigation.PushAsync(new Detail(item.BookID));

        }

        private async void LoadData()
        {
            PageIndex = 1;
            LoadControl.IsRunning = true;

            // A null result becomes an empty collection so the loop and the end-of-list checks
            // always have a list. Replacing BookList drops any pages appended earlier.
            BookList = await App.ServiceManager.SearchBookList(CategoryID, Type, State, PageSize, PageIndex) ?? new ObservableCollection<CMSExtend_Book>();
            foreach (var model in BookList)
            {
                var color = "";
                var state = "";
                // A flag of 1 gets the orange borrow label; any other value gets the grey label.
                if (model.BookAllowBrrow == 1)
                {
                    state = "我要借用";
                    color = "#fb7a52";
                }
                else
                {
                    state = "不可借用";
                    color = "#808080";
                }
                model.Color = color;
                model.State = state;
                model.BookImage = ImageHelper.GetSmallImage(model.BookImage);
            }

            MyListView.ItemsSource = BookList;
            LoadControl.IsRunning = false;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Loads only while nothing has been loaded, so coming back from Detail keeps the pages
            // already shown.
            if (BookList == null)
            {
                // The continuation may run off the UI thread, so LoadData is marshalled to the
                // main thread because it touches controls.
                await Task.Delay(300).ContinueWith(t =>
                {
                    // 转到主线程执行
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        LoadData();
                    });
                });
            }

        }

        public void RefreshData(Object sender, EventArgs e)
        {
            // Rebuilds the view model, stops the pull-to-refresh spinner, then reloads from page
            // 1.
            _vm = new ListViewModel(this);
            this.BindingContext = _vm;
            MyListView.IsRefreshing = false;
            LoadData();
        }
        public void LastAppear(System.Object sender, Xamarin.Forms.ItemVisibilityEventArgs e)
        {
            // Only the last row of the current list can trigger paging.
            if (BookList.Last().Equals(e.Item))
            {
                // A short list means the server ran out. With PageIndex 2 and PageSize 10, 17
                // books give 17 < 20, so nothing more is fetched; 20 books request page 3.
                if (BookList.Count < PageIndex * PageSize)
                {
                    // A short first page is the whole result, so no toast is shown.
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
                if (BookList.Count < PageIndex * PageSize)
                {
                    if (PageIndex != 1)
                    {
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                    }
                }
                else
                {
                    LoadControl.IsRunning = true;
                    // PageIndex is not advanced here. If the page comes back empty, the count
                    // still equals PageIndex * PageSize, so the next scroll asks for the same page
                    // again.
                    var _pageindex = PageIndex + 1;
                    var list = await App.ServiceManager.SearchBookList(CategoryID, Type, State, PageSize, _pageindex);
                    if (list.Count > 0)
                    {
                        foreach (var model in list)
                        {
                            var color = "";
                            var state = "";
                            if (model.BookAllowBrrow == 1)
                            {
                                state = "我要借用";
                                color = "#fb7a52";
                            }
                            else
                            {
                                state = "不可借用";
                                color = "#808080";
                            }
                            model.Color = color;
                            model.State = state;
                            model.BookImage = ImageHelper.GetSmallImage(model.BookImage);

                            BookList.Add(model);
                        }

                        PageIndex++;

                    }
                    // Reassigning ItemsSource with the same collection that the new books were
                    // added to.
                    MyListView.ItemsSource = BookList;
                    LoadControl.IsRunning = false;
                }

            }
            catch
            {
                // The spinner is cleared so the guard at the top does not block later attempts.
                DependencyService.Get<IToast>().ShortAlert("操作失败,请稍后重试！");
                LoadControl.IsRunning = false;
                // PageIndex stays, so the next scroll asks for the failed page again.
            }
        }

    }
}
