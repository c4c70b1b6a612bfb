/*
 * Turns taps on a List page into navigation: button ids pop or push pages, a tapped activity opens
 * its Detail page, and load-more requests go back to the page, which holds the data.
 */
using System.Collections.Generic;
using DALVANIX.Helper;
using DALVANIX.Models;
using Newtonsoft.Json;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALVANIX.Modules.Activity
{
    public class ListViewModel : ObservableObject
    {
        /// <summary>
        /// Page whose Navigation stack every command uses and whose LoadMoreData the load-more
        /// command calls.
        /// </summary>
        List _page;

        public ICommand LoadMoreCommand { get; set; }

        public Command ClickCommand { get; set; }

        public Command DetailCommand { get; set; }

        public ListViewModel(List page)
        {
            _page = page;

            this.LoadMoreCommand = new Command(LoadMoreData);

            // Any parameter other than the two button ids does nothing.
            this.ClickCommand = new Command((parameter) =>
            {
                string str = parameter as string;

                if (str == "btn_back")
                {
                    page.Navigation.PopAsync();
                }

                if (str == "btn_navigation")
                {
                    _page.Navigation.PushAsync(new Menu("", "", "", ""));
                }
            });

            // Expects the tapped CMSExtend_Activity and opens Detail by its ActivityID.
            this.DetailCommand = new Command((parameter) =>
            {
                CMSExtend_Activity item = parameter as CMSExtend_Activity;

                _page.Navigation.PushAsync(new Detail(item.ActivityID));
            });
        }

        private void LoadMoreData()
        {
            _page.LoadMoreData();
        }
    }
}
