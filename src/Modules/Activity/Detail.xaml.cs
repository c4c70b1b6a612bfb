/*
 * Shows one activity fetched by id and lets the user book, favourite, like, dislike or comment on
 * it. The constructor starts LoadData, which fills ActivityEntity and then sets the counters,
 * title, HTML body and the label and colours of the submit button. Every other action reads that
 * shared field. Header taps reach the page through DetailViewModel, whose ClickCommand dispatches
 * on a string parameter to the private action methods. The submit button is wired directly and
 * books only when its label is the bookable one. Each server call turns LoadControl on while it
 * runs and reports the outcome through an IToast alert.
 */
using System;
using DALVANIX.Extended;
using DALVANIX.Helper;
using DALVANIX.Models;
using DALVANIX.Modules.CMS;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.Activity
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Detail : ContentPage
    {
        /// <summary>
        /// Holds the activity fetched by LoadData and is the state every action method reads. Zan
        /// and Cai raise its counters in place, and LoadData rewrites its image URL.
        /// </summary>
        CMSExtend_Activity ActivityEntity;
        /// <summary>
        /// BindingContext gets the view model first, so ClickCommand is in place for the header
        /// buttons before any data has loaded.
        /// </summary>
        public Detail(string id)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = new DetailViewModel(this);

            // LoadData is async void, so the constructor returns before the entity arrives.
            // ActivityEntity stays null until then, and the view model's actions wait for it.
            LoadData(id);

            // Booking is keyed on the button's label rather than on a separate flag, so the same
            // button serves every state that LoadData can choose.
            btn_submit.Clicked += Btn_submit_Clicked;
        }

        private void Btn_submit_Clicked(object sender, EventArgs e)
        {
            // Only the label set in the bookable branch of LoadData starts Order: before the begin
            // time, LimitNum above zero and places left. Any other label makes the click do
            // nothing.
            if ((sender as Button).Text == "我要预约")
            {
                Order();
            }
        }
        /// <summary>
        /// Fetches the activity, then derives the submit button's label and colour from
        /// ActivityState, the current time and the booking counts before filling the text fields.
        /// </summary>
        private async void LoadData(string id)
        {
            LoadControl.IsRunning = true;
            ActivityEntity = await App.ServiceManager.SearchActivityEntity(id);

            LoadControl.IsRunning = false;

            // A null result ends in a toast saying the item no longer exists, and the page pops
            // itself.
            if (ActivityEntity != null)
            {
                // For the normal state the button is chosen by time. Any other state text is shown
                // on the button exactly as received, greyed out.
                if (ActivityEntity.ActivityState == "正常")
                {
                    // These are three separate ifs, each reading DateTime.Now again. The window is
                    // inclusive at both ends, and only the before-begin branch can produce the
                    // bookable label.
                    if (DateTime.Now >= ActivityEntity.ActivityBeginTime && DateTime.Now <= ActivityEntity.ActivityEndTime)
                    {
                        btn_submit.Text = "活动进行中";
                        btn_submit.TextColor = Color.White;
                        btn_submit.BackgroundColor = Color.FromHex("#e22335");
                    }
                    if (DateTime.Now > ActivityEntity.ActivityEndTime)
                    {
                        btn_submit.Text = "活动已结束";
                        btn_submit.TextColor = Color.White;
                        btn_submit.BackgroundColor = Color.FromHex("#808080");
                    }
                    if (DateTime.Now < ActivityEntity.ActivityBeginTime)
                    {
                        // A LimitNum of zero gets its own label and is never bookable. Otherwise
                        // free places are LimitNum minus JoinNum. With 30 and 28 the result is 2,
                        // so the bookable label is set. With 30 and 30 it is 0, and the full label
                        // is shown.
                        if (ActivityEntity.LimitNum == 0)
                        {
                            btn_submit.Text = "无需预约";
                            btn_submit.TextColor = Color.White;
                            btn_submit.BackgroundColor = Color.FromHex("#fb7a52");
                        }
                        else
                        {
                            if (ActivityEntity.LimitNum - ActivityEntity.JoinNum > 0)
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
                }
                else
                {
                    btn_submit.Text = ActivityEntity.ActivityState;
                    btn_submit.TextColor = Color.White;
                    btn_submit.BackgroundColor = Color.FromHex("#808080");

                }

                // Each label is a fixed prefix followed by the count. Zan and Cai rebuild the same
                // four texts after changing a count.
                lbl_view.Text = "浏览"+ActivityEntity.ClickNum;
                lbl_zan.Text = "赞" +ActivityEntity.LikeNum;
                lbl_cai.Text = "踩"+ ActivityEntity.UnLikeNum;
                lbl_comment.Text = "评论"+ ActivityEntity.CommentNum;

                // The URL is replaced inside the entity itself with ImageHelper's small-image
                // form. The later favourite and booking calls therefore send this form, not the
                // fetched one.
                ActivityEntity.ActivityImageUrl = ImageHelper.GetSmallImage(ActivityEntity.ActivityImageUrl);

                lbl_title.Text = ActivityEntity.ActivityTitle;

                // The introduction field is handed to the web view as raw HTML.
                var webSource = new HtmlWebViewSource();
                webSource.Html = ActivityEntity.ActivityIntroduce;
                myWebView.Source = webSource;
            }
            else
            {
                DependencyService.Get<IToast>().ShortAlert("该信息已不存在！");
                await Navigation.PopAsync(); 
            }
        }


        /// <summary>
        /// Saves the activity to the user's favourites. With no token, no request is sent. When
        /// IsSuccess is true, Message holds a code: 1 saved, 0 failed, -1 not logged in, -3 already
        /// saved, -4 wrong account type, and any other value gets a generic failure toast. When
        /// IsSuccess is false, the Message text is appended to the failure toast.
        /// </summary>
        private async void Shouchang()
        {
            if (!string.IsNullOrEmpty(App.Token))
            {
                LoadControl.IsRunning = true;
                ReturnMessage returnMessage = await App.ServiceManager.Shoucang(App.Token, "Activity", ActivityEntity.CategoryID, ActivityEntity.ActivityID, ActivityEntity.ActivityTitle, ActivityEntity.ActivityImageUrl, "");
                LoadControl.IsRunning = false;

                if (returnMessage.IsSuccess)
                {

                    if (returnMessage.Message == "1")
                    {
                        DependencyService.Get<IToast>().ShortAlert("收藏成功！");
                    }
                    else if (returnMessage.Message == "0")
                    {
                        DependencyService.Get<IToast>().ShortAlert("注意：收藏失败，请稍后重试!");
                    }

                    else if (returnMessage.Message == "-1")
                    {
                        DependencyService.Get<IToast>().ShortAlert("您还未登录，请先登录！");
                    }
                    else if (returnMessage.Message == "-3")
                    {
                        DependencyService.Get<IToast>().ShortAlert("您已收藏过，去我的收藏看看吧！");
                    }
                    else if (returnMessage.Message == "-4")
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
                    DependencyService.Get<IToast>().ShortAlert("注意：收藏失败！" + returnMessage.Message);
                }
            }
            else
            {
                DependencyService.Get<IToast>().ShortAlert("您还未登录！");
            }
        }

        /// <summary>
        /// Sends a like with no token check. On success LikeNum is raised by one locally instead of
        /// being refetched, so a loaded count of 12 shows 13. A failure leaves every count
        /// unchanged.
        /// </summary>
        private async void Zan()
        {
            LoadControl.IsRunning= true;
            ReturnMessage returnMessage = await App.ServiceManager.Zan("Activity", ActivityEntity.ActivityID);
            LoadControl.IsRunning = false;

            if (returnMessage.IsSuccess)
            {
                ActivityEntity.LikeNum = ActivityEntity.LikeNum + 1;
                lbl_view.Text = "浏览" + ActivityEntity.ClickNum;
                lbl_zan.Text = "赞" + ActivityEntity.LikeNum;
                lbl_cai.Text = "踩" + ActivityEntity.UnLikeNum;
                lbl_comment.Text = "评论" + ActivityEntity.CommentNum;
                DependencyService.Get<IToast>().ShortAlert("点赞成功！");
            }
            else
            {
                DependencyService.Get<IToast>().ShortAlert("注意：点赞失败！");
            }
        }

        /// <summary>
        /// Mirrors Zan for the dislike count: on success UnLikeNum goes up by one locally, and all
        /// four labels are rebuilt from the entity.
        /// </summary>
        private async void Cai()
        {
            LoadControl.IsRunning = true;
            ReturnMessage returnMessage = await App.ServiceManager.Cai("Activity", ActivityEntity.ActivityID);
            LoadControl.IsRunning = false;

            if (returnMessage.IsSuccess)
            {
                ActivityEntity.UnLikeNum = ActivityEntity.UnLikeNum + 1;
                lbl_view.Text = "浏览" + ActivityEntity.ClickNum;
                lbl_zan.Text = "赞" + ActivityEntity.LikeNum;
                lbl_cai.Text = "踩" + ActivityEntity.UnLikeNum;
                lbl_comment.Text = "评论" + ActivityEntity.CommentNum;
                DependencyService.Get<IToast>().ShortAlert("倒彩成功！");
            }
            else
            {
                DependencyService.Get<IToast>().ShortAlert("注意：倒彩失败！");
            }
        }

        /// <summary>
        /// Opens the comment page for this activity, passing its category, a fixed section name,
        /// the entity type name, its id and its title.
        /// </summary>
        private async void Comment()
        {
            await Navigation.PushAsync(new Comment(ActivityEntity.CategoryID, "文化活动", "CMSExtend_Activity", ActivityEntity.ActivityID,ActivityEntity.ActivityTitle));
        }

        /// <summary>
        /// Books a place after the user confirms in a dialog. Cancelling sends nothing, and with no
        /// token only a toast is shown.
        /// </summary>
        private async void Order()
        {
            if (await DisplayAlert("操作提示", "您确定进行预约操作吗？", "确定", "取消"))
            {
                if (!string.IsNullOrEmpty(App.Token))
                {
                    LoadControl.IsRunning = true;
                    // The begin time is sent as text from DateTime.ToString, so its format follows
                    // the current culture.
                    ReturnMessage returnMessage = await App.ServiceManager.Order(App.Token, "Activity", ActivityEntity.CategoryID, ActivityEntity.ActivityID, ActivityEntity.ActivityTitle, ActivityEntity.ActivityImageUrl, ActivityEntity.ActivityBeginTime.ToString(), "");
                    LoadControl.IsRunning = false;

                    if (returnMessage.IsSuccess)
                    {

                        // These codes extend those of Shouchang with -2 full, -9 outside the
                        // sign-up time, -10 and -11 too many bookings on the platform or in the
                        // section, and -12 blacklisted. Unknown codes fall through to the generic
                        // failure toast.
                        if (returnMessage.Message == "1")
                        {
                            DependencyService.Get<IToast>().ShortAlert("预约成功！");
                        }
                        else if (returnMessage.Message == "0")
                        {
                            DependencyService.Get<IToast>().ShortAlert("注意：预约失败，请稍后重试！");
                        }

                        else if (returnMessage.Message == "-1")
                        {
                            DependencyService.Get<IToast>().ShortAlert("您还未登录，请先登录！");
                        }
                        else if (returnMessage.Message == "-2")
                        {
                            DependencyService.Get<IToast>().ShortAlert("注意：该活动预约人数已满，无法继续预约！");
                        }
                        else if (returnMessage.Message == "-3")
                        {
                            DependencyService.Get<IToast>().ShortAlert("您已预约过，去我的预约中看看吧！");
                        }
                        else if (returnMessage.Message == "-4")
                        {
                            DependencyService.Get<IToast>().ShortAlert("请用个人用户身份登录预约！");
                        }
                        else if (returnMessage.Message == "-9")
                        {
                            DependencyService.Get<IToast>().ShortAlert("不在报名时间内，无法进行报名操作！");
                        }
                        else if (returnMessage.Message == "-10")
                        {
                            DependencyService.Get<IToast>().ShortAlert("您在平台预约次数过多，请先参与活动！");
                        }
                        else if (returnMessage.Message == "-11")
                        {
                            DependencyService.Get<IToast>().ShortAlert("您在该栏目下预约次数过多，请先参与活动！");
                        }
                        else if (returnMessage.Message == "-12")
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
                        DependencyService.Get<IToast>().ShortAlert("注意：预约失败！" + returnMessage.Message);
                    }
                }
                else
                {
                    DependencyService.Get<IToast>().ShortAlert("您还未登录！");
                }
            }

        }

        private void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {

        }

        private void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {


        }

        /// <summary>
        /// Routes header taps to the page by a string id. Because it is nested, it can call the
        /// page's private methods and read ActivityEntity through the page reference.
        /// </summary>
        public class DetailViewModel : ObservableObject
        {
            public Command ClickCommand { get; set; }
            public DetailViewModel(Detail page)
            {
                ClickCommand = new Command((parameter) =>
                {

                    string id = parameter as string;

                    // Back is tested before the null check, so the user can leave while the
                    // activity is still loading or after the fetch returned nothing.
                    if (id == "btn_back")
                    {
                        page.Navigation.PopAsync();
                    }
                    // The actions below need the activity, which arrives after the page opens.
                    if (page.ActivityEntity == null) return;
                    // Each id is tested by its own if. A given string matches at most one branch,
                    // and an unknown id does nothing.
                    if (id == "btn_wysc")
                    {
                        page.Shouchang();
                    }
                    if (id == "btn_zan")
                    {
                        page.Zan();
                    }
                    if (id == "btn_cai")
                    {
                        page.Cai();
                    }
                    if (id == "btn_comment")
                    {
                        page.Comment();
                    }

                });
            }
        }
    }
}
