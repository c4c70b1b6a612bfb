/*
 * Backs a Xamarin.Forms menu page by turning taps into navigation on the owning Index page and by
 * loading banner slides from the service into a bindable collection. The constructor stores the
 * page, starts the banner load and then builds the commands. Each command either pushes or pops a
 * page on the page's navigation stack, or hands paging back to the page. Banner loading replaces
 * the whole slide collection in one assignment, so bound views refresh once per load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using DALVANIX.Models;
using DALVANIX.Modules.CMS;
using DALVANIX.Modules.Train;
using Xamarin.Forms;

namespace DALVANIX.Modules.GovPublish
{
    /// <summary>
    /// View model for the Index page; it needs that page instance to navigate and to page data.
    /// </summary>
    public class MainViewModel : Helper.ObservableObject
    {
        /// <summary>
        /// Owning page: target of every push and pop, and of load-more calls.
        /// </summary>
        public Index _page { get; set; }
        /// <summary>
        /// Bound to a list's load-more trigger; it forwards to the page through LoadMoreData.
        /// </summary>
        public ICommand LoadMoreCommand { get; set; }
        /// <summary>
		/// 点击首页按钮
		/// </summary>
		/// <value>The click command.</value>
		public Command ClickCommand { get; set; }

        /// <summary>
		/// 培训详情
		/// </summary>
		/// <value>The detail command.</value>
		public Command DetailCommand { get; set; }

        /// <summary>
        /// 点击广告
        /// </summary>
        /// <value>The banner command.</value>
        public Command BannerCommand { get; set; }

        /// <summary>
        /// 广告数据集合
        /// </summary>
        public ObservableCollection<SplashModel> SplashList;

        ObservableCollection<SplashModel> _myItemsSource;
        /// <summary>
        /// Slides shown by the banner view; LoadBanner fills it.
        /// </summary>
        public ObservableCollection<SplashModel> MyItemsSource
        {
            get => _myItemsSource;
            // Raises a change notice on every set, even when the same collection is assigned
            // again.
            set
            {
                _myItemsSource = value;
                OnPropertyChanged();
            }
        }

        public MainViewModel(Index page)
        {
            _page = page;
            LoadMoreCommand = new Command(LoadMoreData);

            #region Banner
            // LoadBanner is async void, so it runs up to its first await and returns; the commands
            // below are created before the banner data arrives.
            LoadBanner();
            #endregion

            #region 点击命令
            // The tapped element passes a string key that ClickCommandEvent matches against known
            // module names.
            ClickCommand = new Command(parameter =>
            {
                ClickCommandEvent(parameter);
            });
            #endregion

            BannerCommand = new Command(parameter =>
            {
                SplashModel item = parameter as SplashModel;
                // A banner with neither a link nor an intro text opens nothing.
                if (!string.IsNullOrWhiteSpace(item.HyperLink) || !string.IsNullOrWhiteSpace(item.Introduce))
                {
                    page.Navigation.PushAsync(new WebView(item.Title, item.HyperLink, item.Introduce));
                }
            });

            #region 点击命令
            // Expects a train item as the parameter and opens its detail page by TrainID.
            DetailCommand = new Command(parameter =>
            {
                var m = parameter as CMSExtend_Train;
                page.Navigation.PushAsync(new Modules.Train.Detail(m.TrainID));
            });
            #endregion

        }
        /// <summary>
        /// Matches the key with separate if checks; the keys are distinct, so at most one branch
        /// runs. A non-string parameter becomes null and matches none.
        /// </summary>
        async void ClickCommandEvent(Object parameter)
        {
            string clickName = parameter as string;
            if (clickName == "btn_back")
            {
                // Back pops the current page with animation.
                await _page.Navigation.PopAsync(true);
            }
            if (clickName == "module_zxjj")
            {
                // Keys starting with module_ open either a text list or an image list, each with a
                // fixed id and title.
                await _page.Navigation.PushAsync(new Modules.CMS.List("4ff89c4e-a520-419c-b0ab-2f5893bf4527", "中心简介", "", ""));
            }
            if (clickName == "module_bmzn")
            {
                await _page.Navigation.PushAsync(new Modules.CMS.List("f828a2e8-228d-4df6-80e5-a4cf4d98d99e", "部门职能", "", ""));
            }
            if (clickName == "module_ldjj")
            {
                await _page.Navigation.PushAsync(new ImageList("f9442691-3ff5-4fd6-aa61-283cfd66435b", "领导简介", "", ""));
            }
            if (clickName == "module_gsgg")
            {
                await _page.Navigation.PushAsync(new Modules.CMS.ImageList("534e33d6-de25-4283-aed2-44659a636337", "公示公告", "", ""));
            }
            if (clickName == "module_zxxcp")
            {
                await _page.Navigation.PushAsync(new Modules.CMS.ImageList("caf77088-4c80-4654-b26e-df996d874dbf", "中心宣传片", "", ""));
            }
            if (clickName == "module_zxdt")
            {
                await _page.Navigation.PushAsync(new Modules.CMS.ImageList("d1d4de51-c607-4402-965f-73d1f82bd27e", "中心地图", "", ""));
            }
            if (clickName == "module_fwzn")
            {
                await _page.Navigation.PushAsync(new Modules.CMS.List("61a0bdbb-c088-47ae-bf95-ca370c3b5e5e", "服务指南", "", ""));
            }
        }

        /// <summary>
        /// Paging is handled by the page itself; the view model only relays the command.
        /// </summary>
        void LoadMoreData()
        {
            _page.LoadMoreData();
        }

        /// <summary>
        /// 加载Banner广告页数据
        /// </summary>
        public async void LoadBanner()
        {
            // Asks the service for the banners of a fixed group id.
            var banners = await App.ServiceManager.SearchBannerList("8d807851-eb9d-41ce-a125-690d5e190207");
            var splashs = new ObservableCollection<SplashModel>();
            foreach (Sys_Banner splashData in banners)
            {
                // Banners without an image are skipped entirely, so they never appear as empty
                // slides.
                if (!String.IsNullOrEmpty(splashData.BannerImage))
                {
                    var newsplash = new SplashModel();
                    newsplash.SortID = splashData.SortID;
                    string filePath = splashData.BannerImage;
                    // Paths without an http or https scheme are treated as server-relative and
                    // prefixed with App.FileUrl; a value that does not form a valid absolute URI
                    // leaves the banner without a picture.
                    if (!filePath.Contains("http://") && !filePath.Contains("https://"))
                    {
                        filePath = DALVANIX.App.FileUrl + filePath;
                    }
                    newsplash.Source = Uri.TryCreate(filePath, UriKind.Absolute, out Uri imageUri) ? ImageSource.FromUri(imageUri) : null;
                    newsplash.Title = splashData.Remark;
                    newsplash.HyperLink = splashData.HyperLink;
                    newsplash.Introduce = splashData.Introduce;
                    splashs.Add(newsplash);
                }

            }
            // Assigning a new collection, rather than adding to the old one, lets the setter raise
            // a single change notice for the whole result.
            MyItemsSource = splashs;
        }
    }
}
