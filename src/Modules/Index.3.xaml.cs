using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CarouselView.FormsPlugin.Abstractions;
using FFImageLoading.Forms;
using DALVANIX.Helper;
using DALVANIX.Models;
using System.Collections.ObjectModel;
using DALVANIX.Components.Loading;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace DALVANIX.Modules
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Index : ContentPage
    {
        private ObservableCollection<Events> events = null;

        public Index()
        {
            this.InitializeComponent();
            //加载轮播图
            this.LoadCarousel();

            //加载活动列表
            this.LoadList();


        }

        #region 加载轮播图
        /// <summary>
        /// 加载轮播图
        /// </summary>
        private async void LoadCarousel()
        {
            string sExceptionDesc = string.Empty;

            // Both loads run at once from the constructor and share the same Loading component;
            // each async void method keeps running after the constructor returns, and any
            // exception thrown after the await is not caught by the caller.
            var result = await HttpHelper.PostAsync(ApiConfig.HOME, "{}", this.Loading, out sExceptionDesc);

            if (result != null)
            {
                // Requires a "HomeBanners" key in the response; if it is absent the indexer yields
                // null and ToObject throws.
                ObservableCollection<CarouselDF> carousels = result["HomeBanners"].ToObject<ObservableCollection<CarouselDF>>();

                this.CarouselView.IsVisible = true;
                this.CarouselView.ItemsSource = carousels;

                // Swiping and indicators are switched on only when there are at least two banners,
                // so a single banner stays fixed with no dots, and an empty list shows an empty
                // visible carousel.
                if (carousels.Count > 1)
                {
                    this.CarouselView.IsSwipeEnabled = true;
                    this.CarouselView.ShowIndicators = true;
                }
                else
                {
                    this.CarouselView.IsSwipeEnabled = false;
                    this.CarouselView.ShowIndicators = false;

                }


            }
            else
            {
                this.CarouselView.IsVisible = false;
            }
        }
        #endregion

        #region 加载活动列表
        /// <summary>
        /// 加载活动列表
        /// </summary>
        private async void LoadList()
        {
            string sExceptionDesc = string.Empty;

            var result = await HttpHelper.PostAsync(ApiConfig.EVENT_LIST, "{}", this.Loading, out sExceptionDesc);

            if (result != null)
            {

                // Requires an "EventList" key in the response, as with the banners above.
                events = result["EventList"].ToObject<ObservableCollection<Events>>();

                // An empty list clears ItemsSource but keeps the list view; only a failed request
                // swaps in the placeholder text.
                if (events != null && events.Count > 0)
                {
                    this.Bind();


                }
                else
                {
                    MyListView.ItemsSource = null;
                }


            }
            else
            {
                // On a failed request the whole FrameLayout content is replaced by a centred
                // placeholder label, which removes the list view from the page, not just its
                // items.
                events = null;
                ContentView view = new ContentView();
                view.VerticalOptions = LayoutOptions.FillAndExpand;
                Label label = new Label();
                label.Text = "暂无数据";
                label.HorizontalTextAlignment = TextAlignment.Center;
                view.Content = label;
                this.FrameLayout.Content = view;

            }

            // The handler is attached once per call, after the result is handled, so it is hooked
            // up even when loading fails; calling LoadList a second time would attach it again and
            // run OnItemTapped twice per tap.
            this.MyListView.ItemTapped += OnItemTapped;
        }
        #endregion

        #region 绑定活动列表
        /// <summary>
        /// 绑定活动列表
        /// </summary>
        private void Bind()
        {
            MyListView.ItemsSource = events;
    

            // The template builds one two-column row: a fixed 135-wide picture column and a detail
            // column taking the remaining width, with a 1-high second row holding the divider
            // line.
            MyListView.ItemTemplate = new DataTemplate(() =>
            {
                Grid listItem = new Grid() { StyleId = "ListItem" };
                RowDefinition rowOne = new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) };
                RowDefinition rowTwo = new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) };
                ColumnDefinition column = new ColumnDefinition { Width = new GridLength(135, GridUnitType.Absolute) };
                ColumnDefinition columnTwo = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
                listItem.RowDefinitions.Add(rowOne);
                listItem.RowDefinitions.Add(rowTwo);
                listItem.ColumnDefinitions.Add(column);
                listItem.ColumnDefinitions.Add(columnTwo);

                CachedImage cachedImage = new CachedImage();
                cachedImage.WidthRequest = 112;
                cachedImage.HeightRequest = 150;
                cachedImage.HorizontalOptions = LayoutOptions.Center;
                cachedImage.VerticalOptions = LayoutOptions.Center;
                Grid.SetColumn(cachedImage, 0);
                // Downsampling to the 112 by 150 view size keeps decoded pictures small;
                // Aspect.Fill stretches every picture to that box, ignoring its own ratio.
                cachedImage.DownsampleToViewSize = true;
                cachedImage.Aspect = Aspect.Fill;
                cachedImage.SetBinding(CachedImage.SourceProperty, new Binding("Image"));

                Grid grid = new Grid();
                Grid.SetColumn(grid, 1);
                grid.VerticalOptions = LayoutOptions.Center;
                grid.Margin = new Thickness(0, 3, 5, 3);
                // The caption labels sit in a fixed 60-wide column and the bound values take the
                // rest; the title spans both columns in the auto-sized first row.
                ColumnDefinition tColumn = new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) };
                ColumnDefinition tColumn2 = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
                RowDefinition row = new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) };
                RowDefinition row2 = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
                RowDefinition row3 = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
                RowDefinition row4 = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
                RowDefinition row5 = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
                RowDefinition row6 = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
                grid.ColumnDefinitions.Add(tColumn);
                grid.ColumnDefinitions.Add(tColumn2);
                grid.RowDefinitions.Add(row);
                grid.RowDefinitions.Add(row2);
                grid.RowDefinitions.Add(row3);
                grid.RowDefinitions.Add(row4);
                grid.RowDefinitions.Add(row5);
                grid.RowDefinitions.Add(row6);

                Label lblTitle = new Label() { Margin = new Thickness(0, 8, 0, 5), LineBreakMode = LineBreakMode.TailTruncation, FontSize = 13 };
                Grid.SetRow(lblTitle, 0);
                Grid.SetColumn(lblTitle, 0);
                Grid.SetColumnSpan(lblTitle, 2);
                lblTitle.SetBinding(Label.TextProperty, new Binding("Title"));
                
                Label lbl1 = new Label() { Text = "主办单位：", FontSize = 12 };
                Grid.SetRow(lbl1, 1);
                Grid.SetColumn(lbl1, 0);

                Label lbl2 = new Label() { LineBreakMode = LineBreakMode.TailTruncation, FontSize = 12 };
                Grid.SetRow(lbl2, 1);
                Grid.SetColumn(lbl2, 1);
                lbl2.SetBinding(Label.TextProperty, new Binding("Sponsor"));

                Label lbl3 = new Label() { Text = "举办地点：", FontSize = 12 };
                Grid.SetRow(lbl3, 2);
                Grid.SetColumn(lbl3, 0);

                Label lbl4 = new Label() { FontSize = 12, LineBreakMode = LineBreakMode.TailTruncation };
                Grid.SetRow(lbl4, 2);
                Grid.SetColumn(lbl4, 1);
                lbl4.SetBinding(Label.TextProperty, new Binding("Address"));

                Label lbl5 = new Label() { Text = "开始时间：", FontSize = 12 };
                Grid.SetRow(lbl5, 3);
                Grid.SetColumn(lbl5, 0);

                Label lbl6 = new Label() { FontSize = 12 };
                Grid.SetRow(lbl6, 3);
                Grid.SetColumn(lbl6, 1);
                // The "cvtDate" converter must exist in this page's resources before the template
                // runs, or the indexer throws when the first cell is created.
                lbl6.SetBinding(Label.TextProperty, new Binding("BeginTime", converter: (IValueConverter)this.Resources["cvtDate"]));

                Grid grid2 = new Grid();
                Grid.SetRow(grid2, 4);
                // Rows 4 and 5 of the detail grid are given to a nested grid holding the counts on
                // the left and the booking button in a fixed 90-wide column on the right.
                Grid.SetRowSpan(grid2, 2);
                Grid.SetColumn(grid2, 0);
                Grid.SetColumnSpan(grid2, 2);
                RowDefinition row7 = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
                RowDefinition row8 = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
                ColumnDefinition gColumn = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
                ColumnDefinition gColumn2 = new ColumnDefinition { Width = new GridLength(90, GridUnitType.Absolute) };
                grid2.RowDefinitions.Add(row7);
                grid2.RowDefinitions.Add(row8);
                grid2.ColumnDefinitions.Add(gColumn);
                grid2.ColumnDefinitions.Add(gColumn2);

                //state
                StackLayout sl1 = new StackLayout();
                Grid.SetRow(sl1, 0);
                Grid.SetColumn(sl1, 0);
                sl1.Orientation = StackOrientation.Horizontal;

                Label lblJoin = new Label() { Text = "报名人数：", FontSize = 12 };
                // These grid settings have no effect, because lblJoin is placed inside the
                // StackLayout rather than directly in a grid.
                Grid.SetRow(lblJoin, 4);
                Grid.SetColumn(lblJoin, 0);
                sl1.Children.Add(lblJoin);

                Label lblJoinNum = new Label() { FontSize = 12, TextColor = Color.FromRgb(251, 122, 82) };
                lblJoinNum.SetBinding(Label.TextProperty, new Binding("JoinNum"));
                sl1.Children.Add(lblJoinNum);
                // The sign-up line reads as "joined/limit", for example 12/50, built from three
                // labels side by side.
                sl1.Children.Add(new Label() { FontSize = 12, Text = "/" });
                Label lblLimitNum = new Label() { FontSize = 12 };
                lblLimitNum.SetBinding(Label.TextProperty, new Binding("LimitNum"));
                sl1.Children.Add(lblLimitNum);


                //state
                StackLayout sl2 = new StackLayout();
                Grid.SetRow(sl2, 1);
                Grid.SetColumn(sl2, 0);
                sl2.Orientation = StackOrientation.Horizontal;
                sl2.Children.Add(new Image()
                {
                    WidthRequest = 11,
                    HeightRequest = 11,
                    Source = (ImageSource)((IMarkupExtension)new ImageResourceExtension()
                    {
                        // Icons are loaded as embedded resources by their full manifest name, so
                        // the name must match the assembly namespace and folder path exactly.
                        Source = "DALVANIX.Images.Icons.person.png"
                    }).ProvideValue(null),
                });

                Label lblClickNum = new Label() { FontSize = 12, TextColor = Color.FromRgb(251, 122, 82) };
                lblClickNum.SetBinding(Label.TextProperty, new Binding("ClickNum"));
                sl2.Children.Add(lblClickNum);
                sl2.Children.Add(new Image()
                {
                    WidthRequest = 11,
                    HeightRequest = 11,
                    Source = (ImageSource)((IMarkupExtension)new ImageResourceExtension()
                    {
                        Source = "DALVANIX.Images.Icons.icon-video-2.png"
                    }).ProvideValue(null),
                });

                Label lblLikeNum = new Label() { FontSize = 12, TextColor = Color.FromRgb(251, 122, 82) };
                lblLikeNum.SetBinding(Label.TextProperty, new Binding("LikeNum"));
                sl2.Children.Add(lblLikeNum);

                Button btn = new Button()
                {
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = 80,
                    HeightRequest = 50,
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = Color.FromRgb(251, 122, 82),
                    TextColor = Color.White,
                    Text = "我要预约"
                };
                Grid.SetRow(btn, 0);
                // The button spans both count rows, so it is centred next to the sign-up and
                // view/like lines.
                Grid.SetRowSpan(btn, 2);
                Grid.SetColumn(btn, 1);
                btn.SetBinding(Button.CommandProperty, new Binding("DetailCommand"));
                // The button's BindingContext is rebound to the list view's own context, so
                // DetailCommand is looked up on the page-level context rather than on the event
                // item; the event itself reaches the command only through CommandParameter, taken
                // from the row grid's context.
                btn.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: this.MyListView));
                // The parameter binds to the row grid, whose BindingContext is the event of this
                // cell; without this the command would receive the list view's context instead of
                // the tapped event.
                btn.SetBinding(Button.CommandParameterProperty, new Binding("BindingContext", source: listItem));

                grid2.Children.Add(sl1);
                grid2.Children.Add(sl2);
                grid2.Children.Add(btn);

                grid.Children.Add(lblTitle);
                grid.Children.Add(lbl1);
                grid.Children.Add(lbl2);
                grid.Children.Add(lbl3);
                grid.Children.Add(lbl4);
                grid.Children.Add(lbl5);
                grid.Children.Add(lbl6);
                grid.Children.Add(grid2);

                BoxView line = new BoxView()
                {
                    BackgroundColor = Color.FromRgb(239, 239, 239),
                    Margin = new Thickness(5, 0, 5, 0)
                };
                Grid.SetRow(line, 1);
                // The divider spans both columns of the row, under the picture and the details
                // alike.
                Grid.SetColumnSpan(line, 2);

                listItem.Children.Add(cachedImage);
                listItem.Children.Add(grid);
                listItem.Children.Add(line);

                return new ViewCell() { View = listItem };
               
            });

        }
        #endregion

        #region 活动详情
        /// <summary>
        /// 活动详情
        /// </summary>
        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection removes the tap highlight; opening an event is left to the
            // button command.
            MyListView.SelectedItem = null; // 取消选中项的高亮显示
        }
        #endregion
    }
  
}
