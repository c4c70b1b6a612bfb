/*
 * Connects a WXFWDetail page to three commands: load-more and detail selection are handed back to
 * the page, and a click whose parameter is "btn_back" pops navigation.
 */
using static DALVANIX.Models.CMSExtend_BookExtend;
using DALVANIX.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using DALVANIX.Helper;
using System.Windows.Input;

namespace DALVANIX.Modules.Book
{
    public class WXFWDetailViewModel : ObservableObject
    {
        /// <summary>
        /// Kept so LoadMoreData, run later by LoadMoreCommand, can reach the page.
        /// </summary>
        WXFWDetail _page;

        public ICommand LoadMoreCommand { get; set; }

        public Command ClickCommand
        {
            get;
            set;
        }

        public Command DetailCommand
        {
            get;
            set;
        }

        public WXFWDetailViewModel(WXFWDetail page)
        {
            _page = page;
            LoadMoreCommand = new Command(LoadMoreData);
            ClickCommand = new Command(parameter =>
            {
                // Any other parameter, including null or a non-string, does nothing.
                if (parameter as string == "btn_back")
                {
                    page.Navigation.PopAsync();
                }
            });
            DetailCommand = new Command(parameter =>
            {
                // A parameter that is not a BookEntityDetail reaches Order as null.
                var book = parameter as BookEntityDetail;
                page.Order(book);
            });
        }

        private void LoadMoreData()
        {
            _page.LoadMoreData();
        }
    }
}
