/*
 * Builds the film list's row template in code and returns it as a ViewCell, with each view bound
 * to a property of the row's item. A 135-wide left column holds the poster, and the right column
 * holds a nested details grid with the name, dates, play time, counts and a button. The button's
 * command comes from MyListView's context rather than from the row. CreateInfoLabel positions the
 * small text labels, and FindResource supplies the shared date converter. The method reads
 * MyListView when it binds the button, so that list must already exist when the method is called.
 */
using System;

using FFImageLoading.Forms;
using DALVANIX.Helper;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.Film
{
	public partial class Index : ContentPage
	{

		private ViewCell CreateFilmCell ()
		{
			// One accent colour shared by the join count, click count and like count labels.
			var highlightColor = Color.FromRgb (251, 122, 82);

			var listItem = new Grid { StyleId = "ListItem" };
			listItem.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			// A one-unit row that holds only the separator BoxView added at the end.
			listItem.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1) });
			// The fixed 135 width leaves room around the 112-wide centred poster.
			listItem.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (135) });
			listItem.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });

			var filmImage = new CachedImage
			{
				WidthRequest = 112,
				HeightRequest = 150,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				DownsampleToViewSize = true,
				Aspect = Aspect.Fill
			};
			Grid.SetColumn (filmImage, 0);
			// The poster is fed from the item's FilmImage property, and DownsampleToViewSize
			// decodes it at the requested 112×150 size.
			filmImage.SetBinding (CachedImage.SourceProperty, "FilmImage");
			listItem.Children.Add (filmImage);

			var details = new Grid
			{
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness (0, 3, 5, 3)
			};
			Grid.SetColumn (details, 1);
			details.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (60) });
			details.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
			// Row 0 sizes to the name. Rows 1–3 hold the caption/value pairs, and rows 4–5 are
			// spanned by the statistics block, so these six rows must stay in step with the
			// Grid.SetRow calls below.
			details.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			details.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
			details.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
			details.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
			details.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
			details.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });

			var filmName = new Label
			{
				Margin = new Thickness (0, 8, 0, 5),
				LineBreakMode = LineBreakMode.TailTruncation,
				FontSize = 13
			};
			Grid.SetRow (filmName, 0);
			Grid.SetColumn (filmName, 0);
			Grid.SetColumnSpan (filmName, 2);
			filmName.SetBinding (Label.TextProperty, "FilmName");
			details.Children.Add (filmName);

			// Looked up once per cell and shared by both date bindings.
			var dateConverter = (IValueConverter)FindResource ("cvtDate");

			details.Children.Add (CreateInfoLabel (1, 0, "开始报名："));

			var beginDate = CreateInfoLabel (1, 1, null);
			// Only the begin date truncates; the other values wrap or clip by the label defaults.
			beginDate.LineBreakMode = LineBreakMode.TailTruncation;
			beginDate.SetBinding (Label.TextProperty, new Binding ("FilmBeginDate", converter: dateConverter));
			details.Children.Add (beginDate);

			details.Children.Add (CreateInfoLabel (2, 0, "结束报名："));

			var endDate = CreateInfoLabel (2, 1, null);
			endDate.SetBinding (Label.TextProperty, new Binding ("FilmEndDate", converter: dateConverter));
			details.Children.Add (endDate);

			details.Children.Add (CreateInfoLabel (3, 0, "播放时间："));

			var filmTime = CreateInfoLabel (3, 1, null);
			filmTime.SetBinding (Label.TextProperty, "FilmTime");
			details.Children.Add (filmTime);

			// Star-sized left column for the counts, with a fixed 90-wide right column for the
			// button spanning both rows.
			var statistics = new Grid ();
			Grid.SetRow (statistics, 4);
			Grid.SetRowSpan (statistics, 2);
			Grid.SetColumn (statistics, 0);
			Grid.SetColumnSpan (statistics, 2);
			statistics.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
			statistics.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
			statistics.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
			statistics.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (90) });

			var joinPanel = new StackLayout { Orientation = StackOrientation.Horizontal };
			Grid.SetRow (joinPanel, 0);
			Grid.SetColumn (joinPanel, 0);

			var joinTitle = CreateInfoLabel (4, 0, "报名人数：");
			joinPanel.Children.Add (joinTitle);

			var joinNum = new Label { FontSize = 12, TextColor = highlightColor };
			joinNum.SetBinding (Label.TextProperty, "JoinNum");
			joinPanel.Children.Add (joinNum);

			// A fixed slash between the joined count and the limit, giving e.g. "12/30".
			joinPanel.Children.Add (new Label { FontSize = 12, Text = "/" });

			var limitNum = new Label { FontSize = 12 };
			limitNum.SetBinding (Label.TextProperty, "LimitNum");
			joinPanel.Children.Add (limitNum);

			statistics.Children.Add (joinPanel);

			var countPanel = new StackLayout { Orientation = StackOrientation.Horizontal };
			Grid.SetRow (countPanel, 1);
			Grid.SetColumn (countPanel, 0);

			countPanel.Children.Add (new Image
			{
				WidthRequest = 11,
				HeightRequest = 11,
				Source = (ImageSource)new ImageResourceExtension { Source = "DALVANIX.Images.Icons.person.png" }.ProvideValue (null)
			});

			var clickNum = new Label { FontSize = 12, TextColor = highlightColor };
			clickNum.SetBinding (Label.TextProperty, "ClickNum");
			countPanel.Children.Add (clickNum);

			countPanel.Children.Add (new Image
			{
				WidthRequest = 11,
				HeightRequest = 11,
				Source = (ImageSource)new ImageResourceExtension { Source = "DALVANIX.Images.Icons.icon-video-2.png" }.ProvideValue (null)
			});

			var likeNum = new Label { FontSize = 12, TextColor = highlightColor };
			likeNum.SetBinding (Label.TextProperty, "LikeNum");
			countPanel.Children.Add (likeNum);

			statistics.Children.Add (countPanel);

			var detailButton = new Button
			{
				FontSize = 12,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				WidthRequest = 80,
				HeightRequest = 60,
				TextColor = Color.White
			};
			Grid.SetRow (detailButton, 0);
			Grid.SetRowSpan (detailButton, 2);
			Grid.SetColumn (detailButton, 1);
			// Background colour and caption both come from the item, so the button's look follows
			// the film's state.
			detailButton.SetBinding (VisualElement.BackgroundColorProperty, "Color");
			detailButton.SetBinding (Button.TextProperty, "State");
			// The cell's BindingContext is the film item, so the command is read from the list
			// view's BindingContext instead.
			detailButton.SetBinding (Button.CommandProperty, new Binding ("BindingContext.DetailCommand", source: MyListView));
			// Passes the row's own item to the command, so the handler knows which film was
			// tapped.
			detailButton.SetBinding (Button.CommandParameterProperty, new Binding ("BindingContext", source: listItem));
			statistics.Children.Add (detailButton);

			details.Children.Add (statistics);
			listItem.Children.Add (details);

			var separator = new BoxView
			{
				BackgroundColor = Color.FromRgb (239, 239, 239),
				Margin = new Thickness (5, 0, 5, 0)
			};
			Grid.SetRow (separator, 1);
			Grid.SetColumnSpan (separator, 2);
			listItem.Children.Add (separator);

			// The grid becomes the cell's view; a new set of views is built on each call.
			return new ViewCell { View = listItem };
		}

		/// <summary>
		/// Places a 12-point label at a given grid cell; a null text leaves the label empty for a
		/// later binding.
		/// </summary>
		private static Label CreateInfoLabel (int row, int column, string text)
		{
			var label = new Label { FontSize = 12 };
			if (text != null)
				label.Text = text;
			Grid.SetRow (label, row);
			Grid.SetColumn (label, column);
			return label;
		}

		private object FindResource (string key)
		{
			object value;
			// The page dictionary is checked first and may be null, so a page-level key overrides
			// an application-level one with the same name.
			if (Resources != null && Resources.TryGetValue (key, out value))
				return value;
			// Falls back to the application-wide dictionary when the page has no such key.
			return Application.Current.Resources[key];
		}
	}
}
