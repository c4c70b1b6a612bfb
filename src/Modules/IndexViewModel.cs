/*
 * Backs the home page: it turns banner records from the service into a bindable carousel list and
 * exposes three commands that push pages onto the navigation stack of the page it was built with.
 * The constructor stores that page, starts the banner load without waiting for it, then creates
 * the commands. MyItemsSource therefore stays null until the load finishes and raises its change
 * notice. ClickCommand maps a string key to a module page, BannerCommand opens a web view for a
 * banner, and DetailCommand picks a detail page from a recommended item's table name.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using DALVANIX.Models;
using DALVANIX.Modules.CMS;
using DALVANIX.Modules.Activity;
using DALVANIX.Modules.Film;
using DALVANIX.Modules.Book;
using DALVANIX.Modules.Information;
using DALVANIX.Modules.Dossier;
using DALVANIX.Modules.GovPublish;
using DALVANIX.Modules.Share;
using DALVANIX.Modules.Train;
using DALVANIX.Modules.Stadium;
using DALVANIX.Modules.Works;
using DALVANIX.Modules.Heritage;
namespace DALVANIX.Modules
{
    public class IndexViewModel : Helper.ObservableObject
    {
        /// <summary>
        /// Page whose Navigation is used by ClickCommandEvent; the constructor's lambdas use the
        /// same object through the captured page parameter.
        /// </summary>
        public Index _page { get; set; }
        public Command ClickCommand { get; set; }
        public Command DetailCommand { get; set; }
        public Command BannerCommand { get; set; }
        public ObservableCollection<SplashModel> SplashList;
        /// <summary>
        /// Replaced as a whole by LoadBanner rather than filled in place, and as an auto-property
        /// its setter raises no change notice of its own.
        /// </summary>
        public ObservableCollection<SplashModel> MyItemsSource { get; set; }
        public IndexViewModel(Index page)
        {
            _page = page;
            // LoadBanner is async void, so control comes back here at its first pending await and
            // the commands below are usually assigned before any banner arrives.
            LoadBanner();

            ClickCommand = new Command((parameter) =>
            {
                ClickCommandEvent(parameter);
            });

            BannerCommand = new Command((parameter) =>
            {
                SplashModel model = parameter as SplashModel;

                // Either a link or intro text is enough; a banner with only Introduce still opens,
                // passing its empty or null HyperLink along, while one with both blank does
                // nothing.
                if (!String.IsNullOrWhiteSpace(model.HyperLink) || !String.IsNullOrWhiteSpace(model.Introduce))
                {
                    page.Navigation.PushAsync(new WebView(model.Title, model.HyperLink, model.Introduce));
                }
            });

            DetailCommand = new Command((parameter) =>
            {
                RecommendModel model = parameter as RecommendModel;

                // The three checks are separate exact, case-sensitive string comparisons; a table
                // name matching none of them pushes no page.
                if (model.TableObject == "CMSExtend_Train")
                {
                    page.Navigation.PushAsync(new DALVANIX.Modules.Train.Detail(model.InstanceObject));
                }

                if (model.TableObject == "CMSExtend_Activity")
                {
                    page.Navigation.PushAsync(new DALVANIX.Modules.Activity.Detail(model.InstanceObject));
                }

                if (model.TableObject == "CMSExtend_Film")
                {
                    page.Navigation.PushAsync(new DALVANIX.Modules.Film.Detail(model.InstanceObject));
                }
            });
        }

        public async void LoadBanner()
        {
            // The argument is a fixed identifier sent unchanged to the service.
            var ret = await App.ServiceManager.SearchBannerList("62c66c02-8d62-46e6-94b8-d96e92aecf93");

            ObservableCollection<SplashModel> splashList = new ObservableCollection<SplashModel>();

            foreach (Sys_Banner banner in ret)
            {
                // Banners with a null or empty image path are dropped entirely, so the carousel
                // can hold fewer items than the service returned.
                if (!String.IsNullOrEmpty(banner.BannerImage))
                {
                    SplashModel m = new SplashModel();
                    m.SortID = banner.SortID;

                    var uri = banner.BannerImage;

                    // The scheme test looks anywhere in the string, not just at the start; a
                    // relative path such as "upload/a.jpg" becomes App.FileUrl followed by
                    // "upload/a.jpg".
                    if (!uri.Contains("http://") && !uri.Contains("https://"))
                    {
                        uri = App.FileUrl + uri;
                    }

                    // A path that does not parse leaves this banner without a picture.
                    m.Source = Uri.TryCreate(uri, UriKind.Absolute, out Uri imageUri) ? ImageSource.FromUri(imageUri) : null;
                    m.Title = banner.Remark;
                    m.HyperLink = banner.HyperLink;
                    m.Introduce = banner.Introduce;
                    // Items keep the order the service returned; SortID is copied but the list is
                    // not reordered by it here.
                    splashList.Add(m);
                }
            }

            // The carousel bound to the old value is told of the new list.
            this.MyItemsSource = splashList;
            OnPropertyChanged(nameof(MyItemsSource));
        }

        /// <summary>
        /// Every branch is tested in turn with exact matches, so an unknown key, or a parameter
        /// that is not a string and so gives a null name, pushes nothing. Some keys share a target:
        /// module_whhd and module_whcg both open Activity.Index, both zwgk keys open
        /// GovPublish.Index, and both whda keys open Dossier.Index.
        /// </summary>
        async void ClickCommandEvent(object parameter)
        {
            var name = parameter as string;

            if (name == "module_whhd")
            {
                await _page.Navigation.PushAsync(new DALVANIX.Modules.Activity.Index());
            }

            if (name == "module_pxcy")
            {
                await _page.Navigation.PushAsync(new DALVANIX.Modules.Train.Index());
            }

            if (name == "module_tsfw")
            {
                await _page.Navigation.PushAsync(new DALVANIX.Modules.Book.Index());
            }

            if (name == "module_ysjc")
            {
                await _page.Navigation.PushAsync(new DALVANIX.Modules.Film.Index());
            }

            if (name == "module_whzx")
            {
                await _page.Navigation.PushAsync(new DALVANIX.Modules.Information.Index());
            }

            if (name == "module_zwgk")
            {
                await _page.Navigation.PushAsync(new GovPublish.Index());
            }

            if (name == "module_whda")
            {
                await _page.Navigation.PushAsync(new Dossier.Index());
            }

            if (name == "module_fywh")
            {
                await _page.Navigation.PushAsync(new Heritage.Index());
            }

            if (name == "module_whcg")
            {
                await _page.Navigation.PushAsync(new DALVANIX.Modules.Activity.Index());
            }

            if (name == "module_cg")
            {
                await _page.Navigation.PushAsync(new DALVANIX.Modules.Stadium.Index());
            }

            if (name == "module_gxgc")
            {
                // The module2_ keys and this one open list pages directly, each given a fixed
                // category identifier, a fixed title and empty strings for the remaining
                // arguments.
                await _page.Navigation.PushAsync(new DALVANIX.Modules.Share.List("dfc2c2c6-18be-4750-aac2-8293df843f79", "共享工程","",""));
            }

            if (name == "module2_ysxt")
            {
                await _page.Navigation.PushAsync(new DALVANIX.Modules.Train.List("a047ac1e-e67a-4349-8b68-8e4602bc21ba", "艺术学堂", "", ""));
            }

            if (name == "module2_mxjc")
            {
                // This list constructor takes six arguments: identifier, title and four empty
                // strings.
                await _page.Navigation.PushAsync(new DALVANIX.Modules.Activity.List("763149d1-4390-4200-8b32-1f6ac71d3666", "梦想剧场", "", "", "",""));
            }

            if (name == "module2_ysjc")
            {
                await _page.Navigation.PushAsync(new DALVANIX.Modules.Film.List("f61a924f-53d9-4fe0-9435-c052f0431fe2", "影视剧场", "", ""));
            }

            if (name == "module2_zwgk")
            {
                await _page.Navigation.PushAsync(new GovPublish.Index());
            }

            if (name == "module2_tscx")
            {
                // Unlike the other lists, this one is given an empty identifier and only a title.
                await _page.Navigation.PushAsync(new DALVANIX.Modules.Book.WXFWList("", "文献服务", "", ""));
            }

            if (name == "module2_whdt")
            {
                await _page.Navigation.PushAsync(new DALVANIX.Modules.CMS.List("fde9f599-8626-46c8-95e0-465027caed72", "文化动态", "", ""));
            }

            if (name == "module2_yctd")
            {
                await _page.Navigation.PushAsync(new Works.Index());
            }

            if (name == "module2_whda")
            {
                await _page.Navigation.PushAsync(new Dossier.Index());
            }

        }
    }
}
