/*
 * Builds the per-item view for the carousel. Each item is a grid holding a stretched cached image
 * bound to the item's Source, and tapping it runs BannerCommand with that item as the parameter.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace DALVANIX.Modules
{
    public partial class Index : ContentPage
    {
        private DataTemplate CarouselItemTemplate()
        {
            return new DataTemplate(() =>
            {
                Grid _Main = new Grid();

                var _Image = new CachedImage
                {
                    Aspect = Aspect.Fill
                };

                _Image.SetBinding(CachedImage.SourceProperty, new Binding("Source"));

                var ImageTapped = new TapGestureRecognizer();

                ImageTapped.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BannerCommand"));

                // Overriding the recognizer's context with the carousel's makes the BannerCommand
                // binding resolve there, not on the item.
                ImageTapped.SetBinding(TapGestureRecognizer.BindingContextProperty, new Binding
                {
                    Path = "BindingContext",
                    Source = carousel
                });

                // The grid inherits the current item as its BindingContext, so the item itself
                // becomes the parameter.
                ImageTapped.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding
                {
                    Path = "BindingContext",
                    Source = _Main
                });

                _Image.GestureRecognizers.Add(ImageTapped);
                
                _Main.Children.Add(_Image);

                return _Main;
            });
        }
    }
}
