/*
 * Shows the pickup-time step of a refill. When the page appears, it fetches pickup info for the
 * refill's selected store and hands it to the view model that the page binds to. Continue marks
 * this step finished and switches to whatever page RefillController picks next. Back passes this
 * page's identifier to the controller, and cancel goes home.
 */
using System;
using System.Threading.Tasks;
using TorvaNia.Base.i18n;
using TorvaNia.Base.ViewModels;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorvaNia.Base.Views
{
	public partial class RefillPickupTime : BasePage
	{
		private PickupTimeViewModel ViewModel;
		/// <summary>
		/// Passed to RefillController.BackBtnClicked so the controller knows which step the back
		/// action came from.
		/// </summary>
		private RefillPages PageID = RefillPages.PickupTime;

		public RefillPickupTime(RefillModel refill)
		{
			InitializeComponent();

			TitleBar.TitleBarText = AppResources.Get("RefillPickupTime_Title");

			ViewModel = new PickupTimeViewModel(refill);
			ViewModel.ContinueClicked = new Command(OnContinue);
			ViewModel.CancelClicked = new Command(OnCancel);

			BindingContext = ViewModel;
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// get pickup info
			var store = ViewModel.Refill.SelectedStore;
			// With no selected store, nothing is fetched and SetPickupInfo is not called.
			if (store != null)
			{
				await ShowActivityIndicator( async () =>
				{
					var info = await RefillController.GetStorePickupInfo(store);
					ViewModel.SetPickupInfo(info);
				}, null, true );
			}
		}

		private async void OnContinue()
		{
			await ShowActivityIndicator( async () =>
			{
				// The flag is set on the refill before it is passed to GetNextPage, so the
				// controller's choice sees this step as done.
				ViewModel.Refill.IsFinishedPickupTime = true;
				NavController.SwitchPage(await RefillController.GetNextPage(ViewModel.Refill));
			}, null, false );
		}

		protected override async Task<bool> OnBackActionAsync()
		{
			await ShowActivityIndicator( async () =>
			{
				await RefillController.BackBtnClicked(PageID, ViewModel.Refill);
			}, null, false );
			return true;
		}

		private void OnCancel()
		{
			NavController.GoHome();
		}
	}
}
