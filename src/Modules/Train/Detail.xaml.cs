/*
 * Shows one training item: the page fetches it by id, sets the sign-up button's label and colour
 * from the sign-up window and seat count, fills the counters, title and HTML introduction, and
 * leaves the page when nothing comes back. Favourite, like, dislike and comment are reached
 * through the nested view model's command, while the sign-up button goes straight to Order. Every
 * action reads the shared TrainEntity field, so each depends on LoadData having finished. The view
 * model guards this with a null check, and the button only acts once its label has been set to the
 * sign-up text.
 */
using CarouselView.FormsPlugin.Abstractions;
using DALVANIX.Extended;
using DALVANIX.Helper;
using DALVANIX.Models;
using DALVANIX.Modules.CMS;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.Train
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Detail : ContentPage
    {
        /// <summary>
        /// Null until LoadData's fetch returns; after that it holds the training that every action
        /// reads and that Zan and Cai update in place.
        /// </summary>
        CMSExtend_Train TrainEntity;
        public Detail(string id)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // The view model is given this page so its command can call the private actions and
            // read TrainEntity.
            BindingContext = new DetailViewModel(this);
            // Not awaited: the constructor returns at once and the fetch completes later, which is
            // why TrainEntity can still be null when a button is tapped.
            LoadData(id);
            btn_submit.Clicked += Btn_submit_Clicked;
        }

        private void Btn_submit_Clicked(object sender,EventArgs e)
        {
            // Acts only when LoadData set the label to the open sign-up text; the full,
            // no-sign-up, ended and upcoming labels make a tap do nothing.
            if ((sender as Button).Text== "我要报名")
            {
                Order();
            }
        }

        private async void LoadData(string id)
        {
            LoadControl.IsRunning = true;
            TrainEntity = await App.ServiceManager.SearchTrainEntity(id);
            LoadControl.IsRunning = false;
            if (TrainEntity!=null)
            {
                // Inside the window the seat count decides the label. Example: LimitNum 30 and
                // JoinNum 30 gives 0 free seats and the full label; JoinNum 29 gives 1 and the
                // open label. A LimitNum of 0 skips the seat check and shows the no-sign-up-needed
                // label.
                if (DateTime.Now>= TrainEntity.TrainSignBeginTime && DateTime.Now<= TrainEntity.TrainSignEndTime)
                {
                    if (TrainEntity.LimitNum != 0)
                    {
                        if (TrainEntity.LimitNum - TrainEntity.JoinNum > 0)
                        {
                            btn_submit.Text = "我要报名";
                            btn_submit.TextColor = Color.White;
                            btn_submit.BackgroundColor = Color.FromHex("#fb7a52");
                        }
                        else
                        {
                            btn_submit.Text = "报名已满";
                            btn_submit.TextColor = Color.White;
                            btn_submit.BackgroundColor = Color.FromHex("#e8b88f");
                        }
                    }
                    else
                    {
                        btn_submit.Text = "无需报名";
                        btn_submit.TextColor = Color.White;
                        btn_submit.BackgroundColor = Color.FromHex("#fb7a52");
                    }
                }
                // Outside the window these two checks replace the label; the upcoming check runs
                // last, so it wins if both were to hold.
                if (DateTime.Now>TrainEntity.TrainSignEndTime)
                {
                    btn_submit.Text = "报名已结束";
                    btn_submit.TextColor = Color.White;
                    btn_submit.BackgroundColor = Color.FromHex("#808080");
                }
                if (DateTime.Now < TrainEntity.TrainSignBeginTime)
                {
                    btn_submit.Text = "报名预告中";
                    btn_submit.TextColor = Color.White;
                    btn_submit.BackgroundColor = Color.FromHex("#e22335");
                }
                lbl_view.Text = "浏览" + TrainEntity.ClickNum;
                lbl_zan.Text = "赞" + TrainEntity.LikeNum;
                lbl_cai.Text = "踩" + TrainEntity.UnLikeNum;
                lbl_comment.Text = "评论" + TrainEntity.CommentNum;
                // Swapped for the small version before any action can run, so Shouchang and Order
                // send this reduced image to the server.
                TrainEntity.TrainImage = ImageHelper.GetSmallImage(TrainEntity.TrainImage);
                lbl_title.Text = TrainEntity.TrainTitle;
                // The introduction is HTML, so it is rendered in the web view rather than in a
                // label.
                HtmlWebViewSource htmlSource = new HtmlWebViewSource();
                htmlSource.Html = TrainEntity.TrainIntroduce;
                myWebView.Source = htmlSource;
            }
            else
            {
                // A null result means the item is gone: a short toast is shown, then the page is
                // popped.
                DependencyService.Get<IToast>().ShortAlert("该信息已不存在！");
                await Navigation.PopAsync();
            }
        }
        private async void Shouchang()
        {
            // Without a token no request is sent and only a not-logged-in toast appears.
            if (!string.IsNullOrEmpty(App.Token))
            {
                LoadControl.IsRunning = true;
                ReturnMessage result = await App.ServiceManager.Shoucang(App.Token, "Train", TrainEntity.CategoryID, TrainEntity.TrainID, TrainEntity.TrainTitle, TrainEntity.TrainImage,"");
                LoadControl.IsRunning = false;
                // IsSuccess covers the call itself, and Message then carries a status code. Each
                // known code gets its own toast, and any unknown code falls to a generic retry
                // message.
                if (result.IsSuccess)
                {
                    if (result.Message == "1")
                    {
                        DependencyService.Get<IToast>().ShortAlert("收藏成功！");
                    }
                    else if (result.Message == "0")
                    {
                        DependencyService.Get<IToast>().ShortAlert("注意：收藏失败，请稍后重试!");
                    }
                    else if (result.Message == "-1")
                    {
                        DependencyService.Get<IToast>().ShortAlert("您还未登录，请先登录！");
                    }
                    else if (result.Message == "-3")
                    {
                        DependencyService.Get<IToast>().ShortAlert("您已收藏过，去我的收藏看看吧！");
                    }
                    else if (result.Message == "-4")
                    {
                        DependencyService.Get<IToast>().ShortAlert("请用个人用户身份登录收藏！");
                    }
                    else
                    {
                        DependencyService.Get<IToast>().ShortAlert("操作失败,请稍后重试！");
                    }
                }
                else
                {
                    // On a failed call the server's message is appended to the failure text.
                    DependencyService.Get<IToast>().ShortAlert("注意：收藏失败！" + result.Message);
                }
            }
            else
            {
                DependencyService.Get<IToast>().ShortAlert("您还未登录！");
            }
        }
        /// <summary>
        /// Needs no token. On success the like count is raised locally instead of being fetched
        /// again, and all four counter labels are rewritten even though only the like label
        /// changes.
        /// </summary>
        private async void Zan()
        {
            LoadControl.IsRunning = true;
            ReturnMessage result = await App.ServiceManager.Zan("Train", TrainEntity.TrainID);
            LoadControl.IsRunning = false;
            if (result.IsSuccess)
            {
                TrainEntity.LikeNum = TrainEntity.LikeNum + 1;
                lbl_view.Text = "浏览" + TrainEntity.ClickNum;
                lbl_zan.Text = "赞" + TrainEntity.LikeNum;
                lbl_cai.Text = "踩" + TrainEntity.UnLikeNum;
                lbl_comment.Text = "评论" + TrainEntity.CommentNum;
                DependencyService.Get<IToast>().ShortAlert("点赞成功！");
            }
            else
            {
                DependencyService.Get<IToast>().ShortAlert("注意：点赞失败！");
            }
        }
        /// <summary>
        /// Mirrors Zan for the dislike counter: the same service call shape, a local increment on
        /// success, and a refresh of every counter label.
        /// </summary>
        private async void Cai()
        {
            LoadControl.IsRunning = true;
            ReturnMessage result = await App.ServiceManager.Cai("Train", TrainEntity.TrainID);
            LoadControl.IsRunning = false;
            if (result.IsSuccess)
            {
                TrainEntity.UnLikeNum = TrainEntity.UnLikeNum + 1;
                lbl_view.Text = "浏览" + TrainEntity.ClickNum;
                lbl_zan.Text = "赞" + TrainEntity.LikeNum;
                lbl_cai.Text = "踩" + TrainEntity.UnLikeNum;
                lbl_comment.Text = "评论" + TrainEntity.CommentNum;
                DependencyService.Get<IToast>().ShortAlert("倒彩成功！");
            }
            else
            {
                DependencyService.Get<IToast>().ShortAlert("注意：倒彩失败！");
            }
        }
        private async void Comment()
        {
            // Opens the comment page for this training, passing its category, a section title, the
            // entity type name, its id and its title.
            await Navigation.PushAsync(new Comment(TrainEntity.CategoryID, "培训创研", "CMSExtend_Train", TrainEntity.TrainID, TrainEntity.TrainTitle));
        }

        private async void Order()
        {
            // The user must confirm first; cancelling returns before the token check or any
            // spinner.
            bool answer = await DisplayAlert("操作提示", "您确定进行报名操作吗？", "确定", "取消");
            if (!answer)
                return;
            if (!string.IsNullOrEmpty(App.Token))
            {
                LoadControl.IsRunning = true;
                // The start time is sent as DateTime.ToString(), so its format follows the
                // device's current culture.
                ReturnMessage result = await App.ServiceManager.Order(App.Token, "Train", TrainEntity.CategoryID, TrainEntity.TrainID, TrainEntity.TrainTitle, TrainEntity.TrainImage, TrainEntity.TrainBeginTime.ToString(),"");
                LoadControl.IsRunning = false;
                // Same pattern as Shouchang with more codes, such as a full training, a closed
                // window, too many sign-ups and a blacklist. The server can refuse even when the
                // button showed the open label.
                if (result.IsSuccess)
                {
                    if (result.Message == "1")
                    {
                        DependencyService.Get<IToast>().ShortAlert("报名成功！");
                    }
                    else if (result.Message == "0")
                    {
                        DependencyService.Get<IToast>().ShortAlert("注意：报名失败，请稍后重试！");
                    }
                    else if (result.Message == "-1")
                    {
                        DependencyService.Get<IToast>().ShortAlert("您还未登录，请先登录！");
                    }
                    else if (result.Message == "-2")
                    {
                        DependencyService.Get<IToast>().ShortAlert("注意：该培训报名人数已满，无法继续报名！");
                    }
                    else if (result.Message == "-3")
                    {
                        DependencyService.Get<IToast>().ShortAlert("您已报名过，去我的预约中看看吧！");
                    }
                    else if (result.Message == "-4")
                    {
                        DependencyService.Get<IToast>().ShortAlert("请用个人用户身份登录报名！");
                    }
                    else if (result.Message == "-9")
                    {
                        DependencyService.Get<IToast>().ShortAlert("不在报名时间内，无法进行报名操作！");
                    }
                    else if (result.Message == "-10")
                    {
                        DependencyService.Get<IToast>().ShortAlert("您在平台报名次数过多，请先参与活动！");
                    }
                    else if (result.Message == "-11")
                    {
                        DependencyService.Get<IToast>().ShortAlert("您在该栏目下报名次数过多，请先参与活动！");
                    }
                    else if (result.Message == "-12")
                    {
                        DependencyService.Get<IToast>().ShortAlert("您有不良使用记录，已被例入黑名单，请与管理员联系！");
                    }
                    else
                    {
                        DependencyService.Get<IToast>().ShortAlert("操作失败,请稍后重试！");
                    }
                }
                else
                {
                    DependencyService.Get<IToast>().ShortAlert("注意：报名失败！" + result.Message);
                }
            }
            else
            {
                DependencyService.Get<IToast>().ShortAlert("您还未登录！");
            }
        }

        private void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
        }
        private void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
        }

        /// <summary>
        /// Connects the XAML buttons to the page: each button passes its name as the command
        /// parameter.
        /// </summary>
        public class DetailViewModel : ObservableObject
        {
            public Command ClickCommand { get; set; }
            public DetailViewModel(Detail page)
            {
                ClickCommand = new Command((parameter) =>
                {
                    string param = parameter as string;
                    if (param == "btn_back")
                    {
                        // No return follows, but btn_back matches none of the later names, so only
                        // the pop runs. It is also the one action allowed before the training
                        // arrives.
                        page.Navigation.PopAsync();
                    }
                    // The actions below need the training, which arrives after the page opens.
                    if (page.TrainEntity == null) return;
                    if (param == "btn_wysc")
                    {
                        // The actions are async void, so the command returns at once without
                        // waiting for them.
                        page.Shouchang();
                        return;
                    }
                     if (param == "btn_zan")
                    {
                        page.Zan();
                        return;
                    }
                    if (param == "btn_cai")
                    {
                        page.Cai();
                        return;
                    }
                    if (param == "btn_comment")
                    {
                        page.Comment();
                        return;
                    }
                });
            }
        }

    }
}
