using Xamarin.Forms.Xaml;
using System;
using System.Diagnostics;
using CarouselView.FormsPlugin.Abstractions;
using System.Threading.Tasks;
using DALVANIX.Helper;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Xamarin.Forms;
using DALVANIX.Service.Users;
using System.Linq;
using DALVANIX.Models.IrisResult;
using DALVANIX.Service;
using DALVANIX.UserControls;

namespace DALVANIX.Modules.Train
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Index : ContentPage
    {
        public Index()
        {
            __InitComponentRuntime();
            carousel.ItemTemplate = new DataTemplate(() =>
            {
                Grid horizontalitem = new Grid
                {
                    StyleId = "Item",
                };
                FFImageLoading.Forms.CachedImage image = new FFImageLoading.Forms.CachedImage
                {
                    Aspect = Aspect.Fill,
                };
                image.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "Source");
                TapGestureRecognizer tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, "BannerCommand");
                // The tap recognizer lives inside the item template, so its own context would be
                // the banner item; binding it to the carousel's context lets it find BannerCommand
                // on the page-level context.
                tap.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: carousel));
                // The tapped banner item is passed as the command parameter, taken from the grid
                // whose context is the current item.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("BindingContext", source: horizontalitem));
                image.GestureRecognizers.Add(tap);
                horizontalitem.Children.Add(image);
                return horizontalitem;
            });



            if (CacheCollection.Pssmenu != null)
            {
                // The child removed is the one at index 1, so box_1 needs at least two children
                // here or RemoveAt throws.
                box_1.Children.RemoveAt(1);
                box_2.Children.Add(new Boxes("8", CacheCollection.Pssmenu));
            }
            // Not awaited, so the constructor returns before loading ends and any exception is not
            // observed here.
            SetContent();
        }



        private async Task SetContent()
        {
            SpeciesTrainIndexResult temp = CommonService.GetCache<SpeciesTrainIndexResult>("SpeciesTrain.DT");
            // A cache hit skips the web request entirely; only a missing cache entry triggers
            // GetIndex.
            if (temp == null)
            {
                WebServiceResult<SpeciesTrainIndexResult> req = await SpeciesTrainService.GetIndex();
                if (req.IsSuccessd)
                {
                    temp = req.Content;
                }
                else
                {
                    // On failure the spinner stays visible, because the early return skips hiding
                    // LoadControl.
                    await DisplayAlert("提示：", "获取数据失败：" + req.ExceptionMessage, "确定");
                    return;
                }
            }

            ControlBinding(temp);
            LoadControl.IsVisible = LoadControl.IsRunning = false;
        }

        private void ControlBinding(SpeciesTrainIndexResult temp)
        {
            carousel.ItemsSource = temp.Advertisings;
            TopHeader.IsVisible = true;
            MyListView.ItemsSource = temp.Gpdts;
        }


        #region 控件事件
        protected override async void OnAppearing()
        {
            if (RefreshStatus.CanYouDoThisAction(RefreshTable.TrainDT))
            {
                LoadControl.IsVisible = LoadControl.IsRunning = true;
                // After ConfigureAwait(false) the rest of this method may run off the UI thread.
                await SetContent().ConfigureAwait(false);
            }
        }

        private void MyListView_LoadMore(object sender, DALVANIX.Extended.InfiniteListView.LoadMoreCommandArgs e)
        {
            // The list is capped at 20 entries; once there, further load-more requests are
            // switched off.
            if (MyListView.ItemsSource.Count() >= 20)
            {
                MyListView.IsLoadable = false;
                Debug.WriteLine("停了啦~");
            }
            else
            {
                MyListView.ItemsSource.Add(MyListView.ItemsSource.Last<dynamic>());
                Debug.WriteLine("+啦~");
            }
        }

        private void MyListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            dynamic obj = (JObject)e.SelectedItem;

            ((ListView)sender).SelectedItem = null;
        }
        #endregion
    }
}
