/*
 * Page code-behind that only loads its compiled XAML layout, with no other logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Modules.UserCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MySpace : ContentPage
    {
        public MySpace()
        {
            InitializeComponent();
        }
    }
}
