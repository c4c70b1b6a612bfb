/*
 * Shows one heritage item on a page: the constructor binds a nested view model and starts loading
 * the item by id, and LoadData fills the title and an HTML web view or, when the service returns
 * nothing, shows a toast and pops the page. Button taps reach the view model's ClickCommand, which
 * routes a string parameter either to going back or to Shouchang, Zan, Cai and Comment. Those four
 * read the HeritageEntity field that the load stores, so the command skips them until it is set.
 * Around each service call, LoadControl's spinner is turned on before the await and off after it.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALVANIX.Models;
using FFImageLoading.Forms;
using DALVANIX.Helper;

namespace DALVANIX.Modules.Heritage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Detail : ContentPage
    {
        /// <summary>
        /// Set only by LoadData; stays null until the search completes, and stays null if the
        /// search returns null.
        /// </summary>
        CMSExtend_Heritage HeritageEntity;
        public Detail(string id)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // The view model holds this page so its command can call the page's private action
            // methods.
            BindingContext = new DetailViewModel(this);

            // LoadData is async void and is not awaited, so the constructor returns before
            // HeritageEntity is set; taps that arrive while it is still null do nothing.
            LoadData(id);
        }

        private async void LoadData(string id)
        {
            LoadControl.IsRunning = true;
            HeritageEntity = await App.ServiceManager.SearchHeritageEntity(id);
            LoadControl.IsRunning = false;

            if (HeritageEntity != null)
            {
                // The stored image is replaced by the ImageHelper result before anything else
                // reads it, so the value later passed to Shoucang is this converted one, not the
                // one the service returned.
                HeritageEntity.HeritageImage = ImageHelper.GetSmallImage(HeritageEntity.HeritageImage);
                lbl_title.Text = HeritageEntity.HeritageName;
                // The introduction is treated as raw HTML and rendered directly in the web view.
                myWebView.Source = new HtmlWebViewSource()
                {
                    Html = HeritageEntity.HeritageIntroduce,
                };
            }
            else
            {
                DependencyService.Get<Extended.IToast>().ShortAlert("该信息已不存在！");
                // With nothing to show, the page removes itself from the navigation stack right
                // after the toast.
                await this.Navigation.PopAsync();
            }
        }

        public class DetailViewModel : DALVANIX.Helper.ObservableObject
        {
            public Command ClickCommand { set; get; }

            public DetailViewModel(Detail page)
            {
                // The parameter is compared against fixed names; a non-string parameter becomes
                // null through the as cast and matches none of them. Going back works even before
                // the item has loaded.
                this.ClickCommand = new Command((parameter) =>
                {
                    string parameterName = parameter as string;

                    if (parameterName == "btn_back")
                    {
                        page.Navigation.PopAsync(); ;
                    }
                    // The actions below need the heritage item, which arrives after the page opens.
                    if (page.HeritageEntity == null) return;
                    if (parameterName == "btn_wysc")
                    {
                        page.Shouchang();
                    }
                    if (parameterName == "btn_zan")
                    {
                        page.Zan();
                    }
                    if (parameterName == "btn_cai")
                    {
                        page.Cai();
                    }
                    if (parameterName == "btn_comment")
                    {
                        page.Comment();
                    }
                });
            }
        }

        /// <summary>
        /// 收藏
        /// </summary>
        private async void Shouchang()
        {
            // A null or empty App.Token skips the service call entirely and only shows a toast.
            if (!string.IsNullOrEmpty(App.Token))
            {
                //收藏
                LoadControl.IsRunning = true;
                // The same fixed module identifier is also passed by Comment; the last argument is
                // an empty string.
                ReturnMessage returnMessage = await App.ServiceManager.Shoucang(App.Token, "Heritage", "91aaad70-a6f8-4a35-8cc8-a58d9096e4b9", this.HeritageEntity.HeritageID, HeritageEntity.HeritageName, HeritageEntity.HeritageImage, "");
                LoadControl.IsRunning = false;

                // IsSuccess only says the call went through; Message then carries a code: 1, 0,
                // -1, -3 and -4 each get their own toast, and any other value falls back to a
                // generic failure toast.
                if (returnMessage.IsSuccess)
                {
                    if (returnMessage.Message == "1")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("收藏成功！");
                    }
                    else if (returnMessage.Message == "0")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("注意：收藏失败，请稍后重试!");
                    }
                    else if (returnMessage.Message == "-1")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("您还未登录，请先登录！");
                    }
                    else if (returnMessage.Message == "-3")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("您已收藏过，去我的收藏看看吧！");
                    }
                    else if (returnMessage.Message == "-4")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("请用个人用户身份登录收藏！");
                    }
                    else
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("操作失败,请稍后重试！");
                    }
                }
                else
                {
                    // When the call itself fails, the service's Message is appended to the toast
                    // text.
                    DependencyService.Get<Extended.IToast>().ShortAlert("注意：收藏失败！" + returnMessage.Message);
                }
            }
            else
            {
                DependencyService.Get<Extended.IToast>().ShortAlert("您还未登录！");
            }
        }
        /// <summary>
        /// 点赞
        /// </summary>
        private async void Zan()
        {
            LoadControl.IsRunning = true;
            ReturnMessage returnMessage = await App.ServiceManager.Zan("Heritage", this.HeritageEntity.HeritageID);
            LoadControl.IsRunning = false;

            if (returnMessage.IsSuccess)
            {
                // Only the loaded entity's count is raised, and only after the server accepts the
                // call, e.g. 12 becomes 13; a failed call leaves it unchanged.
                this.HeritageEntity.LikeNum = this.HeritageEntity.LikeNum + 1;
                DependencyService.Get<Extended.IToast>().ShortAlert("点赞成功！");
            }
            else
            {
                DependencyService.Get<Extended.IToast>().ShortAlert("注意：点赞失败！");
            }
        }
        /// <summary>
        /// 倒彩
        /// </summary>
        private async void Cai()
        {
            LoadControl.IsRunning = true;
            ReturnMessage returnMessage = await App.ServiceManager.Cai("Heritage", this.HeritageEntity.HeritageID);
            LoadControl.IsRunning = false;

            if (returnMessage.IsSuccess)
            {
                // Works like Zan: UnLikeNum goes up by one only when the call succeeds.
                this.HeritageEntity.UnLikeNum = this.HeritageEntity.UnLikeNum + 1;
                DependencyService.Get<Extended.IToast>().ShortAlert("倒彩成功！");
            }
            else
            {
                DependencyService.Get<Extended.IToast>().ShortAlert("注意：倒彩失败！");
            }
        }

        private async void Comment()
        {
            // Opens the comment page with the same module identifier as Shoucang, plus the entity
            // type name and the item's id and name; no spinner is shown because this only
            // navigates.
            await this.Navigation.PushAsync(new CMS.Comment("91aaad70-a6f8-4a35-8cc8-a58d9096e4b9", "文化遗产", "CMSExtend_Heritage", HeritageEntity.HeritageID, HeritageEntity.HeritageName));
        }

        #region 解决WebView在iOS的激活状态问题
        private void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
        }
        void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
        }

        #endregion
    }
}
