/*
 * Routes UI commands to the MyOrder page it was built with, which does the actual work. Load-more
 * calls the page's LoadMoreData, cancel passes the order's OrderID to page.CancelOrder, YZM shows
 * the order's OrderYZM in an alert, and a back button pops navigation.
 */
using System.Windows.Input;
using Xamarin.Forms;
using DALVANIX.Helper;
using DALVANIX.Models;

namespace DALVANIX.Modules.UserCenter
{
    public class MyOrderViewModel : ObservableObject
    {
        MyOrder _page;


        public ICommand LoadMoreCommand { get; set; }

        public Command ClickCommand { get; set; }
        public Command CancelCommand { get; set; }
        public Command YZMCommand { get; set; }

        public MyOrderViewModel(MyOrder page)
        {
            _page = page;
            LoadMoreCommand = new Command(LoadMoreData);

            this.ClickCommand = new Command(parameter =>
            {
                // Only the "btn_back" parameter does anything; any other click parameter is
                // ignored.
                if ((parameter as string) == "btn_back")
                {
                    page.Navigation.PopAsync();
                }
            });
            this.CancelCommand = new Command(parameter =>
            {
               // The command parameter must be the Usr_MemberOrder being acted on, the same
               // precondition YZMCommand has.
               var  item = parameter as Usr_MemberOrder;

                page.CancelOrder(item.OrderID);
            });
            this.YZMCommand = new Command(parameter =>
            {
                var item = parameter as Usr_MemberOrder;

                page.DisplayAlert("验证码",item.OrderYZM,"确定");
            });
        }

        private void LoadMoreData()
        {
            _page.LoadMoreData();
        }
        


    }
}
