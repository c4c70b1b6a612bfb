/*
 * View model for a film page. The constructor stores the page, wires the commands and starts a
 * banner load whose result replaces MyItemsSource and raises a change notification. The commands
 * push new pages onto the stored page's navigation stack or pop it, and the load-more command
 * hands off to the page itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

using DALVANIX.Models;
using DALVANIX.Modules.CMS;
using System.Linq;

namespace DALVANIX.Modules.Film
{
    public class MainViewModel : Helper.ObservableObject
    {
        public ObservableCollection<SplashModel> SplashList;
        public Index _page { get; set; }
        public ICommand LoadMoreCommand { get; set; }
        public Command ClickCommand { get; set; }
        public Command DetailCommand { get; set; }
        public Command BannerCommand { get; set; }
        /// <summary>
        /// The collection is replaced as a whole rather than changed in place, so bindings see new
        /// banners only through the property-change notification raised in LoadBanner.
        /// </summary>
        public ObservableCollection<SplashModel> MyItemsSource { get; set; }

        public MainViewModel(Index page)
        {
            _page = page;
            LoadMoreCommand = new Command(LoadMoreData);
            // The load is not awaited, so the constructor returns before any banners arrive and
            // MyItemsSource stays null until then.
            LoadBanner();
            ClickCommand = new Command((parameter) => { ClickCommandEvent(parameter); });
            BannerCommand = new Command((parameter) =>
            {
                var item = parameter as SplashModel;
                // Navigation happens when either the link or the introduction has text; tapping a
                // banner where both are blank does nothing.
                if (!string.IsNullOrWhiteSpace(item.HyperLink) || !string.IsNullOrWhiteSpace(item.Introduce))
                {
                    page.Navigation.PushAsync(new WebView(item.Title, item.HyperLink, item.Introduce));
                }
            });
            DetailCommand = new Command((parameter) =>
            {
                var item = parameter as CMSExtend_Film;

                page.Navigation.PushAsync(new Detail(item.FilmID));
            });
        }

        public async void LoadBanner()
        {
            var list = await App.ServiceManager.SearchBannerList("ab240d6c-91a3-41d2-aa88-a4f8dfbd191a");
            var coll = new ObservableCollection<SplashModel>();
            foreach (var item in list)
            {
                // Entries with no banner image are skipped, so the list shown can be shorter than
                // the service result.
                if (!string.IsNullOrEmpty(item.BannerImage))
                {
                    SplashModel model = new SplashModel();
                    model.SortID = item.SortID;
                    string image = item.BannerImage;
                    // Relative paths get App.FileUrl prepended, so "img/a.jpg" becomes App.FileUrl
                    // + "img/a.jpg"; a string containing either scheme is used as is.
                    if (!image.Contains("http://") && !image.Contains("https://"))
                    {
                        image = App.FileUrl + image;
                    }
                    // If the string is not a valid absolute URI, the model keeps a null image
                    // source instead of throwing.
                    model.Source = Uri.TryCreate(image, UriKind.Absolute, out Uri imageUri) ? ImageSource.FromUri(imageUri) : null;
                    model.Title = item.Remark;
                    model.HyperLink = item.HyperLink;
                    model.Introduce = item.Introduce;
                    coll.Add(model);
                }
            }

            MyItemsSource = coll;
            OnPropertyChanged(nameof(MyItemsSource));
        }

        private async void ClickCommandEvent(object parameter)
        {
            string tag = parameter as string;
            // A non-string parameter becomes null, falls to the default branch and does nothing.
            switch (tag)
            {
                case "btn_back":
                    await _page.Navigation.PopAsync(true);
                    break;
                case "module_pmjs":
                    await _page.Navigation.PushAsync(new ImageList("47780662-3c19-46c6-9f33-dfbc78d40c9a", "片目介绍", "", ""));
                    break;
                case "module_ysyg":
                    await _page.Navigation.PushAsync(new ImageList("a9452a8e-89bf-4ba9-8a4f-a1d36577b5c3", "影视预告", "", ""));
                    break;
                case "module_zxyd":
                    await _page.Navigation.PushAsync(new List("", "在线预订", "", ""));
                    break;
                default:
                    break;
            }
        }

        private void LoadMoreData()
        {
            // Paging is handled by the page; the view model only passes the call on.
            _page.LoadMoreData();
        }
    }
}
