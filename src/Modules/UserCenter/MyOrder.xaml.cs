/*
 * Shows the signed-in member's order list in pages of PageSize, fetched from App.ServiceManager
 * with App.Token. LoadData fetches page 1 and replaces MemberOrderList. LoadMoreData appends the
 * next page when LastAppear sees the final row. Both run each order through ShowState, which sets
 * its colour, code visibility and cancel flag. LoadControl.IsRunning doubles as the busy flag that
 * LoadMoreData checks. Tapping a row opens the detail page for its category, and CancelOrder asks
 * for confirmation, calls the service and reloads when the order's state has changed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using DALVANIX.Models;
using DALVANIX.Modules.Film;
using DALVANIX.Modules.Activity;
using DALVANIX.Modules.Train;
using DALVANIX.Modules.Book;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.UserCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyOrder : ContentPage
    {
        /// <summary>
        /// Built with this page and set as BindingContext; RefreshData replaces both with a fresh
        /// instance.
        /// </summary>
        MyOrderViewModel _vm;
        /// <summary>
        /// Stays null until the first load completes, which is how OnAppearing tells a first
        /// showing from a return to the page.
        /// </summary>
        public ObservableCollection<Usr_MemberOrder> MemberOrderList { get; set;  }

		public int PageSize = 20;  //每页显示的条数
		public int PageIndex = 1;
		public MyOrder()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            _vm = new MyOrderViewModel(this);
            BindingContext = _vm;        
        }

        /// <summary>
        /// Handles the item tapped.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;
            // Reads the ListView's selection rather than e.Item, then clears it so the same row
            // can be tapped again.
            var entity = ((ListView)sender).SelectedItem as Usr_MemberOrder;          
            ((ListView)sender).SelectedItem = null;
            
            // The category checks are independent; an order whose category matches none of them
            // opens nothing.
            if (entity.CategoryType == "文化活动")
            {
                await Navigation.PushAsync(new DALVANIX.Modules.Activity.Detail(entity.InstanceObject));
            }

            if (entity.CategoryType == "培训创研")
            {
                await Navigation.PushAsync(new DALVANIX.Modules.Train.Detail(entity.InstanceObject));
            }

            if (entity.CategoryType == "影视剧场")
            {
                await Navigation.PushAsync(new DALVANIX.Modules.Film.Detail(entity.InstanceObject));
            }

            // Book orders with this one CategoryID get no detail page.
            if (entity.CategoryType == "图书服务" && entity.CategoryID!= "21cb1815-0f7b-428b-84c9-ae2eec533d13")
            {
                await Navigation.PushAsync(new DALVANIX.Modules.Book.Detail(entity.InstanceObject));
            }
        }

		/// <summary>
		/// 加载数据。
		/// </summary>
		async void LoadData()
        {
			// Resets paging and replaces the whole collection, so a reload after a cancel or
			// refresh drops any pages appended earlier.
			PageIndex = 1; //第一次加载，初使化
			LoadControl.IsRunning = true;
			MemberOrderList = await App.ServiceManager.SearchMyOrderList(App.Token,PageSize, PageIndex);
            foreach(var d in MemberOrderList){
                ShowState(d);
            }
			MyListView.ItemsSource = MemberOrderList;
			LoadControl.IsRunning = false;
		}

        static void ShowState(Usr_MemberOrder d)
        {
            if (d.OrderState == "未处理") //未处理，用橙色显示，可以进行取消操作
            {
                d.TextColor = Color.Orange;
                d.ShowYZM = false;
                d.CanCancel = true;
            }
            else if (d.OrderState == "已通过审核")//已过审核，用绿色显示，可以显示验证码
            {
                d.TextColor = Color.Green;
                d.ShowYZM = true;
                d.CanCancel = false;
            }
            else
            {
                d.TextColor = Color.Black;
                d.ShowYZM = false;
                d.CanCancel = false;
            }
            // Replaces OrderImage with the value GetSmallImage returns; each fetched order passes
            // through here once, as it arrives.
            d.OrderImage = Helper.ImageHelper.GetSmallImage(d.OrderImage);
        }


		protected override async void OnAppearing()
		{
			base.OnAppearing();
			if (MemberOrderList == null)
			{
				//延时加载数据
				await Task.Delay(300).ContinueWith(t => Device.BeginInvokeOnMainThread(() =>
				{
					// The delay's continuation runs off the UI thread, so the load is sent back to
					// the main thread, where LoadData touches LoadControl and MyListView.
					LoadData();
				}));
			}
		}

        /// <summary>
        ///  刷新操作
        /// </summary>
        public void RefreshData(object sender, EventArgs e)
        {
            // Pull-to-refresh rebuilds the view model and reloads from page 1.
            _vm = new MyOrderViewModel(this);
            BindingContext = _vm;
            // The pull-to-refresh spinner is cleared at once; LoadControl shows progress while
            // LoadData runs.
            MyListView.IsRefreshing = false; //刷新完成
            LoadData();
        }

		/// <summary>
		/// LastAppear（明细界面滚动的时候调用）：判断不是最后一条数据滚动时调用执行
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		public void LastAppear(object sender, ItemVisibilityEventArgs e)
		{
			if (MemberOrderList.Last().Equals(e.Item))
			{
				// A count below PageIndex*PageSize means the last page was short. With PageSize 20
				// and PageIndex 2, 35 items is below 40, so nothing more is fetched; 40 items
				// triggers page 3. A short first page ends silently, without a toast.
				if (MemberOrderList.Count < PageIndex * PageSize)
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


		/// <summary>
		/// 获取下一页数据，加入列表
		/// </summary>
		public async void LoadMoreData()
		{
			// A page still loading would be asked for twice.
			if (LoadControl.IsRunning) return;
			try
			{
				if (MemberOrderList.Count < PageIndex * PageSize)
				{
					if (PageIndex != 1)
					{
						DependencyService.Get<Extended.IToast>().ShortAlert("没有更多数据");
					}
				}
			    else
				{
					LoadControl.IsRunning = true;
					// PageIndex advances only when the page returned items. If the page is empty,
					// the count still equals PageIndex*PageSize, so the next time the last row
					// appears the same page is requested again.
					int newPageIndex= PageIndex+1;
                    var newList = await App.ServiceManager.SearchMyOrderList(App.Token,PageSize, newPageIndex);

					if (newList.Count > 0)
					{
						foreach (var news in newList)
						{
							ShowState(news);
							MemberOrderList.Add(news);
						}
						PageIndex++;
					}
					MyListView.ItemsSource = MemberOrderList;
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

		public async void CancelOrder(string id)
        {
            var answer = await DisplayAlert("取消预约", "您确定要取消预约操作吗？", "确定", "取消");
            if (answer)
            {
                LoadControl.IsRunning = true;
                var result = await App.ServiceManager.DeleteMyOrder(App.Token, id);
                LoadControl.IsRunning = false;
                if (result.IsSuccess)
                {
                    // Message carries a server code. For 1, -1 and -2 the order's state differs
                    // from what is shown, so the list is reloaded; -3 and -4 refuse the cancel and
                    // leave the list as is.
                    if (result.Message == "1")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("预约取消成功！");
                        LoadData();
                    }
                    else if (result.Message == "-1")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("该预约已取消过，不用重复取消！");
                        LoadData();
                    }
                    else if (result.Message == "-2")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("该预约已被管理员处理！请重新查看预约最新状态！");
                        LoadData();
                    }
                    else if (result.Message == "-3")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("该预约不在取消预约允许时间范围内，不能进行取消操作！");
                    }
                    else if (result.Message == "-4")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("您最近1个月预约取消次数超过系统允许的次数，不能进行取消操作！");
                    }
                    else
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("操作失败,请稍后重试！");
                    }
                }
				else
				{
                    // When the call itself is not successful, the server's Message is appended to
                    // the toast.
                    DependencyService.Get<Extended.IToast>().ShortAlert("注意：预约取消操作失败！" + result.Message);
                }

            }  
        }      
    }
}
