/*
 * Shows a paged list of trains fetched from App.ServiceManager.SearchTrainList with a fixed status
 * filter, gives each item a state label and colour from its sign-up window and capacity, and
 * rotates a carousel on a timer. OnAppearing loads the first page after a short delay and, on the
 * first appearance only, binds a MainViewModel and starts the carousel timer. RefreshData reloads
 * page one, while LastAppear calls LoadMoreData to append the next page when the last row scrolls
 * into view. LoadControl.IsRunning serves both as the spinner and as the busy flag that blocks
 * overlapping page requests.
 */
#pragma warning disable 1591

namespace DALVANIX.Modules.Train {
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Extended;
    using Helper;
    using Models;
    using Xamarin.Forms;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Index : global::Xamarin.Forms.ContentPage {
        
        private MainViewModel _vm;

        public ObservableCollection<CMSExtend_Train> TrainList { get; set; }

        /// <summary>
        /// PageIndex is the last page already loaded. A page counts as full when TrainList.Count
        /// &gt;= PageIndex * PageSize: with 40 items at PageIndex 2, page 3 is requested, but with
        /// 35 items there is nothing more to fetch.
        /// </summary>
        public int PageSize = 20;
        public int PageIndex = 1;
        /// <summary>
        /// Keeps the view model binding and the timer to the first appearance, so returning from
        /// Detail does not start a second timer.
        /// </summary>
        private bool IsFirst = true;

        public Index() {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            MyListView.ItemTemplate = new DataTemplate(new ListItemTemplate(this).LoadDataTemplate);
        }

        /// <summary>
        /// Steps the carousel forward one position and wraps from the last index to 0: with 4 items
        /// the positions run 0, 1, 2, 3, 0. An empty or null source leaves the carousel where it
        /// is.
        /// </summary>
        bool OnTimer() {
            if (_vm.MyItemsSource != null && _vm.MyItemsSource.Count > 0) {
                if (carousel.Position == (_vm.MyItemsSource.Count - 1)) {
                    carousel.Position = 0;
                } else {
                    carousel.Position += 1;
                }
            }
            // The timer repeats every three seconds until the page has left the navigation stack.
            return Navigation.NavigationStack.Contains(this);
        }

        private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e) {
            if (e.Item == null) return;
            // The row is read from SelectedItem and then cleared, so the same row can be tapped
            // again after returning from Detail.
            var trainInfo = ((ListView)sender).SelectedItem as CMSExtend_Train;
            ((ListView) sender).SelectedItem = null;
            await this.Navigation.PushAsync(new Detail(trainInfo.TrainID));
        }

        private async void LoadData() {
            PageIndex = 1;
            LoadControl.IsRunning = true;
            // Replaces the whole list with page one. A null result becomes an empty collection, so
            // the loop and Count below still run.
            TrainList = await App.ServiceManager.SearchTrainList("", "", "报名中", PageSize, PageIndex) ?? new ObservableCollection<CMSExtend_Train>();
                                                        
            foreach (var item in TrainList) {
                string stateStr = "";
                string stateColor = "";
                // The three checks run in order, and a later match overwrites an earlier one.
                // Inside the sign-up window a nonzero LimitNum is checked for free seats: LimitNum
                // 30 with JoinNum 30 leaves 0 and selects the full label, while LimitNum 0 means
                // no limit.
                if (DateTime.Now >= item.TrainSignBeginTime && DateTime.Now <= item.TrainSignEndTime) {
                    if (item.LimitNum != 0) {
                        if ((item.LimitNum - item.JoinNum) > 0) {
                            stateStr = "我要预约";
                            stateColor = "#fb7a52";
                        } else {
                            stateStr = "报名已满";
                            stateColor = "#e8b88f";
                        }
                    } else {
                        stateStr = "无需报名";
                        stateColor = "#fb7a52";
                    }
                }

                if (DateTime.Now > item.TrainSignEndTime) {
                    stateStr = "已结束";
                    stateColor = "#808080";
                }

                if (DateTime.Now < item.TrainSignBeginTime) {
                    stateStr = "预告中";
                    stateColor = "#e22335";
                }
                item.State = stateStr;
                item.Color = stateColor;
                item.TrainImage = ImageHelper.GetSmallImage(item.TrainImage);
            }

            MyListView.ItemsSource = TrainList;
            LoadControl.IsRunning = false;
            if (TrainList != null) {
                // Each row gets 170 units of height, so 20 items request a height of 3400.
                MyListView.HeightRequest = TrainList.Count * 170;
            }
        }

        protected override async void OnAppearing() {
            base.OnAppearing();
            if (TrainList == null) {
                // The continuation runs off the UI thread, so LoadData is sent back to the main
                // thread before it touches controls.
                await Task.Delay(500).ContinueWith(t => {
                    Device.BeginInvokeOnMainThread(() => {
                        LoadData();
                    });
                });
            }

            if (IsFirst) {
                _vm = new MainViewModel(this);
                this.BindingContext = _vm;
                Device.StartTimer(TimeSpan.FromSeconds(3), OnTimer);
                IsFirst = false;
            }
        }


        /// <summary>
        /// 刷新加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void RefreshData(Object sender, EventArgs e) {
            _vm = new MainViewModel(this);
            this.BindingContext = _vm;
            // The pull-to-refresh indicator stops at once, and LoadControl shows progress while
            // LoadData runs.
            MyListView.IsRefreshing = false;
            LoadData();
        }

        /// <summary>
        /// 滑动加载数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void LastAppear(object sender, ItemVisibilityEventArgs e) {
            // Only the appearance of the last item in the list starts a load. Earlier rows are
            // ignored.
            if (TrainList.Last().Equals(e.Item)) {
                if (TrainList.Count >= PageIndex * PageSize) {
                    LoadMoreData();
                } else {
                    // A short first page means the list was never longer, so no toast is shown.
                    if (PageIndex == 1) return;
                    else DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                }
            }
        }

        public async void LoadMoreData() {
            // A page still loading would be asked for twice.
            if (LoadControl.IsRunning) return;
            try {
                if (TrainList.Count >= PageIndex * PageSize) {
                    LoadControl.IsRunning = true;
                    // A local copy is used so that PageIndex moves only after the new items are
                    // added. An empty page leaves it unchanged.
                    var pageIndex = PageIndex + 1;
                    var newItems = await App.ServiceManager.SearchTrainList("", "", "报名中", PageSize, pageIndex);
                    if (newItems.Count > 0) {
                        foreach (var item in newItems) {
                            var stateStr = "";
                            var stateColor = "";
                            if (DateTime.Now >= item.TrainSignBeginTime && DateTime.Now <= item.TrainSignEndTime) {
                                if (item.LimitNum != 0) {
                                    if ((item.LimitNum - item.JoinNum) > 0) {
                                        stateStr = "我要预约";
                                        stateColor = "#fb7a52";
                                    } else {
                                        stateStr = "报名已满";
                                        stateColor = "#e8b88f";
                                    }
                                } else {
                                    stateStr = "无需报名";
                                    stateColor = "#fb7a52";
                                }
                            }

                            if (DateTime.Now > item.TrainSignEndTime) {
                                stateStr = "已结束";
                                stateColor = "#808080";
                            }

                            if (DateTime.Now < item.TrainSignBeginTime) {
                                stateStr = "预告中";
                                stateColor = "#e22335";
                            }

                            item.State = stateStr;
                            item.Color = stateColor;
                            item.TrainImage = ImageHelper.GetSmallImage(item.TrainImage);
                            TrainList.Add(item);
                        }
                        PageIndex++;
                    }
                    // The list and its height are refreshed even when the page came back empty.
                    MyListView.ItemsSource = TrainList;
                    MyListView.HeightRequest = TrainList.Count * 170;
                    LoadControl.IsRunning = false;
                } else {
                    if(PageIndex == 1) return;
                    else DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                }
            } catch {
                DependencyService.Get<IToast>().ShortAlert("操作失败,请稍后重试！");
                LoadControl.IsRunning = false;
                // PageIndex stays, so the next scroll asks for the failed page again.
            }
        }
    }
}
