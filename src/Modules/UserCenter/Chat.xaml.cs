/*
 * Shows a chat between the current member and one friend by building a message bubble in code for
 * each message the service returns. The constructor loads the first page of messages, and a timer
 * then polls every eight seconds. Until any message has been seen, each poll reloads the first
 * page; after that, it asks only for messages since the newest CreateDate seen so far, which is
 * kept in LastSearchItemEndDate. ShowMessage adds each result to LoadMessageList, skipping any
 * MessageID already there, and draws it into the `stack` layout. Sending a message and the timer
 * both use this same refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALVANIX.Extended;
using DALVANIX.Models;

namespace DALVANIX.Modules.UserCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Chat : ContentPage
    {

        /// <summary>
        /// Its MemberID picks the conversation for every fetch and send, and ShowMessage matches
        /// ReplyUserID against it to tell the friend's messages from the member's own; its photo is
        /// shown on the friend's bubbles.
        /// </summary>
        public Usr_Member FriendEntity { get; set; }

        /// <summary>
        /// Only its MemberPhoto is used, for the bubbles drawn as the member's own.
        /// </summary>
        public Usr_Member MineEntity { get; set; }

        public Chat(Usr_Member model,Usr_Member model2)
        {
            FriendEntity = model;
            MineEntity = model2;
            // The named elements used below (lbl_title, btn_send, stack, chatlist, LoadControl)
            // exist only after InitializeComponent, and the title reads FriendEntity, so that must
            // be assigned first.
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            lbl_title.Text = "与 " + FriendEntity.MemberName + " 聊天中...";
            _vm = new ChatViewModel(this);
            this.BindingContext = _vm;

            btn_send.Clicked += Btn_send_Clicked;

            // The first tick comes eight seconds after construction. If LoadData has not returned
            // by then, the marker is still unset and the tick calls LoadData again, but the
            // MessageID check in ShowMessage keeps bubbles from being drawn twice.
            Device.StartTimer(TimeSpan.FromSeconds(8), OnTimer);

            LoadData();
        }

        /// <summary>
        /// Runs every eight seconds until this page has left the navigation stack.
        /// </summary>
        bool OnTimer()
        {
            // Returning false stops Device.StartTimer for good. A page that is not in
            // NavigationStack at a tick, for example one never pushed there, stops polling at that
            // tick.
            if (!Navigation.NavigationStack.Contains(this)) return false;
            // default(DateTime) is the marker for "no message seen yet".
            if(LastSearchItemEndDate!=default(DateTime))
            {
                LoadMoreData();
            }
            else
            {
                LoadData();
            }
            return true;
        }

        /// <summary>
        /// LoadData resets PageIndex to 1 on each call, so only the first page of up to PageSize
        /// messages is ever asked for.
        /// </summary>
        public int PageSize = 100;
        public int PageIndex = 1;
        ChatViewModel _vm;
        /// <summary>
        /// This is the newest CreateDate returned by LoadData or LoadMoreData. It is changed only
        /// when a fetch returns at least one message.
        /// </summary>
        DateTime LastSearchItemEndDate;
        /// <summary>
        /// This holds every message drawn so far and serves only for the MessageID duplicate check.
        /// DeleteMessage removes the bubble but not the entry, so a deleted message returned by a
        /// later fetch is not drawn again.
        /// </summary>
        public ObservableCollection<Usr_Message> LoadMessageList = new ObservableCollection<Usr_Message>();

        private void Btn_send_Clicked(object sender, EventArgs e)
        {
            SendSubmit();
        }

        public async void SendSubmit()
        {
            // Text that is empty or only whitespace sends nothing, and the text is trimmed before
            // it is sent.
            if(!string.IsNullOrEmpty(txt_message.Text?.Trim()))
            {
                // A repeated tap while the message is being sent sends nothing.
                if (LoadControl.IsRunning) return;
                LoadControl.IsRunning = true;
                var result = await App.ServiceManager.AddMessage(App.Token, FriendEntity.MemberID, txt_message.Text.Trim());
                LoadControl.IsRunning = false;
                if (result.IsSuccess)
                {
                    txt_message.Text = "";
                    // A refresh after a successful send brings in the new message so it appears as
                    // the member's own bubble. The same marker test as OnTimer picks an
                    // incremental or a full load.
                    if (LastSearchItemEndDate != default(DateTime))
                    {
                        LoadMoreData();
                    }
                    else
                    {
                        LoadData();
                    }  
                    DependencyService.Get<IToast>().ShortAlert(result.Message);
                }
                else
                {
                    DependencyService.Get<IToast>().ShortAlert(result.Message);
                }
            }
        }

        async void LoadData()
        {
            PageIndex = 1;
            var MessageList = await App.ServiceManager.SearchMyFriendMessageList(App.Token,FriendEntity.MemberID, PageSize, PageIndex);
            ShowMessage(MessageList);
            if(MessageList.Count>0)
            {
                // The newest CreateDate becomes the marker. For example, a result with messages at
                // 10:00 and 10:05 leaves the marker at 10:05.
                LastSearchItemEndDate = MessageList.OrderByDescending(s => s.CreateDate).ToList()[0].CreateDate;
            }
            
        }

        async void LoadMoreData()
        {
            // If the service also returns the message stamped exactly at the marker, ShowMessage
            // skips it by MessageID.
            var MessageList = await App.ServiceManager.SearchFriendMessageListByBeginDate(App.Token,FriendEntity.MemberID, LastSearchItemEndDate);
            ShowMessage(MessageList);
            if (MessageList.Count > 0)
            {
                // An empty poll leaves the marker where it was, so the next poll asks from the
                // same point.
                LastSearchItemEndDate = MessageList.OrderByDescending(s => s.CreateDate).ToList()[0].CreateDate;
            }
        }

        /// <summary>
        /// Messages are walked oldest first, so new bubbles are appended in time order even when
        /// the service returns them in another order. A null or empty list draws nothing and does
        /// not scroll.
        /// </summary>
        void ShowMessage(ObservableCollection<Usr_Message> MessageList)
        {
            if (MessageList != null && MessageList.Count > 0)
            {
                foreach (var message in MessageList.OrderBy(s => s.CreateDate))
                {
                    // This is a linear scan of every message drawn so far, done once for each
                    // incoming message.
                    var IsHave = LoadMessageList.Where(s => s.MessageID == message.MessageID).ToList();
                    if (IsHave.Count <= 0)
                    {
                        LoadMessageList.Add(message);
                        // A message whose ReplyUserID equals the friend's MemberID is drawn as the
                        // friend's: outer layout aligned to start, white background and black
                        // text. Every other message is drawn as the member's own, aligned to end.
                        if (message.ReplyUserID == FriendEntity.MemberID)
                        {
                            var view = new StackLayout()
                            {
                                HorizontalOptions = LayoutOptions.Start
                            };

                            var view2 = new StackLayout()
                            {
                                Margin = new Thickness(0, 10, 0, 10),
                                FlowDirection = FlowDirection.RightToLeft,
                                WidthRequest = this.Width - 100,
                                Orientation = StackOrientation.Horizontal,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.End
                            };

                            var img = new Image()
                            {
                                Margin = new Thickness(10, 10, 10, 10),
                                WidthRequest = 40,
                                HeightRequest = 40,
                            };

                            // Photo rule: an empty value gives a fixed default image address; a
                            // value containing "http" is used as it is; anything else is treated
                            // as relative and prefixed. For example, "a/1.jpg" becomes App.FileUrl
                            // + "a/1.jpg".
                            if (string.IsNullOrEmpty(FriendEntity.MemberPhoto))
                            {
                                img.Source = "https://www.chatapp.example/content/home/images/default.jpg";
                            }
                            else
                            {
                                if (FriendEntity.MemberPhoto.Contains("http"))
                                {
                                    img.Source = FriendEntity.MemberPhoto;
                                }
                                else
                                {
                                    img.Source = App.FileUrl + FriendEntity.MemberPhoto;
                                }
                            }
                            view2.Children.Add(img);


                            var view3 = new StackLayout()
                            {
                                FlowDirection = FlowDirection.RightToLeft,
                                Padding = new Thickness(10, 15, 10, 15),
                                BackgroundColor = Color.FromHex("#ffffff")
                            };
                            var lbl_time = new Label()
                            {
                                Margin = new Thickness(0, 2, 0, 5),
                                Text = message.CreateDate.ToString("yyyy-MM-dd HH:mm:ss"),
                                TextColor = Color.Black,
                                FontSize = 11,
                            };
                            var lbl_message = new Label()
                            {
                                Text = message.MessageContent,
                                TextColor = Color.Black,
                            };
                            view3.Children.Add(lbl_time);
                            view3.Children.Add(lbl_message);

                            view2.Children.Add(view3);

                            view.Children.Add(view2);

                            stack.Children.Add(view);
                        }
                        else
                        {
                            // Own messages get the message as BindingContext and a single-tap
                            // recognizer that offers deletion. Friend messages have no tap
                            // handler.
                            var view = new StackLayout()
                            {
                                BindingContext = message,
                            };

                            var GetTap = new TapGestureRecognizer()
                            {
                                NumberOfTapsRequired = 1,
                            };
                            GetTap.Tapped += (s, e) =>
                            {
                                // The lambda captures this bubble's view and message, so a tap
                                // deletes the matching message and removes exactly that bubble.
                                DeleteMessage(stack, view, message);
                            };
                            view.GestureRecognizers.Add(GetTap);

                            view.HorizontalOptions = LayoutOptions.End;
                            var view2 = new StackLayout()
                            {
                                Margin = new Thickness(0, 10, 0, 10),
                                FlowDirection = FlowDirection.LeftToRight,
                                WidthRequest = this.Width - 100,
                                Orientation = StackOrientation.Horizontal,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.Center
                            };

                            var img = new Image()
                            {
                                Margin = new Thickness(10, 10, 10, 10),
                                WidthRequest = 40,
                                HeightRequest = 40,
                            };

                            // This applies the same photo rule as for the friend, using
                            // MineEntity's photo.
                            if (string.IsNullOrEmpty(MineEntity.MemberPhoto))
                            {
                                img.Source = "https://www.chatapp.example/content/home/images/default.jpg";
                            }
                            else
                            {
                                if (MineEntity.MemberPhoto.Contains("http"))
                                {
                                    img.Source = MineEntity.MemberPhoto;
                                }
                                else
                                {
                                    img.Source = App.FileUrl + MineEntity.MemberPhoto;
                                }
                            }
                            view2.Children.Add(img);


                            var view3 = new StackLayout()
                            {
                                FlowDirection = FlowDirection.LeftToRight,
                                Padding = new Thickness(10, 15, 10, 15),
                                BackgroundColor = Color.FromHex("#fb7a52")
                            };
                            var lbl_time = new Label()
                            {
                                Margin = new Thickness(0, 2, 0, 5),
                                Text = message.CreateDate.ToString("yyyy-MM-dd HH:mm:ss"),
                                TextColor = Color.White,
                                FontSize = 11,
                            };
                            var lbl_message = new Label()
                            {
                                Text = message.MessageContent,
                                TextColor = Color.White,
                            };
                            view3.Children.Add(lbl_time);
                            view3.Children.Add(lbl_message);

                            view2.Children.Add(view3);

                            view.Children.Add(view2);

                            stack.Children.Add(view);
                        }
                    }
                }
                // The target is the current content height plus 1600, so the list scrolls toward
                // its end. The call is not awaited, so drawing goes on without waiting for the
                // scroll.
                chatlist.ScrollToAsync(0, chatlist.ContentSize.Height + 1600, true);
            }
        }

        async void DeleteMessage(StackLayout _stack, StackLayout _view,Usr_Message message)
        {
            // Nothing is deleted unless the user confirms the alert.
            var boolAnswer = await DisplayAlert("操作提示", "您确定要删除此消息吗！", "确定", "取消");
            if (boolAnswer)
            {
                var result = await App.ServiceManager.MemberMessageDelete(message.MessageID);
                LoadControl.IsRunning = false;
                if (result.IsSuccess)
                {
                    DependencyService.Get<IToast>().ShortAlert(result.Message);
                    // Only the bubble is removed from the layout; LoadMessageList still holds the
                    // message, which keeps later polls from drawing it again.
                    _stack.Children.Remove(_view);
                }
                else
                {
                    DependencyService.Get<IToast>().ShortAlert(result.Message);
                }
            }
        }
    }
}
