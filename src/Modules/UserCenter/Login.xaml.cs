/*
 * Login page that hides its navigation bar and binds a view model created with the page itself. On
 * submit it checks both entry fields, then calls the shared service manager with the trimmed
 * values. On success the returned Message is used as the token: it is kept on App, written to
 * Auth.txt through a platform dependency service, and the Index page is pushed. On failure the
 * returned message is shown in an alert.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CarouselView.FormsPlugin.Abstractions;
using System.Net.Http;
using System.Net.Http.Headers;

using DALVANIX.Services;
using DALVANIX.Models;

namespace DALVANIX.Modules.UserCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        LoginViewModel _vm;
        public Login()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            // Both branches set the same height; other platforms keep the XAML value.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    TopHeader.HeightRequest = 20;
                    break;
                case Device.Android:
                    TopHeader.HeightRequest = 20;
                    break;
            }

            _vm = new LoginViewModel(this);
            this.BindingContext = _vm;
        }

        public async void LoginSubmit()
        {
            // A blank or whitespace-only account stops the submit before any service call.
            if (string.IsNullOrWhiteSpace(this.LoginID.Text))
            {
                await this.DisplayAlert("提示", "账号不能为空！", "确定");
                return;
            }
            if (string.IsNullOrWhiteSpace(this.LoginPwd.Text))
            {
                await this.DisplayAlert("提示", "密码不能为空！", "确定");
                return;
            }
            this.LoadControl.IsRunning = true;
            ReturnMessage result = await App.ServiceManager.Login(this.LoginID.Text.Trim(), this.LoginPwd.Text.Trim());
            // Stopping the spinner here means it is off before either branch runs.
            this.LoadControl.IsRunning = false;
            if(result.IsSuccess)
            {
                App.Token = result.Message;

                // Index is pushed only after the token file write has finished.
                await DependencyService.Get<ISaveAndLoad>().SaveTextAsync("Auth.txt", result.Message);
                await Navigation.PushAsync(new Index());
            }
            else
            {
                await this.DisplayAlert("提示", result.Message, "确定");
            }
            
        }
    }
}
