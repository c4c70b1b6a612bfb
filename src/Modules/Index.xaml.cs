/*
 * Drives the home page: a rotating banner carousel above a list of recommended items, where
 * tapping an item opens its detail page. The constructor hides the navigation bar and sets the
 * carousel template. On Android only, it also compares the app version with the server's.
 * OnAppearing loads the list after a short delay. On its first run only, it creates the view model
 * and starts the timer that moves the carousel. Scrolling past 240 units hides the carousel and
 * box_2. RefreshData rebuilds the view model and reloads the list.
 */
using System;
using System.Linq;
using DALVANIX.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALVANIX.Helper;
using DALVANIX.Services;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using DALVANIX.Extended;
using System.Diagnostics;
using DALVANIX.UserControls;

namespace DALVANIX.Modules
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Index : ContentPage
    {
        private IndexViewModel _vm;
        public ObservableCollection<RecommendModel> RecommendModelList { get; set; }
        public int PageSize = 20;
        public int PageIndex = 1;
        /// <summary>
        /// Guards the one-time setup in OnAppearing and is cleared once the view model and timer
        /// exist.
        /// </summary>
        private bool IsFirst = true;

        public Index()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent();
            // The template is assigned after InitializeComponent, because carousel is created by
            // that call.
            carousel.ItemTemplate = CarouselItemTemplate();
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    TopHeader.HeightRequest = 20;
                    break;
                case Device.Android:
                    TopHeader.HeightRequest = 20;
                    // The version check is not awaited, so the constructor finishes while it runs.
                    LoadCurrentVersion();
                    break;
                default:                                                           
                    break;
            }

        }

        void MyScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {           
            // At ScrollY 241 both views hide, and at 240 or less they show again.
            if (e.ScrollY > 240)
            {
                carousel.IsVisible=false;
                box_2.IsVisible = false;
            }
            else {
                carousel.IsVisible = true;
                box_2.IsVisible = true;
            }
        }

        private bool OnTimer()
        {
            // Moves the banner one slot and wraps: with 4 items, position 3 goes back to 0.
            // Nothing moves while the source is null or empty.
            if (_vm.MyItemsSource != null && _vm.MyItemsSource.Count > 0)
            {
                if (carousel.Position == _vm.MyItemsSource.Count - 1)
                {
                    carousel.Position = 0;
                }
                else
                {
                    carousel.Position = carousel.Position + 1;
                }
            }

            // Stops once the page has left the navigation stack.
            return Navigation.NavigationStack.Contains(this);
        }

        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            // Reads the tapped model from SelectedItem, then clears the selection so the row is
            // not left selected.
            var entity = (sender as ListView).SelectedItem as RecommendModel;
            (sender as ListView).SelectedItem = null;
            // TableObject picks the detail page, and InstanceObject is passed to it. An entry with
            // any other TableObject value is ignored.
            if (entity.TableObject == "CMSExtend_Train")
            {
                await Navigation.PushAsync(new Train.Detail(entity.InstanceObject));
            }
            if (entity.TableObject == "CMSExtend_Activity")
            {
                await Navigation.PushAsync(new Activity.Detail(entity.InstanceObject));
            }
            if (entity.TableObject == "CMSExtend_Film")
            {
                await Navigation.PushAsync(new Film.Detail(entity.InstanceObject));
            }

        }
        async void LoadCurrentVersion() {
            string lastVersion = await App.ServiceManager.GetLastVersion();
            if (String.IsNullOrEmpty(lastVersion) == false)
            {
                // The server reply is read as a version and a force flag separated by a comma,
                // e.g. "2.1.0,true". Only the first two parts are used.
                var latestVersion = lastVersion.Split(',')[0];
                var isForce = lastVersion.Split(',')[1];
                string version = DependencyService.Get<IVersionHelper>().GetCurrentVersion();
                // Any difference from the installed version triggers the prompt, not only a newer
                // one. When isForce is "true", the alert has one button and the download page
                // always opens after it. Otherwise, the page opens only if the user confirms.
                if (latestVersion != version)
                {
                    if (isForce == "true") {
                        await DisplayAlert("版本更新", "发现新版本，点击去下载安装！", "确定");
                        DependencyService.Get<IWebViewHelper>().OpenWebView("https://www.org-site.example/download/index.html");
                    
                    }
                    else {
                        if (await DisplayAlert("版本更新", "发现新版本，点击去下载安装！", "确定", "取消"))
                        {
                            DependencyService.Get<IWebViewHelper>().OpenWebView("https://www.org-site.example/download/index.html");
                        
                        }
                    }

                }
            }
        }
        async void LoadData()
        {


            LoadControl.IsRunning = true;
            RecommendModelList = await App.ServiceManager.SearchRecommendList(App.Token);
            if (RecommendModelList != null)
            {
                foreach (var d in RecommendModelList)
                {
                    // Prefixes the bracketed category: category News and title Hello give
                    // "[News]Hello". The image is swapped for its small version.
                    d.Title = "[" + d.CategoryType + "]" + d.Title;
                    d.Image = ImageHelper.GetSmallImage(d.Image);
                }
            }
            MyListView.ItemsSource = RecommendModelList;
            LoadControl.IsRunning = false;
            if (RecommendModelList != null)
                MyListView.HeightRequest = RecommendModelList.Count * 130;


        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // The list is fetched only while RecommendModelList is null or empty, so coming back
            // from a detail page keeps the loaded list. A failed fetch leaves it empty and is
            // retried on the next appearance.
            if (RecommendModelList == null || RecommendModelList.Count == 0)
            {
                // The delay continuation runs off the UI thread, so LoadData is sent back to the
                // main thread because it touches controls.
                await Task.Delay(300).ContinueWith(t =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        LoadData();
                    });
                });
            }
            // The view model and the 3-second timer are created only once. The timer runs while
            // the page is on the navigation stack, so a second StartTimer would advance the
            // banner twice per tick.
            if (IsFirst)
            {
                _vm = new IndexViewModel(this);
                this.BindingContext = _vm;
                Device.StartTimer(TimeSpan.FromSeconds(3), OnTimer);
                IsFirst = false;
            }
        }


        public void RefreshData(object sender, EventArgs e)
        {

            // A pull-to-refresh rebuilds the view model and reloads the recommended list.
            _vm = new IndexViewModel(this);
            this.BindingContext = _vm;
            // Stops the pull-to-refresh spinner before the reload, because LoadData shows its own
            // indicator.
            MyListView.IsRefreshing = false;
            LoadData();
        }

        public void LastAppear(object sender, ItemVisibilityEventArgs e)
        {
        }


    }
}
