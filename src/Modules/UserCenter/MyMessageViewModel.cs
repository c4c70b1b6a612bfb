/*
 * Exposes commands for the MyMessage page, passing load-more requests back to the page and popping
 * its navigation stack when the back button is clicked.
 */
using System.Windows.Input;
using DALVANIX.Helper;
using Xamarin.Forms;

namespace DALVANIX.Modules.UserCenter
{
    public class MyMessageViewModel : ObservableObject
    {
        private MyMessage _page;
        public ICommand LoadMoreCommand { get; set; }
        public Command ClickCommand { get; set; }
        public Command DetailCommand { get; set; }

        public MyMessageViewModel(MyMessage page)
        {
            _page = page;

            LoadMoreCommand = new Command(LoadMoreData);
            ClickCommand = new Command((object parameter) =>
            {
                // Any parameter other than the string "btn_back", including null or non-strings,
                // fails this comparison and is ignored.
                if (parameter as string == "btn_back")
                    page.Navigation.PopAsync();
            });
            DetailCommand = new Command((object parameter) =>
            {
              
            });
        }

        void LoadMoreData()
        {
            _page.LoadMoreData();
        }


    }
}
