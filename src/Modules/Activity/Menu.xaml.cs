/*
 * Lets the user pick one category, one type and one state as filters, then opens a List page with
 * those choices. In each button group a click calls the group's Style method. That method first
 * calls the group's Clear method to restore every button to the neutral colours and empty the
 * selection, then highlights the clicked button and copies its text (and, for categories, an ID)
 * into the matching Select property and on-screen label. Four categories swap the top category row
 * for a row of subcategories, and CategorySecondStyle does the same job for those buttons. The
 * Select properties are the state that submit reads and reset empties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.Activity
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Menu : ContentPage
    {
        /// <summary>
        /// The filter state read by submit. An empty string means nothing is picked, which is what
        /// every Clear method and a reset leave behind. Each value is written together with its
        /// label (SelectCategory, SelectType, SelectState), so label and property stay in step.
        /// </summary>
        public string SelectCategoryID { get; set; }
        public string SelectCategoryName { get; set; }
        public string SelectTypeName { get; set; }
        public string SelectStateName { get; set; }
        /// <summary>
        /// Built only by the four-argument constructor, which also makes it the page's
        /// BindingContext.
        /// </summary>
        private MenuViewModel _vm { get; set; }
        /// <summary>
        /// Builds only the XAML tree: no click handlers are attached, the Select properties stay
        /// null and no view model or BindingContext is set.
        /// </summary>
        public Menu(string id)
        {
            InitializeComponent();
        }
        /// <summary>
        /// The four values restore an earlier selection: the properties and labels are filled, but
        /// no button is highlighted. The handlers must be attached before any click can change the
        /// selection, and the view model is created last.
        /// </summary>
        public Menu(string _SelectCategoryID, string _SelectCategoryName, string _SelectTypeName, string _SelectStateName)
        {
            InitializeComponent();

            // Hides the platform navigation bar for this page only.
            NavigationPage.SetHasNavigationBar(this, false);
            SelectInit(_SelectCategoryID, _SelectCategoryName, _SelectTypeName, _SelectStateName);
            Category_ALL.Clicked += Category_ALL_Clicked;
            Category_PPHD.Clicked += Category_PPHD_Clicked;
            Category_NDZDHD.Clicked += Category_NDZDHD_Clicked;
            Category_GLSS.Clicked += Category_GLSS_Clicked;
            Category_XHGC.Clicked += Category_XHGC_Clicked;
            Category_ZLZS.Clicked += Category_ZLZS_Clicked;
            Category_XZJDHD.Clicked += Category_XZJDHD_Clicked;
            Category_DZHD.Clicked += Category_DZHD_Clicked;
            Category_RIHD.Clicked += Category_RIHD_Clicked;
            Category_MXJC.Clicked += Category_MXJC_Clicked;

            Type_ALL.Clicked += Type_ALL_Clicked;
            Type_HD.Clicked += Type_HD_Clicked;
            Type_SS.Clicked += Type_SS_Clicked;
            Type_ZL.Clicked += Type_ZL_Clicked;
            Type_QT.Clicked += Type_QT_Clicked;

            State_ALL.Clicked += State_ALL_Clicked;
            State_CBZ.Clicked += State_CBZ_Clicked;
            State_YGZ.Clicked += State_YGZ_Clicked;
            State_HDZ.Clicked += State_HDZ_Clicked;
            State_YJS.Clicked += State_YJS_Clicked;

            btn_reset.Clicked += Btn_reset_Clicked;
            btn_submit.Clicked += Btn_submit_Clicked;

            _vm = new MenuViewModel(this);
            BindingContext = _vm;
        }

        /// <summary>
        /// Writes the values both into the properties and into the labels, so a caller passing
        /// empty strings (as reset does) clears both at once.
        /// </summary>
        private void SelectInit(string _SelectCategoryID, string _SelectCategoryName, string _SelectTypeName, string _SelectStateName)
        {
            SelectCategoryID = _SelectCategoryID;
            SelectCategoryName = _SelectCategoryName;
            SelectTypeName = _SelectTypeName;
            SelectStateName = _SelectStateName;

            SelectCategory.Text = SelectCategoryName;
            SelectType.Text = SelectTypeName;
            SelectState.Text = SelectStateName;
        }

        /// <summary>
        /// Passes the three picked values in the positions List expects, with empty strings in the
        /// second-to-last and last positions, which this page never collects. The push is not
        /// awaited, so the handler returns before the navigation finishes.
        /// </summary>
        private void Btn_submit_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new List(SelectCategoryID, SelectCategoryName, SelectTypeName, "", SelectStateName, ""));
        }

        private void Btn_reset_Clicked(object sender, EventArgs e)
        {
            // The subcategory rows are hidden first so the main category row is visible again
            // after a reset. The clears then remove all highlights, subcategory rows included,
            // and SelectInit empties the fields and labels once more.
            CategoryChildrenHide();
            CategoryClear();
            Box_Category_PPHDClear();
            Box_Category_NDZDHDClear();
            Box_Category_XHGCClear();
            Box_Category_ZLZSClear();
            TypeClear();
            StateClear();
            SelectInit("", "", "", "");
        }

        /// <summary>
        /// Resets only the top-level category buttons and the category selection. Highlights inside
        /// the subcategory rows are left as they are, which is why reset also calls the four
        /// Box_*Clear methods.
        /// </summary>
        public void CategoryClear()
        {
            Category_ALL.BackgroundColor = Color.FromHex("#f0f0f0");
            Category_ALL.TextColor = Color.Black;
            Category_PPHD.BackgroundColor = Color.FromHex("#f0f0f0");
            Category_PPHD.TextColor = Color.Black;
            Category_NDZDHD.BackgroundColor = Color.FromHex("#f0f0f0");
            Category_NDZDHD.TextColor = Color.Black;
            Category_GLSS.BackgroundColor = Color.FromHex("#f0f0f0");
            Category_GLSS.TextColor = Color.Black;
            Category_XHGC.BackgroundColor = Color.FromHex("#f0f0f0");
            Category_XHGC.TextColor = Color.Black;
            Category_ZLZS.BackgroundColor = Color.FromHex("#f0f0f0");
            Category_ZLZS.TextColor = Color.Black;
            Category_XZJDHD.BackgroundColor = Color.FromHex("#f0f0f0");
            Category_XZJDHD.TextColor = Color.Black;
            Category_DZHD.BackgroundColor = Color.FromHex("#f0f0f0");
            Category_DZHD.TextColor = Color.Black;
            Category_RIHD.BackgroundColor = Color.FromHex("#f0f0f0");
            Category_RIHD.TextColor = Color.Black;
            Category_MXJC.BackgroundColor = Color.FromHex("#f0f0f0");
            Category_MXJC.TextColor = Color.Black;
            SelectCategoryID = "";
            SelectCategoryName = "";
            SelectCategory.Text = "";
        }

        /// <summary>
        /// Resets every Button child of this subcategory row, skipping any other child views, and
        /// then empties the category selection, even when the highlighted item was a top-level
        /// category.
        /// </summary>
        public void Box_Category_PPHDClear()
        {
            foreach (var child in Box_Category_PPHD.Children)
            {
                if (child is Button)
                {
                    (child as Button).BackgroundColor = Color.FromHex("#f0f0f0");
                    (child as Button).TextColor = Color.Black;
                }
            }

            // In the cleared state these two buttons keep red text instead of black, so this must
            // run after the loop or the loop would overwrite it.
            btn_pphd_01.TextColor = Color.Red;
            btn_pphd_06.TextColor = Color.Red;

            SelectCategoryID = "";
            SelectCategoryName = "";
            SelectCategory.Text = "";
        }

        public void Box_Category_NDZDHDClear()
        {
            foreach (var child in Box_Category_NDZDHD.Children)
            {
                if (child is Button)
                {
                    (child as Button).BackgroundColor = Color.FromHex("#f0f0f0");
                    (child as Button).TextColor = Color.Black;
                }
            }

            SelectCategoryID = "";
            SelectCategoryName = "";
            SelectCategory.Text = "";
        }

        public void Box_Category_XHGCClear()
        {
            foreach (var child in Box_Category_XHGC.Children)
            {
                if (child is Button)
                {
                    (child as Button).BackgroundColor = Color.FromHex("#f0f0f0");
                    (child as Button).TextColor = Color.Black;
                }
            }

            SelectCategoryID = "";
            SelectCategoryName = "";
            SelectCategory.Text = "";
        }

        public void Box_Category_ZLZSClear()
        {
            foreach (var child in Box_Category_ZLZS.Children)
            {
                if (child is Button)
                {
                    (child as Button).BackgroundColor = Color.FromHex("#f0f0f0");
                    (child as Button).TextColor = Color.Black;
                }
            }

            SelectCategoryID = "";
            SelectCategoryName = "";
            SelectCategory.Text = "";
        }

        /// <summary>
        /// Restores the default layout: the top category row is shown and all four subcategory rows
        /// are hidden.
        /// </summary>
        public void CategoryChildrenHide()
        {
            Box_Category.IsVisible = true;
            Box_Category_PPHD.IsVisible = false;
            Box_Category_NDZDHD.IsVisible = false;
            Box_Category_XHGC.IsVisible = false;
            Box_Category_ZLZS.IsVisible = false;
        }

        /// <summary>
        /// The sender must be a Button: any other sender makes btn null and the colour assignment
        /// throws. A null CommandParameter throws at ToString. The ID comes from CommandParameter,
        /// whereas subcategories use ClassId.
        /// </summary>
        public void CategoryStyle(object sender)
        {
            CategoryClear();
            var btn = sender as Button;
            btn.BackgroundColor = Color.FromHex("#ff5000");
            btn.TextColor = Color.White;
            SelectCategoryID = (btn.CommandParameter).ToString();
            SelectCategoryName = btn.Text;
            SelectCategory.Text = SelectCategoryName;
        }

        /// <summary>
        /// Clears all four subcategory rows, not just the visible one, so at most one subcategory
        /// stays highlighted. Each clear empties SelectCategoryID before it is set here. Example:
        /// tapping Category_PPHD stores its CommandParameter as the ID; tapping a subcategory then
        /// replaces that ID with the child's ClassId. CategoryClear is not called, so the parent
        /// button keeps its highlight while the ID points to the child.
        /// </summary>
        public void CategorySecondStyle(object sender)
        {
            Box_Category_PPHDClear();
            Box_Category_NDZDHDClear();
            Box_Category_XHGCClear();
            Box_Category_ZLZSClear();
            var btn = sender as Button;
            btn.BackgroundColor = Color.FromHex("#ff5000");
            btn.TextColor = Color.White;
            SelectCategoryID = (btn.ClassId).ToString();
            SelectCategoryName = btn.Text;
            SelectCategory.Text = SelectCategoryName;
        }

        private void Category_ALL_Clicked(object sender, EventArgs e)
        {
            CategoryStyle(sender);
        }
        /// <summary>
        /// Selects the parent first, so if the user submits without picking a subcategory the
        /// parent's ID and name are used. The category row is then swapped for the subcategory row,
        /// and only reset brings the category row back.
        /// </summary>
        private void Category_PPHD_Clicked(object sender, EventArgs e)
        {
            CategoryStyle(sender);
            Box_Category.IsVisible = false;
            Box_Category_PPHD.IsVisible = true;
        }
        private void Category_NDZDHD_Clicked(object sender, EventArgs e)
        {
            CategoryStyle(sender);
            Box_Category.IsVisible = false;
            Box_Category_NDZDHD.IsVisible = true;
        }
        private void Category_GLSS_Clicked(object sender, EventArgs e)
        {
            CategoryStyle(sender);
        }
        private void Category_XHGC_Clicked(object sender, EventArgs e)
        {
            CategoryStyle(sender);
            Box_Category.IsVisible = false;
            Box_Category_XHGC.IsVisible = true;
        }
        private void Category_ZLZS_Clicked(object sender, EventArgs e)
        {
            CategoryStyle(sender);
            Box_Category.IsVisible = false;
            Box_Category_ZLZS.IsVisible = true;
        }
        private void Category_XZJDHD_Clicked(object sender, EventArgs e)
        {
            CategoryStyle(sender);
        }
        private void Category_DZHD_Clicked(object sender, EventArgs e)
        {
            CategoryStyle(sender);
        }
        private void Category_RIHD_Clicked(object sender, EventArgs e)
        {
            CategoryStyle(sender);
        }
        private void Category_MXJC_Clicked(object sender, EventArgs e)
        {
            CategoryStyle(sender);
        }

        /// <summary>
        /// Type selection is by name only: no ID is kept, and submit sends SelectTypeName.
        /// </summary>
        public void TypeClear()
        {
            Type_ALL.BackgroundColor = Color.FromHex("#f0f0f0");
            Type_ALL.TextColor = Color.Black;
            Type_HD.BackgroundColor = Color.FromHex("#f0f0f0");
            Type_HD.TextColor = Color.Black;
            Type_SS.BackgroundColor = Color.FromHex("#f0f0f0");
            Type_SS.TextColor = Color.Black;
            Type_ZL.BackgroundColor = Color.FromHex("#f0f0f0");
            Type_ZL.TextColor = Color.Black;
            Type_QT.BackgroundColor = Color.FromHex("#f0f0f0");
            Type_QT.TextColor = Color.Black;
            SelectTypeName = "";
            SelectType.Text = "";
        }

        /// <summary>
        /// Same pattern as CategoryStyle: clearing first keeps only one type highlighted. Tapping
        /// the same button again leaves it selected; nothing toggles it off.
        /// </summary>
        public void TypeStyle(object sender)
        {
            TypeClear();
            var btn = sender as Button;
            btn.BackgroundColor = Color.FromHex("#ff5000");
            btn.TextColor = Color.White;
            SelectTypeName = btn.Text;
            SelectType.Text = btn.Text;
        }

        private void Type_ALL_Clicked(object sender, EventArgs e)
        {
            TypeStyle(sender);
        }
        private void Type_HD_Clicked(object sender, EventArgs e)
        {
            TypeStyle(sender);
        }
        private void Type_SS_Clicked(object sender, EventArgs e)
        {
            TypeStyle(sender);
        }
        private void Type_ZL_Clicked(object sender, EventArgs e)
        {
            TypeStyle(sender);
        }
        private void Type_QT_Clicked(object sender, EventArgs e)
        {
            TypeStyle(sender);
        }

        /// <summary>
        /// Resets the five state buttons and empties the state name and its label. Reset and every
        /// state click call it.
        /// </summary>
        public void StateClear()
        {
            State_ALL.BackgroundColor = Color.FromHex("#f0f0f0");
            State_ALL.TextColor = Color.Black;
            State_CBZ.BackgroundColor = Color.FromHex("#f0f0f0");
            State_CBZ.TextColor = Color.Black;
            State_YGZ.BackgroundColor = Color.FromHex("#f0f0f0");
            State_YGZ.TextColor = Color.Black;
            State_HDZ.BackgroundColor = Color.FromHex("#f0f0f0");
            State_HDZ.TextColor = Color.Black;
            State_YJS.BackgroundColor = Color.FromHex("#f0f0f0");
            State_YJS.TextColor = Color.Black;
            SelectStateName = "";
            SelectState.Text = "";
        }

        /// <summary>
        /// Keeps only one state highlighted and stores the button text as the state. As with types,
        /// nothing is passed on as an ID.
        /// </summary>
        public void StateStyle(object sender)
        {
            StateClear();
            var btn = sender as Button;
            btn.BackgroundColor = Color.FromHex("#ff5000");
            btn.TextColor = Color.White;
            SelectStateName = btn.Text;
            SelectState.Text = btn.Text;
        }

        private void State_ALL_Clicked(object sender, EventArgs e)
        {
            StateStyle(sender);
        }
        private void State_CBZ_Clicked(object sender, EventArgs e)
        {
            StateStyle(sender);
        }
        private void State_YGZ_Clicked(object sender, EventArgs e)
        {
            StateStyle(sender);
        }
        private void State_HDZ_Clicked(object sender, EventArgs e)
        {
            StateStyle(sender);
        }
        private void State_YJS_Clicked(object sender, EventArgs e)
        {
            StateStyle(sender);
        }
    }
}
