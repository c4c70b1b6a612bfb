/*
 * Shows a paged list of dossier content items under an auto-advancing banner carousel. The first
 * appearance waits half a second before loading page one, then creates the view model and starts a
 * three-second timer that moves the carousel. Pull-to-refresh rebuilds the view model and reloads
 * from page one. When the last row scrolls into view, a full list fetches the next page and
 * appends it, and a short one ends paging.
 */
using CarouselView.FormsPlugin.Abstractions;
using DALVANIX.Extended;
using DALVANIX.Helper;
using DALVANIX.Modules.CMS;
using DALVANIX.Modules.Dossier;
using DALVANIX.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DALVANIX.Modules.Dossier
{
	public partial class Index : ContentPage
	{
		MainViewModel _vm;
		public System.Collections.ObjectModel.ObservableCollection<CMS_Content> ContentList { get; set; }
		public int PageSize = 20;
		public int PageIndex = 1;
		/// <summary>
		/// Limits the view model and timer to the first appearance, so coming back to the page does
		/// not start a second timer.
		/// </summary>
		bool IsFirst = true;
		public Index()
		{
			NavigationPage.SetHasNavigationBar(this, false);

			InitializeComponent();
		}

		private bool OnTimer()
		{
			if (_vm.MyItemsSource != null && _vm.MyItemsSource.Count > 0)
			{
				// Wraps from the last banner back to the first.
				if (carousel.Position == _vm.MyItemsSource.Count - 1)
					carousel.Position = 0;
				else
					carousel.Position++;

			}

			// Repeats until the page has left the navigation stack.
			return Navigation.NavigationStack.Contains(this);
		}
		async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			if (e.Item == null)
				return;

			var view = ((ListView)sender);
			var item = view.SelectedItem as CMS_Content;
			view.SelectedItem = null;
			await Navigation.PushAsync(new CMS.Detail(item.ContentID));
		}
		async void LoadData()
		{
			PageIndex = 1;
			LoadControl.IsRunning = true;
			// A null reply becomes an empty collection, so the Count checks in the paging methods
			// never meet null.
			ContentList = await App.ServiceManager.SearchDossierList(PageSize, PageIndex) ?? new System.Collections.ObjectModel.ObservableCollection<CMS_Content>();
			foreach (var item in ContentList)
			{
				item.ImageUrl = ImageHelper.GetSmallImage(item.ImageUrl);
			}
			MyListView.ItemsSource = ContentList;
			LoadControl.IsRunning = false;
			if(ContentList!=null)
			MyListView.HeightRequest = ContentList.Count * 170;

		}
		protected override async void OnAppearing()
		{
			base.OnAppearing();

			if (ContentList == null)
			{
				// The load runs back on the main thread because it touches the list and spinner.
				await Task.Delay(500).ContinueWith(t =>
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						LoadData();
					});
				});
			}
			if (IsFirst)
			{
				_vm = new MainViewModel(this);
				BindingContext = _vm;
				Device.StartTimer(TimeSpan.FromSeconds(3), OnTimer);
				IsFirst = false;
			}
		}
		public void RefreshData(object sender, EventArgs e)
		{
			_vm = new MainViewModel(this);
			BindingContext = _vm;
			MyListView.IsRefreshing = false;
			LoadData();
		}

		public void LastAppear(object sender, ItemVisibilityEventArgs e)
		{
			// With PageIndex 1 and 20 rows, 20 is not below 20, so page 2 is fetched; if it brings
			// 7 rows, 27 is below 40 and paging stops.
			if (ContentList.Last().Equals(e.Item))
			{
				if (ContentList.Count < PageIndex * PageSize)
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
				if (ContentList.Count < PageIndex * PageSize)
				{
					if (PageIndex != 1)
					{
						DependencyService.Get<IToast>().ShortAlert("没有更多数据");
					}
				}
				else
				{
					LoadControl.IsRunning = true;
					var PageIndex2 = PageIndex + 1;
					var Result = await App.ServiceManager.SearchDossierList(PageSize, PageIndex2);

					// PageIndex only advances when rows arrived, so an empty page leaves it
					// unchanged.
					if (Result.Count > 0)
					{
						foreach (var item in Result)
						{
							item.ImageUrl = ImageHelper.GetSmallImage(item.ImageUrl);
							ContentList.Add(item);
						}
						PageIndex++;

					}
					MyListView.ItemsSource = ContentList;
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
