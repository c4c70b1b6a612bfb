/*
 * Backs a list page with commands: loading more defers to the page's own LoadMoreData, a click
 * with "btn_back" pops the page, and a BookEntity parameter opens a WXFWDetail page built from its
 * doc_number and a.
 */
using DALVANIX.Helper;
using static DALVANIX.Models.CMSExtend_BookExtend;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALVANIX.Modules.Book
{
    public class WXFWListViewModel : ObservableObject
    {
        /// <summary>
        /// Held so LoadMoreData can forward to the page this view model was built for.
        /// </summary>
        private WXFWList _page;
        public ICommand LoadMoreCommand { get; set; }
        public Xamarin.Forms.Command ClickCommand { get; set; }
        public Xamarin.Forms.Command DetailCommand { get; set; }

        public WXFWListViewModel(WXFWList page)
        {
            _page = page;
            LoadMoreCommand = new Command(LoadMoreData);
            ClickCommand = new Command((parameter) =>
            {
                var name = parameter as string;
                // Any other name, or a non-string parameter, does nothing.
                if (name == "btn_back")
                {
                    page.Navigation.PopAsync();
                }
            });

            DetailCommand = new Command((parameter) =>
            {
                var model = parameter as BookEntity;
                page.Navigation.PushAsync(new WXFWDetail(model.doc_number, model.a));
            });
        }

        private void LoadMoreData()
        {
            _page.LoadMoreData();
        }
    }
}
