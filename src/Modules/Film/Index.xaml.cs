using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALVANIX.Helper;
using System.Net.Http;
using Newtonsoft.Json;
using DALVANIX.Extended;
using DALVANIX.UserControls;
using CarouselView.FormsPlugin.Abstractions;
using System.Net.Http.Headers;

namespace DALVANIX.Modules.Film
{
	public partial class Index : ContentPage
	{
      
        ObservableCollection<ModelFilm> _items = new ObservableCollection<ModelFilm>();

        private BoxView TopHeader;
        private InfiniteListView MyListView;
        private CarouselViewControl carousel;
        private StackLayout box_1;
        private StackLayout box_2;
        private ActivityIndicator LoadControl;

        public Index()
		{
           

            InitializeComponent();

            // The page itself is the binding context, so the list's ItemsSource and
            // LoadMoreCommand bindings resolve against properties of this page.
            MyListView.BindingContext = this;
            List<ModelCarousel> carouselSource = new List<ModelCarousel>();
            carouselSource.Add(new ModelCarousel { IMG = "kujiale_3dDesign150728171415_agoo_1605101102805_512x192.jpeg", URL = "https://arts-center.example/web/new/detail?id=rwzx-4v4sudromxucql5z7ewzfxy7ih6l", MID = "" });
            carouselSource.Add(new ModelCarousel { IMG = "kujiale_3dDesign150728171415_agoo_1600848243432_512x192.jpeg", URL = "https://arts-center.example/web/new/detail?id=rwzx-3xtpumjatxf2doaormfqmkdy5qczq", MID = "" });
            carouselSource.Add(new ModelCarousel { IMG = "kujiale_3dDesign150728171415_agoo_1600757529187_512x192.jpeg", URL = "https://arts-center.example/web/new/detail?id=hltnftagqfhh4m65txgwcgrq9ca9mcv3", MID = "" });
            carouselSource.Add(new ModelCarousel { IMG = "kujiale_3dDesign150728171415_agoo_1600757474602_512x192.jpeg", URL = "https://arts-center.example/web/new/detail?id=hltnftagqfhh4m65txgwcgrq9ca9mcv3", MID = "" });

            // This direct assignment replaces the ItemsSource binding set on the carousel.
            carousel.ItemsSource = carouselSource;

            AddItems();
		}

        private void InitializeComponent()
        {
            Resources.Add("cvtDate", new DateConverter2());

            var root = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Page header with back button and title
            var header = new StackLayout { BackgroundColor = Color.FromHex("#FB7A52") };
            Grid.SetRow(header, 0);
            TopHeader = new BoxView { HeightRequest = 20 };
            header.Children.Add(TopHeader);

            var titleBar = new Grid { HeightRequest = 40 };
            titleBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            titleBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            titleBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });

            var back = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(10),
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(back, 0);
            var backTap = new TapGestureRecognizer { CommandParameter = "btn_back" };
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, "ClickCommand");
            back.GestureRecognizers.Add(backTap);
            back.Children.Add(new Image
            {
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 7,
                HeightRequest = 12,
                Source = LoadImage("DALVANIX.Images.Icons.header-back.png")
            });
            back.Children.Add(new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Text = "返回",
                TextColor = Color.White,
                FontSize = 12
            });
            titleBar.Children.Add(back);

            var title = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "影视剧场",
                TextColor = Color.White
            };
            Grid.SetColumn(title, 1);
            titleBar.Children.Add(title);

            header.Children.Add(titleBar);
            root.Children.Add(header);

            // Film list
            MyListView = new InfiniteListView(ListViewCachingStrategy.RecycleElement)
            {
                BackgroundColor = Color.White,
                IsPullToRefreshEnabled = true,
                RowHeight = 170,
                SeparatorVisibility = SeparatorVisibility.None
            };
            Grid.SetRow(MyListView, 1);
            MyListView.Refreshing += RefreshData;
            MyListView.ItemTapped += Handle_ItemTapped;
            MyListView.SetBinding(ListView.ItemsSourceProperty, "MarvelCharacters");
            MyListView.SetBinding(InfiniteListView.LoadMoreCommandProperty, "LoadMoreCommand");

            var listHeader = new Grid();
            listHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(150) });
            listHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(90) });
            listHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });

            carousel = new CarouselViewControl
            {
                HeightRequest = 150,
                ShowArrows = false,
                ShowIndicators = true,
                IndicatorsTintColor = Color.White,
                CurrentPageIndicatorTintColor = Color.FromHex("#FA730E"),
                IndicatorsShape = IndicatorsShape.Square,
                IsSwipeEnabled = true,
                ItemTemplate = new DataTemplate(CreateCarouselItem)
            };
            Grid.SetRow(carousel, 0);
            carousel.SetBinding(CarouselViewControl.ItemsSourceProperty, "MyItemsSource");
            listHeader.Children.Add(carousel);

            // Module shortcuts
            var menu = new Grid { Margin = new Thickness(10) };
            Grid.SetRow(menu, 1);
            menu.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            menu.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            menu.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            menu.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            menu.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            box_1 = CreateMenuItem(0, "module_pmjs", "DALVANIX.Images.Icons.icon-heritage-1.png", "片目介绍");
            menu.Children.Add(box_1);
            box_2 = CreateMenuItem(1, "module_ysyg", "DALVANIX.Images.Icons.icon-nav-book-2.png", "影视预告");
            menu.Children.Add(box_2);
            menu.Children.Add(CreateMenuItem(2, "module_zxyd", "DALVANIX.Images.Icons.icon-heritage-4.png", "在线预订"));
            listHeader.Children.Add(menu);

            var latest = new Grid { BackgroundColor = Color.FromHex("#EFEFEF") };
            Grid.SetRow(latest, 2);
            latest.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            latest.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(75) });
            var latestTitle = new Label
            {
                Text = "最新预约",
                FontSize = 14,
                TextColor = Color.FromHex("#8E8E90"),
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10)
            };
            Grid.SetColumn(latestTitle, 0);
            latest.Children.Add(latestTitle);
            listHeader.Children.Add(latest);

            MyListView.Header = listHeader;
            MyListView.ItemTemplate = new DataTemplate(CreateFilmCell);
            root.Children.Add(MyListView);

            LoadControl = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.StartAndExpand,
                WidthRequest = 30,
                HeightRequest = 30,
                IsRunning = false,
                Margin = new Thickness(0, 320, 0, 0)
            };
            Grid.SetRow(LoadControl, 1);
            root.Children.Add(LoadControl);

            var footer = new UC_Footer { SelectIndex = "0" };
            Grid.SetRow(footer, 2);
            root.Children.Add(footer);

            Content = root;
        }

        StackLayout CreateMenuItem(int column, string parameter, string icon, string text)
        {
            var item = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(item, 0);
            Grid.SetColumn(item, column);

            var tap = new TapGestureRecognizer { CommandParameter = parameter };
            tap.SetBinding(TapGestureRecognizer.CommandProperty, "ClickCommand");
            item.GestureRecognizers.Add(tap);

            item.Children.Add(new Image { WidthRequest = 40, HeightRequest = 40, Source = LoadImage(icon) });
            item.Children.Add(new Label { Text = text, TextColor = Color.Black, FontSize = 11 });
            return item;
        }

        static ImageSource LoadImage(string source)
        {
            // Resolves an embedded resource name such as "DALVANIX.Images.Icons.header-back.png"
            // through the markup extension without a XAML service provider.
            return (ImageSource)((IMarkupExtension)new ImageResourceExtension { Source = source }).ProvideValue(null);
        }



        void AddItems(bool isLoadMore = false)
        {
            MyListView.IsLoadingMore = true;
            LoadControl.IsRunning = true;

            var data = new { pageIndex = 1, pageSize = 10 };
          
            var param = new
            {
                command = "eightq31dxecn5jqogg4w83euyexnndzumxa8ahsdwrds7dh",
                request = data
            };


            string RequestUrl = https.HTTPAPI + "/eightq31dxecn5jqogg4w83euyexnndzumxa8ahsdwrds7dh/GetMovies";


            HttpClient client = new HttpClient();
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage()
            {
                Method = new HttpMethod("POST"),
                RequestUri = new Uri(RequestUrl),
                Content = new StringContent(JsonConvert.SerializeObject(param), Encoding.UTF8, "application/json")
            };


            // Blocks the calling thread until the response arrives; when called from the
            // constructor or the Refreshing handler this is the UI thread, so the page stays
            // frozen for the whole request.
            string result = client.SendToStringAsync(httpRequestMessage).Result;

            if (string.IsNullOrEmpty(result))
            {

            }
            else
            {

                var obj = JsonConvert.DeserializeObject<ModelRequestFilm>(result);

                // The binding context is cleared while the collection is rebuilt and restored
                // afterwards, so bindings on the list are detached while rows are added.
                MyListView.BindingContext = null;
                _items.Clear();
               
                // A null or error response body that still parses will make obj or obj.data null,
                // and this loop would throw before the loading flags are reset.
                for (int i=0;i< obj.data.rows.Count;i++)
                {
                    _items.Add(new ModelFilm
                    {
                        ID =obj.data.rows[i].Id,
                        IMG = obj.data.rows[i].IMG,
                        Title =obj.data.rows[i].Title,
                        NameActor =obj.data.rows[i].Actors,
                    });
                 }


                MyListView.ItemsSource = _items;

                // The next page request is built here but never sent; every call always requests
                // page 1 with 10 rows.
                if (isLoadMore)
                    data = new { pageIndex = obj.data.pageindex + 1, pageSize = 10 };
                else
                    data = new { pageIndex = 1, pageSize = 10 };

                MyListView.BindingContext = this;
            }



            // These flags are reset on both paths, including an empty response, so the spinner
            // stops even when no rows were loaded.
            MyListView.IsLoadingMore = false;
            LoadControl.IsRunning = false;
        }

        void RefreshData(object sender, EventArgs e)
        {
            // Pull-to-refresh reloads only while fewer than 20 films are shown; with 20 or more it
            // returns without reloading.
            if (_items.Count< 20)
                AddItems();
        }


        private void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The cast assumes every tapped row is a ModelFilm; any other item makes dt null and
            // reading its ID throws.
            ModelFilm dt = e.Item as ModelFilm;
            string id = dt.ID;

            // Settings.IndexObj is cleared before the detail page opens.
            Settings.IndexObj = null;
            ConfigHelper.Navigate(this.Navigation, new Detail(id));
        }
    }
}
