/*
 * Binds commands for an ImageList page, with the page as the only shared state: the back button
 * pops it, tapping a content item pushes its Detail page, and load-more is passed to the page.
 */
using System.Windows.Input;
using Xamarin.Forms;
using DALVANIX.Models;

namespace DALVANIX.Modules.CMS
{
    public class ImageListViewModel : DALVANIX.Helper.ObservableObject
    {
        private ImageList _page;

        public ICommand LoadMoreCommand { get; set; }

        public Command ClickCommand { get; set; }

        public Command DetailCommand { get; set; }

        public ImageListViewModel(ImageList page)
        {
            this._page = page;
            LoadMoreCommand = new Command(LoadMoreData);
            ClickCommand = new Command((object parameter) =>
            {
                // Only the string "btn_back" navigates; any other parameter does nothing.
                if (parameter as string == "btn_back")
                {
                    page.Navigation.PopAsync();
                }
            });

            DetailCommand = new Command((object parameter) =>
            {
                // If the parameter is null or not a CMS_Content, item is null and the next line
                // throws.
                var item = parameter as CMS_Content;
                page.Navigation.PushAsync(new Detail(item.ContentID));
            });
        }

        void LoadMoreData()
        {
            // The page does the loading; this command only forwards the call.
            _page.LoadMoreData();
        }
    }
}
