/*
 * A Xamarin.Forms page that gathers a new patient's details into an AddPatientModel and sends the
 * user to store search with that same model to pick a store. On Add it checks the details in turn,
 * converts the typed birth date into the model, adds the patient through AccountController and
 * shows the page that revalidation returns. Cancel and back both revalidate without biometrics and
 * switch pages without adding anything.
 */
using System;
using System.Threading.Tasks;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.i18n;
using TorvaNia.Base.Models;
using TorvaNia.Base.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorvaNia.Base.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddPatient : BasePage
	{
		public AddPatientModel Data { get; set; }

		public double LabelWidth { get { return 100; } }

		public Command StoreClicked { get; set; }

		public AddPatient(AddPatientModel model)
		{
			Data = model;
			// The command is assigned before InitializeComponent, so the XAML bindings find it in
			// place.
			StoreClicked = new Command(HandleStoreClicked);

			Content.BindingContext = this;
			InitializeComponent();

			TitleBar.TitleBarText = AppResources.Get("AddPatient_Title");

			// DateTime.MinValue marks an unset birth date, so the field is blanked rather than
			// showing that date.
			if(Data.DOB == DateTime.MinValue)
			{
				DOB.Text = string.Empty;
			}
		}

		private void HandleStoreClicked(object sender)
		{
			StoreLocatorModel locatorModel = new StoreLocatorModel();
			locatorModel.Process = MainProcesses.Patient;
			// Data travels as the ProcessModel with the Patient process, so store search works on
			// this same model.
			locatorModel.ProcessModel = Data;
			NavController.SwitchPage(StoreLocatorController.ShowStoreSearch(locatorModel));
		}

		private async void Add_Clicked(object sender, EventArgs e)
		{
			await ShowActivityIndicator(async () =>
			{
				// The checks stop at the first failure, so the user sees one alert at a time.
				if(!Data.HasRequiredInfo())
				{
					await ShowAlertAsync(AppResources.Get("AddPatient_AlertTitle"), AppResources.Get("AddPatient_NoInfo"));
					return;
				}

				if(Data.SelectedStore == null)
				{
					await ShowAlertAsync(AppResources.Get("AddPatient_AlertTitle"), AppResources.Get("AddPatient_NoStore"));
					return;
				}

				if(!Validator.Instance.RxNumber.IsValid(Data.RxNumber))
				{
					await ShowAlertAsync(AppResources.Get("AddPatient_AlertTitle"), AppResources.Get("Label_InvalidRxNumber"));
					return;
				}

				if(!Validator.Instance.Date.IsValidDateOfBirth(DOB.Text))
				{
					await ShowAlertAsync(AppResources.Get("AddPatient_AlertTitle"), AppResources.Get("Label_InvalidBirthdate"));
					return;
				}
				
				Data.DOB = DOB.Text.ToDateTime();

				// AddPatient's result is not read, so the page moves on whatever it returns.
				await AccountController.AddPatient(Data);

				// The account is validated again without biometrics so the patients page is rebuilt,
				// including the new patient.
				NavController.SwitchPage(await AccountController.Validate(useBiometric: false));


			}, AppResources.Get("CreateAccount_AlertTitle"));
		}

		private async void Cancel_Clicked(object sender, EventArgs e)
		{
			await ShowActivityIndicator(async () =>
			{
				NavController.SwitchPage(await AccountController.Validate(useBiometric: false), false);

			});
		}

		protected override async Task<bool> OnBackActionAsync()
		{
			await ShowActivityIndicator(async () =>
			{
				NavController.SwitchPage(await AccountController.Validate(useBiometric: false), false);

			});
			// Returning true reports the back action as handled once the page has been switched.
			return true;
		}
	}
}
