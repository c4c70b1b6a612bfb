/*
 * Shows one member work. The constructor hides the navigation bar and sets a view model whose
 * command pops the page on "btn_back", then starts a fetch by id. The fetch runs the loading
 * indicator while it waits, prefixes the thumbnail path with App.FileUrl, and renders the work's
 * HTML in the web view.
 */
using System;
using DALVANIX.Helper;
using DALVANIX.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.Works
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Detail : ContentPage
    {
        Models.Usr_MemberWorks WorksEntity;
        public Detail(string id)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);//隐藏导航栏
            BindingContext = new DetailViewModel(this);

            // LoadData is async void, so the constructor returns before the fetch ends and cannot
            // catch its exceptions.
            LoadData(id);
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <param name="id"></param>
        async void LoadData(string id)
        {
            LoadControl.IsRunning = true;
            WorksEntity = await App.ServiceManager.MemberWorkEntity(id);
            LoadControl.IsRunning = false;

            // A null result only stops the spinner, leaving title and web view unchanged.
            if (WorksEntity != null)//已加载数据
            {
                WorksEntity.WorksThumb = App.FileUrl + WorksEntity.WorksThumb;
                lbl_title.Text = WorksEntity.WorksTitle;

                HtmlWebViewSource htmlSource = new HtmlWebViewSource();
                htmlSource.Html = WorksEntity.WorksFile;
                myWebView.Source = htmlSource;
            }
            
        }

        //页面显示事件
        void webOnNavigating(Object sender, WebNavigatingEventArgs e)
        {
        }
        //页面结束事件
        void webOnEndNavigating(Object sender, WebNavigatedEventArgs e)
        {
        }

        public class DetailViewModel : ObservableObject
        {
            public Command ClickCommand
            {
                get;
                set;
            }

            public DetailViewModel(Detail page)
            {
                ClickCommand = new Command((parameter) =>
                {
                    // Non-string parameters become null, so only the exact string btn_back
                    // navigates back.
                    string param = parameter as string;
                    if (param == "btn_back")
                    {
                        page.Navigation.PopAsync();
                    }
                });
            }
        }
    }
}
