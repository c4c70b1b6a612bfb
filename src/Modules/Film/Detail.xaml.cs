/*
 * Code-behind for a film detail page. The constructor starts an unawaited load that fetches the
 * film by id, fills the counters, title and HTML introduction, and sets the reservation button's
 * label and colour from the film's date window and seat counts. Until that load returns, the
 * shared FilmEntity field is null. Taps reach the page in two ways: the submit button's Clicked
 * handler, and a nested view model whose string-keyed command calls the private favourite, like,
 * dislike and comment methods. Every remote action shows the busy indicator while it waits and
 * then reports the outcome as a toast.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.Film
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Detail : ContentPage
    {
        /// <summary>
        /// Set only by LoadData, and stays null until the service call returns. Both the submit
        /// handler and the nested view model read it, so it is effectively shared state for the
        /// whole page.
        /// </summary>
        DALVANIX.Models.CMSExtend_Film FilmEntity;
        public Detail(String id)
		{
			InitializeComponent ();

            NavigationPage.SetHasNavigationBar(this, false);
            // The view model keeps a reference to this page so its command can reach the private
            // action methods and the FilmEntity field.
            BindingContext = new DetailViewModel(this);

            // LoadData runs without being awaited, so FilmEntity stays null until the service call
            // returns. The tap handlers below all read FilmEntity, so they wait for it.
            LoadData(id);

            // Subscribed after LoadData starts. LoadData runs synchronously up to its first await,
            // so the handler is attached before any network result can change the button.
            btn_submit.Clicked += Btn_submit_Clicked;
		}

        void Btn_submit_Clicked(object sender, EventArgs e)
        {
            var btn = sender as Button;
            // The button's label doubles as its state. LoadData sets this label only inside the
            // reservation window when LimitNum is non-zero and seats remain, so every other state
            // makes the click do nothing.
            if (btn.Text== "我要预约")
            {
                Order();
            }
        }
        /// <summary>
        /// Async void, so the constructor cannot observe its completion or its exceptions. The busy
        /// indicator is turned on before the fetch and off right after it.
        /// </summary>
        async void LoadData(String id)
        {
            LoadControl.IsRunning = true;
            FilmEntity = await App.ServiceManager.SearchFilmEntity(id);
            LoadControl.IsRunning = false;

            if (FilmEntity != null)
            {
                // Both ends are inclusive, while the two later checks use strict comparisons. With
                // ordered dates, the three checks therefore never overlap: a film ending exactly
                // now still counts as open.
                if (DateTime.Now >= FilmEntity.FilmBeginDate && DateTime.Now <= FilmEntity.FilmEndDate)
                {
                    // A LimitNum of zero means no reservation cap. The button shows a label that
                    // does not match the one Btn_submit_Clicked looks for, so tapping it does
                    // nothing.
                    if (FilmEntity.LimitNum == 0)
                    {
                        btn_submit.Text = "无需预约";
                        btn_submit.TextColor = Color.White;
                        btn_submit.BackgroundColor = Color.FromHex("#fb7a52");
                    }
                    else
                    {
                        // Remaining seats. For example, LimitNum 50 and JoinNum 48 gives 2, which
                        // enables reservation. JoinNum 50 gives 0, and JoinNum 52 gives a negative
                        // number; both fall through to the full state.
                        var canOrderNum = FilmEntity.LimitNum - FilmEntity.JoinNum;
                        if (canOrderNum > 0)
                        {
                            btn_submit.Text = "我要预约";
                            btn_submit.TextColor = Color.White;
                            btn_submit.BackgroundColor = Color.FromHex("#fb7a52");
                        }
                        else
                        {
                            btn_submit.Text = "预约已满";
                            btn_submit.TextColor = Color.White;
                            btn_submit.BackgroundColor = Color.FromHex("#e8b88f");
                        }
                    }
                }

                // Runs independently of the window check above. If the begin date were after the
                // end date, both this and the next block could match, and the later assignment
                // would win.
                if (DateTime.Now > FilmEntity.FilmEndDate)
                {
                    btn_submit.Text = "已结束";
                    btn_submit.TextColor = Color.White;
                    btn_submit.BackgroundColor =Color.FromHex("#808080");
                }

                if (DateTime.Now < FilmEntity.FilmBeginDate)
                {
                    btn_submit.Text = "预告中";
                    btn_submit.TextColor = Color.White;
                    btn_submit.BackgroundColor = Color.FromHex("#e22335");
                }

                // The same four counter labels are rebuilt in Zan and Cai after a local increment.
                // Changes to their format must be made in all three places.
                lbl_view.Text = "浏览" + FilmEntity.ClickNum;
                lbl_zan.Text = "赞" + FilmEntity.LikeNum;
                lbl_cai.Text = "踩" + FilmEntity.UnLikeNum;
                lbl_comment.Text = "评论" + FilmEntity.CommentNum;

                // Overwrites the stored image path with the small-image form. Shouchang and Order
                // later send this converted value to the service, not the original.
                FilmEntity.FilmImage=Helper.ImageHelper.GetSmallImage(FilmEntity.FilmImage);
                lbl_title.Text = FilmEntity.FilmName;
                var htmlSource = new HtmlWebViewSource();
                // The introduction is treated as raw HTML and rendered directly in the web view.
                htmlSource.Html = FilmEntity.FilmIntroduce;
                myWebView.Source = htmlSource;
            }
            else
            {
                // A null result is taken to mean the film no longer exists. The page tells the
                // user and removes itself from the navigation stack.
                DependencyService.Get<Extended.IToast>().ShortAlert("该信息已不存在！");
                await Navigation.PopAsync();
            }

        }
        /// <summary>
        /// Reached only through the view model, which has already checked that FilmEntity is
        /// loaded. The login token is checked locally before calling the service.
        /// </summary>
        private async void Shouchang()
        {
            if (!String.IsNullOrEmpty(App.Token))
            {
                LoadControl.IsRunning = true;
                var result = await App.ServiceManager.Shoucang(App.Token, "Film", FilmEntity.CategoryID, FilmEntity.FilmID, FilmEntity.FilmName, FilmEntity.FilmImage, "");
                LoadControl.IsRunning = false;

                // IsSuccess reports only whether the call went through. The favourite outcome is
                // carried as a numeric code in Message: 1 succeeded, 0 failed, -1 not logged in,
                // -3 already saved, -4 wrong account type. Any other code gets a generic failure
                // toast.
                if (result.IsSuccess)
                {
                    if (result.Message == "1")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("收藏成功！");
                    }
                    else if (result.Message == "0")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("注意：收藏失败，请稍后重试!");
                    }
                    else if (result.Message == "-1")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("您还未登录，请先登录！");
                    }
                    else if (result.Message == "-3")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("您已收藏过，去我的收藏看看吧！");
                    }
                    else if (result.Message == "-4")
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
                    // On a failed call, Message holds an error description, so it is appended to
                    // the toast.
                    DependencyService.Get<Extended.IToast>().ShortAlert("注意：收藏失败！" + result.Message);
                }
            }
            else
            {
                DependencyService.Get<Extended.IToast>().ShortAlert("您还未登录！");
            }

        }
        /// <summary>
        /// No login check. The service call takes only the module name and the film id.
        /// </summary>
        private async void Zan()
        {
            LoadControl.IsRunning = true;
            var result = await App.ServiceManager.Zan("Film", FilmEntity.FilmID);
            LoadControl.IsRunning = false;

            if (result.IsSuccess)
            {
                // The like count is bumped locally instead of reloading from the service, so it
                // can drift from the server's value if others like the film at the same time.
                FilmEntity.LikeNum =FilmEntity.LikeNum + 1;
                lbl_view.Text = "浏览" + FilmEntity.ClickNum;
                lbl_zan.Text = "赞" + FilmEntity.LikeNum;
                lbl_cai.Text = "踩" + FilmEntity.UnLikeNum;
                lbl_comment.Text = "评论" + FilmEntity.CommentNum;
                DependencyService.Get<Extended.IToast>().ShortAlert("点赞成功！");
            }
            else
            {
                DependencyService.Get<Extended.IToast>().ShortAlert("注意：点赞失败！");
            }
        }
        private async void Cai()
        {
            LoadControl.IsRunning = true;
            var result = await App.ServiceManager.Cai("Film", FilmEntity.FilmID);
            LoadControl.IsRunning = false;

            if (result.IsSuccess)
            {
                // Same local-increment approach as Zan, applied to the dislike count.
                FilmEntity.UnLikeNum = FilmEntity.UnLikeNum + 1;
                lbl_view.Text = "浏览" + FilmEntity.ClickNum;
                lbl_zan.Text = "赞" + FilmEntity.LikeNum;
                lbl_cai.Text = "踩" + FilmEntity.UnLikeNum;
                lbl_comment.Text = "评论" + FilmEntity.CommentNum;
                DependencyService.Get<Extended.IToast>().ShortAlert("倒彩成功！");
            }
            else
            {
                DependencyService.Get<Extended.IToast>().ShortAlert("注意：倒彩失败！");
            }
        }

        private async void Comment()
        {
            // Passes the category, a section title, the table name, the film id and the name, so
            // the comment page can attach comments to this record.
            await Navigation.PushAsync(new Modules.CMS.Comment(FilmEntity.CategoryID, "影视剧场", "CMSExtend_Film", FilmEntity.FilmID, FilmEntity.FilmName));
        }

        /// <summary>
        /// Asks for confirmation before checking the token, so a logged-out user confirms first and
        /// only then sees the not-logged-in toast.
        /// </summary>
        private async void Order()
        {
            var answer =await DisplayAlert("操作提示", "您确定进行预约操作吗？", "确定", "取消");
            if (!answer)
            {
                return;
            }

            if (!String.IsNullOrEmpty(App.Token))
            {
                LoadControl.IsRunning = true;
                // FilmTime is sent as its default ToString form, so its text format follows the
                // current culture.
                var result = await App.ServiceManager.Order(App.Token, "Film", FilmEntity.CategoryID, FilmEntity.FilmID, FilmEntity.FilmName, FilmEntity.FilmImage, FilmEntity.FilmTime.ToString(), "");
                LoadControl.IsRunning = false;

                if (result.IsSuccess)
                {
                    // Uses the same code scheme as Shouchang, plus codes for order-specific
                    // refusals: -2 full, -9 outside the signup period, -10 and -11 too many
                    // reservations platform-wide or per section, -12 blacklisted.
                    if (result.Message == "1")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("预约成功！");
                    }
                    else if (result.Message == "0")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("注意：预约失败，请稍后重试！");
                    }
                    else if (result.Message == "-1")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("您还未登录，请先登录！");
                    }
                    else if (result.Message == "-2")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("注意：该预约人数已满，无法继续预约！");
                    }
                    else if (result.Message == "-3")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("您已预约过，去我的文化行看看吧！");
                    }
                    else if (result.Message == "-4")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("请用个人用户身份登录预约！");
                    }
                    else if (result.Message == "-9")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("不在报名时间内，无法进行报名操作！");
                    }
                    else if (result.Message == "-10")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("您在平台预约次数过多，请先参与活动！");
                    }
                    else if (result.Message == "-11")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("您在该栏目下预约次数过多，请先参与活动！");
                    }
                    else if (result.Message == "-12")
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("您有不良使用记录，已被例入黑名单，请与管理员联系！");
                    }
                    else
                    {
                        DependencyService.Get<Extended.IToast>().ShortAlert("操作失败,请稍后重试！");
                    }
                }
                else
                {
                    DependencyService.Get<Extended.IToast>().ShortAlert("注意：预约失败！" + result.Message);
                }
            }
            else
            {
                DependencyService.Get<Extended.IToast>().ShortAlert("您还未登录！");
            }

        }
        //网页开始导航事件
        private void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
           
        }

        //网页结束导航事件
        private void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
         
        }


        /// <summary>
        /// Bound as the page's BindingContext. The XAML passes each button's name as the command
        /// parameter.
        /// </summary>
        public class DetailViewModel : Helper.ObservableObject
        {
            public Command ClickCommand
            {
                get;
                set;
            }

            public DetailViewModel(Detail page)
            {
                // Dispatches on the parameter string. A non-string parameter becomes null and
                // matches nothing.
                ClickCommand = new Command((parameter) =>
                {
                    string command = parameter as string;
                    if (command == "btn_back")
                    {
                        // Back navigation is handled before the null check, so it still works
                        // while the film is loading. The returned task is not awaited.
                        page.Navigation.PopAsync();
                    }
                    // The actions below need the film, which arrives after the page opens.
                    if (page.FilmEntity == null) return;
                    if (command == "btn_wysc")
                    {
                        page.Shouchang();
                    }
                    if (command == "btn_zan")
                    {
                        page.Zan();
                    }
                    if (command == "btn_cai")
                    {
                        page.Cai();
                    }
                    if (command == "btn_comment")
                    {
                        page.Comment();
                    }
                });
            }
        }
    }
}
