/*
 * Exposes a member's display name and points for binding, plus one command whose string parameter
 * picks a user-centre page to push onto the given page's navigation stack, or logs out.
 */
using DALVANIX.Models;
using System;
using Xamarin.Forms;

namespace DALVANIX.Modules.UserCenter
{
    public class IndexViewModel
    {
        public Command ClickCommand { get; set; }
        public string MemberRealName { get; set; }
        public int MemberIntegral { get; set; }

        public IndexViewModel(ContentPage page, Usr_Member model)
        {
            // Converting through text means a value whose text isn't a whole number, such as 12.5,
            // makes the constructor throw.
            MemberIntegral = int.Parse(model.MemberIntegral.ToString());
            // Only null falls back to MemberName; an empty real name is kept.
            MemberRealName = model.MemberRealName == null ? model.MemberName : model.MemberRealName;
            ClickCommand = new Command(parameter =>
            {
                // A non-string parameter becomes null and matches no branch, so the command does
                // nothing.
                string str = parameter as string;
                if (str == "uc_jbzl")
                {
                    page.Navigation.PushAsync(new UserCenter.MyInfo());
                }
                if (str == "uc_wdyy")
                {
                    page.Navigation.PushAsync(new UserCenter.MyOrder());
                }
                if (str == "uc_wdsc")
                {
                    page.Navigation.PushAsync(new UserCenter.MyCollection());
                }
                if (str == "uc_wdxx")
                {
                    page.Navigation.PushAsync(new UserCenter.MyMessage());
                }
                if (str == "btn_exit")
                {
                    // Logout clears both the in-memory token and the stored auth file; the save
                    // isn't awaited, so navigation can start before the write finishes.
                    App.Token = "";
                    DependencyService.Get<Services.ISaveAndLoad>().SaveTextAsync("Auth.txt", "");
                    page.Navigation.PushAsync(new Modules.Index());
                }
            });
        }
    }
}
