/*
 * Shows a scrolling list of films that loads in pages from App.ServiceManager, with a banner
 * carousel above it. The first appearance waits briefly and loads page one. It then builds the
 * view model and starts a timer that advances the carousel. Each loaded film gets a status label
 * and colour worked out from its dates and seat counts, plus a smaller image. Reaching the last
 * row asks for the next page, and pull-to-refresh starts again from page one.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using DALVANIX.Models;
using DALVANIX.Extended;
using Newtonsoft.Json;
using DALVANIX.Helper;

namespace DALVANIX.Modules.Film
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Index : ContentPage
    {
        /// <summary>
        /// Created on first appearance and again on refresh; OnTimer reads its MyItemsSource, so it
        /// must be set before the timer starts.
        /// </summary>
        MainViewModel _vm;
        public ObservableCollection<CMSExtend_Film> ContentList { get; set; }

        public int PageSize = 20;
        /// <summary>
        /// One-based number of the last page appended; LoadData resets it to 1 and LoadMoreData
        /// raises it only when a page returns rows.
        /// </summary>
        public int PageIndex = 1;

        /// <summary>
        /// Keeps the view model and the carousel timer to a single setup across repeated
        /// appearances.
        /// </summary>
        bool IsFirst = true;

        public Index()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            carousel.ItemTemplate = CreateBannerTemplate();
            MyListView.ItemTemplate = new DataTemplate(CreateFilmCell);
        }

        bool OnTimer()
        {
            if (_vm.MyItemsSource != null && _vm.MyItemsSource.Count > 0)
            {
                // Wraps to the first slide after the last one, e.g. with 3 banners position 2 goes
                // back to 0.
                if (carousel.Position == _vm.MyItemsSource.Count - 1)
                {
                    carousel.Position = 0;
                }
                else
                {
                    carousel.Position += 1;
                }
            }
            // The timer repeats every three seconds until the page has left the navigation stack.
            return Navigation.NavigationStack.Contains(this);
        }

        private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
            {
                return;
            }
            // The selection is read before it is cleared, so the next line must stay after this
            // one.
            CMSExtend_Film selectedItem = (sender as ListView).SelectedItem as CMSExtend_Film;
            ((ListView)sender).SelectedItem = null;
            await Navigation.PushAsync(new Modules.Film.Detail(selectedItem.FilmID));
        }

        async void LoadData()
        {
            PageIndex = 1;
            LoadControl.IsRunning = true;
            // A null result becomes an empty collection, so the loop and the height calculation
            // below always have a list to work on.
            ContentList = await App.ServiceManager.SearchFilmList("", "", "预约中", PageSize, PageIndex) ?? new ObservableCollection<CMSExtend_Film>();
            foreach (var item in ContentList)
            {
                string state = "";
                string color = "";
                // Inside the showing window, a LimitNum of 0 means no booking is needed; otherwise
                // free places are LimitNum minus JoinNum, e.g. 50 - 50 = 0 gives the full label.
                if (DateTime.Now >= item.FilmBeginDate && DateTime.Now <= item.FilmEndDate)
                {
                    if (item.LimitNum != 0)
                    {
                        if ((item.LimitNum - item.JoinNum) > 0)
                        {
                            state = "我要预约";
                            color = "#fb7a52";
                        }
                        else
                        {
                            state = "预约已满";
                            color = "#e8b88f";
                        }
                    }
                    else
                    {
                        state = "无需预约";
                        color = "#fb7a52";
                    }
                }

                // This check and the next come after the window check and overwrite its result, so
                // an ended or upcoming film never keeps a booking label.
                if (DateTime.Now > item.FilmEndDate)
                {
                    state = "已结束";
                    color = "#808080";
                }

                if (DateTime.Now < item.FilmBeginDate)
                {
                    state = "预告中";
                    color = "#e22335";
                }

                item.Color = color;
                item.State = state;
                item.FilmImage = ImageHelper.GetSmallImage(item.FilmImage);

            }
            this.MyListView.ItemsSource = ContentList;
            LoadControl.IsRunning = false;
            if (ContentList != null)
            {
                // Each row is given 170 units, e.g. 20 films request a height of 3400.
                MyListView.HeightRequest = ContentList.Count * 170;
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (ContentList == null)
            {
                // LoadData is async void, so this await ends once the load is queued on the main
                // thread, not when the data arrives.
                await System.Threading.Tasks.Task.Delay(500).ContinueWith(t => Device.BeginInvokeOnMainThread(LoadData));
            }
            if (IsFirst)
            {
                this._vm = new MainViewModel(this);
                BindingContext = _vm;
                // The view model is set on the line above first, because OnTimer reads _vm.
                Device.StartTimer(TimeSpan.FromSeconds(3), OnTimer);
                IsFirst = false;
            }
        }

        public void RefreshData(object sender, EventArgs e)
        {
            this._vm = new MainViewModel(this);
            BindingContext = _vm;
            // The refresh spinner stops at once; loading continues with LoadControl's indicator.
            MyListView.IsRefreshing = false;
            LoadData();
        }

        public void LastAppear(object sender, ItemVisibilityEventArgs e)
        {
            //判断出现的项是不是list的最后一个
            if (ContentList.Last().Equals(e.Item))
            {
                // A short page means the server is out of rows, e.g. 35 films with PageIndex 2 and
                // PageSize 20 is below 40; the notice is skipped when only page one exists.
                if (ContentList.Count < (PageIndex * PageSize))
                {
                    if(PageIndex != 1)
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                }
                else
                {
                    //加载更多数据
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
                // The same end-of-data test is repeated here, so calling this method directly
                // cannot fetch past a short page.
                if (ContentList.Count < (PageIndex * PageSize))
                {
                    if (PageIndex != 1)
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                }
                else
                {
                    // LoadControl.IsRunning also acts as the busy flag checked at the top of the
                    // method.
                    LoadControl.IsRunning = true;
                    int tempPageIndex = PageIndex + 1;
                    // The next page is requested with a local index, so PageIndex moves on only
                    // after rows arrive and are appended.
                    var moreData = await App.ServiceManager.SearchFilmList("", "", "预约中", PageSize, tempPageIndex);
                    if (moreData.Count > 0)
                    {
                        foreach (var item in moreData)
                        {
                            string state = "";
                            string color = "";
                            if (DateTime.Now >= item.FilmBeginDate && DateTime.Now <= item.FilmEndDate)
                            {
                                if (item.LimitNum != 0)
                                {
                                    if ((item.LimitNum - item.JoinNum) > 0)
                                    {
                                        state = "我要预约";
                                        color = "#fb7a52";
                                    }
                                    else
                                    {
                                        state = "预约已满";
                                        color = "#e8b88f";
                                    }
                                }
                                else
                                {
                                    state = "无需预约";
                                    color = "#fb7a52";
                                }
                            }

                            if (DateTime.Now > item.FilmEndDate)
                            {
                                state = "已结束";
                                color = "#808080";
                            }

                            if (DateTime.Now < item.FilmBeginDate)
                            {
                                state = "预告中";
                                color = "#e22335";
                            }

                            item.Color = color;
                            item.State = state;
                            item.FilmImage = ImageHelper.GetSmallImage(item.FilmImage);

                            ContentList.Add(item);
                        }
                        // An empty page leaves PageIndex unchanged, so reaching the end again
                        // requests that same page once more.
                        PageIndex = PageIndex + 1;
                    }
                    // The list is re-assigned and its height recalculated so that the appended
                    // rows get space.
                    this.MyListView.ItemsSource = ContentList;
                    MyListView.HeightRequest = ContentList.Count * 170;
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
