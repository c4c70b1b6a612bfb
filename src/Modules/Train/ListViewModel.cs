using System.Collections.Generic;
using System.Windows.Input;
using DALVANIX.Helper;
using Xamarin.Forms;

namespace DALVANIX.Modules.Train
{
    public class ListViewModel : ObservableObject
    {
        /// <summary>
        /// The owning List page; navigation and paging calls both go through it.
        /// </summary>
        List _page;
        public ICommand LoadMoreCommand { get; set; }
        public Command ClickCommand { get; set; }
        public Command DetailCommand { get; set; }

        public ListViewModel( List page)
        {
            _page = page;
            LoadMoreCommand = new Command(LoadMoreData);

            // Compares the command parameter as a string: "btn_back" pops the current page,
            // "btn_navigation" pushes a Menu built from four empty strings, and any other value
            // does nothing.
            ClickCommand = new Command((parameter) =>
            {
                var mystr = parameter as string;

                if (mystr == "btn_back")
                {
                    page.Navigation.PopAsync();
                }

                if (mystr == "btn_navigation")
                {
                    page.Navigation.PushAsync(new Menu("", "", "", ""));
                }
            });


            DetailCommand = new Command((parameter) =>
            {
                // The parameter is cast to a train item, and its TrainID selects the Detail page
                // that is pushed.
                var train = parameter as DALVANIX.Models.CMSExtend_Train;


                page.Navigation.PushAsync(new Detail(train.TrainID));
            });


        }

        /// <summary>
        /// Paging is delegated entirely to the page.
        /// </summary>
        private void LoadMoreData()
        {
            _page.LoadMoreData();
        }
    }
}
