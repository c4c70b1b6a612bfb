/*
 * Backs a book list page with commands: a back button pops the page's navigation stack, choosing a
 * book pushes its detail page, and load-more hands paging back to the page itself. The
 * constructor's page reference is the only shared state.
 */
using DALVANIX.Models;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALVANIX.Modules.Book
{
    public class ListViewModel : Helper.ObservableObject
    {
        List _page;

        #region Command
        public ICommand LoadMoreCommand { get; set; }
        public Command ClickCommand { get; set; }
        public Command DetailCommand { get; set; }
        #endregion

        public ListViewModel(List page)
        {
            _page = page;

            LoadMoreCommand = new Command(LoadMoreData);
            ClickCommand = new Command(
                (parameter) =>
                {
                    // Any other parameter value does nothing.
                    if (parameter as string == "btn_back")
                    {
                        page.Navigation.PopAsync();
                    }
                });
            DetailCommand = new Command(
                (parameter) =>
                {
                    // The command parameter must be a CMSExtend_Book, since BookID is read from it
                    // directly.
                    CMSExtend_Book book = parameter as CMSExtend_Book;
                    page.Navigation.PushAsync(new Detail(book.BookID));
                });
        }

        /// <summary>
        /// Loading holds no paging state here; the page's own LoadMoreData does the work.
        /// </summary>
        void LoadMoreData()
        {
            _page.LoadMoreData();
        }
    }
}
