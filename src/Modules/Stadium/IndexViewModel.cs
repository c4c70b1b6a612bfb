/*
 * Connects a stadium list page to its commands. The back button pops the navigation stack, and
 * choosing an item pushes a Detail page for that stadium's ID. Loading more data is passed back to
 * the page itself.
 */
using Newtonsoft.Json;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALVANIX.Modules.Stadium
{
    public class IndexViewModel : DALVANIX.Helper.ObservableObject
    {
        /// <summary>
        /// The page is kept so that LoadMoreCommand can call its LoadMoreData after construction.
        /// </summary>
        private Index _page;

        //들어오는 넘의 LoadMoreData
        public ICommand LoadMoreCommand { get; set; }
        public Command ClickCommand { get; set; }
        public Command DetailCommand { get; set; }

        //넘어오는 넘의 Index
        public IndexViewModel(Index page)
        {
            _page = page;
            LoadMoreCommand = new Command(LoadMoreData);
            ClickCommand = new Command((parameter) =>
            {
                // Only the "btn_back" parameter does anything; other values are ignored.
                if((parameter as string) == "btn_back")
                {
                    page.Navigation.PopAsync();
                }
            });

            DetailCommand = new Command((parameter) =>
            {
                var stadium = parameter as DALVANIX.Models.CMSExtend_Stadium;
                // Detail receives only the stadium's ID, not the whole item.
                page.Navigation.PushAsync(new Detail(stadium.StadiumID));
            });
        }

        private void LoadMoreData()
        {
            _page.LoadMoreData();
        }
    }
}
