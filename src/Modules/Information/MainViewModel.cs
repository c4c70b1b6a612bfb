/*
 * Backs an information page: it fetches a banner list and exposes the entries that have an image
 * as splash items through MyItemsSource. It also wires the commands the page binds to. Click signs
 * either pop the page or push a content list for a fixed category. Banner and detail commands push
 * a web view or a content detail page, and load-more is handed back to the page. All navigation
 * goes through the Index page given to the constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALVANIX.Modules.Information
{
    public class MainViewModel : Helper.ObservableObject
    {
        public Index _page { get; set; }
        public ICommand LoadMoreCommand { get; set; }
        public Command ClickCommand { get; set; }
        public Command DetailCommand { get; set; }
        public Command BannerCommand { get; set; }
        public ObservableCollection<DALVANIX.Models.SplashModel> MyItemsSource { get; set; }
        public ObservableCollection<DALVANIX.Models.SplashModel> SplashList;
        public MainViewModel(Index page)
        {
            _page = page;
            LoadMoreCommand = new Command(LoadMoreData);

            // LoadBanner is async void, so the constructor returns before banners arrive; the view
            // sees them only through the change notification raised at its end.
            this.LoadBanner();
            ClickCommand = new Command(parameter =>
            {
                ClickCommandEvent(parameter);
            });
            BannerCommand = new Command(parameter =>
            {
                DALVANIX.Models.SplashModel info = parameter as DALVANIX.Models.SplashModel;
                // Either a link or intro text is enough to open the web view; with neither, the
                // tap does nothing.
                if (!string.IsNullOrWhiteSpace(info.HyperLink) || !string.IsNullOrWhiteSpace(info.Introduce))
                {
                    page.Navigation.PushAsync(new WebView(info.Title, info.HyperLink, info.Introduce));
                }
            });
            DetailCommand = new Command(parameter =>
            {
                DALVANIX.Models.CMS_Content c = parameter as DALVANIX.Models.CMS_Content;
                page.Navigation.PushAsync(new Modules.CMS.Detail(c.ContentID));
            });
        }

        public async void LoadBanner()
        {
            ObservableCollection<DALVANIX.Models.Sys_Banner> bannerList = await App.ServiceManager.SearchBannerList("15e806bd-34aa-4313-b6b2-213d13b03a0b");
            ObservableCollection<DALVANIX.Models.SplashModel> splashCollection = new ObservableCollection<DALVANIX.Models.SplashModel>();
            foreach (var item in bannerList)
            {
                if (!string.IsNullOrEmpty(item.BannerImage))
                {
                    DALVANIX.Models.SplashModel b = new DALVANIX.Models.SplashModel();
                    b.SortID = item.SortID;
                    string bannerurl = item.BannerImage;
                    if (!bannerurl.Contains("http://") && !bannerurl.Contains("https://"))
                    {
                        bannerurl = App.FileUrl + bannerurl;
                    }
                    // An address that still isn't absolute gives a null Source instead of
                    // throwing.
                    b.Source = Uri.TryCreate(bannerurl, UriKind.Absolute, out Uri imageUri) ? ImageSource.FromUri(imageUri) : null;
                    b.Title = item.Remark;
                    b.HyperLink = item.HyperLink;
                    b.Introduce = item.Introduce;
                    splashCollection.Add(b);
                }
            }
            // The auto-property doesn't notify by itself, so the change is raised by hand after
            // the collection is replaced.
            MyItemsSource = splashCollection;
            OnPropertyChanged(nameof(MyItemsSource));
        }

        async void ClickCommandEvent(object parameter)
        {
            string sign = parameter as string;
            // Signs are tested separately, and a non-string parameter or unknown sign matches none
            // and does nothing.
            if (sign == "btn_back")
            {
                await _page.Navigation.PopAsync(true);
            }
            //文化动态
            if (sign == "module_whdt")
            {
                await _page.Navigation.PushAsync(new Modules.CMS.List2("fde9f599-8626-46c8-95e0-465027caed72", "文化动态", "", ""));
            }
            //活动预告
            if (sign == "module_hdyg")
            {
                await _page.Navigation.PushAsync(new Modules.CMS.List2("c51a0ef8-f72b-4fd0-9918-89dbb442566d", "活动预告", "", ""));
            }
            //宣传资讯
            if (sign == "module_xczx")
            {
                await _page.Navigation.PushAsync(new Modules.CMS.List2("c7ef22ed-3f0f-4ad1-88cc-7e440b1f928c", "宣传资讯", "", ""));
            }
        }
        private void LoadMoreData()
        {
            // Paging is done by the page; this only forwards the command.
            _page.LoadMoreData();
        }
    }
}
