/*
 * Exposes commands for a List page: LoadMoreCommand forwards to the page's own LoadMoreData, and
 * ClickCommand pops the page when its parameter is "btn_back".
 */
using DALVANIX.Helper;
using Xamarin.Forms;

namespace DALVANIX.Modules.Share
{
	public class ListViewModel : ObservableObject
	{
		List _page;

		public System.Windows.Input.ICommand LoadMoreCommand { get; set; }
		public Command ClickCommand { get; set; }
		public Command DetailCommand { get; set; }

		public ListViewModel(List page)
		{
			_page = page;

			LoadMoreCommand = new Command(LoadMoreData);

			ClickCommand = new Command(
			parameter =>
				{
					// Non-string or null parameters become null here and match nothing, so no
					// navigation happens.
					if (parameter as string == "btn_back")
					{
						page.Navigation.PopAsync();
					}
				});

			DetailCommand = new Command(parameter => { });

		}

		void LoadMoreData()
		{
			_page.LoadMoreData();
		}
	}
}
