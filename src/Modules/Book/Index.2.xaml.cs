using System;
using FFImageLoading.Forms;
using DALVANIX.Base;
using DALVANIX.Common;
using DALVANIX.Helper;
using DALVANIX.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.Book
{
    public partial class Index : ContentPage
    {

        public Index()
        {
            InitializeComponent();

            // The banner template refers to carousel, so it is built after InitializeComponent has
            // created that control.
            carousel.ItemTemplate = CreateBannerTemplate();

            MyListView.ItemSize = 5;
            MyListView.ViewPage = 0;
            MyListView.NumberData = 20;
            var itemTemplate = new DataTemplate(() =>
            {
                var grid = new Grid()
                {
                    Children =
                    {
                        new Image()
                        {
                            Aspect = Aspect.AspectFill,
                        },
                    }
                };
                grid.Children[0].SetBinding(Image.SourceProperty, "Source");
                // Every list image is tappable, and a tap runs the list's load-more command
                // instead of opening the image.
                grid.Children[0].GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = MyListView.LoadMoreDataCommand,
                });

                return grid;
            });
            MyListView.ItemTemplate = itemTemplate;
        }

        DataTemplate CreateBannerTemplate()
        {
            return new DataTemplate(() =>
            {
                var item = new Grid();
                var image = new CachedImage()
                {
                    Aspect = Aspect.Fill,
                };
                image.SetBinding(CachedImage.SourceProperty, "Source");

                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, "BannerCommand");
                // The tap's binding context is rebound to the carousel's context, so
                // "BannerCommand" resolves on the page-level view model rather than on the banner
                // item.
                tap.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: carousel));
                // The parameter comes from the grid, which still carries the banner item as its
                // context, so the command receives that banner's data.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("BindingContext", source: item));
                image.GestureRecognizers.Add(tap);

                item.Children.Add(image);
                return item;
            });
        }
    }
}
