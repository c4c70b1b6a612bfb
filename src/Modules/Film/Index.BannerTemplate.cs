/*
 * Builds the carousel's banner item template: a grid holding a stretched cached image bound to
 * each item's Source, whose tap runs BannerCommand with that item.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Xamarin.Forms.Internals;
using DALVANIX.Extended;
using CarouselView.FormsPlugin.Abstractions;
using DALVANIX.Helper;
using FFImageLoading.Forms;

namespace DALVANIX.Modules.Film
{
    public partial class Index : ContentPage
    {
        private DataTemplate CreateBannerTemplate()
        {
            return new DataTemplate(() =>
            {
                var item = new Grid();
                item.StyleId = "Item";

                var image = new CachedImage { Aspect = Aspect.Fill };
                image.SetBinding(CachedImage.SourceProperty, "Source");

                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, "BannerCommand");
                // Rebinding the gesture's context to the carousel's context makes BannerCommand
                // resolve there instead of on the banner item.
                tap.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: carousel));
                // The grid keeps the item's context, so this still passes the tapped banner item.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("BindingContext", source: item));

                image.GestureRecognizers.Add(tap);
                item.Children.Add(image);
                return item;
            });
        }
    }
}
