using TorvaNia.Base.UIControls;
using TorvaNia.Base.ViewModels.Refill;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorvaNia.Base.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RefillReview : BasePage
	{
		/// <summary>
		/// The page shows two lists with distinct cell templates: automatically filled entries and
		/// manually added ones.
		/// </summary>
		public RefillReview()
		{
			InitializeComponent();
		}
	}
}
