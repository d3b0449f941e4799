/*
 * A page where the user changes their password. The constructor sets the title and the
 * requirements text, using the company's text or a resource string when that is empty, and shows
 * Cancel only when asked to. Send checks the three fields and submits the change through
 * AccountController, then shows a success alert and goes home. Cancel and Back both re-validate
 * the account and switch to the page that call returns.
 */
using System;

using Xamarin.Forms;

using TorvaNia.Base;
using TorvaNia.Base.i18n;
using TorvaNia.Base.UIControls;
using TorvaNia.Base.Services;
using TorvaNia.Base.Controllers;
using System.Threading.Tasks;

namespace TorvaNia.Base.Views {
	public partial class SynoLinChangePassword : BasePage {
		
		public double LabelWidth {
			get {
				return 90.0;
			}
		}
		public SynoLinChangePassword (bool showCancelBtn) {
			Content.BindingContext = this;
			InitializeComponent ();
			TitleBar.TitleBarText = AppResources.Get ("SynoLin_ChangePassword_Title");

			var instructions = HomeController.CompanyInfo.passwordRequirements;
			if (string.IsNullOrEmpty(instructions)) {
				instructions = AppResources.Get ("CreateAccount_PasswordRestrictionsShort");
			}
			PasswordInstructions.Text = instructions;

			CancelButton.IsVisible = showCancelBtn;
			CancelButton.IsEnabled = showCancelBtn;

			// Navigation away is tied to the same flag that shows the cancel button.
			CanNavigateAway (showCancelBtn);
		}

		async void Send_Clicked (object sender, EventArgs e) {
			await ShowActivityIndicator (async () => {
				//validate
				if (string.IsNullOrEmpty (OldPassword.Text)
				    || string.IsNullOrEmpty (Password.Text)
				    || string.IsNullOrEmpty (PasswordConfirm.Text)) {
					await ShowAlertAsync (AppResources.Get ("SynoLin_ChangePassword_AlertTitle"), AppResources.Get ("RecoverPassword_NoInfo"));
					return;
				}

				// This runs only after the empty-field check, so blank fields never get the
				// mismatch alert.
				if (Password.Text != PasswordConfirm.Text) {
					await ShowAlertAsync (AppResources.Get ("SynoLin_ChangePassword_AlertTitle"), AppResources.Get ("CreateAccount_PasswordNoMatch"));
					return;
				}
				// The returns above skip this submit. If it throws, the success alert and GoHome
				// are skipped too.
				await AccountController.SubmitSynoLinChangePassword (OldPassword.Text, Password.Text);
				await ShowAlertAsync (AppResources.Get ("SynoLin_ChangePassword_AlertTitle"), AppResources.Get ("SynoLin_ChangePassword_Success"));
				NavController.GoHome ();
			}, AppResources.Get ("SynoLin_ChangePassword_AlertTitle"), false);
		}

		async void Cancel_Clicked (object sender, EventArgs e) {
			await ShowActivityIndicator (async () => {
				NavController.SwitchPage (await AccountController.Validate (false), false, NavController.NavOption.Custom);
			}, null, false);
		}

		protected override async Task<bool> OnBackActionAsync () {
			await ShowActivityIndicator (async () => {
				NavController.SwitchPage (await AccountController.Validate (false), false, NavController.NavOption.Custom);
			}, null, false);
			// This does the same as Cancel_Clicked, then returns true once the page switch is
			// made.
			return true;
		}
	}
}
