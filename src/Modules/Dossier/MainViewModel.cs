/*
 * Backs a page with navigation commands and a banner list. The constructor stores the page, builds
 * commands whose handlers push pages onto or pop them off that page's navigation stack, and starts
 * loading the banners. Banner records that have an image become SplashModel items and are
 * published through MyItemsSource. Load-more requests are passed straight back to the page.
 */
using DALVANIX.Models;
using DALVANIX.Modules.CMS;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALVANIX.Modules.Dossier
{
    public class MainViewModel : Helper.ObservableObject
    {
        private const string BannerAppId = "00000000-0000-0000-0000-000000000000";

        public ObservableCollection<SplashModel> SplashList;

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
            // LoadBanner is not awaited, so the constructor returns before the list is built and
            // MyItemsSource stays null until the load finishes.
            LoadBanner();
            ClickCommand = new Command((parameter) =>
            {
                ClickCommandEvent(parameter);
            });
            BannerCommand = new Command((parameter) =>
            {
                SplashModel item = parameter as SplashModel;
                // A tapped banner opens a page if it has either a link or an introduction text,
                // and does nothing if it has only a title.
                if (!string.IsNullOrWhiteSpace(item.HyperLink) || !string.IsNullOrWhiteSpace(item.Introduce))
                {
                    page.Navigation.PushAsync(new WebView(item.Title, item.HyperLink, item.Introduce));
                }
            });
            DetailCommand = new Command((parameter) =>
            {
                CMS_Content cms_item = parameter as CMS_Content;
                page.Navigation.PushAsync(new Detail(cms_item.ContentID));
            });
        }

        private async void ClickCommandEvent(object parameter)
        {
            // Any parameter that is not one of the string keys below causes no navigation.
            string str = parameter as string;
            if (str == "btn_back")
            {
                //返回
                await _page.Navigation.PopAsync(true);
            }
            else if (str == "module_whjs")
            {
                // Each module key opens an ImageList with its own fixed id and title, and the last
                // two arguments are empty.
                await _page.Navigation.PushAsync(new ImageList("997fc172-9898-4c9d-bc59-c34bedc873a6", "文化纪事", "", ""));
            }
            else if (str == "module_whfs")
            {
                await _page.Navigation.PushAsync(new ImageList("11beaa6a-4ef1-4128-aa86-c43e53168d2a", "文化房山", "", ""));
            }
            else if (str == "module_whdsj")
            {
                await _page.Navigation.PushAsync(new ImageList("b96e84e1-652e-4311-b3ae-0b289bc5d551", "文化大事记", "", ""));
            }
            else if (str == "module_rydt")
            {
                await _page.Navigation.PushAsync(new ImageList("6844e5c8-7030-4968-b17b-d78688beb6a6", "荣誉殿堂", "", ""));
            }
        }

        /// <summary>
        /// 加载更多
        /// </summary>
        private void LoadMoreData() => _page.LoadMoreData();

        public async void LoadBanner()
        {
            ObservableCollection<Sys_Banner> sys_Basic = await App.ServiceManager.SearchBannerList(BannerAppId);
            // The list is filled locally and assigned whole, so bound views see one replacement
            // instead of many separate additions.
            ObservableCollection<SplashModel> splashList = new ObservableCollection<SplashModel>();
            foreach (Sys_Banner sys_Banner in sys_Basic)
            {
                // Banners without an image are dropped, so the result can be shorter than the
                // service list.
                if (!string.IsNullOrEmpty(sys_Banner.BannerImage))
                {
                    SplashModel item = new SplashModel();
                    item.SortID = sys_Banner.SortID;
                    string str = sys_Banner.BannerImage;
                    // A path that contains neither scheme anywhere gets App.FileUrl in front of
                    // it, so "a.png" becomes App.FileUrl + "a.png".
                    if (!str.Contains("http://") && !str.Contains("https://"))
                    {
                        str = App.FileUrl + str;
                    }
                    // A string that is still not a valid absolute URI is added with a null Source.
                    item.Source = Uri.TryCreate(str, UriKind.Absolute, out Uri imageUri) ? ImageSource.FromUri(imageUri) : null;
                    item.Title = sys_Banner.Remark;
                    item.HyperLink = sys_Banner.HyperLink;
                    item.Introduce = sys_Banner.Introduce;
                    splashList.Add(item);
                }
            }
            // A view bound before this line runs is told of the new list.
            MyItemsSource = splashList;
            OnPropertyChanged(nameof(MyItemsSource));
        }
    }
}
