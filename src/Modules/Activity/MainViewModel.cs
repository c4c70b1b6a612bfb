/*
 * Backs an activity home page. The constructor wires commands that the bound view invokes, then
 * starts an asynchronous banner load that later replaces MyItemsSource. Button taps arrive as
 * string keys and are routed to page navigation; banner taps open a web page, and activity taps
 * open a detail page. Load-more requests are passed to the owning page. Every navigation goes
 * through the Index page given to the constructor, so that page must be on a navigation stack for
 * these commands to work.
 */
using DALVANIX.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALVANIX.Modules.Activity
{
    public class MainViewModel : Helper.ObservableObject
    {
        public ObservableCollection<SplashModel> SplashList;

        /// <summary>
        /// The owning page: the commands use its Navigation, and load-more calls its LoadMoreData
        /// method.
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
            // LoadBanner is async void, so the constructor returns before the banners arrive, and
            // MyItemsSource stays null until then.
            LoadBanner();
            ClickCommand = new Command((parameter) =>
            {
                ClickCommandEvent(parameter);
            });
            BannerCommand = new Command((parameter) =>
            {
                var item = parameter as SplashModel;
                // A banner navigates when it has either a link or introduction text, so a
                // text-only banner still opens a page. A banner with neither does nothing.
                if (!string.IsNullOrWhiteSpace(item.HyperLink) || !string.IsNullOrWhiteSpace(item.Introduce))
                {
                    page.Navigation.PushAsync(new WebView(item.Title, item.HyperLink, item.Introduce));
                }
            });
            DetailCommand = new Command((parameter) =>
            {
                // The parameter is expected to be a CMSExtend_Activity, and its ActivityID selects
                // which detail page is shown.
                var item = parameter as CMSExtend_Activity;
                page.Navigation.PushAsync(new Detail(item.ActivityID));
            });
        }

        /// <summary>
        /// Fetches the banners for a fixed id and turns each one that has an image into a
        /// SplashModel. The list is published only after the loop ends.
        /// </summary>
        public async void LoadBanner()
        {
            string id = "9f30ae4a-f21f-4ade-8ce3-ab886f64e1b3";
            ObservableCollection<Models.Sys_Banner> banners = await App.ServiceManager.SearchBannerList(id);
            var _SplashList = new ObservableCollection<SplashModel>();
            foreach (Models.Sys_Banner banner in banners)
            {
                // A banner without an image is skipped entirely, even if it has a link or an
                // introduction.
                if (!string.IsNullOrEmpty(banner.BannerImage))
                {
                    SplashModel model = new SplashModel();
                    model.SortID = banner.SortID;
                    var ImageUrl = banner.BannerImage;
                    // A relative path is prefixed with App.FileUrl, so "img/a.jpg" becomes
                    // App.FileUrl + "img/a.jpg". Contains matches anywhere in the string, not only
                    // at the start.
                    if (!ImageUrl.Contains("http://") && !ImageUrl.Contains("https://"))
                    {
                        ImageUrl = App.FileUrl + ImageUrl;
                    }
                    // If the combined string is still not an absolute URI, Source is set to null
                    // instead of throwing, and the banner is still added.
                    model.Source = Uri.TryCreate(ImageUrl, UriKind.Absolute, out Uri imageUri) ? ImageSource.FromUri(imageUri) : null;
                    model.Title = banner.Remark;
                    model.HyperLink = banner.HyperLink;
                    model.Introduce = banner.Introduce;
                    _SplashList.Add(model);
                }
            }
            // The list is assigned once, after every banner is processed, so the carousel sees
            // either nothing or the complete set; a binding made earlier is told of the new value.
            this.MyItemsSource = _SplashList;
            OnPropertyChanged(nameof(MyItemsSource));
        }


        async void ClickCommandEvent(object parameter)
        {
            string str = parameter as string;
            // The checks run one after another, and the keys are distinct, so at most one branch
            // fires. An unknown key, or a parameter that is not a string and so leaves str null,
            // does nothing.
            if (str == "btn_back")
            {
                await _page.Navigation.PopAsync();
            }

            if (str == "btn_list")
            {
                // The plain list key passes six empty strings. The module keys below fill only the
                // first two arguments, with a fixed id and a title.
                await _page.Navigation.PushAsync(new List("", "", "", "", "", ""));
            }
            if (str == "module_pphd")
            {
                await _page.Navigation.PushAsync(new List("6d6272cc-9d23-4db2-a26f-d94aefdd9bed", "品牌活动", "", "", "", ""));
            }
            if (str == "module_ndzdhd")
            {
                await _page.Navigation.PushAsync(new List("8be4941d-0e3d-4601-b299-85be7fa48763", "年度重大活动", "", "", "", ""));
            }
            if (str == "module_glss")
            {
                await _page.Navigation.PushAsync(new List("0d5e5364-92ab-4066-a08a-a60c09c9c246", "各类赛事", "", "", "", ""));
            }
            if (str == "module_xhgc")
            {
                await _page.Navigation.PushAsync(new List("f914676a-9f3d-4ccf-8a77-c2c139896bd3", "星火工程", "", "", "", ""));
            }
            if (str == "module_zlzs")
            {
                await _page.Navigation.PushAsync(new List("b88f9797-7ce2-49dc-ba6a-e755ec2b77ff", "展览展示", "", "", "", ""));
            }
            if (str == "module_xzjdhd")
            {
                await _page.Navigation.PushAsync(new List("0bcf7e17-66a0-4c7a-af4e-12747a0696f5", "乡镇街道活动", "", "", "", ""));
            }
            if (str == "module_dzhd")
            {
                await _page.Navigation.PushAsync(new List("8174a48a-aed6-4f54-b08d-2beda839443e", "读者活动", "", "", "", ""));
            }
            if (str == "module_rchd")
            {
                await _page.Navigation.PushAsync(new List("7969c092-3f34-408a-abd9-1089d2090d72", "日常活动", "", "", "", ""));
            }
            if (str == "module_mxjc")
            {
                await _page.Navigation.PushAsync(new List("763149d1-4390-4200-8b32-1f6ac71d3666", "梦想剧场", "", "", "", ""));
            }


        }

        void LoadMoreData()
        {
            // Paging is delegated entirely to the page, and this view model keeps no paging state
            // of its own.
            _page.LoadMoreData();
        }
    }
}
