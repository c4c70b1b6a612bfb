/*
 * Shows the comments attached to one item and lets a logged-in user post a new one. The
 * constructor stores the item's identifiers, binds a view model, wires the send button and starts
 * LoadData. LoadData fetches one page of comments for ID through App.ServiceManager.CommentList
 * and hands it to ShowMessage, which builds a card of nested layouts per comment, newest first,
 * and appends it to the stack container. SendSubmit posts the trimmed text with all four
 * identifiers through App.ServiceManager.Comment and reports the outcome in a toast. Loading and
 * sending share the LoadControl indicator as a busy flag.
 */
using DALVANIX.Extended;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Linq;
using System.Collections.ObjectModel;
using DALVANIX.Models;

namespace DALVANIX.Modules.CMS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Comment : ContentPage
    {
        /// <summary>
        /// CategoryID, CategoryType and TableObject are only passed along when posting, while ID
        /// selects both the listed comments and the target of a post.
        /// </summary>
        public string CategoryID { get; set; }
        public string CategoryType { get; set; }
        public string TableObject { get; set; }
        public string ID { get; set; }

        /// <summary>
        /// LoadData asks for a single page of this size, so at most PageSize comments are shown.
        /// </summary>
        public int PageSize = 100;

        public int PageIndex = 1;

        private CommentViewModel _vm;

        /// <summary>
        /// The XAML-named controls (lbl_title, btn_send, stack, LoadControl) exist only after
        /// InitializeComponent, so the title and handler are set after that call.
        /// </summary>
        public Comment(string categoryid, string categorytype, string tableobject, string id,string title)
        {
            this.CategoryID = categoryid;
            this.CategoryType = categorytype;
            this.TableObject = tableobject;
            this.ID = id;

            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            this.lbl_title.Text = title;
            
            // The view model receives this page and becomes the binding context for the XAML
            // bindings.
            _vm = new CommentViewModel(this);
            BindingContext = _vm;
            btn_send.Clicked += Btn_send_Clicked;
            // LoadData is async void, so the constructor returns before the comments arrive and
            // the cards are added later.
            LoadData();
        }

        void Btn_send_Clicked(object sender, EventArgs e)
        {
            SendSubmit();
        }

        /// <summary>
        /// The checks run in order (login token, then non-blank text, then the busy indicator), and
        /// each failure ends with a toast or a silent return before any request is made.
        /// </summary>
        public async void SendSubmit()
        {

            if(!string.IsNullOrEmpty(App.Token))
            {
                if (!string.IsNullOrWhiteSpace(txt_message.Text))
                {
                    // The indicator spins only while the request is in flight; a repeated tap
                    // meanwhile sends nothing.
                    if (LoadControl.IsRunning) return;
                    // LoadData raises the same indicator, so a send tapped while the list is still
                    // loading is also dropped.
                    LoadControl.IsRunning = true;
                    // Whitespace-only input was rejected above; surrounding spaces are trimmed
                    // before posting.
                    var result = await App.ServiceManager.Comment(App.Token,CategoryID,CategoryType,TableObject,ID, txt_message.Text.Trim());
                    LoadControl.IsRunning = false;
                    if(result.IsSuccess)
                    {
                        DependencyService.Get<IToast>().ShortAlert("评论成功，待管理员审核通过后显示！");
                        // The box is cleared only on success, so after a failure the text stays
                        // for another try. The new comment is not added to the displayed list
                        // here.
                        txt_message.Text = "";
                    }
                    else
                    {
                        // On failure the service's own message is shown unchanged.
                        DependencyService.Get<IToast>().ShortAlert(result.Message);
                    }
                }
                else
                {
                    DependencyService.Get<IToast>().ShortAlert("评论内容不能为空！");
                }  
            }
            else
            {
                DependencyService.Get<IToast>().ShortAlert("您还未登录！");
            }
        }

        /// <summary>
        /// Resets to the first page, fetches it, renders it, and adds a placeholder label when
        /// there is nothing to show.
        /// </summary>
        async void LoadData()
        {
            this.PageIndex = 1;
            LoadControl.IsRunning = true;
            var result = await App.ServiceManager.CommentList(this.ID, this.PageSize, this.PageIndex);
            // ShowMessage returns at once on a null or empty list, so the placeholder check below
            // handles those cases.
            ShowMessage(result);
            if(result == null || result.Count==0)
            {
                Label tips = new Label();
                tips.HeightRequest = 40;
                tips.HorizontalOptions = LayoutOptions.Center;
                tips.VerticalOptions = LayoutOptions.Center;
                tips.HorizontalTextAlignment = TextAlignment.Center;
                tips.VerticalTextAlignment = TextAlignment.Center;
                tips.Text = "暂无评论！";
                // The placeholder is appended after any children the stack already holds.
                this.stack.Children.Add(tips);
            }
            LoadControl.IsRunning = false;
        }

        /// <summary>
        /// Builds one card per comment. The card has an avatar, name and time on a row, the comment
        /// text under it and, when a reply exists, a reply bubble nested inside the same card.
        /// </summary>
        void ShowMessage(ObservableCollection<CMS_Comment> MessageList)
        {
            if (MessageList == null || MessageList.Count == 0)
                return;

            // Sorting by CommentDate descending puts the newest first whatever order the service
            // returned, so a comment from today comes before one from yesterday.
            foreach (var item in MessageList.OrderByDescending(s => s.CommentDate))
            {
                StackLayout rightOutLayout = new StackLayout();
                rightOutLayout.HorizontalOptions = LayoutOptions.Start;
                rightOutLayout.BackgroundColor = Color.FromHex("#f3f3f3");

                StackLayout rightInLayout = new StackLayout();
                rightInLayout.BackgroundColor = Color.FromHex("#ffffff");
                rightInLayout.Margin = new Thickness(5, 5, 5, 5);
                rightInLayout.FlowDirection = FlowDirection.LeftToRight;
                rightInLayout.WidthRequest = this.Width;
                rightInLayout.Orientation = StackOrientation.Vertical;
                rightInLayout.VerticalOptions = LayoutOptions.Center;
                rightInLayout.HorizontalOptions = LayoutOptions.End;

                StackLayout rightLayout = new StackLayout();
                rightLayout.Orientation = StackOrientation.Horizontal;
                rightLayout.FlowDirection = FlowDirection.LeftToRight;
                rightLayout.Padding = new Thickness(10, 10, 10, 10);

                Image rightImg = new Image();
                rightImg.Margin = new Thickness(10, 10, 10, 10);
                rightImg.WidthRequest = 40;
                rightImg.HeightRequest = 40;
                rightImg.HorizontalOptions = LayoutOptions.Start;
                // An empty photo gets a fixed default image. A value containing "http" is used as
                // a full URL. Anything else is treated as relative and prefixed with App.FileUrl,
                // so "/u/1.jpg" becomes App.FileUrl + "/u/1.jpg".
                if (string.IsNullOrEmpty(item.CommentUserPhoto))
                {
                    rightImg.Source = "https://www.community.example/content/home/images/default.jpg";
                }
                else
                {
                    if(item.CommentUserPhoto.Contains("http"))
                    {
                        rightImg.Source = item.CommentUserPhoto;
                    }
                    else
                    {
                        rightImg.Source = App.FileUrl + item.CommentUserPhoto;
                    }
                    
                }


                StackLayout rightInfo = new StackLayout();
                rightInfo.Orientation = StackOrientation.Vertical;
                rightInfo.FlowDirection = FlowDirection.LeftToRight;
                rightInfo.Padding = new Thickness(10, 15, 10, 15);

                Label lab_name = new Label();
                lab_name.HorizontalOptions = LayoutOptions.Start;
                lab_name.Margin = new Thickness(0, 2, 0, 2);
                lab_name.Text = item.CommentUserName;
                lab_name.TextColor = Color.Black;
                lab_name.FontSize = 11;

                Label lab_infotime = new Label();
                lab_infotime.HorizontalOptions = LayoutOptions.Start;
                lab_infotime.Margin = new Thickness(0,2,0,2);
                // The date goes through ToString and Parse and is shown in 24-hour "yyyy-MM-dd
                // HH:mm:ss" form.
                lab_infotime.Text = DateTime.Parse(item.CommentDate.ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                lab_infotime.TextColor = Color.Black;
                lab_infotime.FontSize = 11;

                rightInfo.Children.Add(lab_name);
                rightInfo.Children.Add(lab_infotime);

                rightLayout.Children.Add(rightImg);
                rightLayout.Children.Add(rightInfo);


                rightInLayout.Children.Add(rightLayout);

                Label lab_message = new Label();
                lab_message.Margin = new Thickness(10, 5, 10, 10);
                lab_message.Text = item.CommentContent;
                lab_message.TextColor = Color.Black;
                rightInLayout.Children.Add(lab_message);


                // The reply block is built only when ReplyContent is non-empty, so comments
                // without a reply show just the user's part.
                if (!string.IsNullOrEmpty(item.ReplyContent))
                {
                    StackLayout leftLayout = new StackLayout();
                    leftLayout.HorizontalOptions = LayoutOptions.End;

                    StackLayout leftInLayout = new StackLayout();
                    leftInLayout.Margin = new Thickness(0, 10, 0, 10);
                    // RightToLeft puts the reply icon at the right edge with the orange text
                    // bubble to its left, mirroring the user row above.
                    leftInLayout.FlowDirection = FlowDirection.RightToLeft;
                    // The reply row is 50 units narrower than the page so it sits indented inside
                    // the card.
                    leftInLayout.WidthRequest = this.Width - 50;
                    leftInLayout.Orientation = StackOrientation.Horizontal;
                    leftInLayout.VerticalOptions = LayoutOptions.Center;
                    leftInLayout.HorizontalOptions = LayoutOptions.Center;

                    Image img = new Image();
                    img.Margin = new Thickness(10, 10, 10, 10);
                    img.WidthRequest = 40;
                    img.HeightRequest = 40;
                    img.Source = "https://www.community.example/content/images/headicon.png";

                    leftInLayout.Children.Add(img);


                    StackLayout leftInfo = new StackLayout();
                    leftInfo.FlowDirection = FlowDirection.RightToLeft;
                    leftInfo.Padding = new Thickness(5, 10, 5, 10);
                    leftInfo.BackgroundColor = Color.FromHex("#fb7a52");

                    Label lab_Rtime = new Label();
                    lab_Rtime.Margin = new Thickness(0, 2, 0, 5);
                    // ReplyDate is formatted the same way as the comment time.
                    lab_Rtime.Text = DateTime.Parse(item.ReplyDate.ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    lab_Rtime.TextColor = Color.White;
                    lab_Rtime.FontSize = 11;

                    Label lab_Rmessage = new Label();
                    lab_Rmessage.Text = item.ReplyContent;
                    lab_Rmessage.TextColor = Color.White;

                    leftInfo.Children.Add(lab_Rtime);
                    leftInfo.Children.Add(lab_Rmessage);

                    leftInLayout.Children.Add(leftInfo);
                    leftLayout.Children.Add(leftInLayout);
                    rightInLayout.Children.Add(leftLayout);

                }


                rightOutLayout.Children.Add(rightInLayout);

                // Cards are appended in the sorted order after any existing children, and nothing
                // here clears stack before adding.
                stack.Children.Add(rightOutLayout);
            }
        }

    }
}
