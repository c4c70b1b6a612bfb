/*
 * Defines a XAML-compiled content page whose constructor only loads its markup, adding no
 * behaviour.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Test : ContentPage
    {
        public Test()
        {
            InitializeComponent();
        }
    }
}
