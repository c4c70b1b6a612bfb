/*
 * Gives the Register page one command whose string parameter picks the navigation: "btn_back" pops
 * the current page, and "btn_index" pushes a new Index page.
 */
using System;
using DALVANIX.Modules.UserCenter;
namespace DALVANIX.Modules.UserCenter
{
    public class RegisterViewModel
    {
        Register _page;
        public Xamarin.Forms.Command ClickCommand { get; set; }
        public RegisterViewModel(Register page)
        {
            _page = page;
            ClickCommand = new Xamarin.Forms.Command((parameter) => {
                // A null or non-string parameter becomes null here, matches neither name, and the
                // command does nothing.
                string sParameter = parameter as string;
                if (sParameter == "btn_back")
                    page.Navigation.PopAsync();
                if (sParameter == "btn_index")
                    page.Navigation.PushAsync(new Modules.Index());
            });
        }
    }
}
