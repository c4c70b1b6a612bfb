/*
 * Runs the registration page: the user fills in ID card number, real name, phone number (the login
 * ID) and two passwords, asks for an SMS code, then submits. GetCode checks the fields, sends the
 * code request and records the server's reply in ServerCode. RegisterSubmit refuses to call the
 * service until ServerCode is non-empty. Any edit to the phone number clears ServerCode and the
 * typed code, so a code can only be used with the number it was requested for.
 */
using System;
using System.Text.RegularExpressions;
using DALVANIX.Extended;
using DALVANIX.Helper;
using DALVANIX.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace DALVANIX.Modules.UserCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Register : ContentPage
    {
        /// <summary>
        /// The view model gets a reference to this page and becomes the BindingContext.
        /// </summary>
        private RegisterViewModel _vm;
        /// <summary>The server's reply once a code is sent; the server alone checks the typed code.</summary>
        public string ServerCode = "";

        public Register()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // Both handled platforms get a 20-unit header. Any other platform keeps the height set
            // in XAML.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    this.TopHeader.HeightRequest = 20;
                    break;
                case Device.Android:
                    this.TopHeader.HeightRequest = 20;
                    break;
            }
            _vm = new RegisterViewModel(this);
            BindingContext = _vm;

            // Handlers are attached after InitializeComponent, because the named controls only
            // exist once it has run.
            btn_Code.Clicked += Btn_code_Clicked;
            btn_register.Clicked += Btn_register_Clicked;
            txt_LoginID.TextChanged += Txt_LoginID_TextChanged;
        }



        /// <summary>
        /// Changing the number invalidates any earlier request: the stored reply and the typed code
        /// are cleared, and the send button is re-enabled with its original label.
        /// </summary>
        private void Txt_LoginID_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.ServerCode = "";
            this.txt_Code.Text = "";
            this.btn_Code.IsEnabled = true;
            btn_Code.Text = "获取验证码";
        }

        private void Btn_register_Clicked(object sender, EventArgs e)
        {
            RegisterSubmit();
        }

        /// <summary>
        /// Checks the ID card, name and both passwords first, each with an alert and early return.
        /// Only then does it check the SMS state and whether the passwords match.
        /// </summary>
        public async void RegisterSubmit()
        {
            if (string.IsNullOrEmpty(txt_card.Text))
            {
                await DisplayAlert("提示", "身份证号码不能为空！", "确定");
                return;
            }
            if (!CardHelper.CheckIDCard(txt_card.Text.Trim()))
            {
                await DisplayAlert("提示", "不是有效的身份证号码！", "确定");
                return;
            }
            if (string.IsNullOrEmpty(txt_name.Text))
            {
                await DisplayAlert("提示", "真实姓名不能为空！", "确定");
                return;
            }
            if (string.IsNullOrEmpty(txt_Password1.Text) || string.IsNullOrEmpty(txt_Password2.Text))
            {
                await DisplayAlert("提示", "密码不能为空！", "确定");
                return;
            }

            // ServerCode is non-empty only after a successful GetCode for the current phone
            // number.
            if (this.ServerCode != "")
            {
                if (txt_Code.Text.Trim() != "")
                {
                    if (txt_Password1.Text.Trim() == txt_Password2.Text.Trim())
                    {
                        // Every field is trimmed before sending. The third argument is passed as
                        // an empty string.
                        var result = await App.ServiceManager.Register(txt_LoginID.Text.Trim(), txt_Password1.Text.Trim(), "", txt_card.Text.Trim(), txt_name.Text.Trim(), txt_Code.Text.Trim());
                        if (result.IsSuccess)
                        {
                            await DisplayAlert("恭喜", "注册成功！", "确定");
                            // On success, Message carries the token. It is kept in App.Token and
                            // also saved to Auth.txt through the platform service, so it persists
                            // after this page.
                            App.Token = result.Message;
                            await DependencyService.Get<ISaveAndLoad>().SaveTextAsync("Auth.txt", result.Message);
                            await this.Navigation.PushAsync(new Index());
                            return;
                        }
                        else
                        {
                            await DisplayAlert("提示", result.Message, "确定");
                            return;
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
            GetCode();
        }
        /// <summary>
        /// Repeats the ID card and name checks from RegisterSubmit, then requires a phone number
        /// before sending anything.
        /// </summary>
        public async void GetCode()
        {
            if (string.IsNullOrEmpty(txt_card.Text))
            {
                await DisplayAlert("提示", "身份证号码不能为空！", "确定");
                return;
            }
            if (!CardHelper.CheckIDCard(txt_card.Text.Trim()))
            {
                await DisplayAlert("提示", "不是有效的身份证号码！", "确定");
                return;
            }
            if (string.IsNullOrEmpty(txt_name.Text))
            {
                await DisplayAlert("提示", "真实姓名不能为空！", "确定");
                return;
            }
            if (string.IsNullOrEmpty(txt_LoginID.Text))
            {
                await DisplayAlert("提示", "手机号码不能为空！", "确定");
                return;
            }
            // 正则表达式
            string pattern = @"^[0-9]{11,11}$";

            // The input needs exactly 11 digits after trimming the ends. For example,
            // "12345678901" passes, while "1234567890" (10 digits) and "123 4567 8901" (inner
            // spaces) fail.
            Regex reg = new Regex(pattern);
            if (!reg.IsMatch(txt_LoginID.Text.Trim()))
            {
                await DisplayAlert("提示", "手机号码格式不正确！", "确定");
                return;
            }


            // The button is disabled before the await so it can't send twice. It stays disabled
            // after both success and failure until the phone number text changes.
            this.btn_Code.IsEnabled = false;
            btn_Code.Text = "发送中";

            var result = await App.ServiceManager.SMSCode(txt_LoginID.Text.Trim());
            if (result.IsSuccess)
            {
                this.ServerCode = result.Message;
                btn_Code.Text = "已发送";
            }
            else
            {
                this.ServerCode = "";
                btn_Code.Text = "发送失败";
            }
        }
    }

}
