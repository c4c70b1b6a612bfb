using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;
using CarouselView.FormsPlugin.Abstractions;
using DALVANIX.Modules.Train;
using DALVANIX.Helper;

namespace DALVANIX.Modules.Train
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Index : ContentPage
    {
        public Index()
        {
            InitializeComponent();

            this.BindingContext = new ModuleModel();


            LoadControl.IsVisible = true;
            LoadControl.IsRunning = true;
            // This runs before any pull-to-refresh, so the first load shows the spinner; it relies
            // on BindingContext already being set above.
            this.RefreshData(this, null);
            
        }

        async void RefreshData(object sender, EventArgs e)
        {
            var vm = BindingContext as ModuleModel;
            // An empty MarvelCharacters list is treated as a network failure and produces the
            // alert below.
            if (vm.MarvelCharacters.Count > 0)
            {
                // The carousel source is assigned again and reset to the first page on every
                // refresh.
                carousel.ItemsSource = vm.MyItemsSource;
                carousel.Position = 0;

                // With more than 3 items, LoadMoreData hides the spinner. With 1 to 3, this page
                // ends the refresh itself.
                if (vm.MarvelCharacters.Count > 3)
                {
                    LoadMoreData(null);
                }
                else
                {
                    MyListView.IsRefreshing = false;
                    MyListView.EndLoadingLayout();
                    LoadControl.IsVisible = false;
                    LoadControl.IsRunning = false;
                }
            }
            else
            {
                // The spinner is hidden before the alert is awaited, so it does not stay visible
                // behind the dialog.
                MyListView.EndLoadingLayout();
                LoadControl.IsVisible = false;
                LoadControl.IsRunning = false;

                await DisplayAlert(null, "网络异常！", "知道了");
            }
        }

        public void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e == null) return; // has been set to null, do not 'process' tapped event
            ((ListView)sender).SelectedItem = null; // de-select the row
        }

        void LoadMoreData(object sender)
        {
            LoadControl.IsVisible = false;
            LoadControl.IsRunning = false;

            //判断是否有点击事件（判断是不是未工作的状态）
            if (MyListView.Command != null)
            {
                // When the list command cannot run, the loading footer is closed and nothing more
                // is loaded.
                if (!MyListView.Command.CanExecute(null))  //检查此命令是否可以执行,还可执行则为true,不能执行则为false，这里实际取反，命令不能执行则为true，可执行则为false
                {
                    MyListView.EndLoadingLayout();
                    return;
                }
            }
        }

        //页面跳转
        private async void Push(object sender)
        {

            // The tapped StackLayout's StyleId picks the branch.
            var btn = sender as StackLayout;

            //返回
            if (btn.StyleId == "btn_back")
            {
                //where=0返回上一个页面

                App.GlobalVars.ToLesson = true;
                // The back and navigation buttons only set global flags; this method does not
                // navigate for them.
                App.GlobalVars.where = 0;
            }
            //栏目导航
            else if (btn.StyleId == "btn_navigation")
            {
                //where=3返回模块页面

                App.GlobalVars.ToLesson = true;
                App.GlobalVars.where = 3;
            }

            //创研模块导航
            else if (btn.StyleId == "module_zjk")
            {
                //值1代表模块主页是5，子页面是1 3，值2代表模块主页是5，子页面是2 3
                App.GlobalVars.get_currentVal1 = "5";
                // Both the global value and the target page's static value are set before the page
                // is created and pushed.
                IndexMid.get_currentVal2 = "151";
                // The CMS client is stopped and awaited before leaving this page.
                await cloudCMS.stopCloudCMSClient();
                await Navigation.PushAsync(new IndexMid());
            }
            else if (btn.StyleId == "module_ysqm")
            {
                //值1代表模块主页是5，子页面是1 3，值2代表模块主页是5，子页面是2 3
                App.GlobalVars.get_currentVal1 = "5";
                IndexMid.get_currentVal2 = "152";
                await cloudCMS.stopCloudCMSClient();
                await Navigation.PushAsync(new IndexMid());
            }
            else if (btn.StyleId == "module_yscz")
            {
                //值1代表模块主页是5，子页面是1 3，值2代表模块主页是5，子页面是2 3
                App.GlobalVars.get_currentVal1 = "5";
                IndexMid.get_currentVal2 = "153";
                await cloudCMS.stopCloudCMSClient();
                await Navigation.PushAsync(new IndexMid());
            }
            else if (btn.StyleId == "module_pxjz")
            {
                //值3代表模块主页是4，分页1是菜单，分页2是单栏循环
                //值6代表模块主页161号，子页面详细判断进哪个页面
                App.GlobalVars.get_currentVal1 = "4";
                // Index_two is reached with the value "4"; IndexMid is reached with "5".
                Index_two.get_currentVal2 = "161";
                await cloudCMS.stopCloudCMSClient();
                await Navigation.PushAsync(new Index_two());
            }
            else if (btn.StyleId == "module_ysxt")
            {
                //值3代表模块主页是4，分页1是菜单，分页2是单栏循环
                //值6代表模块主页162号，子页面详细判断进哪个页面
                App.GlobalVars.get_currentVal1 = "4";
                Index_two.get_currentVal2 = "162";
                await cloudCMS.stopCloudCMSClient();
                await Navigation.PushAsync(new Index_two());
            }
            else
            {
                // Any other StyleId shows a "no data" alert.
                await DisplayAlert(null, "暂无数据！", "知道了");
            }
        }
    }
}
