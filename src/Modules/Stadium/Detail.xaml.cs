/*
 * Shows one stadium's details. The constructor hides the navigation bar and binds a nested view
 * model, whose command goes back on "btn_back". It then starts loading the stadium by id. While
 * the fetch runs a spinner turns. When a stadium comes back, its name fills the title label and
 * its introduction HTML is shown in the web view.
 */
using System;
using DALVANIX.Models;
using DALVANIX.Helper;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.Stadium
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Detail : ContentPage
    {
        CMSExtend_Stadium StadiumEntity;

        public Detail(string id)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            this.BindingContext = new DetailViewModel(this);
            LoadData(id);
        }

        /// <summary>
        /// The constructor does not await this, so the page appears before the data arrives. A null
        /// result stops the spinner and leaves the title and web view as they were.
        /// </summary>
        private async void LoadData(string id)
        {
            LoadControl.IsRunning = true;
            StadiumEntity = await App.ServiceManager.SearchStadiumEntity(id);
            LoadControl.IsRunning = false;
            if (StadiumEntity != null)
            {
                StadiumEntity.StadiumImage = ImageHelper.GetSmallImage(StadiumEntity.StadiumImage);
                this.lbl_title.Text = StadiumEntity.StadiumName;
                HtmlWebViewSource htmlSource = new HtmlWebViewSource();
                htmlSource.Html = StadiumEntity.StadiumIntroduce;
                myWebView.Source = htmlSource;
            }
        }

        void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
        }

        void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
        }

        public class DetailViewModel : ObservableObject
        {
            public Command ClickCommand { get; set; }

            public DetailViewModel(Detail page)
            {
                ClickCommand = new Command(parameter =>
                {
                    // Any other parameter, including null, does nothing.
                    if (parameter as string == "btn_back") {
                        page.Navigation.PopAsync();
                    }
                });
            }
        }
    }
}
