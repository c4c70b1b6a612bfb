/*
 * Backs the Chat page with bindable commands, and a "btn_back" parameter on ClickCommand pops the
 * page off its navigation stack.
 */
using DALVANIX.Helper;
using Xamarin.Forms;

namespace DALVANIX.Modules.UserCenter
{
    public class ChatViewModel : ObservableObject
    {
        Chat _page;

        public Command ClickCommand { get; set; }
        public Command DetailCommand { get; set; }
        public ChatViewModel(Chat page)
        {
            _page = page;
            ClickCommand = new Command((parameter) =>
            {
                // A non-string or null parameter becomes null here, so it matches nothing and no
                // navigation happens.
                if (parameter as string == "btn_back")
                {
                    page.Navigation.PopAsync();
                }
            });
            DetailCommand = new Command((parameter) =>
            {

            });
        }
    }
}
