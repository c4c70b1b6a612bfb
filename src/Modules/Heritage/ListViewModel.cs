/*
 * Ties a heritage list page to commands: loading more is handed back to the page, a "btn_back"
 * click pops navigation, and choosing an item pushes a Detail page for its HeritageID.
 */
using DALVANIX.Helper;
using DALVANIX.Models;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALVANIX.Modules.Heritage
{
    public class ListViewModel:ObservableObject
    {
        List _page;

        public ICommand LoadMoreCommand { get; set; }

        public Command ClickCommand { get; set; }

        public Command DetailCommand { get; set; }

        public ListViewModel(List page)
        {
            _page = page;
            LoadMoreCommand = new Command(LoadMoreData);
            // The parameter is cast with "as string", so a parameter of any other type becomes
            // null and matches no branch.
            ClickCommand = new Command((parameter) => {
                string para = parameter as string;
                if (para == "btn_back")
                {
                    page.Navigation.PopAsync();
                }
                else if (para == "btn_navigation")
                {

                }
            });

            DetailCommand = new Command((parameter) =>
            {
                var item = parameter as CMSExtend_Heritage;
                page.Navigation.PushAsync(new Detail(item.HeritageID));
            });

        }

        void LoadMoreData()
        {
            // The page does the loading itself, and this view model keeps no list state of its
            // own.
            _page.LoadMoreData();
        }
    }
}
