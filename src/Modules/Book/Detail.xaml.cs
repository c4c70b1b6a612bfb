/*
 * Shows one book's detail page. The constructor builds a view model whose command routes footer
 * taps to private page methods, then starts a load that fills BookEntity from App.ServiceManager
 * and sets the labels, the submit button and the web view. Favourite, like, dislike and
 * reservation each call the service, run LoadControl around the await, and turn the returned
 * ReturnMessage into a toast. BookEntity is the only state the page and its nested view model
 * share, and every action except going back reads it. Reservation is reached only through
 * btn_submit, and the button's text decides whether a tap does anything.
 */
namespace DALVANIX.Modules.Book
{
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using DALVANIX.Helper;
    using DALVANIX.Models;
    using DALVANIX.Extended;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Detail : ContentPage
    {
        /// <summary>
        /// Stays null until the service call in LoadData completes, and stays null if the service
        /// returns nothing. Its image field is rewritten in place after loading.
        /// </summary>
        CMSExtend_Book BookEntity;

        public Detail(string id)
        {
            this.InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // The view model keeps this page so its command can call the private action methods.
            // It is set before LoadData runs, so bound buttons can be tapped while loading and
            // rely on the null guard in the command.
            this.BindingContext = new DetailViewModel(this);
            // Not awaited, so the constructor returns and the page appears with the indicator
            // running while the data loads.
            LoadData(id);
            // The handler checks the button's text rather than an enabled flag, so a button that
            // is not in the borrow state simply ignores taps.
            btn_submit.Clicked += Btn_submit_Clicked;
        }

        private void Btn_submit_Clicked(object sender, EventArgs e)
        {
            // Only LoadData writes this borrow text, and only when BookAllowBrrow is exactly 1.
            // For any other value, such as 0 or 2, the button shows the other text and the click
            // does nothing.
            if ((sender as Button).Text == "我要借用")
            {
                Order();
            }
        }

        /// <summary>
        /// Runs from the constructor without being awaited, so BookEntity stays null until the
        /// service returns; Shouchang, Zan, Cai, Comment and Order all read BookEntity fields, so
        /// the footer buttons do nothing before then.
        /// </summary>
        private async void LoadData(string id)
        {
            LoadControl.IsRunning = true;
            BookEntity = await App.ServiceManager.SearchBookEntity(id);
            LoadControl.IsRunning = false;
            // A null result means the book no longer exists, so the page shows a toast and pops
            // itself instead of filling its controls.
            if (BookEntity != null)
            {
                // Only the exact value 1 counts as borrowable. Every other value gets the grey
                // "not borrowable" button.
                if (BookEntity.BookAllowBrrow == 1)
                {
                    btn_submit.Text = "我要借用";
                    btn_submit.TextColor = Color.White;
                    btn_submit.BackgroundColor = Color.FromHex("#fb7a52");
                }
                else
                {
                    btn_submit.Text = "不可借用";
                    btn_submit.TextColor = Color.White;
                    btn_submit.BackgroundColor = Color.FromHex("#808080");
                }
                // Each counter label is a fixed prefix followed by the number. For example,
                // ClickNum 12 gives "浏览12". Zan and Cai rebuild these labels in the same format.
                lbl_view.Text = "浏览" + BookEntity.ClickNum;
                lbl_zan.Text = "赞" + BookEntity.LikeNum;
                lbl_cai.Text = "踩" + BookEntity.UnLikeNum;
                lbl_comment.Text = "评论" + BookEntity.CommentNum;
                // Overwrites the entity's image field with the converted small image. Shoucang and
                // Order later send this converted value, not the one the service returned.
                BookEntity.BookImage = ImageHelper.GetSmallImage(BookEntity.BookImage);
                lbl_title.Text = BookEntity.BookTitle;
                // The book introduction is shown as raw HTML in the web view.
                myWebView.Source = new HtmlWebViewSource { Html = BookEntity.BookIntroduce };
            }
            else
            {
                DependencyService.Get<IToast>().ShortAlert("该信息已不存在！");
                await Navigation.PopAsync();
            }
        }
        /// <summary>
        /// Adds the book to favourites. The token check happens first, so no request is sent when
        /// the user is not logged in. When IsSuccess is true, Message holds a status code: "1"
        /// success, "0" failed, "-1" not logged in, "-3" already favourited, "-4" needs a personal
        /// account, and anything else a generic failure. When IsSuccess is false, Message is
        /// appended to the failure toast.
        /// </summary>
        private async void Shouchang()
        {
            if (!string.IsNullOrEmpty(App.Token))
            {
                LoadControl.IsRunning = true;
                ReturnMessage rm = await App.ServiceManager.Shoucang(App.Token, "Book", BookEntity.CategoryID, BookEntity.BookID, BookEntity.BookTitle, BookEntity.BookImage, "");
                LoadControl.IsRunning = false;
                if (rm.IsSuccess)
                {
                    if (rm.Message == "1")
                    {
                        DependencyService.Get<IToast>().ShortAlert("收藏成功！");
                    }
                    else if (rm.Message == "0")
                    {
                        DependencyService.Get<IToast>().ShortAlert("注意：收藏失败，请稍后重试!");
                    }
                    else if (rm.Message == "-1")
                    {
                        DependencyService.Get<IToast>().ShortAlert("您还未登录，请先登录！");
                    }
                    else if (rm.Message == "-3")
                    {
                        DependencyService.Get<IToast>().ShortAlert("您已收藏过，去我的收藏看看吧！");
                    }
                    else if (rm.Message == "-4")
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
                    DependencyService.Get<IToast>().ShortAlert("注意：收藏失败！" + rm.Message);
                }
            }
            else
            {
                DependencyService.Get<IToast>().ShortAlert("您还未登录！");
            }
        }
        /// <summary>
        /// Likes the book without checking the token. On success, only LikeNum is increased
        /// locally, with no reload, and all four labels are rebuilt. For example, LikeNum 5 becomes
        /// 6 and the label reads "赞6". On failure the counts stay unchanged.
        /// </summary>
        private async void Zan()
        {
            LoadControl.IsRunning = true;
            ReturnMessage rm = await App.ServiceManager.Zan("Book", BookEntity.BookID);
            LoadControl.IsRunning = false;
            if (rm.IsSuccess)
            {
                BookEntity.LikeNum += 1;
                lbl_view.Text = "浏览" + BookEntity.ClickNum;
                lbl_zan.Text = "赞" + BookEntity.LikeNum;
                lbl_cai.Text = "踩" + BookEntity.UnLikeNum;
                lbl_comment.Text = "评论" + BookEntity.CommentNum;
                DependencyService.Get<IToast>().ShortAlert("点赞成功！");
            }
            else
            {
                DependencyService.Get<IToast>().ShortAlert("注意：点赞失败！");
            }
        }
        /// <summary>
        /// Works like Zan but for dislikes. On success, only UnLikeNum is increased locally, and a
        /// failure leaves every count as it was.
        /// </summary>
        private async void Cai()
        {
            LoadControl.IsRunning = true;
            ReturnMessage rm = await App.ServiceManager.Cai("Book", BookEntity.BookID);
            LoadControl.IsRunning = false;
            if (rm.IsSuccess)
            {
                BookEntity.UnLikeNum += 1;
                lbl_view.Text = "浏览" + BookEntity.ClickNum;
                lbl_zan.Text = "赞" + BookEntity.LikeNum;
                lbl_cai.Text = "踩" + BookEntity.UnLikeNum;
                lbl_comment.Text = "评论" + BookEntity.CommentNum;
                DependencyService.Get<IToast>().ShortAlert("倒彩成功！");
            }
            else
            {
                DependencyService.Get<IToast>().ShortAlert("注意：倒彩失败！");
            }
        }
        /// <summary>
        /// Opens the shared CMS comment page, passing the book's category, a display heading, the
        /// entity table name, and the book's id and title. Nothing here refreshes the comment count
        /// label afterwards.
        /// </summary>
        private async void Comment()
        {
            await Navigation.PushAsync(new DALVANIX.Modules.CMS.Comment(BookEntity.CategoryID, "图书服务", "CMSExtend_Book", BookEntity.BookID, BookEntity.BookTitle));
        }

        /// <summary>
        /// Asks for confirmation first, and cancelling returns before any login check or request.
        /// Status codes are read as in Shouchang, with more cases: "-2" no mailing address, "-5" no
        /// ID record, "-9" outside the sign-up period, "-10" and "-11" too many reservations on the
        /// platform or in this section, and "-12" blacklisted.
        /// </summary>
        private async void Order()
        {
            bool choose = await DisplayAlert("操作提示", "您确定进行预约操作吗？", "确定", "取消");
            if (!choose)
            {
                return;
            }
            if (!string.IsNullOrEmpty(App.Token))
            {
                LoadControl.IsRunning = true;
                ReturnMessage rm = await App.ServiceManager.Order(App.Token, "Book", BookEntity.CategoryID, BookEntity.BookID, BookEntity.BookTitle, BookEntity.BookImage, "", "");
                LoadControl.IsRunning = false;
                if (rm.IsSuccess)
                {
                    if (rm.Message == "1")
                    {
                        DependencyService.Get<IToast>().ShortAlert("预约成功！");
                    }
                    else if (rm.Message == "0")
                    {
                        DependencyService.Get<IToast>().ShortAlert("注意：预约失败，请稍后重试！");
                    }
                    else if (rm.Message == "-1")
                    {
                        DependencyService.Get<IToast>().ShortAlert("您还未登录，请先登录！");
                    }
                    else if (rm.Message == "-2")
                    {
                        DependencyService.Get<IToast>().ShortAlert("邮寄地址未设置，请在基本信息中设置！");
                    }
                    else if (rm.Message == "-3")
                    {
                        DependencyService.Get<IToast>().ShortAlert("您已预约过，去我的预约中看看吧！");
                    }
                    else if (rm.Message == "-4")
                    {
                        DependencyService.Get<IToast>().ShortAlert("请用个人用户身份登录预约！");
                    }
                    else if (rm.Message == "-5")
                    {
                        DependencyService.Get<IToast>().ShortAlert("没有查询到对应的身份证信息，请到示例馆借阅处完善个人信息办理");
                    }
                    else if (rm.Message == "-9")
                    {
                        DependencyService.Get<IToast>().ShortAlert("不在报名时间内，无法进行报名操作！");
                    }
                    else if (rm.Message == "-10")
                    {
                        DependencyService.Get<IToast>().ShortAlert("您在平台预约次数过多，请先参与活动！");
                    }
                    else if (rm.Message == "-11")
                    {
                        DependencyService.Get<IToast>().ShortAlert("您在该栏目下预约次数过多，请先参与活动！");
                    }
                    else if (rm.Message == "-12")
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
                    DependencyService.Get<IToast>().ShortAlert("注意：预约失败！" + rm.Message);
                }
            }
            else
            {
                DependencyService.Get<IToast>().ShortAlert("您还未登录！");
            }
        }
        /// <summary>
        /// Both navigation handlers have empty bodies, so web view navigation events trigger no
        /// action here.
        /// </summary>
        void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
        }
        void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
        }

        /// <summary>
        /// Serves as the page's BindingContext. Its single command dispatches on the string
        /// CommandParameter.
        /// </summary>
        public class DetailViewModel : ObservableObject
        {

            public Command ClickCommand { get; set; }
            public DetailViewModel(Detail page)
            {
                this.ClickCommand = new Command(delegate (object parameter)
                {
                    // A parameter that is not a string becomes null and matches no branch.
                    string clickname = parameter as string;
                    if (clickname == "btn_back")
                    {
                        // The back check comes before the null guard, so back works even while the
                        // book is still loading. PopAsync is not awaited.
                        page.Navigation.PopAsync();
                    }
                    // The actions below need the book, which arrives after the page opens.
                    if (page.BookEntity == null) return;
                    // These are separate ifs rather than else-ifs, but a parameter can equal only
                    // one name, so at most one action runs.
                    if (clickname == "btn_wysc")
                    {
                        page.Shouchang();
                    }
                    if (clickname == "btn_zan")
                    {
                        page.Zan();
                    }
                    if (clickname == "btn_cai")
                    {
                        page.Cai();
                    }
                    if (clickname == "btn_comment")
                    {
                        page.Comment();
                    }
                });
            }

        }
    }
}
