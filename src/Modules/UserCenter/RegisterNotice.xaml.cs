using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.UserCenter
{
    /// <summary>
    /// 注册须知：同意后进入注册
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterNotice : ContentPage
    {
        public RegisterNotice()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = new RegisterNoticeViewModel(this);
            btn_agree.Clicked += Btn_agree_Clicked;
        }

        private async void Btn_agree_Clicked(object sender, EventArgs e)
        {
            // Register is pushed above the notice, so going back from Register returns here.
            await Navigation.PushAsync(new Register());
        }
    }
}
