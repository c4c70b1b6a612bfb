/*
 * Exposes commands for the page it is built with: loading more calls that page's own method, and
 * clicks pop the page off the navigation stack.
 */
using System.Windows.Input;
using DALVANIX.Helper;
using Xamarin.Forms;

namespace DALVANIX.Modules.Train
{
	public class CollectListViewModel : ObservableObject
	{
		private CollectList _page;

		public ICommand LoadMoreCommand { get; set; }

		public Command ClickCommand { get; set; }

		public Command DetailCommand { get; set; }


		public CollectListViewModel(CollectList page)
		{
			_page = page;

			#region 刷新事件
		
			LoadMoreCommand = new Command(LoadMoreData);
			#endregion

			ClickCommand = new Command((parameter) => {

				// Only the string btn_back acts; any other parameter, including null or a
				// non-string, is ignored.
				if ((parameter as string) == "btn_back")
				{
					page.Navigation.PopAsync();
				}
			});

			DetailCommand = new Command((parameter) => {
			});
		}

		private void LoadMoreData()
		{
			_page.LoadMoreData();
		}
	}
}
