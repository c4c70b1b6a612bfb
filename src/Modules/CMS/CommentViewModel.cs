/*
 * Backs the Comment page's bindings: ClickCommand pops the page off the navigation stack, while
 * DetailCommand accepts any parameter and does nothing.
 */
using DALVANIX.Helper;
using Xamarin.Forms;

namespace DALVANIX.Modules.CMS
{
    public class CommentViewModel : ObservableObject
    {
        Comment _page;

        public Command ClickCommand { get; set; }
        public Command DetailCommand { get; set; }

        public CommentViewModel(Comment page)
        {
            _page = page;

            ClickCommand = new Command((parameter) =>
            {
                // Only the string "btn_back" navigates; null or any other parameter is ignored.
                if ((parameter as string) == "btn_back")
                    page.Navigation.PopAsync();
            });

            DetailCommand = new Command((parameter) =>
            {
            });
        }
    }
}
