/*
 * Builds the banner carousel items for an Index page and exposes commands that navigate from it.
 * LoadBanner fetches banners from App.ServiceManager, turns each one with an image into a
 * SplashModel and publishes the result through MyItemsSource. All navigation goes through the
 * Navigation of the page passed to the constructor, and paging is handed back to that page.
 */
using DALVANIX.Models;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace DALVANIX.Modules.Book
{
    public class MainViewModel : Helper.ObservableObject
    {
        public ObservableCollection<SplashModel> SplashList;
        /// <summary>
        /// The page whose Navigation every command uses and whose LoadMoreData backs
        /// LoadMoreCommand.
        /// </summary>
        public Index _page { get; set; }
        public ICommand LoadMoreCommand { get; set; }
        public Command ClickCommand { get; set; }
        public Command DetailCommand { get; set; }
        public Command BannerCommand { get; set; }
        public ObservableCollection<SplashModel> MyItemsSource { get; set; }

        public MainViewModel(Index page)
        {
            _page = page;
            LoadMoreCommand = new Command(LoadMoreData);
            // LoadBanner runs synchronously only up to its first await, so the command properties
            // below may be set before the banners arrive.
            LoadBanner();
            ClickCommand = new Command(parameter => { ClickCommandEvent(parameter); });
            BannerCommand = new Command(parameter =>
            {
                var model = parameter as SplashModel;
                // A banner opens the web view only when it has a link or intro text; a banner with
                // neither does nothing when tapped.
                if (!string.IsNullOrWhiteSpace(model.HyperLink) || !string.IsNullOrWhiteSpace(model.Introduce))
                {
                    page.Navigation.PushAsync(new WebView(model.Title, model.HyperLink, model.Introduce));
                }
            });

            DetailCommand = new Command(parameter =>
            {
                var model = parameter as CMSExtend_Activity;
                // The tapped item's ActivityID selects which activity the detail page shows.
                page.Navigation.PushAsync(new Activity.Detail(model.ActivityID));
            });
        }

        /// <summary>
        /// This is async void, so the constructor that starts it cannot await it. An image path that
        /// does not parse leaves its banner without a picture.
        /// </summary>
        public async void LoadBanner()
        {
            var banners = await App.ServiceManager.SearchBannerList("e9dc8184-5af8-4d1f-97b5-8fb658d69298");
            ObservableCollection<SplashModel> ads = new ObservableCollection<SplashModel>();
            foreach (var banner in banners)
            {
                // Banners without an image are dropped, so three banners with one empty image
                // yield two items.
                if (!string.IsNullOrEmpty(banner.BannerImage))
                {
                    var ad = new SplashModel();
                    ad.SortID = banner.SortID;
                    string url = banner.BannerImage;
                    // A relative path such as "img/a.png" is prefixed with App.FileUrl, while a
                    // value that already contains a scheme is used as given.
                    if (!url.Contains("http://") && !url.Contains("https://"))
                        url = App.FileUrl + url;
                    ad.Source = Uri.TryCreate(url, UriKind.Absolute, out Uri imageUri) ? ImageSource.FromUri(imageUri) : null;
                    ad.Title = banner.Remark;
                    ad.HyperLink = banner.HyperLink;
                    ad.Introduce = banner.Introduce;
                    ads.Add(ad);
                }
            }
            // MyItemsSource is assigned only after the await completes; a binding that has already
            // read the property is told of the new collection.
            MyItemsSource = ads;
            OnPropertyChanged(nameof(MyItemsSource));
        }

        private async void ClickCommandEvent(object parameter)
        {
            string key = parameter as string;
            // The keys are distinct, so at most one branch runs; a null, non-string or unknown
            // parameter does nothing.
            if (key == "btn_back")
            {
                await _page.Navigation.PopAsync();
            }
            if (key == "module_xstj")
            {
                //新书推荐
                await _page.Navigation.PushAsync(new List("59301e37-f585-4a5f-8154-02aa161a2daf", "新书推荐", "", ""));
            }
            if (key == "module_dzhd")
            {
                //读者活动
                await _page.Navigation.PushAsync(new ActivityList("8174a48a-aed6-4f54-b08d-2beda839443e", "读者活动", "", "","",""));
            }
            if (key == "module_wxfw")
            {
                await _page.Navigation.PushAsync(new WXFWList("", "文献服务", "", ""));
            }
            if (key == "module_szzy")
            {
                await _page.Navigation.PushAsync(new CMS.List2("f17d582e-1ee4-4e26-9e8d-39abe350640d", "数字资源", "", ""));
            }
        }

        /// <summary>
        /// Paging state lives in the page, so this only forwards the call.
        /// </summary>
        private void LoadMoreData()
        {
            _page.LoadMoreData();
        }
    }
}
