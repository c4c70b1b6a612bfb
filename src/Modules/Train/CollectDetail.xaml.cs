/*
 * Shows one training collect record as a page: the constructor builds the layout, hides the
 * navigation bar, attaches a view model and starts loading by id. The load shows a spinner while
 * the service looks up the record, then fills the title label and puts the record's HTML
 * introduction into the web view. The view model's command goes back one page when given
 * "btn_back".
 */
using DALVANIX.Models;
using DALVANIX.UserControls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.Train
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CollectDetail : ContentPage
    {
        /// <summary>
        /// Holds the looked-up record; it stays null until the lookup finishes, and stays null if
        /// nothing is found.
        /// </summary>
        private CMSExtend_TrainCollect TrainCollectEntity;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CollectDetail(string id)
        {
            // Must run first, because it creates the named controls that the loading code uses.
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            // Gets the page itself so that the command can use the page's navigation stack.
            BindingContext = new CollectDetailViewModel(this);

            // LoadData is async void, so the constructor returns before the data arrives and
            // cannot await or catch its errors.
            LoadData(id);
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <param name="id"></param>
        private async void LoadData(string id)
        {
            //显示Loading
            LoadControl.IsRunning = true;

            //搜索实体
            TrainCollectEntity = await App.ServiceManager.SearchCollectEntity(id);

            //隐藏Loading
            LoadControl.IsRunning = false;

            //搜索成功
            if (TrainCollectEntity != null)
            {
                // Overwrites the record's image value with the result of GetSmallImage.
                TrainCollectEntity.TrainCollectImage = DALVANIX.Helper.ImageHelper.GetSmallImage(TrainCollectEntity.TrainCollectImage);

                //标题
                lbl_title.Text = TrainCollectEntity.TrainCollectTitle;

                //资讯浏览
                HtmlWebViewSource htmlSource = new HtmlWebViewSource();
                // The introduction is treated as a complete HTML string, not a URL.
                htmlSource.Html = TrainCollectEntity.TrainCollectIntroduce;

                myWebView.Source = htmlSource;
            }
        }

        /// <summary>
        /// 加载开始
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
        }

        /// <summary>
        /// 加载结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
        }

        /// <summary>
        /// 定义ViewModel
        /// </summary>
        public class CollectDetailViewModel : Helper.ObservableObject
        {
            /// <summary>
            /// 按钮命令
            /// </summary>
            public Command ClickCommand { get; set; }

            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="page"></param>
            public CollectDetailViewModel(CollectDetail page)
            {
                ClickCommand = new Command((parameter) =>
                {
                    // Any parameter that is not a string becomes null, matches no case, and does
                    // nothing.
                    switch (parameter as string)
                    {
                        case "btn_back":
                            // Not awaited, so the command returns before the page is popped.
                            page.Navigation.PopAsync();
                            break;
                    }
                });
            }
        }
    }
}
