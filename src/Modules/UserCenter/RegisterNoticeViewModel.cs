/*
 * Backs a registration notice page with one command whose string parameter either pops the page or
 * pushes a new Index page.
 */
using System;
using Xamarin.Forms;

namespace DALVANIX.Modules.UserCenter
{
    public class RegisterNoticeViewModel
    {
        public Command ClickCommand { set; get; }
        RegisterNotice _page;
        public RegisterNoticeViewModel(RegisterNotice page)
        {
            _page = page;
            ClickCommand = new Command((parameter) =>
            {
                // A non-string parameter becomes null, matches neither branch, and the command
                // does nothing.
                string parameterStr = parameter as string;
                if (parameterStr == "btn_back")
                {
                    page.Navigation.PopAsync();
                }
                if (parameterStr == "btn_index")
                {
            
                    page.Navigation.PushAsync(new Index());
                }

            });


        }
    }
}
