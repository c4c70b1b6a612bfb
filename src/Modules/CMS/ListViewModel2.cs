/*
 * Exposes commands for a List2 page: requests for more data are passed back to the page itself,
 * and a click whose parameter is the string "btn_back" pops the page's navigation stack.
 */
using System.Windows.Input;
using DALVANIX.Helper;
using Xamarin.Forms;

namespace DALVANIX.Modules.CMS
{
    public class ListViewModel2 : ObservableObject
    {
        List2 _page;
        public ICommand LoadMoreCommand { get; set; }
        public Command ClickCommand { get; set; }
        public Command DetailCommand { get; set; }

        public ListViewModel2(List2 page)
        {
            _page = page;
            LoadMoreCommand = new Command(LoadMoreData);
            ClickCommand = new Command(parameter =>
            {
                // A parameter that is not a string, or any other value, matches no case and does
                // nothing.
                switch (parameter as string)
                {

                    case "btn_back":
                        _page.Navigation.PopAsync();
                        break;
                }
            });
            DetailCommand = new Command(parameter =>
            {

            });

        }

        void LoadMoreData()
        {
            _page.LoadMoreData();

        }

    }
}
