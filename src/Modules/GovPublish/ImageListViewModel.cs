/*
 * Wires an ImageList page's commands: load-more goes back to the page, a "btn_back" click pops
 * navigation, and a tapped CMS_Content opens its detail page.
 */
using DALVANIX.Helper;
using DALVANIX.Models;
using System.Windows.Input;

using Xamarin.Forms;


namespace DALVANIX.Modules.GovPublish
{
    public class ImageListViewModel : ObservableObject
    {
        public ICommand LoadMoreCommand { get; set; }

        public Command ClickCommand { get; set; }


        public Command DetailCommand { get; set; }

        ImageList _page;

        public ImageListViewModel(ImageList page)
        {
            _page = page;
            LoadMoreCommand = new Command(LoadMoreData);
            ClickCommand = new Command((parameter) =>
            {
                // Any other parameter does nothing.
                if (parameter as string == "btn_back")
                {
                    page.Navigation.PopAsync();
                }
            });

            DetailCommand = new Command((parameter) =>
            {
                // The parameter must be a CMS_Content, because item.ContentID is read without a
                // null check.
                var item = parameter as CMS_Content;
                var dPage = new CMS.Detail(item.ContentID);
                page.Navigation.PushAsync(dPage);
            });
        }
        void LoadMoreData()
        {
            // The page does the loading, so this view model keeps no list state.
            _page.LoadMoreData();
        }
    }
}
