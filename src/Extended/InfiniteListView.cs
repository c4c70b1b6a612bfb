/*
 * ListView that runs a bound command each time the last item of its source list appears, so a
 * bound view model can append the next page. Both constructors attach the same ItemAppearing
 * handler.
 */
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALVANIX.Extended
{
    public class InfiniteListView : ListView
    {
        /// <summary>
        /// 可绑定的无限加载的列表
        /// </summary>
        public static readonly BindableProperty LoadMoreCommandProperty = BindableProperty.Create("LoadMoreCommandProperty", typeof(ICommand), typeof(InfiniteListView), null, BindingMode.OneWay);

        /// <summary>
        /// 无限加载列表的命令
        /// </summary>
        public ICommand LoadMoreCommand
        {
            get { return (ICommand)GetValue(LoadMoreCommandProperty); }
            set { SetValue(LoadMoreCommandProperty, value); }
        }

        public InfiniteListView()
        {
            ItemAppearing += InfiniteListView_ItemAppearing;
        }

        public InfiniteListView(ListViewCachingStrategy strategy): base(strategy)
        {
            ItemAppearing += InfiniteListView_ItemAppearing;
        }

        private void InfiniteListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var items = this.ItemsSource as IList;
            // Only sources implementing IList are checked, and with any other source the command
            // never runs. Items are compared with object ==, which means by reference.
            if (items != null && e.Item == items[items.Count - 1])
            {
                // The command gets a null parameter and is skipped while CanExecute(null) is
                // false, so a view model can block repeated loads.
                if (LoadMoreCommand != null && LoadMoreCommand.CanExecute(null))
                {
                    LoadMoreCommand.Execute(null);
                }
            }
        }
    }
}
