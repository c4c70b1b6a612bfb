/*
 * Connects a List page's bindable commands to actions on that page: load-more requests are
 * forwarded to the page, and a click with parameter "btn_back" pops its navigation stack.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using DALVANIX.Helper;

namespace DALVANIX.Modules.CMS
{
    public class ListViewModel : ObservableObject
    {
        /// <summary>
        /// Kept so LoadMoreData can call back into the page that created this view model.
        /// </summary>
        List _page = null;
        public ICommand LoadMoreCommand { get; set; }
        public Command ClickCommand { get; set; }
        public Command DetailCommand { get; set; }

        public ListViewModel(List page)
        {
            _page = page;
            LoadMoreCommand = new Command(LoadMoreData);
            this.ClickCommand = new Command((parameter) =>
            {
                // The as-cast gives null for non-string parameters, so those clicks are ignored.
                if ((parameter as string) == "btn_back")
                {
                    page.Navigation.PopAsync();
                }
            });

            this.DetailCommand = new Command((parameter) =>
            {
            });
        }

        void LoadMoreData()
        {
            _page.LoadMoreData();
        }
    }

}
