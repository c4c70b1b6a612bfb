/*
 * Turns taps on the login page into navigation through one command, whose string parameter chooses
 * going back, opening the registration or password-recovery page, or calling the page's login
 * submission.
 */
using Xamarin.Forms;

namespace DALVANIX.Modules.UserCenter
{
    public class LoginViewModel
    {
        public Command ClickCommand { get; set; }

        private Login _page;

        public LoginViewModel(Login page)
        {
            _page = page;
            // A parameter that is not a string, or matches no known button name, does nothing.
            ClickCommand = new Command((parameter) =>
            {
                string str = parameter as string;
                if (str == "btn_back")
                {
                    page.Navigation.PopAsync();
                }
                if (str == "btn_register")
                {
                    page.Navigation.PushAsync(new RegisterNotice());
                }
                if (str == "btn_findpwd")
                {
                    page.Navigation.PushAsync(new FindPwd());
                }
                if (str == "btn_login")
                {
                    _page.LoginSubmit();
                }
            });
        }
    }
}
