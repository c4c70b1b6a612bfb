/*
 * Shows a paged list of training entries for one category, type and state, fetching 20 per page
 * from the service manager. The first page loads once, shortly after the page first appears;
 * pull-to-refresh reloads it from page one, and scrolling to the last row appends the next page.
 * Each fetched entry gets a status text, a colour and a smaller image before it is shown.
 * TrainList, PageIndex and LoadControl.IsRunning are shared by every loader: the list holds all
 * loaded pages, PageIndex is the last page fetched, and the spinner doubles as a busy flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALVANIX.Extended;
using DALVANIX.Helper;
using DALVANIX.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.Train
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class List : ContentPage
    {
        private ListViewModel _vm;
        public string CategoryID { get; set; }
        public string CategoryName { get; set; }

        public string Type { get; set; }

        public string State { get; set; }

        /// <summary>
        /// Stays null until the first load, which is how OnAppearing knows to load only once.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<DALVANIX.Models.CMSExtend_Train> TrainList { get; set; }

        public int PageSize = 20;
        /// <summary>
        /// One-based and only advanced after a non-empty page arrives. With PageSize 20, a count
        /// below PageIndex * PageSize means the last page came back short, so there is nothing more
        /// to fetch.
        /// </summary>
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

            BindingContext = _vm;

            // Only an empty string takes the fixed default title; any other value, null included,
            // is used as given.
            if (CategoryName == "")
            {
                lbl_title.Text = "培训创研";
            }
            else {
                lbl_title.Text = CategoryName;
            }
        }

        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
            {
                return;
            }

            // Clears the selection after reading it, so the row is not left highlighted and can be
            // tapped again.
            var item = (sender as ListView).SelectedItem as CMSExtend_Train;
            (sender as ListView).SelectedItem = null;
            await Navigation.PushAsync(new Detail(item.TrainID));

        }

        async void LoadData() {
            // Paging restarts here and TrainList is replaced as a whole, so earlier appended pages
            // are dropped.
            PageIndex = 1;

            LoadControl.IsRunning = true;

            TrainList = await App.ServiceManager.SearchTrainList(CategoryID,Type,State,PageSize,PageIndex);
        
            foreach (var item in TrainList)
            {
                string ButtonText = "";
                string ButtonColor = "";
                // The window bounds are inclusive. Inside it, a LimitNum of 0 gives its own
                // status, and otherwise the remaining seats decide. For example, LimitNum 30 and
                // JoinNum 30 leave 0 seats and give the full status.
                if (DateTime.Now >= item.TrainSignBeginTime && DateTime.Now <= item.TrainSignEndTime)
                {
                    if (item.LimitNum != 0)
                    {
                        if (item.LimitNum - item.JoinNum > 0)
                        {
                            ButtonText = "我要预约";
                            ButtonColor = "#fb7a52";
                        }
                        else
                        {
                            ButtonText = "报名已满";
                            ButtonColor = "#e8b88f";
                        }
                    }
                    else
                    {
                        ButtonText = "无需报名";
                        ButtonColor = "#fb7a52";
                    }
                }
                // These checks run after the window check and overwrite its result for entries
                // whose sign-up has ended or not yet begun.
                if (DateTime.Now > item.TrainSignEndTime)
                {
                    ButtonText = "已结束";
                    ButtonColor = "#808080";
                }
                if (DateTime.Now < item.TrainSignBeginTime)
                {
                    ButtonText = "预告中";
                    ButtonColor = "#e22335";
                }

                // Overwrites the entry's State and Color in place with the computed display
                // values.
                item.State = ButtonText;
                item.Color = ButtonColor;
                item.TrainImage = ImageHelper.GetSmallImage(item.TrainImage);
            }
            MyListView.ItemsSource = TrainList;

            LoadControl.IsRunning = false;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (TrainList == null)
            {
                // The continuation runs off the UI thread, so the load is marshalled back before
                // it touches any controls.
                await Task.Delay(300).ContinueWith(t => {
                    Device.BeginInvokeOnMainThread(() => {
                        LoadData();
                    });
                });
            }
        }

        /// <summary>
        /// The refresh indicator is stopped at once. LoadControl shows progress while LoadData
        /// runs.
        /// </summary>
        public void RefreshData(object sender, EventArgs e)
        {
            _vm = new ListViewModel(this);

            BindingContext = _vm;

            MyListView.IsRefreshing = false;

            LoadData();

        }

        /// <summary>
        /// Called as rows appear, so only the last row triggers paging. The toast is skipped for a
        /// short first page.
        /// </summary>
        public void LastAppear(object sender, ItemVisibilityEventArgs e)
        {
            if (TrainList.Last().Equals(e.Item))
            {
                if (TrainList.Count < PageIndex * PageSize)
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
        public async void LoadMoreData()
        {
            // A page still loading would be asked for twice.
            if (LoadControl.IsRunning) return;
            try
            {
                if (TrainList.Count < PageIndex * PageSize)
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

                    // A local index is used so that PageIndex moves only when the page actually
                    // returned items. If page 3 comes back empty with 40 items loaded, PageIndex
                    // stays 2, 40 is not below 40, and the next scroll asks for page 3 again.
                    var pageIndex = PageIndex + 1;

                    var list = await App.ServiceManager.SearchTrainList(CategoryID, Type,State, PageSize, pageIndex);

                    if (list.Count > 0)
                    {
                        // Uses the same status rules as LoadData, so both copies must change
                        // together.
                        foreach (var item in list)
                        {
                            string ButtonText = "";
                            string ButtonColor = "";
                            if (DateTime.Now >= item.TrainSignBeginTime && DateTime.Now <= item.TrainSignEndTime)
                            {
                                if (item.LimitNum != 0)
                                {
                                    if (item.LimitNum - item.JoinNum > 0)
                                    {
                                        ButtonText = "我要预约";
                                        ButtonColor = "#fb7a52";
                                    }
                                    else
                                    {
                                        ButtonText = "报名已满";
                                        ButtonColor = "#e8b88f";
                                    }
                                }
                                else
                                {
                                    ButtonText = "无需报名";
                                    ButtonColor = "#fb7a52";
                                }
                            }
                            if (DateTime.Now > item.TrainSignEndTime)
                            {
                                ButtonText = "已结束";
                                ButtonColor = "#808080";
                            }
                            if (DateTime.Now < item.TrainSignBeginTime)
                            {
                                ButtonText = "预告中";
                                ButtonColor = "#e22335";
                            }
                            item.State = ButtonText;
                            item.Color = ButtonColor;
                            item.TrainImage = ImageHelper.GetSmallImage(item.TrainImage);
                            // New entries are appended to the existing collection, so items
                            // already on screen keep their place.
                            TrainList.Add(item);
                        }
                        PageIndex++;
                    }

                    MyListView.ItemsSource = TrainList;
                    LoadControl.IsRunning = false;
                }
            }
            catch
            {
                // Any failure in the fetch or the labelling lands here, and the busy flag is
                // cleared so a later scroll can try again.
                DependencyService.Get<IToast>().ShortAlert("操作失败,请稍后重试！");
                LoadControl.IsRunning = false;
                // PageIndex stays, so the next scroll asks for the failed page again.
            }
        }
    }
}
