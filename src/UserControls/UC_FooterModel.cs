/*
 * Backs a footer navigation bar. It chooses the user tab's label once, from whether App.Token is
 * empty, and exposes a command whose string parameter picks the page to push onto the owning
 * UC_Footer's navigation stack. Tabs other than footer_01 send users without a token to the login
 * page instead.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace DALVANIX.UserControls
{
    public class UC_FooterModel
    {
        private UC_Footer _page;
        public Xamarin.Forms.Command ClickCommand { set; get; }     //点击Element元素时

        public string UserCenterName { get; set; }

        public UC_FooterModel(UC_Footer page)
        {
            _page = page;
            // UserCenterName is set only here, so a later login or logout does not change the
            // label this model holds.
            if (string.IsNullOrEmpty(App.Token))
            {
                UserCenterName = "登录";
            }
            else
            {
                UserCenterName = "我";
            }

            // The handler is async void, so the command returns before the push completes.
            ClickCommand = new Command(parameter => ClickCommandEvent(parameter));
        }

        /// <summary>
        /// 点击时间  实现跳转
        /// </summary>
        private async void ClickCommandEvent(object parameter)
        {
            // A non-string parameter becomes null and matches no branch, as does any unknown id,
            // so nothing happens.
            var parameters = parameter as string;
            if (parameters == "footer_01")
            {
                await _page.Navigation.PushAsync(new Modules.Index());
            }
            if (parameters == "footer_02")
            {
                // The token is read again at click time, not taken from UserCenterName.
                if (string.IsNullOrEmpty(App.Token))
                {
                    await _page.Navigation.PushAsync(new Modules.UserCenter.Login());
                }
                else
                {
                    await _page.Navigation.PushAsync(new Modules.UserCenter.MyOrder());
                }
            }
            if (parameters == "footer_03")
            {
                if (string.IsNullOrEmpty(App.Token))
                {
                    await _page.Navigation.PushAsync(new Modules.UserCenter.Login());
                }
                else
                {
                    await _page.Navigation.PushAsync(new Modules.UserCenter.MyFriend());
                }

            }
            if (parameters == "footer_04")
            {
                if (string.IsNullOrEmpty(App.Token))
                {
                    await _page.Navigation.PushAsync(new Modules.UserCenter.Login());
                }
                else
                {
                    await _page.Navigation.PushAsync(new Modules.UserCenter.Index());
                }
            }
        }
    }
}
