/*
 * Defines a Xamarin.Forms page whose content comes entirely from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaLio.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EventSchemePage2 : ContentPage
	{
		public EventSchemePage2 ()
		{
			InitializeComponent ();
		}
	}
}
