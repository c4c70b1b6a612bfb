/*
 * Shows one content item by id: the constructor binds a back-button view model, then starts an
 * asynchronous load whose result fills the title label and renders the item's introduction as HTML
 * in the web view.
 */
using DALVANIX.Helper;
using DALVANIX.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.CMS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Detail : ContentPage
    {
        private CMS_Content ContentEntity;

        public Detail(string id)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            this.BindingContext = new DetailViewModel(this);

            // The constructor cannot await, so loading finishes after construction while the
            // spinner runs.
            LoadData(id);
        }

        private async void LoadData(string id)
        {
            LoadControl.IsRunning = true;

            ContentEntity = await App.ServiceManager.SearchContentEntity(id);

            LoadControl.IsRunning = false;

            // The spinner stops before this check, so a null result leaves the title and web view
            // empty.
            if (ContentEntity != null)
            {
                ContentEntity.ImageUrl = ImageHelper.GetSmallImage(ContentEntity.ImageUrl);
                lbl_title.Text = ContentEntity.Title;
                myWebView.Source = new HtmlWebViewSource() { Html = ContentEntity.Introduce };
            }
        }

        private void webOnNavigating( object sender, WebNavigatingEventArgs e )
        {
        }

        private void webOnEndNavigating( object sender, WebNavigatedEventArgs e )
        {
        }

        public class DetailViewModel : ObservableObject
        {
            public Command ClickCommand { get; set; }

            public DetailViewModel(Detail page)
            {
                ClickCommand = new Command(( parameter ) =>
                {
                    // As on the Comment page, only the "btn_back" parameter pops the page.
                    if (( parameter as string ) == "btn_back")
                        page.Navigation.PopAsync();
                });
            }
        }
    }
}
