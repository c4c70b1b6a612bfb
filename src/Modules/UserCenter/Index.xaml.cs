using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.UserCenter
{
    /// <summary>
    /// 会员中心
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Index : ContentPage
    {
        public Index()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            LoadMember();
        }

        /// <summary>
        /// The view model needs the signed-in member, so it is built once SearchUserEntity answers;
        /// without a member the token is no longer valid and Login opens, as MyInfo does.
        /// </summary>
        async void LoadMember()
        {
            var member = await App.ServiceManager.SearchUserEntity(App.Token);
            if (member == null)
            {
                await Navigation.PushAsync(new Login());
                return;
            }
            BindingContext = new IndexViewModel(this, member);
        }
    }
}
