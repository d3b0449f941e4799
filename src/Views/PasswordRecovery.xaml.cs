/*
 * Collects a user name, last name, email, phone, ZIP code and a new password, checks them, and
 * submits a password reset through AccountController. Each handler runs its work inside
 * ShowActivityIndicator. After a successful reset, and on Cancel or back, the page switches to
 * whatever AccountController.Validate(false) returns.
 */
using System;
using System.Threading.Tasks;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.i18n;
using TorvaNia.Base.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorvaNia.Base.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PasswordRecovery : BasePage
	{
		public double LabelWidth { get { return 90; } }

		public PasswordRecovery()
		{
			// The binding context is set on Content before the XAML loads, so bindings in the page
			// content resolve against this page.
			this.Content.BindingContext = this;
			InitializeComponent();

			TitleBar.TitleBarText = AppResources.Get("RecoverPassword_Title");
		}

		private async void Send_Clicked(object sender, EventArgs e)
		{
			await ShowActivityIndicator(async () =>
			{
				// The checks run in a fixed order: all fields present, email, phone, ZIP code,
				// then password match. The first one that fails shows a single alert and nothing
				// is submitted.
				if (string.IsNullOrEmpty(UserName.Text) ||
					string.IsNullOrEmpty(LastName.Text) ||
					string.IsNullOrEmpty(Email.Text) || 
					string.IsNullOrEmpty(Phone.Text) ||
					string.IsNullOrEmpty(ZipCode.Text) ||
					string.IsNullOrEmpty(Password.Text) ||
					string.IsNullOrEmpty(PasswordConfirm.Text))
				{
					await ShowAlertAsync(AppResources.Get("RecoverPassword_AlertTitle"), AppResources.Get("RecoverPassword_NoInfo"));
				}
				else if (!Validator.Instance.Email.IsValid(Email.Text))
				{
					await ShowAlertAsync(AppResources.Get("RecoverPassword_AlertTitle"), AppResources.Get("Label_InvalidEmail"));
				}
				else
				{
					// The phone number is cleaned first. The cleaned form, not the raw text, is
					// both validated and submitted.
					string sPhone = Validator.Instance.PhoneNumber.Clean(Phone.Text);
					if (!Validator.Instance.PhoneNumber.IsValid(sPhone))
					{
						await ShowAlertAsync(AppResources.Get("RecoverPassword_AlertTitle"), AppResources.Get("Label_InvalidPhone"));
					}
					else
					{
						if (!Validator.Instance.ZipCode.IsValid(ZipCode.Text))
						{
							await ShowAlertAsync(AppResources.Get("RecoverPassword_AlertTitle"), AppResources.Get("Label_InvalidZipCode"));
						}
						else
						{
							// This is an exact, case-sensitive string comparison.
							if (Password.Text != PasswordConfirm.Text)
							{
								await ShowAlertAsync(AppResources.Get("RecoverPassword_AlertTitle"), AppResources.Get("CreateAccount_PasswordNoMatch"));
							}
							else
							{
								await AccountController.SubmitPasswordReset(UserName.Text, Email.Text, LastName.Text, sPhone, ZipCode.Text, Password.Text);
								await ShowAlertAsync(AppResources.Get("RecoverPassword_AlertTitle"), AppResources.Get("RecoverPassword_Success"));
								// This call passes true, while Cancel and the back action pass
								// false.
								NavController.SwitchPage(await AccountController.Validate(false), true);
							}
						}
					}
				}
			}, AppResources.Get("RecoverPassword_AlertTitle"), false);
		}

		private async void Cancel_Clicked(object sender, EventArgs e)
		{
			await ShowActivityIndicator(async () =>
			{
				NavController.SwitchPage(await AccountController.Validate(false), false);
			}, null, false);
		}

		protected override async Task<bool> OnBackActionAsync()
		{
			await ShowActivityIndicator(async () =>
			{
				NavController.SwitchPage(await AccountController.Validate(false), false);
			}, null, false);

			// True is returned in every case, after the page switch has run.
			return true;
		}
	}
}
