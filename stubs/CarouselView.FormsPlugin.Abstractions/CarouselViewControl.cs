// Stand-in for the CarouselView plugin's CarouselViewControl (the package is not served here):
// shows its ItemTemplate's view for the item at Position. Arrows, indicators and swiping are
// settings only; nothing is drawn for them.
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public enum IndicatorsShape
    {
        Square
    }

    public class CarouselViewControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(CarouselViewControl), null,
            propertyChanged: (b, o, n) => ((CarouselViewControl)b).ItemsChanged(o as INotifyCollectionChanged, n as INotifyCollectionChanged));

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselViewControl), null,
            propertyChanged: (b, o, n) => ((CarouselViewControl)b).ShowCurrent());

        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselViewControl)b).ShowCurrent());

        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public int Position
        {
            get { return (int)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public bool ShowArrows { get; set; }

        public bool ShowIndicators { get; set; }

        public Color IndicatorsTintColor { get; set; }

        public Color CurrentPageIndicatorTintColor { get; set; }

        public IndicatorsShape IndicatorsShape { get; set; }

        public bool IsSwipeEnabled { get; set; }

        private void ItemsChanged(INotifyCollectionChanged oldItems, INotifyCollectionChanged newItems)
        {
            if (oldItems != null) oldItems.CollectionChanged -= OnItemsChanged;
            if (newItems != null) newItems.CollectionChanged += OnItemsChanged;
            ShowCurrent();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => ShowCurrent();

        private void ShowCurrent()
        {
            var items = ItemsSource;
            if (ItemTemplate == null || items == null || Position < 0 || Position >= items.Count)
            {
                Content = null;
                return;
            }
            var item = items[Position];
            var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            var content = template.CreateContent();
            var view = content as View ?? ((ViewCell)content).View;
            view.BindingContext = item;
            Content = view;
        }
    }
}
