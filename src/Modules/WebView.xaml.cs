/*
 * Shows a title and a web view that renders either supplied HTML or a URL, with a spinner running
 * while the view navigates; its view model's command pops the page when given "btn_back".
 */
using DALVANIX.Helper;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebView : ContentPage
    {

        public WebView(string Title, string HyperLink, string Content)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            // The view model gets this page so its command can use the page's navigation stack.
            BindingContext = new WebViewViewModel(this);

            lbl_title.Text = Title;
            // Content takes priority: with link "x" and content "<p>hi</p>", the HTML is rendered.
            if (string.IsNullOrWhiteSpace(HyperLink) || !string.IsNullOrWhiteSpace(Content))
            {
                HtmlWebViewSource htmlWebViewSource = new HtmlWebViewSource();
                htmlWebViewSource.Html = Content;
                myWebView.Source = htmlWebViewSource;
            }
            // A blank content falls back to the link, replacing the HTML source set above when
            // both are blank.
            if (string.IsNullOrWhiteSpace(Content))
            {
                myWebView.Source = HyperLink;
            }
        }

        void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // The spinner runs from navigation start until the navigated event stops it.
            LoadControl.IsRunning = true;
        }

        void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
            LoadControl.IsRunning = false;
        }

    }

    public class WebViewViewModel : ObservableObject
    {
        public Command ClickCommand { get; set; }

        public WebViewViewModel(WebView page)
        {
            ClickCommand = new Command((parameter) =>
            {
                switch (parameter as string)
                {
                    case "btn_back":
                        page.Navigation.PopAsync();
                        break;
                    default:
                        break;
                }
            });
        }

    }
}
