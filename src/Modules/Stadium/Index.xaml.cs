/*
 * Shows a paged list of stadiums from App.ServiceManager.SearchStadiumList and opens a Detail page
 * for a tapped row. The first page loads when the page first appears and again on pull-to-refresh,
 * and both reset PageIndex to 1. Further pages are appended when the last row scrolls into view.
 * Each fetched item gets a small image, and its non-empty address, open time and description get a
 * label prefix before display. LoadControl.IsRunning is both the loading spinner and the busy flag
 * that LoadMoreData checks before fetching.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALVANIX.Extended;
using DALVANIX.Models;
using DALVANIX.Helper;

namespace DALVANIX.Modules.Stadium
{
    public partial class Index : ContentPage
    {

        private IndexViewModel _vm;

        /// <summary>
        /// Null until the first load finishes, and OnAppearing relies on that to load only once.
        /// </summary>
        public ObservableCollection<CMSExtend_Stadium> StadiumList { get; set; }
		public int PageSize = 20;
		/// <summary>
		/// Number of the last page fetched, so PageIndex * PageSize is how many items the list
		/// holds if every page came back full.
		/// </summary>
		public int PageIndex = 1;

		public Index()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            _vm = new IndexViewModel(this);
            this.BindingContext = _vm;
        }

		async void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            var listView = sender as ListView;
            // The row is read from the ListView's selection rather than from e.Item before the
            // selection is cleared.
            var item = listView.SelectedItem as CMSExtend_Stadium;
            // Clearing the selection lets the same row be tapped again and fire this handler.
            listView.SelectedItem = null; // de-select the row

            await Navigation.PushAsync(new Detail(item.StadiumID));
        }

        async void LoadData()
        {
			// The list is rebuilt from page 1, so paging starts over.
			PageIndex = 1;
			LoadControl.IsRunning = true;

            StadiumList = await App.ServiceManager.SearchStadiumList("","", PageSize, PageIndex) ?? new ObservableCollection<CMSExtend_Stadium>();

            foreach(var item in StadiumList)
            {
                item.StadiumImage = DALVANIX.Helper.ImageHelper.GetSmallImage(item.StadiumImage);
                if (!string.IsNullOrEmpty(item.StadiumAddress))
                {
                    item.StadiumAddress = "地址：" + item.StadiumAddress;
                }
                if (!string.IsNullOrEmpty(item.StadiumOpenTime))
                {
                    item.StadiumOpenTime = "时间：" + item.StadiumOpenTime;
                }
                if (!string.IsNullOrEmpty(item.StadiumDescription))
                {
                    item.StadiumDescription = "描述：" + item.StadiumDescription;
                }
            }
			MyListView.ItemsSource = StadiumList;

			LoadControl.IsRunning = false;
        }


		protected override async void OnAppearing()
		{
			base.OnAppearing();

			if (StadiumList == null)
			{
				// ContinueWith can run on a pool thread, so LoadData, which sets UI controls, is
				// sent back to the main thread.
				await Task.Delay(300).ContinueWith(t =>
												   {
													   Device.BeginInvokeOnMainThread(() =>
																					  {
                                                                                          LoadData();

                                                                                      });
												   });
			}
		}


		public void RefreshData(object sender, EventArgs e)
		{
			_vm = new IndexViewModel(this);
			BindingContext = _vm;
			// Stops the pull-to-refresh spinner at once, and LoadControl shows the reload's
			// progress instead.
			MyListView.IsRefreshing = false;

			LoadData();
		}

		public void LastAppear(object sender, ItemVisibilityEventArgs e)
		{
			if (StadiumList.Last().Equals(e.Item))
			{
				// A short list means the server has no more pages. With PageSize 20 and PageIndex
				// 2, 35 items is below 40, so the end has been reached and the toast shows. At 40
				// items another fetch starts. On page 1 the end is reached silently.
				if (StadiumList.Count < PageIndex * PageSize)
				{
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
                if (StadiumList.Count < PageIndex * PageSize)
                {
                    if (PageIndex != 1)
                    {
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                    }
                }
                else
                {
                    LoadControl.IsRunning = true;

                    // The next page is requested without touching PageIndex, which advances only
                    // once items arrive.
                    var newPageIndex = PageIndex + 1;
                    var list = await App.ServiceManager.SearchStadiumList("", "", PageSize, newPageIndex);
                    // A null result throws here and ends up in the catch below.
                    if (list.Count > 0)
                    {
                        foreach (var item in list)
                        {
                            item.StadiumImage = DALVANIX.Helper.ImageHelper.GetSmallImage(item.StadiumImage);
                            if (!string.IsNullOrEmpty(item.StadiumAddress))
                            {
                                item.StadiumAddress = "地址：" + item.StadiumAddress;
                            }
                            if (!string.IsNullOrEmpty(item.StadiumOpenTime))
                            {
                                item.StadiumOpenTime = "时间：" + item.StadiumOpenTime;
                            }
                            if (!string.IsNullOrEmpty(item.StadiumDescription))
                            {
                                item.StadiumDescription = "描述：" + item.StadiumDescription;
                            }
                            StadiumList.Add(item);

                        }

                        // An empty page leaves both PageIndex and the count unchanged, so the next
                        // scroll to the end asks for the same page again.
                        PageIndex++;
                    }

                    MyListView.ItemsSource = StadiumList;

                    LoadControl.IsRunning = false;
                }
            }
            catch (Exception)
            {
                DependencyService.Get<IToast>().ShortAlert("操作失败,请稍后重试！");
                LoadControl.IsRunning = false;
                // PageIndex stays, so the next scroll asks for the failed page again.
            }
            
		}


	}
}
