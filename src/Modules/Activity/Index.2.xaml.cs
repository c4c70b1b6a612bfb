using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALVANIX.Core;
using System.Threading.Tasks;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using DALVANIX.AppCore;
using DALVANIX.Serv;
using DALVANIX.Serv.Entity;
using DALVANIX.Helper;
using DALVANIX.Extended;
using DALVANIX.UserControls;
using CarouselView.FormsPlugin.Abstractions;

namespace DALVANIX.Modules.Activity
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Index : ContentPage
    {
        /// <summary>
        /// The numeric id of the activity category this page lists. It is sent as a string with
        /// every article and slideshow request, and it picks the detail module when an article is
        /// tapped.
        /// </summary>
        int pageSize = 10;
        int class2Id = 81;
        /// <summary>
        /// The page counter. It starts at 0 and is incremented before each request, so the first
        /// request asks for page "1".
        /// </summary>
        int index = 0;
        ObservableRangeCollection<CarouselViewEntity> myItemsSource;
        ObservableRangeCollection<MarvelCharacter> marvelCharacters;
        MyViewModel myViewModel;
        List<HotImageEntity> listHotImageEntity;

        BoxView TopHeader;
        InfiniteListView MyListView;
        CarouselViewControl carousel;
        StackLayout box_1;
        StackLayout box_2;
        ActivityIndicator LoadControl;

        public Index()
        {
            InitializeComponent();
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);
            On<iOS>().SetUseSafeArea(true);
            myViewModel = new MyViewModel();
            marvelCharacters = new ObservableRangeCollection<MarvelCharacter>();

            // The page itself is the binding source, so bindings such as "ClickCommand" resolve
            // against members of Index.
            BindingContext = this;

            // The slideshow load and the first article page run as separate background tasks.
            // Neither waits for the other.
            Task.Run(async () =>
            {
                
                listHotImageEntity = await myViewModel.DataServices.GetHotImageListAsync(class2Id);

                if (listHotImageEntity.Count > 0)
                {
                    foreach (var item in listHotImageEntity)
                    {
                        carousel.ItemsSource.Add(new CarouselViewEntity { InforName = item.InforName, BackgroundColor = "#ff0000", ArticleId = item.ArticleId, ImgUrl = item.ImgUrl });
                    }
                }
            });

            Task.Run(async () =>
            {
                LoadControl.IsRunning = true;
                await UpdateActivityList();
                LoadControl.IsRunning = false;
            })
            .ContinueWith(t =>
            {
                MyListView.IsRefreshing = false;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Each call appends the next page of up to pageSize articles. If the service returns null,
        /// nothing is added, but index has still advanced, so that page number is skipped next
        /// time. The result is always true.
        /// </summary>
        public async Task<bool> UpdateActivityList()
        {
            index++;
            var data = await myViewModel.DataServices.GetArticleListAsync(index.ToString(), pageSize.ToString(), class2Id.ToString(), "", "");

            if (data != null)
            {
                foreach (var item in data)
                {
                    marvelCharacters.Add(item);
                }
            }

            return true;
        }

        void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            // Clearing the selection lets the same row be tapped again.
            MyListView.SelectedItem = null;
            if (e.Item == null) return;
            // This cast assumes every list item is a MarvelCharacter.
            var iteminfo = ((MarvelCharacter)e.Item).ArticleId;

            // Only ids 79–89 and 94 set a module. For any other class2Id, both code and title stay
            // empty.
            string moduleCode = "";
            string moduleTitle = "";
            if (class2Id == 79)
            {
                moduleCode = "culturalActivities_detail";
                moduleTitle = "文化活动";
            }

            if (class2Id == 80)
            {
                moduleCode = "brand_activities_detail";
                moduleTitle = "品牌活动";
            }

            if (class2Id == 81)
            {
                moduleCode = "majorActivities_detail";
                moduleTitle = "年度重大活动";
            }

            if (class2Id == 82)
            {
                moduleCode = "competitions_detail";
                moduleTitle = "各类赛事";
            }

            if (class2Id == 83)
            {
                moduleCode = "culturalArt_detail";
                moduleTitle = "文化惠农";
            }

            if (class2Id == 84)
            {
                moduleCode = "exhibition_detail";
                moduleTitle = "展览展示";
            }

            if (class2Id == 85)
            {
                moduleCode = "clubDynamic_detail";
                moduleTitle = "俱乐部活动";
            }

            if (class2Id == 86)
            {
                moduleCode = "civiliz_detail";
                moduleTitle = "乡镇街道活动";
            }

            if (class2Id == 87)
            {
                moduleCode = "readActivity_detail";
                moduleTitle = "读者活动";
            }

            if (class2Id == 88)
            {
                moduleCode = "regularActivities_detail";
                moduleTitle = "日常活动";
            }

            if (class2Id == 89)
            {
                moduleCode = "dreamTheatre_detail";
                moduleTitle = "梦想剧场";
            }

            if (class2Id == 94)
            {
                moduleCode = "xhgc_detail";
                moduleTitle = "星火工程";
            }

            OpenModuleService _moduleService = new OpenModuleService();

            ModuleEntity moduleEntity = new ModuleEntity();
            moduleEntity.ModuleCode = moduleCode;
            moduleEntity.ModuleTitle = moduleTitle;

            PageToJS pageToJS = PageJSBuilder.Build(this, moduleEntity);
            // The tapped article's id reaches the detail module as the "articleId" page parameter.
            pageToJS.pageParams.Add("articleId", iteminfo);
            pageToJS.IfLog = "1";

            PageToJS pageToJS2 = new PageToJS();
            pageToJS2 = pageToJS;
            _moduleService.OpenModule(moduleTitle, pageToJS2);
        }

        void RefreshData(object sender, System.EventArgs e)
        {
            Task.Run(async () =>
            {
                // Resetting to 0 makes the next UpdateActivityList request page 1. Clearing both
                // collections first keeps the reload from appending duplicates of items already
                // shown.
                index = 0;
                marvelCharacters.Clear();
                carousel.ItemsSource.Clear();
                await UpdateActivityList();

                // The slideshow is reloaded only after the first article page has been fetched.
                listHotImageEntity = await myViewModel.DataServices.GetHotImageListAsync(class2Id);

                if (listHotImageEntity.Count > 0)
                {
                    foreach (var item in listHotImageEntity)
                    {
                        carousel.ItemsSource.Add(new CarouselViewEntity { InforName = item.InforName, BackgroundColor = "#ff0000", ArticleId = item.ArticleId, ImgUrl = item.ImgUrl });
                    }
                }
            })
            .ContinueWith(t =>
            {
                // This ends the pull-to-refresh spinner on the captured context, whether or not
                // the task above faulted.
                MyListView.IsRefreshing = false;
            }, TaskScheduler.FromCurrentSynchronizationContext()); ;
        }

        private void InitializeComponent()
        {
            Resources.Add("cvtDate", new DateConverter2());

            var root = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var header = new StackLayout { BackgroundColor = Color.FromHex("#FB7A52") };
            Grid.SetRow(header, 0);
            TopHeader = new BoxView { HeightRequest = 20 };
            header.Children.Add(TopHeader);

            var headerGrid = new Grid { HeightRequest = 40 };
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });

            var backButton = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(10),
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(backButton, 0);
            backButton.GestureRecognizers.Add(CreateClickGesture("btn_back"));
            backButton.Children.Add(new Image
            {
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 7,
                HeightRequest = 12,
                Source = LoadIcon("DALVANIX.Images.Icons.header-back.png")
            });
            backButton.Children.Add(new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Text = "返回",
                TextColor = Color.White,
                FontSize = 12
            });
            headerGrid.Children.Add(backButton);

            var titleLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "文化活动",
                TextColor = Color.White
            };
            Grid.SetColumn(titleLabel, 1);
            headerGrid.Children.Add(titleLabel);
            header.Children.Add(headerGrid);
            root.Children.Add(header);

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
            MyListView.SetBinding(InfiniteListView.ItemsSourceProperty, "MarvelCharacters");
            MyListView.SetBinding(InfiniteListView.LoadMoreCommandProperty, "LoadMoreCommand");

            var listHeader = new Grid();
            listHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(150) });
            listHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(180) });
            listHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });

            carousel = new CarouselViewControl
            {
                HeightRequest = 150,
                ShowArrows = false,
                ShowIndicators = true,
                IndicatorsTintColor = Color.White,
                CurrentPageIndicatorTintColor = Color.FromHex("#FA730E"),
                IndicatorsShape = IndicatorsShape.Square,
                IsSwipeEnabled = true
            };
            Grid.SetRow(carousel, 0);
            carousel.SetBinding(CarouselViewControl.ItemsSourceProperty, "MyItemsSource");
            carousel.ItemTemplate = new DataTemplate(LoadCarouselItemTemplate);
            listHeader.Children.Add(carousel);

            var navGrid = new Grid
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(5, 10, 5, 10)
            };
            Grid.SetRow(navGrid, 1);
            navGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            navGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            for (int i = 0; i < 5; i++)
            {
                navGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            }

            box_1 = CreateNavItem(0, 0, "module_pphd", "DALVANIX.Images.Icons.icon-activity-1.png", "品牌活动", 11, 40);
            navGrid.Children.Add(box_1);
            box_2 = CreateNavItem(0, 1, "module_ndzdhd", "DALVANIX.Images.Icons.icon-nav-study-6.png", "年度重大活动", 10, 40);
            navGrid.Children.Add(box_2);
            navGrid.Children.Add(CreateNavItem(0, 2, "module_glss", "DALVANIX.Images.Icons.icon-activity-6.png", "各类赛事", 11, 40));
            navGrid.Children.Add(CreateNavItem(0, 3, "module_xhgc", "DALVANIX.Images.Icons.icon-activity-2.png", "星火工程", 11, 40));
            navGrid.Children.Add(CreateNavItem(0, 4, "module_zlzs", "DALVANIX.Images.Icons.icon-activity-3.png", "展览展示", 11, 40));
            navGrid.Children.Add(CreateNavItem(1, 0, "module_xzjdhd", "DALVANIX.Images.Icons.icon-nav-study-1.png", "乡镇街道活动", 10, 38));
            navGrid.Children.Add(CreateNavItem(1, 1, "module_dzhd", "DALVANIX.Images.Icons.icon-activity-5.png", "读者活动", 11, 40));
            navGrid.Children.Add(CreateNavItem(1, 2, "module_rchd", "DALVANIX.Images.Icons.icon-nav-study-5.png", "日常活动", 11, 40));
            navGrid.Children.Add(CreateNavItem(1, 3, "module_mxjc", "DALVANIX.Images.Icons.icon-nav-study-2.png", "梦想剧场", 11, 40));
            listHeader.Children.Add(navGrid);

            var previewBar = new Grid { BackgroundColor = Color.FromHex("#EFEFEF") };
            Grid.SetRow(previewBar, 2);
            previewBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            previewBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(75) });
            var previewLabel = new Label
            {
                Text = "活动预告",
                FontSize = 14,
                TextColor = Color.FromHex("#8E8E90"),
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10)
            };
            Grid.SetColumn(previewLabel, 0);
            previewBar.Children.Add(previewLabel);
            listHeader.Children.Add(previewBar);

            MyListView.Header = listHeader;
            MyListView.ItemTemplate = new DataTemplate(LoadActivityItemTemplate);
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

        /// <summary>
        /// This places one shortcut in the header's 2×5 grid. Tapping it sends moduleName as the
        /// command parameter to ClickCommand. The icon height is fixed at 40, and only its width
        /// varies.
        /// </summary>
        StackLayout CreateNavItem(int row, int column, string moduleName, string icon, string text, double fontSize, double iconWidth)
        {
            var item = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(item, row);
            Grid.SetColumn(item, column);
            item.GestureRecognizers.Add(CreateClickGesture(moduleName));
            item.Children.Add(new Image
            {
                WidthRequest = iconWidth,
                HeightRequest = 40,
                Source = LoadIcon(icon)
            });
            item.Children.Add(new Label
            {
                Text = text,
                TextColor = Color.Black,
                FontSize = fontSize
            });
            return item;
        }

        TapGestureRecognizer CreateClickGesture(string parameter)
        {
            var tap = new TapGestureRecognizer { CommandParameter = parameter };
            // The command is bound rather than assigned, so it is looked up on the inherited
            // BindingContext.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, "ClickCommand");
            return tap;
        }

        static ImageSource LoadIcon(string resource)
        {
            // The extension is evaluated directly with no service provider, yielding the
            // ImageSource for the embedded resource name.
            return (ImageSource)new ImageResourceExtension { Source = resource }.ProvideValue(null);
        }
    }

}
