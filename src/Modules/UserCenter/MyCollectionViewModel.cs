/*
 * Exposes bindable commands for a collection page: load-more requests go back to the page given at
 * construction, and a click whose parameter is the string "btn_back" pops that page's navigation
 * stack.
 */
using System.Windows.Input;
using DALVANIX.Helper;
using Xamarin.Forms;

namespace DALVANIX.Modules.UserCenter
{
    /// <summary>
    ///     我的收藏View模型
    /// </summary>
    public class MyCollectionViewModel : ObservableObject
    {
        private readonly MyCollection _page;

        public MyCollectionViewModel(MyCollection page)
        {
            _page = page;
            LoadMoreCommand = new Command(LoadMoreData);
            ClickCommand = new Command(parameter =>
            {
                // A non-string parameter becomes null through the as cast and does nothing, and
                // PopAsync is started without being awaited.
                if (parameter as string == "btn_back") page.Navigation.PopAsync();
            });
            DetailCommand = new Command(parameter =>
            {
            });
        }

        public ICommand LoadMoreCommand { get; set; }
        public Command ClickCommand { get; set; }
        public Command DetailCommand { get; set; }

        private void LoadMoreData()
        {
            _page.LoadMoreData();
        }
    }
}
