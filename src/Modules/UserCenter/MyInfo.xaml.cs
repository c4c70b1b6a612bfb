/*
 * Shows and edits the signed-in member's profile. The constructor hides the navigation bar, binds
 * a view model, wires the register button and starts an async load that fills the entry fields
 * from the service for App.Token, or opens Login when no member comes back. The register button
 * runs MyInfoSubmit, which checks the ID card, name and age in that order and stops at the first
 * failure with an alert. It then builds a Usr_Member from the fields, sends it to
 * UpdateMemberInfo, goes to Index on success and shows the service message as a toast either way.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALVANIX.Extended;
using DALVANIX.Helper;
namespace DALVANIX.Modules.UserCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyInfo : ContentPage
    {
        MyInfoViewModel _vm;
        public MyInfo()
        {
            this.InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            // iOS and Android both get a header height of 20, and every other platform keeps the
            // height set in XAML.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    TopHeader.HeightRequest = 20;
                    break;
                case Device.Android:
                    TopHeader.HeightRequest = 20;
                    break;
                default:
                    break;
            }
            _vm = new MyInfoViewModel(this);
            BindingContext = _vm;
            btn_register.Clicked += Btn_register_Clicked;
            // LoadData is async void, so the constructor returns before the fields are filled, and
            // anything typed in the meantime is overwritten when the result arrives.
            LoadData();
        }

        private async void LoadData()
        {
            var md =await App.ServiceManager.SearchUserEntity(App.Token);
            if (md != null)
            {
                txt_age.Text = md.MemberAge.ToString();
                txt_card.Text = md.MemberCardID.ToString();
                txt_name.Text = md.MemberName;
                // The picker is mapped by position: the stored literal selects index 0 and any
                // other value, null included, selects index 1, so the picker's item order must
                // match.
                txt_sex.SelectedIndex = md.MemberSex == "男" ? 0 : 1;
                txt_address.Text = md.MemberAddress;
                txt_sign.Text = md.MemberSign;
            }
            else
            {
                await this.Navigation.PushAsync(new Login());
                await this.DisplayAlert("提示", "用户数据加载失败。", "确定");
            }
            
        }       

        private void Btn_register_Clicked(object sender, EventArgs e)
        {
            try
            {
                MyInfoSubmit();
            }
            catch (Exception ex)
            {
                this.DisplayAlert("提示", ex.InnerException.Message, "确定");
            }
        }

        public async void MyInfoSubmit()
        {
            if (string.IsNullOrEmpty(txt_card.Text))
            {
                await this.DisplayAlert("提示", "身份证号码不能为空！", "确定");
                return;
            }
            if (!CardHelper.CheckIDCard(txt_card.Text.Trim()))
            {
                await this.DisplayAlert("提示", "不是有效的身份证号码！", "确定");
                return;
            }
            if (string.IsNullOrEmpty(txt_name.Text))
            {
                await this.DisplayAlert("提示", "真实姓名不能为空！", "确定");
                return;
            }
            int age = 0;
            // Null or text such as "12a" fails to parse and stops submission before any entity is
            // built.
            if (!int.TryParse(txt_age.Text, out age))
            {
                await this.DisplayAlert("提示", "年龄格式不正确！", "确定");
                return;
            }

            var entity = new Models.Usr_Member();                    
            entity.MemberAddress = txt_address.Text;
            entity.MemberAge = age;
            entity.MemberCardID = txt_card.Text;
            entity.MemberName = txt_name.Text;
            entity.MemberSign = txt_sign.Text;
            var index = txt_sex.SelectedIndex;
            // With no selection (index -1), the member falls back to the same literal that
            // LoadData maps to index 0.
            string sex = "男";
            if (index != -1)
            {
                sex = txt_sex.Items[index];
            }
            entity.MemberSex = sex;

            var md = await App.ServiceManager.UpdateMemberInfo(App.Token,entity);
            // On success Index is pushed before the toast is shown, and on failure the page stays
            // open so the fields can be corrected and submitted again.
            if (md.IsSuccess)
            {
                await this.Navigation.PushAsync(new Index());
                DependencyService.Get<IToast>().ShortAlert(md.Message);
            }
            else
            {
                DependencyService.Get<IToast>().ShortAlert(md.Message);
            }
        }
        private void txt_sex_SelectedIndexChanged(object sender, EventArgs e)
        {
            var txt = (Picker)sender;
            var index = txt.SelectedIndex;
            if (index != -1)
            {
                string value = txt.Items[index];
            }
        }
    }
}
