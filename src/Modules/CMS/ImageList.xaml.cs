/*
 * Lists content items for one category in pages of PageSize, loads the first page shortly after
 * the page first appears, adds further pages as the last row scrolls into view, and opens a Detail
 * page when a row is tapped. LoadData resets PageIndex to 1 and replaces ContentList, while
 * LoadMoreData asks for page PageIndex + 1 and appends it. LoadControl.IsRunning is both the
 * loading spinner and the busy flag that blocks overlapping page loads.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DALVANIX.Models;
using Xamarin.Forms;


namespace DALVANIX.Modules.CMS
{
	public partial class ImageList : ContentPage
	{
		private ImageListViewModel _vm;

		public string CategoryID { get; set; }
		public string CategoryName { get; set; }
		public string Type { get; set; }
		public string State { get; set; }

		public ObservableCollection<CMS_Content> ContentList { get; set; }
		public int PageSize = 20;
		public int PageIndex = 1;

		public ImageList (string _CategoryID,string _CategoryName,string _Type,string _State)
		{
			this.CategoryID = _CategoryID;
			this.CategoryName = _CategoryName;
			this.Type = _Type;
			this.State = _State;

			InitializeComponent ();
			NavigationPage.SetHasNavigationBar (this, false);

			_vm = new ImageListViewModel (this);
			this.BindingContext = _vm;

			// An empty name gets a fixed title, but a null name is not equal to "" and is shown as
			// is.
			if (CategoryName == "")
			{
				lbl_title.Text = "培训创研";
			}
			else
			{
				lbl_title.Text = CategoryName;
			}
		}

		async void Handle_ItemTapped (object sender, Xamarin.Forms.ItemTappedEventArgs e)
		{
			if (e.Item == null) return;
			// Clearing the selection next lets the same row be tapped again.
			var item = ((ListView)sender).SelectedItem as DALVANIX.Models.CMS_Content;
			((ListView)sender).SelectedItem = null;
			await Navigation.PushAsync (new Detail (item.ContentID));
		}

		protected async override void OnAppearing ()
		{
			base.OnAppearing ();
			// ContentList is null only until the first load ends, so coming back to this page
			// keeps the list already loaded.
			if (ContentList == null) {
				await Task.Delay (300).ContinueWith (t => {
					// The continuation may run off the UI thread, so the load is sent back to the
					// main thread.
					Device.BeginInvokeOnMainThread (() => {
						LoadData ();
					});
				});
			}
		}

		async void LoadData ()
		{
			// Resetting to page one is what lets a pull-to-refresh start the list over.
			PageIndex = 1;
			LoadControl.IsRunning = true;
			ContentList = await App.ServiceManager.SearchContentList (CategoryID, PageSize, PageIndex);
			foreach (var t in ContentList) {
				t.Description = Helper.StringHelper.CutString(t.Description, 80);
				t.ImageUrl = Helper.ImageHelper.GetSmallImage (t.ImageUrl);
			}
			MyListView.ItemsSource = ContentList;

			LoadControl.IsRunning = false;
		}


		public void RefreshData(object sender ,EventArgs e)
		{
			_vm = new ImageListViewModel (this);

			this.BindingContext = _vm;

			MyListView.IsRefreshing = false;

			this.LoadData ();
		}

		public void LastAppear(object sender,ItemVisibilityEventArgs e)
		{
			if (ContentList.Last().Equals(e.Item))
			{
				// A short page means the end was reached: with PageIndex 2 and PageSize 20, a
				// count of 35 is below 40, so nothing more is requested. On page one no toast is
				// shown.
				if (ContentList.Count < (PageIndex * PageSize))
				{
					if (PageIndex != 1)
					{
						DependencyService.Get<Extended.IToast>().ShortAlert("没有更多数据");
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
				if (ContentList.Count < (PageIndex * PageSize))
				{
					if (PageIndex != 1)
					{
						DependencyService.Get<Extended.IToast>().ShortAlert("没有更多数据");
					}
				}
				else
				{
					LoadControl.IsRunning = true;
					var page = PageIndex + 1;

					ObservableCollection<CMS_Content> listArr = await App.ServiceManager.SearchContentList(CategoryID, PageSize, page);

					if (listArr.Count > 0)
					{
						foreach (CMS_Content info in listArr)
						{
							info.Description = Helper.StringHelper.CutString(info.Description, 80);
                            info.ImageUrl = Helper.ImageHelper.GetSmallImage(info.ImageUrl);
							ContentList.Add(info);
						}
						// PageIndex only moves when the page had items, so an empty page is asked
						// for again on the next scroll.
						PageIndex++;
					}

					MyListView.ItemsSource = ContentList;
					LoadControl.IsRunning = false;

				}
			}
			catch
			{
				DependencyService.Get<Extended.IToast>().ShortAlert("操作失败,请稍后重试！");
				LoadControl.IsRunning = false;
				// PageIndex stays, so the next scroll asks for the failed page again.
			}

		}
	}
}
