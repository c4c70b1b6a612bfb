/*
 * Backs an activity list page with three commands. Loading more items is passed back to the page,
 * button clicks are routed by a name string to close the page or open a menu, and choosing an item
 * opens that activity's detail page by its ID.
 */
using Xamarin.Forms;
using DALVANIX.Models;
using System.Windows.Input;
using System.Diagnostics;
using DALVANIX.Helper;
using DALVANIX.Modules.Book;

namespace DALVANIX.Modules.Book
{
    public class ActivityListViewModel : ObservableObject
    {
        private ActivityList _page;

        public System.Windows.Input.ICommand LoadMoreCommand { get; set; }
        public Command ClickCommand { get; set; }

        public Command DetailCommand { get; set; }


        public ActivityListViewModel(ActivityList page)
        {
            _page = page;
            LoadMoreCommand = new Command(LoadMoreData);

            ClickCommand = new Command((object parameter) => {
                // A parameter that is not a string becomes null and matches neither name, so the
                // click does nothing.
                var btnName = parameter as string;

                if (btnName == "btn_back")
                {
                    _page.Navigation.PopAsync();//关闭界面
                }
                if (btnName == "btn_navigation")
                {
                    _page.Navigation.PushAsync(new Activity.Menu("", "", "", ""));
                }
            });

            DetailCommand = new Command((parameter) => {
                var item = parameter as CMSExtend_Activity;

                _page.Navigation.PushAsync(new Activity.Detail(item.ActivityID));
            });
        }

        /// <summary>
        /// The page does the actual loading; this method only forwards the command to it.
        /// </summary>
        private void LoadMoreData()
        {
            _page.LoadMoreData();
        }
    }

}
