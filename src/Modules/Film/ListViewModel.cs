/*
 * Backs the film list page with commands that pop the page on a "btn_back" parameter, push a
 * detail page for a tapped film, and hand load-more requests back to the page.
 */
using DALVANIX.Models;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALVANIX.Modules.Film
{
    public class ListViewModel : Helper.ObservableObject
    {
        List _page;

        public ICommand LoadMoreCommand { get; set; }

        public Command ClickCommand { get; set; }

        public Command DetailCommand { get; set; }

        public ListViewModel(List page)
        {
            _page = page;

            LoadMoreCommand = new Command(LoadMoreData);
            ClickCommand = new Command(parameter =>
            {
                // Only the "btn_back" parameter navigates; any other string or non-string
                // parameter does nothing.
                if (parameter as string == "btn_back")
                {
                    page.Navigation.PopAsync();
                }
            });
            DetailCommand = new Command(parameter =>
            {
                var item = parameter as CMSExtend_Film;
                
                page.Navigation.PushAsync(new Detail(item.FilmID));
            });
        }

        /// <summary>
        /// The view model holds no paging state of its own; the page does the loading.
        /// </summary>
        private void LoadMoreData()
        {
            _page.LoadMoreData();
        }
    }
}
