/*
 * Builds the ViewCell for each row of the activity list in code: a two-row Grid holding a
 * fixed-width poster, a nested details grid and a thin divider. Every data field is bound by
 * property name, so the cell shows whichever item object the list assigns as its BindingContext.
 * The parent objects given to the constructor let LoadDataTemplate find the date converter
 * resource and the element named "MyListView", whose BindingContext supplies the button command.
 * FindResource falls back to application resources when no parent has the key. Each
 * LoadDataTemplate call returns a new, independent cell tree.
 */
using FFImageLoading.Forms;
using DALVANIX.Helper;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.Activity
{
    public partial class Index : ContentPage
    {
        private sealed partial class ListItemTemplate
        {
            /// <summary>
            /// Ancestors searched in array order by FindInParents and FindResource; both lookups
            /// treat a null array as "nothing found".
            /// </summary>
            private readonly object[] parentValues;

            /// <summary>
            /// Because of params, callers may pass any number of ancestors; an explicit null array
            /// is stored as null.
            /// </summary>
            internal ListItemTemplate(params object[] parentValues)
            {
                this.parentValues = parentValues;
            }

            /// <summary>
            /// Returns object rather than ViewCell so the method fits a Func&lt;object&gt;
            /// DataTemplate factory, which the list calls once per row it materialises.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                var listItem = new Grid();
                // Cell and grid share one name scope, so "ListItem" resolves by name from either
                // element.
                var nameScope = new Xamarin.Forms.Internals.NameScope();
                Xamarin.Forms.Internals.NameScope.SetNameScope(cell, nameScope);
                Xamarin.Forms.Internals.NameScope.SetNameScope(listItem, nameScope);
                ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("ListItem", listItem);
                // Sets StyleId to the registered name only when nothing has set it already.
                if (listItem.StyleId == null)
                    listItem.StyleId = "ListItem";

                // Row 0 sizes to its content; row 1 is exactly 1 unit tall and holds only the
                // divider.
                listItem.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                listItem.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                // Column 0 is 135 units, leaving margin around the 112-wide poster; column 1 takes
                // the remaining width.
                listItem.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(135) });
                listItem.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // DownsampleToViewSize decodes the image at roughly the 112x150 view size rather
                // than full resolution, and AspectFill crops it to fill that box.
                var poster = new CachedImage
                {
                    WidthRequest = 112,
                    HeightRequest = 150,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    DownsampleToViewSize = true,
                    Aspect = Aspect.AspectFill
                };
                Grid.SetColumn(poster, 0);
                poster.SetBinding(CachedImage.SourceProperty, "ActivityImageUrl");
                listItem.Children.Add(poster);

                var details = new Grid
                {
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 3, 5, 3)
                };
                Grid.SetColumn(details, 1);
                // Column 0 is 60 units wide for the captions. Row 0 is sized to the title; rows
                // 1-5 split the remaining height equally, with rows 4-5 given to the footer.
                details.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                details.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                details.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                details.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                details.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                details.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                details.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                details.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                // The title spans both columns and is cut off with an ellipsis rather than
                // wrapping, which keeps row heights predictable.
                var title = CreateLabel(13);
                Grid.SetRow(title, 0);
                Grid.SetColumn(title, 0);
                Grid.SetColumnSpan(title, 2);
                title.Margin = new Thickness(0, 8, 0, 5);
                title.LineBreakMode = LineBreakMode.TailTruncation;
                title.SetBinding(Label.TextProperty, "ActivityTitle");
                details.Children.Add(title);

                var sponsorCaption = CreateLabel(12);
                Grid.SetRow(sponsorCaption, 1);
                Grid.SetColumn(sponsorCaption, 0);
                sponsorCaption.Text = "主办单位：";
                details.Children.Add(sponsorCaption);

                var sponsor = CreateLabel(12);
                Grid.SetRow(sponsor, 1);
                Grid.SetColumn(sponsor, 1);
                sponsor.LineBreakMode = LineBreakMode.TailTruncation;
                sponsor.SetBinding(Label.TextProperty, "ActivitySponsor");
                details.Children.Add(sponsor);

                var addressCaption = CreateLabel(12);
                Grid.SetRow(addressCaption, 2);
                Grid.SetColumn(addressCaption, 0);
                addressCaption.Text = "活动地点：";
                details.Children.Add(addressCaption);

                var address = CreateLabel(12);
                Grid.SetRow(address, 2);
                Grid.SetColumn(address, 1);
                address.LineBreakMode = LineBreakMode.TailTruncation;
                address.SetBinding(Label.TextProperty, "ActivityAddress");
                details.Children.Add(address);

                var beginTimeCaption = CreateLabel(12);
                Grid.SetRow(beginTimeCaption, 3);
                Grid.SetColumn(beginTimeCaption, 0);
                beginTimeCaption.Text = "开始时间：";
                details.Children.Add(beginTimeCaption);

                var beginTime = CreateLabel(12);
                Grid.SetRow(beginTime, 3);
                Grid.SetColumn(beginTime, 1);
                // If the "cvtDate" key is missing or its value is not an IValueConverter, the
                // as-cast yields null and the binding runs without a converter.
                beginTime.SetBinding(Label.TextProperty, new Binding("ActivityBeginTime", converter: FindResource("cvtDate") as IValueConverter));
                details.Children.Add(beginTime);

                // The footer spans details rows 4-5 and both columns. Inside it, two equal rows
                // sit beside a 90-unit column that holds the 80-wide button.
                var footer = new Grid();
                Grid.SetRow(footer, 4);
                Grid.SetRowSpan(footer, 2);
                Grid.SetColumn(footer, 0);
                Grid.SetColumnSpan(footer, 2);
                footer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                footer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                footer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                footer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90) });

                // Shows the join count, a slash and the limit side by side, so the text reads as
                // joined/limit, e.g. 12/50.
                var joinPanel = new StackLayout { Orientation = StackOrientation.Horizontal };
                Grid.SetRow(joinPanel, 0);
                Grid.SetColumn(joinPanel, 0);

                var joinCaption = CreateLabel(12);
                Grid.SetRow(joinCaption, 4);
                Grid.SetColumn(joinCaption, 0);
                joinCaption.Text = "报名人数：";
                joinPanel.Children.Add(joinCaption);

                var joinNum = CreateLabel(12);
                // Highlight colour marks the live counts, while captions and the limit keep the
                // default colour.
                joinNum.TextColor = HighlightColor;
                joinNum.SetBinding(Label.TextProperty, "JoinNum");
                joinPanel.Children.Add(joinNum);

                var separator = CreateLabel(12);
                separator.Text = "/";
                joinPanel.Children.Add(separator);

                var limitNum = CreateLabel(12);
                limitNum.SetBinding(Label.TextProperty, "LimitNum");
                joinPanel.Children.Add(limitNum);
                footer.Children.Add(joinPanel);

                // The second footer row pairs each 11x11 icon with its count.
                var statsPanel = new StackLayout { Orientation = StackOrientation.Horizontal };
                Grid.SetRow(statsPanel, 1);
                Grid.SetColumn(statsPanel, 0);

                var clickIcon = new Image { WidthRequest = 11, HeightRequest = 11 };
                clickIcon.Source = LoadImage("DALVANIX.Images.Icons.person.png");
                statsPanel.Children.Add(clickIcon);

                var clickNum = CreateLabel(12);
                clickNum.TextColor = HighlightColor;
                clickNum.SetBinding(Label.TextProperty, "ClickNum");
                statsPanel.Children.Add(clickNum);

                var likeIcon = new Image { WidthRequest = 11, HeightRequest = 11 };
                likeIcon.Source = LoadImage("DALVANIX.Images.Icons.icon-video-2.png");
                statsPanel.Children.Add(likeIcon);

                var likeNum = CreateLabel(12);
                likeNum.TextColor = HighlightColor;
                likeNum.SetBinding(Label.TextProperty, "LikeNum");
                statsPanel.Children.Add(likeNum);
                footer.Children.Add(statsPanel);

                // The button spans both footer rows. Its colour and text come from the item's
                // Color and State properties, so each row can show a different state.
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
                stateButton.SetBinding(VisualElement.BackgroundColorProperty, "Color");
                stateButton.SetBinding(Button.TextProperty, "State");
                // The command is taken from the page level rather than from the item. The path
                // runs from the "MyListView" element's BindingContext to DetailCommand, so one
                // command serves every row.
                stateButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.DetailCommand", source: FindInParents("MyListView")));
                // The parameter is the row's own item (the grid's BindingContext), so
                // DetailCommand receives the item whose button was tapped.
                stateButton.SetBinding(Button.CommandParameterProperty, new Binding("BindingContext", source: listItem));
                footer.Children.Add(stateButton);

                details.Children.Add(footer);
                listItem.Children.Add(details);

                // Sits in the 1-unit row 1 across both columns, inset 5 units each side, and acts
                // as a separator line between rows.
                var divider = new BoxView
                {
                    BackgroundColor = Color.FromRgb(239, 239, 239),
                    Margin = new Thickness(5, 0, 5, 0)
                };
                Grid.SetRow(divider, 1);
                Grid.SetColumnSpan(divider, 2);
                listItem.Children.Add(divider);

                cell.View = listItem;
                return cell;
            }

            /// <summary>
            /// Static, so the colour is created once and shared by every cell built.
            /// </summary>
            private static readonly Color HighlightColor = Color.FromRgb(251, 122, 82);

            /// <summary>
            /// Only the font size varies; every other Label property keeps its default.
            /// </summary>
            private static Label CreateLabel(double fontSize)
            {
                return new Label { FontSize = fontSize };
            }

            /// <summary>
            /// Passes a null service provider to ProvideValue and casts the result. A result that
            /// is not an ImageSource throws InvalidCastException while the cell is being built.
            /// </summary>
            private static ImageSource LoadImage(string resource)
            {
                var extension = new ImageResourceExtension { Source = resource };
                return (ImageSource)extension.ProvideValue(null);
            }

            /// <summary>
            /// Returns the first non-null match in parent order. Parents that are not
            /// BindableObject, or that have no name scope, are skipped. Returns null if nothing
            /// matches.
            /// </summary>
            private object FindInParents(string name)
            {
                if (parentValues == null)
                    return null;
                foreach (var parent in parentValues)
                {
                    if (parent is BindableObject bindable)
                    {
                        var value = Xamarin.Forms.Internals.NameScope.GetNameScope(bindable)?.FindByName(name);
                        if (value != null)
                            return value;
                    }
                }
                return null;
            }

            /// <summary>
            /// Each VisualElement parent's own Resources is checked in array order before
            /// Application.Current's, so a parent-level key shadows an application-level one.
            /// Returns null when no dictionary has the key.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                return null;
            }
        }
    }
}
