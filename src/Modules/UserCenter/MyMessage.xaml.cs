/*
 * Shows the signed-in member's messages in a paged list. The first page loads only when the page
 * appears with no list yet. Pull-to-refresh reloads page 1, and reaching the last row fetches the
 * next page only while every page so far came back full. MessageList, PageIndex and
 * LoadControl.IsRunning are shared by all loaders, and IsRunning doubles as the busy flag that
 * LoadMoreData checks before fetching.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALVANIX.Helper;
using System.Collections.ObjectModel;
using DALVANIX.Models;
using DALVANIX.Extended;
namespace DALVANIX.Modules.UserCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyMessage : ContentPage
    {
        MyMessageViewModel _vm;
        public ObservableCollection<Usr_Message> MessageList { get; set; }
        public int PageSize = 20;
        /// <summary>
        /// The 1-based number of the last page merged into MessageList; LoadData resets it to 1 and
        /// only a non-empty further page raises it.
        /// </summary>
        public int PageIndex = 1;
        public MyMessage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            _vm = new MyMessageViewModel(this);
            BindingContext = _vm;
        }
        /// <summary>
        /// Clearing the selection lets the same row be tapped again; a tap has no other effect
        /// here.
        /// </summary>
        private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;
            (sender as ListView).SelectedItem = null;
        }
        /// <summary>
        /// Replaces MessageList with page 1 instead of adding to it. While the await runs,
        /// IsRunning is true, so LoadMoreData returns early.
        /// </summary>
        private async void LoadData()
        {
            //清空数据
            PageIndex = 1;
            LoadControl.IsRunning = true;
            MessageList = await App.ServiceManager.MemberMessageList(App.Token, PageSize, PageIndex);
            foreach (var message in MessageList)
            {
                var MessageContent = message.MessageContent;
                try
                {
                    // Text between the first '[' and the following ']' is removed along with the
                    // brackets, so "abc[XY]def" becomes "abcdef" and "abc[]def" becomes "abcdef".
                    // With no '[' the index 1 lookup throws and the catch keeps the text unchanged;
                    // a null MessageContent also throws and stays null.
                    var str = message.MessageContent.Split('[')[1].Split(']')[0];
                    if(str != "")
                    {
                        MessageContent = message.MessageContent.Replace("[" + str + "]", "");
                    }
                    // Only the first bracket pair loses its text; later pairs keep theirs. For
                    // "a[x]b[y]c" the first pass gives "ab[y]c", and this line turns it into
                    // "abyc".
                    MessageContent = MessageContent.Replace("[", "").Replace("]", "");
                }
                catch
                {
                    MessageContent = message.MessageContent;
                }

                // The cleaned text is written back onto the item, so the list shows it without
                // brackets.
                message.MessageContent = MessageContent;
            }
            // A new collection is bound here; after this, the Adds in LoadMoreData reach the view
            // through the ObservableCollection.
            MyListView.ItemsSource = MessageList;
            LoadControl.IsRunning = false;
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // A list kept from an earlier visit is not reloaded. The continuation runs off the UI
            // thread, so LoadData is sent back to the main thread because it touches controls.
            if (MessageList == null)
                await Task.Delay(300).ContinueWith(t =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        LoadData();
                    }
                    );
                });
        }

        //刷新
        public void RefreshData(object sender, EventArgs e)
        {
            // A fresh view model is bound on each refresh. The list's own spinner is stopped at
            // once, and LoadControl shows progress instead.
            _vm = new MyMessageViewModel(this);
            BindingContext = _vm;
            MyListView.IsRefreshing = false;
            LoadData();

        }
        //加载更多
        public void LastAppear(object sender, ItemVisibilityEventArgs e)
        {
            if (MessageList.Last().Equals(e.Item))
            {
                // Only full pages suggest more data. With PageSize 20 and PageIndex 2, 40 items
                // load more, but 35 stop; the notice is skipped on page 1.
                if (MessageList.Count < (PageIndex) * PageSize)
                {
                    if (PageIndex != 1)
                    {
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                    }

                }
                else
                {
                    LoadMoreData();
                }
            }
        }
        public async void LoadMoreData()
        {
            // A page still loading would be asked for twice.
            if (LoadControl.IsRunning) return;
            try
            {
                if (MessageList.Count < (PageIndex) * PageSize)
                {
                    if (PageIndex != 1)
                    {
                        DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                    }

                }
                else
                {
                    LoadControl.IsRunning = true;
                    // The next page is only tried here. If it comes back empty, PageIndex stays,
                    // the count still equals PageIndex * PageSize, and the next scroll asks for
                    // the same page again.
                    var newPageIndex = this.PageIndex + 1;
                    ObservableCollection<Usr_Message> newMessageList = await App.ServiceManager.MemberMessageList(App.Token, PageSize, newPageIndex);
                    if (newMessageList.Count > 0) //添加结果集
                    {
                        foreach (var message in newMessageList)
                        {
                            var MessageContent = message.MessageContent;
                            try
                            {
                                var str = message.MessageContent.Split('[')[1].Split(']')[0];
                                if (str != "")
                                {
                                    MessageContent = message.MessageContent.Replace("[" + str + "]", "");
                                }
                                MessageContent = MessageContent.Replace("[", "").Replace("]", "");
                            }
                            catch
                            {
                                MessageContent = message.MessageContent;
                            }

                            message.MessageContent = MessageContent;
                            MessageList.Add(message);
                        }
                        PageIndex++;
                    }
                    // The same collection is bound again; items already appear through Add.
                    MyListView.ItemsSource = MessageList;
                    LoadControl.IsRunning = false;
                }
            }
            catch
            {
                // The busy flag is released here as well, so a failed fetch does not block later
                // loads.
                DependencyService.Get<IToast>().ShortAlert("操作失败,请稍后重试！");
                LoadControl.IsRunning = false;
                // PageIndex stays, so the next scroll asks for the failed page again.
            }

        }
    }

}
