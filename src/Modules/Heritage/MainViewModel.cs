/*
 * Backs a page that shows a banner carousel and module buttons that open other pages. The
 * constructor wires the commands and starts loading the banners without waiting for them. When the
 * banner service answers, each usable item becomes a SplashModel, and the new list is published
 * through MyItemsSource with a change notification. Tag strings from the view decide which page is
 * pushed, or whether the page is popped. Load-more requests go back to the owning page.
 */
using FFImageLoading;
using DALVANIX.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALVANIX.Modules.Heritage
{
    public class MainViewModel : Helper.ObservableObject
    {
        public ObservableCollection<SplashModel> SplashList;
        public Index _page { get; set; }
        public ICommand LoadMoreCommand { get; set; }
        public Command ClickCommand { get; set; }
        public Command DetailCommand { get; set; }
        public Command BannerCommand { get; set; }
        public ObservableCollection<SplashModel> MyItemsSource { get; set; }

        public MainViewModel(Index page)
        {
            // The page is kept so that commands can navigate through its Navigation stack and pass
            // load-more requests back to it.
            this._page = page;
            LoadMoreCommand = new Command(LoadMoreData);
            LoadBanner();
            ClickCommand = new Command(parameter => this.ClickCommandEvent(parameter));
            BannerCommand = new Command((parameter) =>
            {
                var o = (parameter as SplashModel);
                // A banner opens the web view only if it has a link or introduction text. Tapping
                // a banner with neither does nothing.
                if (!string.IsNullOrWhiteSpace(o.HyperLink) || !string.IsNullOrWhiteSpace(o.Introduce))
                {
                    page.Navigation.PushAsync(new WebView(o.Title, o.HyperLink, o.Introduce));
                }
                return;
            });
            DetailCommand = new Command((parameter) =>
            {
                var cms = (parameter as CMS_Content);
                page.Navigation.PushAsync(new DALVANIX.Modules.CMS.Detail(cms.ContentID));
            });
        }

        private async void ClickCommandEvent(object parameter)
        {
            string tag = parameter as string;
            // Tags are checked one after another. The back tag pops with animation and returns
            // early. A parameter that is not a string, or an unknown tag, pushes nothing.
            if (tag == "btn_back")
            {
                await _page.Navigation.PopAsync(true);
                return;
            }
            if (tag == "module_zcfg")
            {
                await _page.Navigation.PushAsync(new DALVANIX.Modules.CMS.List2("0a24a9d6-d511-47a7-91d5-d3620b9decab", "政策法规", "", ""));
            }
            if (tag == "module_fsfygk")
            {
                await _page.Navigation.PushAsync(new DALVANIX.Modules.CMS.Detail("ce286e83-a808-46c5-9d6c-7a824a4cc95e"));
            }
            if (tag == "module_fyxm")
            {
                await _page.Navigation.PushAsync(new List("", "", "", ""));
            }
            if (tag == "module_fyzlzs")
            {
                await _page.Navigation.PushAsync(new DALVANIX.Modules.CMS.ImageList("4671df6e-e71a-4ac8-85e8-5936b892f588", "非遗展览展示", "", ""));
            }
            if (tag == "module_fydt")
            {
                await _page.Navigation.PushAsync(new DALVANIX.Modules.CMS.List("de108f82-820b-4001-a018-9fab36a39007", "非遗动态", "", ""));
            }
            if (tag == "module_ccr")
            {
                await _page.Navigation.PushAsync(new DALVANIX.Modules.CMS.List2("3104b0b6-5d98-49e2-a7ee-14d6d7512379", "传承人", "", ""));
            }
        }
        private void LoadMoreData()
        {
            // Loading more is handed entirely to the page.
            _page.LoadMoreData();
        }
        public async void LoadBanner()
        {
            ObservableCollection<Sys_Banner> list = await App.ServiceManager.SearchBannerList("6389356a-bcf2-47c0-a8e3-d3e4d1fe50a7");
            ObservableCollection<SplashModel> SplashList = new ObservableCollection<SplashModel>();
            foreach (Sys_Banner item in list)
            {
                // Banners without an image are skipped, so the carousel can hold fewer items than
                // the service returned.
                if (!String.IsNullOrEmpty(item.BannerImage))
                {
                    SplashModel model = new SplashModel();
                    model.SortID = item.SortID;
                    string url = item.BannerImage;
                    // Relative paths get App.FileUrl put in front, so "uploads/a.jpg" becomes
                    // App.FileUrl + "uploads/a.jpg". Strings that already contain a scheme are
                    // kept as they are.
                    if (!url.Contains("http://") && !url.Contains("https://")) {
                        url = App.FileUrl + url;
                    }
                    // If the combined string is not a valid absolute URI, Source stays null
                    // instead of throwing.
                    model.Source = Uri.TryCreate(url, UriKind.Absolute, out Uri imageUri) ? ImageSource.FromUri(imageUri) : null;
                    model.Title = item.Remark;
                    model.HyperLink = item.HyperLink;
                    model.Introduce = item.Introduce;
                    SplashList.Add(model);
                }
            }
            // The auto-property raises no notification on its own. The explicit call below is what
            // makes bindings show the newly assigned collection.
            MyItemsSource = SplashList;
            OnPropertyChanged(nameof(MyItemsSource));
        }
    }
}
