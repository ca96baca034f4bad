/*
 * Code-behind for a page that only loads its XAML layout and adds no behaviour.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class eidLoginPage : ContentPage
    {

        public eidLoginPage()
        {
            InitializeComponent();
        }
    }
}
