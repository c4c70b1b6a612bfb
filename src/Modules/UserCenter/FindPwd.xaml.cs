/*
 * Drives a password-reset page: the user asks for an SMS code for an 11-digit phone number, then
 * submits that code with a new password typed twice. GetCode stores the server's reply in
 * ServerCode, and UpdatePassword refuses to submit until that field is non-empty, so the send step
 * must come first. On a successful reset the Login page is pushed.
 */
using DALVANIX.Helper;
using DALVANIX.Models;
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.UserCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindPwd : ContentPage
    {
        /// <summary>
        /// Bound as BindingContext so the page's back control can reach ClickCommand.
        /// </summary>
        FindPwdViewModel _vm;
        /// <summary>The server's reply once a code is sent; the server alone checks the typed code.</summary>
        public string ServerCode = "";
        public FindPwd()
        {
            InitializeComponent();
            // The built-in navigation bar is hidden, so going back relies on the "btn_back" case
            // of ClickCommand.
            NavigationPage.SetHasNavigationBar(this, false);
            _vm = new FindPwdViewModel(this);
            BindingContext = _vm;

            this.btn_code.Clicked += Btn_code_Clicked;
            this.btn_updatepassword.Clicked += Btn_updatepassword_Clicked;
        }

        private void Btn_updatepassword_Clicked(object sender, EventArgs e)
        {
            this.UpdatePassword();
        }
        public async void UpdatePassword()
        {
            if (string.IsNullOrEmpty(this.txt_Password1.Text) || string.IsNullOrEmpty(this.txt_Password2.Text))
            {
                await DisplayAlert("提示", "密码不能为空！", "确定");
                return;
            }
            // ServerCode is non-empty only after a successful send in GetCode, so no reset request
            // is made before that; this branch and the empty-code branch show the same alert.
            if (ServerCode != "")
            {
                if ((this.txt_Code.Text ?? "").Trim() != "")
                {
                    // Both entries are compared after trimming, so "abc " and "abc" match and
                    // "abc" is what gets sent.
                    if (this.txt_Password1.Text.Trim() == this.txt_Password2.Text.Trim())
                    {
                        ReturnMessage _rm = await App.ServiceManager.FindPwd(this.txt_LoginID.Text.Trim(),this.txt_Password1.Text.Trim(),this.txt_Code.Text.Trim());
                        if (_rm.IsSuccess)
                        {
                            await DisplayAlert("提示", _rm.Message, "确定");
                            // Login is pushed rather than this page popped, so this page stays on
                            // the stack beneath it.
                            await this.Navigation.PushAsync(new Login());
                        }
                        else
                        {
                            await DisplayAlert("提示", _rm.Message, "确定");
                        }
                    }
                    else
                    {
                        await DisplayAlert("提示", "两次密码输入不一致！", "确定");
                    }
                }
                else
                {
                    await DisplayAlert("提示", "短信码不正确！", "确定");
                }
            }
            else
            {
                await DisplayAlert("提示", "短信码不正确！", "确定");
            }
        }

        private void Btn_code_Clicked(object sender, EventArgs e)
        {
            this.GetCode();
        }

        public async void GetCode()
        {
            if (string.IsNullOrEmpty(this.txt_LoginID.Text))
            {
                await DisplayAlert("提示", "手机号码不能为空！", "确定");
                return;
            }
            // Requires exactly eleven digits after trimming; a ten-digit entry or one containing a
            // dash fails.
            Regex r = new Regex(@"^[0-9]{11,11}$");
            if (!r.IsMatch(this.txt_LoginID.Text.Trim()))
            {
                await DisplayAlert("提示", "手机号码格式不正确！", "确定");
                return;
            }
            // After a successful send the button stays disabled, so a new code can't be requested
            // from this page; only a failed send enables it again.
            this.btn_code.IsEnabled = false;
            this.btn_code.Text = "发送中";
            ReturnMessage _rm = await App.ServiceManager.SMSCode(this.txt_LoginID.Text.Trim());
            if (_rm.IsSuccess)
            {
                ServerCode = _rm.Message;
                btn_code.Text = "已发送";
            }
            else
            {
                // Clearing the reply makes UpdatePassword refuse to submit until a later send
                // succeeds.
                ServerCode = "";
                btn_code.Text = "发送失败";
                btn_code.IsEnabled = true;
            }
        }    


        public class FindPwdViewModel
        {
            FindPwd _page;
            public Command ClickCommand { get; set; }
            public FindPwdViewModel(FindPwd page)
            {
                _page = page;
                ClickCommand = new Command(parameter =>
                {
                    // Only the "btn_back" parameter triggers an action; any other value, or a null
                    // one, does nothing.
                    switch (parameter as string)
                    {
                        case "btn_back":
                            page.Navigation.PopAsync();
                            break;
                    }

                });
            }
        }
    }
}
