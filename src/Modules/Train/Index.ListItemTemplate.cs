/*
 * Builds in code the row template for the training list on the Index page. Each call to
 * LoadDataTemplate returns a new ViewCell whose grid shows a cached cover image on the left. The
 * right side holds the title, place, start and sign-up times, join and limit counts, click and
 * like counts, and a state button. Every value is bound by property name to the row's binding
 * context, so the cell shows whichever item the list assigns to it. The date converter and the
 * named list view are looked up among the constructor's parent objects, then application
 * resources, while the template is being built.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using DALVANIX.Helper;

namespace DALVANIX.Modules.Train
{
    /// <summary>
    /// 培训首页
    /// </summary>
    public partial class Index : ContentPage
    {
        private sealed partial class ListItemTemplate
        {
            /// <summary>
            /// Objects searched in order for resources and name scopes. An empty array leaves only
            /// application resources for converter lookup and makes the name lookup return null.
            /// </summary>
            private readonly object[] parentValues;

            internal ListItemTemplate(params object[] parentValues)
            {
                this.parentValues = parentValues;
            }

            /// <summary>
            /// Builds a complete set of views on each call, so no view is shared between rows, and
            /// returns the ViewCell typed as object. The outer grid has an auto-height content row
            /// and a 1-unit row for the separator line.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var highlightColor = Color.FromHex("#FB7A52");

                var listItem = new Grid { StyleId = "ListItem" };
                listItem.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                listItem.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                // The fixed 135-wide column leaves a margin around the 112-wide image, which is
                // centred in it.
                listItem.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(135) });
                listItem.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var trainImage = new FFImageLoading.Forms.CachedImage
                {
                    WidthRequest = 112,
                    HeightRequest = 150,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    DownsampleToViewSize = true,
                    Aspect = Aspect.Fill
                };
                Grid.SetColumn(trainImage, 0);
                // Binds the image source to the item's TrainImage property. DownsampleToViewSize
                // decodes the picture near the requested 112 by 150 size rather than at full
                // resolution.
                trainImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "TrainImage");
                listItem.Children.Add(trainImage);

                var infoGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 3, 5, 3)
                };
                Grid.SetColumn(infoGrid, 1);
                // The inner grid has a 60-wide caption column and a star column for values. Row 0
                // holds the title at its natural height, and rows 1 to 3 hold place, start time
                // and sign-up time. Rows 4 and 5 go to the bottom grid, and the five star rows
                // share the remaining height equally.
                infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                var titleLabel = new Label
                {
                    Margin = new Thickness(0, 8, 0, 5),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontSize = 13
                };
                Grid.SetRow(titleLabel, 0);
                Grid.SetColumn(titleLabel, 0);
                // The title spans both columns so it is not squeezed into the 60-wide caption
                // column. Long titles are cut at the end.
                Grid.SetColumnSpan(titleLabel, 2);
                titleLabel.SetBinding(Label.TextProperty, "TrainTitle");
                infoGrid.Children.Add(titleLabel);

                var addressCaption = new Label { Text = "培训地点：", FontSize = 12 };
                Grid.SetRow(addressCaption, 1);
                Grid.SetColumn(addressCaption, 0);
                infoGrid.Children.Add(addressCaption);

                var addressLabel = new Label { LineBreakMode = LineBreakMode.TailTruncation, FontSize = 12 };
                Grid.SetRow(addressLabel, 1);
                Grid.SetColumn(addressLabel, 1);
                addressLabel.SetBinding(Label.TextProperty, "TrainAddress");
                infoGrid.Children.Add(addressLabel);

                var beginTimeCaption = new Label { Text = "培训时间：", FontSize = 12 };
                Grid.SetRow(beginTimeCaption, 2);
                Grid.SetColumn(beginTimeCaption, 0);
                infoGrid.Children.Add(beginTimeCaption);

                var beginTimeLabel = new Label { FontSize = 12 };
                Grid.SetRow(beginTimeLabel, 2);
                Grid.SetColumn(beginTimeLabel, 1);
                // The cvtDate converter is resolved once, when the template is built. If no source
                // holds a converter under that key, the binding gets a null converter.
                beginTimeLabel.SetBinding(Label.TextProperty, new Binding("TrainBeginTime", converter: FindConverter("cvtDate")));
                infoGrid.Children.Add(beginTimeLabel);

                var signTimeCaption = new Label { Text = "报名时间：", FontSize = 12 };
                Grid.SetRow(signTimeCaption, 3);
                Grid.SetColumn(signTimeCaption, 0);
                infoGrid.Children.Add(signTimeCaption);

                var signTimeLabel = new Label { FontSize = 12 };
                Grid.SetRow(signTimeLabel, 3);
                Grid.SetColumn(signTimeLabel, 1);
                signTimeLabel.SetBinding(Label.TextProperty, new Binding("TrainSignBeginTime", converter: FindConverter("cvtDate")));
                infoGrid.Children.Add(signTimeLabel);

                // The bottom grid covers infoGrid rows 4 and 5 across both columns. Counts sit on
                // the left in two rows, and the state button sits in a 90-wide right column.
                var bottomGrid = new Grid();
                Grid.SetRow(bottomGrid, 4);
                Grid.SetRowSpan(bottomGrid, 2);
                Grid.SetColumn(bottomGrid, 0);
                Grid.SetColumnSpan(bottomGrid, 2);
                bottomGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                bottomGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                bottomGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                bottomGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90) });

                var joinPanel = new StackLayout { Orientation = StackOrientation.Horizontal };
                Grid.SetRow(joinPanel, 0);
                Grid.SetColumn(joinPanel, 0);

                var joinCaption = new Label { Text = "报名人数：", FontSize = 12 };
                Grid.SetRow(joinCaption, 4);
                Grid.SetColumn(joinCaption, 0);
                joinPanel.Children.Add(joinCaption);

                // The join count and limit read as "joined/limit", with only the joined number in
                // the highlight colour.
                var joinNumLabel = new Label { FontSize = 12, TextColor = highlightColor };
                joinNumLabel.SetBinding(Label.TextProperty, "JoinNum");
                joinPanel.Children.Add(joinNumLabel);

                var separatorLabel = new Label { FontSize = 12, Text = "/" };
                joinPanel.Children.Add(separatorLabel);

                var limitNumLabel = new Label { FontSize = 12 };
                limitNumLabel.SetBinding(Label.TextProperty, "LimitNum");
                joinPanel.Children.Add(limitNumLabel);

                bottomGrid.Children.Add(joinPanel);

                var statsPanel = new StackLayout { Orientation = StackOrientation.Horizontal };
                Grid.SetRow(statsPanel, 1);
                Grid.SetColumn(statsPanel, 0);

                var personImage = new Image
                {
                    WidthRequest = 11,
                    HeightRequest = 11,
                    Source = LoadImageResource("DALVANIX.Images.Icons.person.png")
                };
                statsPanel.Children.Add(personImage);

                var clickNumLabel = new Label { FontSize = 12, TextColor = highlightColor };
                clickNumLabel.SetBinding(Label.TextProperty, "ClickNum");
                statsPanel.Children.Add(clickNumLabel);

                var videoImage = new Image
                {
                    WidthRequest = 11,
                    HeightRequest = 11,
                    Source = LoadImageResource("DALVANIX.Images.Icons.icon-video-2.png")
                };
                statsPanel.Children.Add(videoImage);

                var likeNumLabel = new Label { FontSize = 12, TextColor = highlightColor };
                likeNumLabel.SetBinding(Label.TextProperty, "LikeNum");
                statsPanel.Children.Add(likeNumLabel);

                bottomGrid.Children.Add(statsPanel);

                var stateButton = new Button
                {
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = 80,
                    HeightRequest = 60,
                    TextColor = Color.White
                };
                Grid.SetRow(stateButton, 0);
                Grid.SetRowSpan(stateButton, 2);
                Grid.SetColumn(stateButton, 1);
                // The button colour and text come from the item's Color and State properties, so
                // each row shows its own state without code here.
                stateButton.SetBinding(VisualElement.BackgroundColorProperty, "Color");
                stateButton.SetBinding(Button.TextProperty, "State");
                // The command comes from the binding context of the element named MyListView,
                // found through the parents' name scopes. Every row's button therefore runs the
                // same page-level command.
                stateButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.DetailCommand", source: FindByName("MyListView")));
                // The parameter is the outer grid's binding context, which it inherits from the
                // ViewCell. The command thus receives the item of the row whose button was
                // pressed.
                stateButton.SetBinding(Button.CommandParameterProperty, new Binding("BindingContext", source: listItem));
                bottomGrid.Children.Add(stateButton);

                infoGrid.Children.Add(bottomGrid);
                listItem.Children.Add(infoGrid);

                // The separator sits in the 1-unit row under the content, spans both columns and
                // is inset by 5 on each side.
                var separator = new BoxView
                {
                    BackgroundColor = Color.FromHex("#EFEFEF"),
                    Margin = new Thickness(5, 0, 5, 0)
                };
                Grid.SetRow(separator, 1);
                Grid.SetColumnSpan(separator, 2);
                listItem.Children.Add(separator);

                var viewCell = new ViewCell { View = listItem };
                return viewCell;
            }

            /// <summary>
            /// Creates the extension directly and calls ProvideValue without a service provider.
            /// The result is cast with as, so anything that is not an ImageSource becomes null.
            /// </summary>
            private static ImageSource LoadImageResource(string source)
            {
                var extension = new ImageResourceExtension { Source = source };
                return extension.ProvideValue(null) as ImageSource;
            }

            /// <summary>
            /// Searches the visual elements among parentValues in order, then application
            /// resources. The first element whose resources contain the key ends the search. If
            /// that resource is not an IValueConverter, the result is null, even when a later
            /// source holds a converter under the same key. Returns null when no source has the
            /// key.
            /// </summary>
            private IValueConverter FindConverter(string key)
            {
                foreach (var element in parentValues.OfType<VisualElement>())
                {
                    if (element.Resources != null && element.Resources.TryGetValue(key, out object resource))
                        return resource as IValueConverter;
                }
                object appResource = null;
                // If Application.Current or its Resources is null, the null-conditional chain
                // makes the comparison false and the method falls through to null.
                if (Application.Current?.Resources?.TryGetValue(key, out appResource) == true)
                    return appResource as IValueConverter;
                return null;
            }

            /// <summary>
            /// Returns the first non-null match from the name scopes attached to the bindable
            /// parents, in array order. Parents without a name scope are skipped, and null is
            /// returned when none knows the name.
            /// </summary>
            private object FindByName(string name)
            {
                foreach (var element in parentValues.OfType<BindableObject>())
                {
                    var found = NameScope.GetNameScope(element)?.FindByName(name);
                    if (found != null)
                        return found;
                }
                return null;
            }
        }
    }
}
