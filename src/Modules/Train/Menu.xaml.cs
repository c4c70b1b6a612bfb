/*
 * Drives a filter page with three single-choice button groups (category, type and state) and a
 * second-level category panel. Each group follows one pattern: a Clear method paints every button
 * in the group grey with black text and empties the stored selection. A Style method then paints
 * the tapped button orange with white text and writes its value to both a property and the
 * matching summary label. The four Select properties are the shared state: submit hands them to a
 * new List page, and reset restores the default layout and empties them.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.Train
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Menu : ContentPage
	{
		/// <summary>
		/// Built with a reference to this page and used only as the binding context here.
		/// </summary>
		MenuViewModel _vm;

		public string SelectCategoryID { get; set; }
		public string SelectCategoryName { get; set; }
		public string SelectTypeName { get; set; }
		public string SelectStateName { get; set; }

		/// <summary>
		/// The four arguments seed the current selection. SelectInit stores and displays them, then
		/// highlights each group's ALL button.
		/// </summary>
		public Menu (string _SelectCategoryID, string _SelectCategoryName, string _SelectTypeName, string _SelectStateName)
		{
			InitializeComponent ();
			NavigationPage.SetHasNavigationBar(this, false);
			_vm = new MenuViewModel(this);

			BindingContext = _vm;

			// Runs before any Clicked handler is attached, so the initial values are set without
			// going through the Style methods.
			SelectInit(_SelectCategoryID, _SelectCategoryName, _SelectTypeName, _SelectStateName);

			// Every handler below delegates to its group's Style method. Category_PXJZ also swaps
			// the visible panels.
			Category_ALL.Clicked += Category_ALL_Clicked;
			Category_PXJZ.Clicked += Category_PXJZ_Clicked;
			Category_YSXT.Clicked += Category_YSXT_Clicked;
			Category_YSQM.Clicked += Category_YSQM_Clicked;

			Type_ALL.Clicked += Type_ALL_Clicked;
			Type_SL.Clicked += Type_SL_Clicked;
			Type_WD.Clicked += Type_WD_Clicked;
			Type_XQ.Clicked += Type_XQ_Clicked;
			Type_GQ.Clicked += Type_GQ_Clicked;
			Type_DGQ.Clicked += Type_DGQ_Clicked;
			Type_GZ.Clicked += Type_GZ_Clicked;
			Type_ZJ.Clicked += Type_ZJ_Clicked;
			Type_MS.Clicked += Type_MS_Clicked;
			Type_SY.Clicked += Type_SY_Clicked;
			Type_SF.Clicked += Type_SF_Clicked;
			Type_SM.Clicked += Type_SM_Clicked;
			Type_GH.Clicked += Type_GH_Clicked;
			Type_QT.Clicked += Type_QT_Clicked;

			State_ALL.Clicked += State_ALL_Clicked;
			State_YGZ.Clicked += State_YGZ_Clicked;
			State_BMZ.Clicked += State_BMZ_Clicked;
			State_YJS.Clicked += State_YJS_Clicked;

			// 重置及送出
			btn_reset.Clicked += Btn_reset_Clicked;
			btn_submit.Clicked += Btn_submit_Clicked;
		}

		/// <summary>
		/// Shared by construction and by reset, which passes four empty strings. It writes the
		/// properties and labels directly and highlights the ALL buttons without clearing the other
		/// buttons first, so a caller needing a clean group must clear it beforehand, as
		/// Btn_reset_Clicked does.
		/// </summary>
		void SelectInit(string _SelectCategoryID, string _SelectCategoryName, string _SelectTypeName, string _SelectStateName)
		{
			// 選中值填入
			SelectCategoryID = _SelectCategoryID;
			SelectCategoryName = _SelectCategoryName;
			SelectTypeName = _SelectTypeName;
			SelectStateName = _SelectStateName;

			SelectCategory.Text = SelectCategoryName;
			SelectType.Text = SelectTypeName;
			SelectState.Text = SelectStateName;


			Category_ALL.BackgroundColor = Color.FromHex("#ff5000");
			Category_ALL.TextColor = Color.White;

			Type_ALL.BackgroundColor = Color.FromHex("#ff5000");
			Type_ALL.TextColor = Color.White;

			State_ALL.BackgroundColor = Color.FromHex("#ff5000");
			State_ALL.TextColor = Color.White;

		}

		void Btn_submit_Clicked(object sender, EventArgs e)
		{
			// Values are read at tap time, so a group reset with no new choice since passes an
			// empty string.
			Navigation.PushAsync(new List(SelectCategoryID, SelectCategoryName, SelectTypeName, SelectStateName));
		}

		void Btn_reset_Clicked(object sender, EventArgs e)
		{
			// Order matters: the panels are restored and every group cleared before SelectInit.
			// SelectInit then re-highlights only the three ALL buttons and empties every selection
			// value and label.
			CategoryChildrenHide();
			CategoryClear();
			TypeClear();
			StateClear();
			SelectInit("","","","");
		}

		/// <summary>
		/// Also clears the second-level buttons through Box_Category_PXJZClear, so a top-level tap
		/// never leaves a sub-category highlighted.
		/// </summary>
		public void CategoryClear()
		{
			Category_ALL.BackgroundColor = Color.FromHex("#f0f0f0");
			Category_ALL.TextColor = Color.Black;

			Category_PXJZ.BackgroundColor = Color.FromHex("#f0f0f0");
			Category_PXJZ.TextColor = Color.Black;

			Category_YSXT.BackgroundColor = Color.FromHex("#f0f0f0");
			Category_YSXT.TextColor = Color.Black;

			Category_YSQM.BackgroundColor = Color.FromHex("#f0f0f0");
			Category_YSQM.TextColor = Color.Black;

			Box_Category_PXJZClear();

			SelectCategoryID = "";
			SelectCategoryName = "";
			SelectCategory.Text = "";
		}

		public void Box_Category_PXJZClear()
		{
			// Only Button children are recoloured; other views in the panel are left as they are.
			foreach (View child in Box_Category_PXJZ.Children)
			{
				if (child is Button)
				{
					(child as Button).BackgroundColor = Color.FromHex("#f0f0f0");
					(child as Button).TextColor = Color.Black;
				}
			}

			// Emptying the selection here means that calling this alone, as CategorySecondStyle
			// does, still clears the old category before the new one is written.
			SelectCategoryID = "";
			SelectCategoryName = "";
			SelectCategory.Text = "";
		}

		/// <summary>
		/// Restores the default layout: the top-level category row is visible at height 100, the
		/// second-level panel is hidden at height 1, and the container Box returns to 100.
		/// </summary>
		public void CategoryChildrenHide()
		{
			Box_Category.IsVisible = true;
			Box_Category.HeightRequest = 100;

			Box_Category_PXJZ.IsVisible = false;
			Box_Category_PXJZ.HeightRequest = 1;

			Box.HeightRequest = 100;
		}

		/// <summary>
		/// Top-level category buttons carry their ID in CommandParameter and their display name in
		/// Text. Both are stored, while the label shows only the name.
		/// </summary>
		public void CategoryStyle(object sender)
		{
			CategoryClear();

			Button _Button = sender as Button;
			_Button.BackgroundColor = Color.FromHex("#ff5000");
			_Button.TextColor = Color.White;

			SelectCategoryID = _Button.CommandParameter.ToString();
			SelectCategoryName = _Button.Text;
			SelectCategory.Text = SelectCategoryName;
		}

		/// <summary>
		/// Second-level buttons carry their ID in ClassId instead of CommandParameter. Only the
		/// sub-panel is cleared, so the top-level highlight stays on.
		/// </summary>
		public void CategorySecondStyle(object sender)
		{
			Box_Category_PXJZClear();

			Button _Button = sender as Button;
			_Button.BackgroundColor = Color.FromHex("#ff5000");
			_Button.TextColor = Color.White;

			SelectCategoryID = _Button.ClassId.ToString();
			SelectCategoryName = _Button.Text;
			SelectCategory.Text = SelectCategoryName;
		}

		void Category_ALL_Clicked(object sender, EventArgs e)
		{
			CategoryStyle(sender);
		}

		void Category_PXJZ_Clicked(object sender, EventArgs e)
		{
			// CategoryStyle runs first, so the selection and highlight are set before the layout
			// switches. The top row then collapses to height 1, and the sub-panel and container
			// both grow to 250. The other category handlers do not call CategoryChildrenHide, so
			// the sub-panel stays open until reset.
			CategoryStyle(sender);

			Box_Category.IsVisible = false;
			Box_Category.HeightRequest = 1;

			Box_Category_PXJZ.IsVisible = true;
			Box_Category_PXJZ.HeightRequest = 250;

			Box.HeightRequest = 250;
		}

		void Category_YSXT_Clicked(object sender, EventArgs e)
		{
			CategoryStyle(sender);
		}

		void Category_YSQM_Clicked(object sender, EventArgs e)
		{
			CategoryStyle(sender);
		}

		/// <summary>
		/// A type selection keeps only the button text; no type ID is stored.
		/// </summary>
		public void TypeClear()
		{
			Type_ALL.BackgroundColor = Color.FromHex("#f0f0f0");
			Type_ALL.TextColor = Color.Black;

			Type_SL.BackgroundColor = Color.FromHex("#f0f0f0");
			Type_SL.TextColor = Color.Black;

			Type_WD.BackgroundColor = Color.FromHex("#f0f0f0");
			Type_WD.TextColor = Color.Black;

			Type_XQ.BackgroundColor = Color.FromHex("#f0f0f0");
			Type_XQ.TextColor = Color.Black;

			Type_GQ.BackgroundColor = Color.FromHex("#f0f0f0");
			Type_GQ.TextColor = Color.Black;

			Type_DGQ.BackgroundColor = Color.FromHex("#f0f0f0");
			Type_DGQ.TextColor = Color.Black;

			Type_GZ.BackgroundColor = Color.FromHex("#f0f0f0");
			Type_GZ.TextColor = Color.Black;

			Type_ZJ.BackgroundColor = Color.FromHex("#f0f0f0");
			Type_ZJ.TextColor = Color.Black;

			Type_MS.BackgroundColor = Color.FromHex("#f0f0f0");
			Type_MS.TextColor = Color.Black;

			Type_SY.BackgroundColor = Color.FromHex("#f0f0f0");
			Type_SY.TextColor = Color.Black;

			Type_SF.BackgroundColor = Color.FromHex("#f0f0f0");
			Type_SF.TextColor = Color.Black;

			Type_SM.BackgroundColor = Color.FromHex("#f0f0f0");
			Type_SM.TextColor = Color.Black;

			Type_GH.BackgroundColor = Color.FromHex("#f0f0f0");
			Type_GH.TextColor = Color.Black;

			Type_QT.BackgroundColor = Color.FromHex("#f0f0f0");
			Type_QT.TextColor = Color.Black;

			SelectTypeName = "";
			SelectType.Text = "";
		}

		public void TypeStyle(object sender)
		{
			// Clearing first leaves exactly one type button highlighted after any tap, even when
			// the same button is tapped twice.
			TypeClear();

			Button _Button = sender as Button;
			_Button.BackgroundColor = Color.FromHex("#ff5000");
			_Button.TextColor = Color.White;
			SelectTypeName = _Button.Text;
			SelectType.Text = _Button.Text;
		}

		void Type_ALL_Clicked(object sender, EventArgs e)
		{
			TypeStyle(sender);
		}

		void Type_SL_Clicked(object sender, EventArgs e)
		{
			TypeStyle(sender);
		}

		void Type_WD_Clicked(object sender, EventArgs e)
		{
			TypeStyle(sender);
		}

		void Type_XQ_Clicked(object sender, EventArgs e)
		{
			TypeStyle(sender);
		}

		void Type_GQ_Clicked(object sender, EventArgs e)
		{
			TypeStyle(sender);
		}

		void Type_DGQ_Clicked(object sender, EventArgs e)
		{
			TypeStyle(sender);
		}

		void Type_GZ_Clicked(object sender, EventArgs e)
		{
			TypeStyle(sender);
		}

		void Type_ZJ_Clicked(object sender, EventArgs e)
		{
			TypeStyle(sender);
		}

		void Type_MS_Clicked(object sender, EventArgs e)
		{
			TypeStyle(sender);
		}

		void Type_SY_Clicked(object sender, EventArgs e)
		{
			TypeStyle(sender);
		}

		void Type_SF_Clicked(object sender, EventArgs e)
		{
			TypeStyle(sender);
		}

		void Type_SM_Clicked(object sender, EventArgs e)
		{
			TypeStyle(sender);
		}

		void Type_GH_Clicked(object sender, EventArgs e)
		{
			TypeStyle(sender);
		}

		void Type_QT_Clicked(object sender, EventArgs e)
		{
			TypeStyle(sender);
		}



		/// <summary>
		/// Follows the same pattern as TypeClear for the four state buttons, keeping only the name.
		/// </summary>
		public void StateClear()
		{
			State_ALL.BackgroundColor = Color.FromHex("#f0f0f0");
			State_ALL.TextColor = Color.Black;

			State_YGZ.BackgroundColor = Color.FromHex("#f0f0f0");
			State_YGZ.TextColor = Color.Black;

			State_BMZ.BackgroundColor = Color.FromHex("#f0f0f0");
			State_BMZ.TextColor = Color.Black;

			State_YJS.BackgroundColor = Color.FromHex("#f0f0f0");
			State_YJS.TextColor = Color.Black;

			SelectStateName = "";
			SelectState.Text = "";
		}

		public void StateStyle(object sender)
		{
			StateClear();

			// The sender is cast with as; every handler wired in the constructor passes the tapped
			// Button.
			Button _Button = sender as Button;
			_Button.BackgroundColor = Color.FromHex("#ff5000");
			_Button.TextColor = Color.White;
			SelectStateName = _Button.Text;
			SelectState.Text = _Button.Text;
		}

		/// <summary>
		/// All four state handlers share StateStyle, so the tapped button's Text alone decides the
		/// stored state.
		/// </summary>
		void State_ALL_Clicked(object sender, EventArgs e)
		{
			StateStyle(sender);
		}

		void State_YGZ_Clicked(object sender, EventArgs e)
		{
			StateStyle(sender);
		}

		void State_BMZ_Clicked(object sender, EventArgs e)
		{
			StateStyle(sender);
		}

		void State_YJS_Clicked(object sender, EventArgs e)
		{
			StateStyle(sender);
		}
	}
}
