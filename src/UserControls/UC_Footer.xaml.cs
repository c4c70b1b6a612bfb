using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UC_Footer : ContentView
    {
        /// <summary>
        /// 当前选中的页签（"0" 起）
        /// </summary>
        public string SelectIndex { get; set; }

        public UC_Footer()
        {
            InitializeComponent();
            BindingContext = new UC_FooterModel(this);
        }
    }
}
