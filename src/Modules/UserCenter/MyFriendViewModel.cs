/*
 * Acts as the view model behind the friends page, turning its commands into navigation, dialogs
 * and service calls. Each command is handled on the stored page instance. Tapping a friend routes
 * by its FriendState. It either opens a chat, shows an alert for a pending or refused request, or
 * asks the user to accept or refuse. The answer is then sent to the service and the page reloads
 * on success.
 */
using DALVANIX.Extended;
using DALVANIX.Models;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALVANIX.Modules.UserCenter
{
    public class MyFriendViewModel: Helper.ObservableObject
    {
        MyFriend _page;
        public ICommand LoadMoreCommand { get; set; }
        public ICommand ClickCommand { get; set; }
        public ICommand DetailCommand { get; set; }

        public MyFriendViewModel(MyFriend page)
        {
            _page = page;
            LoadMoreCommand = new Command(LoadMoreData);
            // Acts only on the two button names. Any other string, or a non-string parameter, does
            // nothing.
            ClickCommand = new Command(parameter => 
            {
                var str = parameter as string;
                if (str == "btn_back")
                    page.Navigation.PopAsync();
                if(str== "btn_add")
                    page.Navigation.PushAsync(new SearchFriend(""));
            });
            DetailCommand = new Command(parameter => 
            {
                var entity = parameter as Usr_Member;
                // Any state other than the three matched ones is treated as a request awaiting
                // this user's decision.
                if (entity.FriendState == "进入聊天")
                    ToChat(entity);
                else if (entity.FriendState == "申请中")
                    page.DisplayAlert("提示", "等待好友通过请求...", "确定");
                else if (entity.FriendState == "已拒绝")
                    page.DisplayAlert("提示", "您的好友拒绝您的好友请求...", "确定");
                else
                    ToDeal(entity);
            }) ;
        }

        /// <summary>
        /// Declining the dialog sends the refused state. A success message is toasted and the list
        /// reloads, while a failure is only toasted.
        /// </summary>
        private async void ToDeal(Usr_Member entity)
        {
            var result = await _page.DisplayAlert("操作提示", "您同意添加该好友吗！", "同意", "不同意");
            var state = "已拒绝";
            if (result)
            {
                state = "已同意";
            }
            var msg = await App.ServiceManager.AddFriendOperate(App.Token, entity.MemberID, state);
            if (msg.IsSuccess)
            {
                DependencyService.Get<IToast>().ShortAlert(msg.Message);
                _page.LoadData();
            }
            else
            {
                DependencyService.Get<IToast>().ShortAlert(msg.Message);
            }
        }

        private async void ToChat(Usr_Member entity)
        {
            // Fetches the signed-in user by token so the chat page receives both sides of the
            // conversation.
            var user = await App.ServiceManager.SearchUserEntity(App.Token);
            await _page.Navigation.PushAsync(new Chat(entity, user));
        }

        /// <summary>
        /// Paging itself is done by the page.
        /// </summary>
        void LoadMoreData()
        {
            _page.LoadMoreData();
        }
    }
}
