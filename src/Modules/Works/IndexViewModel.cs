/*
 * Exposes commands a works page binds to: the back button pops the navigation stack, choosing an
 * item pushes a Detail page for its WorksID, and loading more is handed to the page.
 */
using System;
using System.Windows.Input;
using DALVANIX.Helper;
using DALVANIX.Models;
using Xamarin.Forms;

namespace DALVANIX.Modules.Works
{
    public class IndexViewModel : ObservableObject
    {
        Index _page;
        public ICommand LoadMoreCommand { get; set; }
        public Command ClickCommand { get; set; }
        public Command DetailCommand { get; set; }
        public IndexViewModel(Index page)
        {
            _page = page;

            LoadMoreCommand = new Command(LoadMoreData);
            ClickCommand = new Command((parameter) => {
                // Only the string parameter "btn_back" navigates back; any other parameter does
                // nothing.
                if ((parameter as string) == "btn_back")
                { page.Navigation.PopAsync(); }
            });

            DetailCommand = new Command((parameter) => {

                var data = parameter as Usr_MemberWorks;
               page.Navigation.PushAsync(new Detail(data.WorksID));

            });
        }

        private void LoadMoreData()
        {
            // The view model keeps no list of its own, so loading more is left to the page.
            _page.LoadMoreData();
        }
    }
}
