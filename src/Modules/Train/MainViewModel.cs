/*
 * View model for a Xamarin.Forms page that fills a banner list from App.ServiceManager and exposes
 * commands the view binds to. Banner taps, detail taps and string-keyed button taps each push a
 * page onto the Navigation of the page given to the constructor, while loading more items is
 * handed back to that page. The banner load starts in the constructor and finishes later, so
 * MyItemsSource stays null until the service call returns.
 */
using DALVANIX.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALVANIX.Modules.Train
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

        /// <summary>
        /// LoadBanner is started before the commands are assigned, but being async void it returns
        /// at its first await, so the constructor goes on to set the commands at once.
        /// </summary>
        public MainViewModel(Index page)
        {
            _page = page;

            LoadMoreCommand = new Command(LoadMoreData);
            LoadBanner();

            ClickCommand = new Command(parameter =>
            {
                ClickCommandEvent(parameter);
            });

            // A banner opens a WebView only when its HyperLink or Introduce holds non-blank text;
            // a banner with neither does nothing when tapped.
            BannerCommand = new Command(parameter =>
            {
                SplashModel model = parameter as SplashModel;
                if (!string.IsNullOrWhiteSpace(model.HyperLink) || !string.IsNullOrWhiteSpace(model.Introduce))
                {
                    page.Navigation.PushAsync(new WebView(model.Title, model.HyperLink, model.Introduce));
                }
            });

            // The parameter is read as a CMSExtend_Train, and only its TrainID is handed to the
            // Detail page.
            DetailCommand = new Command(parameter =>
            {
                var model = parameter as CMSExtend_Train;
                page.Navigation.PushAsync(new Detail(model.TrainID));
            });
        }

        /// <summary>
        /// Entries with a null or empty BannerImage are left out, so the shown list can be shorter
        /// than the service result. For example, a BannerImage of "img/a.png" becomes App.FileUrl
        /// followed by "img/a.png".
        /// </summary>
        public async void LoadBanner()
        {
            var list = await App.ServiceManager.SearchBannerList("f9b644e8-38d5-41cf-8c91-71ed8f33a9be");

            var source = new ObservableCollection<SplashModel>();
            foreach (var item in list)
            {
                if (!string.IsNullOrEmpty(item.BannerImage))
                {
                    var tmp = new SplashModel();
                    tmp.SortID = item.SortID;
                    var url = item.BannerImage;
                    // Relative paths get App.FileUrl prepended; a value containing either scheme
                    // anywhere is used as is. A malformed result leaves the banner without a
                    // picture.
                    if (!url.Contains("http://") && !url.Contains("https://"))
                    {
                        url = App.FileUrl + url;
                    }
                    tmp.Source = Uri.TryCreate(url, UriKind.Absolute, out Uri imageUri) ? ImageSource.FromUri(imageUri) : null;
                    tmp.Title = item.Remark;
                    tmp.HyperLink = item.HyperLink;
                    tmp.Introduce = item.Introduce;
                    source.Add(tmp);
                }
            }
            // The list is built off to the side and assigned in one step; a view that bound
            // earlier is told of the new source.
            MyItemsSource = source;
            OnPropertyChanged(nameof(MyItemsSource));
        }

        /// <summary>
        /// Each button key is matched by exact string comparison in its own if. A key matching none
        /// of them, or a parameter that is not a string and so becomes null, pushes nothing. The
        /// navigation keys push Menu, the module keys push List, CollectList or CMS ImageList with
        /// a fixed id and a title.
        /// </summary>
        private async void ClickCommandEvent(object parameter)
        {
            var com = parameter as string;
            if (com == "btn_back")
            {
                await _page.Navigation.PopAsync(true);
            }
            if (com == "btn_navigation")
            {
                await _page.Navigation.PushAsync(new Menu("", "", "", ""));
            }
            if (com == "module_pxjz")
            {
                await _page.Navigation.PushAsync(new List(
                     "7b5549de-75b7-4c1d-816f-bcdf23d0cd24", "培训讲座", "", ""));
            }
            if (com == "module_ysxt")
            {
                await _page.Navigation.PushAsync(new List(
                     "a047ac1e-e67a-4349-8b68-8e4602bc21ba", "艺术学堂", "", ""));
            }
            if (com == "module_yscz")
            {
                await _page.Navigation.PushAsync(new CollectList(
                     "e84f68d2-1276-46d3-af1d-c4554589118b", "艺术创作", "", ""));
            }
            if (com == "module_ysqm")
            {
                await _page.Navigation.PushAsync(new List(
                     "e1daa514-5b9a-49c0-8c80-2dbe25edc3d3", "艺术启蒙", "", ""));
            }
            if (com == "module_zjk")
            {
                await _page.Navigation.PushAsync(new Modules.CMS.ImageList(
                     "da797912-f640-4a53-971a-e63ce839284a", "专家库", "", ""));
            }

        }
        /// <summary>
        /// Paging lives on the page, and this view model only forwards the command to it.
        /// </summary>
        void LoadMoreData()
        {
            _page.LoadMoreData();
        }
    }
}
