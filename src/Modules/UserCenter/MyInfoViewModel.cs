/*
 * Turns button taps on the MyInfo page into navigation: one shared command checks a string
 * parameter, then goes back or opens the index page.
 */
using Xamarin.Forms;

namespace DALVANIX.Modules.UserCenter
{
    public class MyInfoViewModel
    {
        private MyInfo _page = null;

        public Command ClickCommand { get; set; }

        public MyInfoViewModel(MyInfo page)
        {
            _page = page;
            this.ClickCommand = new Command(parameter =>
            {
                // Anything that isn't a string becomes null and matches neither branch, so the tap
                // does nothing.
                var s = parameter as string;
                if (s == "btn_back")
                {
                    page.Navigation.PopAsync();
                }
                if (s == "btn_index")
                {
                    page.Navigation.PushAsync(new Modules.Index());
                }
                return;
            });
        }

    }
}
