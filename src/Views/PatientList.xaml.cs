/*
 * Shows an account's patients and routes a tap on one to either vaccination history or
 * prescriptions, depending on the title of the current navigation process. Each page refresh
 * rebuilds the list: outside SynoLin the account holder's own patient (user token equal to patient
 * token) is moved to the front, then every patient is wrapped in a view model that carries the
 * click and delete callbacks. A tap on a patient that is not yet activated opens a PIN dialog, and
 * SubmitPIN validates the PIN, marks the patient activated, rebuilds the list and opens the target
 * page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.Models;
using TorvaNia.Base.UIControls;
using TorvaNia.RxWebApi;
using TorvaNia.Configs;
using TorvaNia.Base.i18n;
using System.Collections.ObjectModel;
using TorvaNia.Base.ViewModels;

namespace TorvaNia.Base.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PatientList : BasePage
    {
        /// <summary>
        /// Holds the list instance passed to the constructor, so the reordering and removals done
        /// here also change the caller's list.
        /// </summary>
        List<AccountPatient> PatientAccounts;
        /// <summary>
        /// Recreated on every refresh and refilled by InitPatientListView, which is the only place
        /// items are added.
        /// </summary>
        ObservableCollection<PatientViewModel> PatientViews;

        public PatientList(List<AccountPatient> patients)
        {
            InitializeComponent();
            PatientAccounts = patients;
        }

        protected override void OnPageRefreshed()
        {
            base.OnPageRefreshed();

            SetupForVaccineHistory();

            TitleBar.TitleBarText = AppResources.Get("Account_PatientList");

            // First throws if no entry has matching user and patient tokens, so outside SynoLin
            // the list must always contain the account's own patient. An empty list also throws
            // here, before the blank-item case below is reached.
            if (!AppConfigs.IsSynoLin)
            {
                //put the original patient as first item in the list
                var originalPatient = PatientAccounts.First((a) => a.idUserToken == a.idPatientToken);
                // Remove followed by Insert(0) moves the entry to the front: [B, A, C] with A as
                // the own patient becomes [A, B, C].
                PatientAccounts.Remove(originalPatient);
                PatientAccounts.Insert(0, originalPatient);
            }

            // The new collection is bound as ItemsSource before it is filled, so the items added
            // in InitPatientListView show through the binding.
            PatientViews = new ObservableCollection<PatientViewModel>();
            PatientListView.ItemsSource = PatientViews;

            InitPatientListView();
        }

        /// <summary>
        /// If current process is VaccineHistory, the add patient button is hidden
        /// </summary>
        void SetupForVaccineHistory()
        {
            // This is an exact string match on the process title, and the same check picks the
            // target page in PatientClicked and SubmitPIN.
            if (NavController.CurrentProcess.Title == "VaccineHistory")
            {
                AddPatientButton.IsVisible = false;
            }
        }

        void InitPatientListView()
        {
            PatientViews.Clear();

            // The placeholder item gets no patient and no callbacks, so it has nothing to open or
            // delete.
            if (PatientAccounts.Count == 0)
            {
                //the account has no patient, so show a single blank item
                PatientViews.Add(new PatientViewModel(null, null, null));
            }
            else
            {
                foreach (var patient in PatientAccounts)
                {
                    PatientViews.Add(new PatientViewModel(patient, PatientClicked, DeletePatient));
                }
            }
        }
        async void PatientClicked(AccountPatient patient)
        {
            // Activated patients go straight to their records. Any other patient must pass PIN
            // validation first.
            if (patient.iActivated)
            {
                var currentProcess = NavController.CurrentProcess;
                if (currentProcess.Title == "VaccineHistory")
                {
                    await ShowActivityIndicator(async () =>
                    {
                        var vaccinations = await AccountController.ShowVaccinations(patient);
                        NavController.SwitchPage(vaccinations);
                    }, null, false);
                }
                else
                {
                    await ShowActivityIndicator(async () =>
                    {
                        var prescriptions = await AccountController.ShowPrescriptions(patient);
                        NavController.SwitchPage(prescriptions);
                    }, null, false);
                }
            }
            else
            {
                ValidatePatient(patient);
            }
        }

        /// <summary>
        /// Builds a fresh ValidateInfo on each call with an empty PIN. The SMS opt-in checkbox is
        /// shown only for a mobile patient who is not already on SMS.
        /// </summary>
        async void ValidatePatient(AccountPatient patient)
        {
            var pin = new ValidateInfo()
            {
                idUserToken = patient.idUserToken,
                idPatientToken = patient.idPatientToken,
                vcPIN = string.Empty,
                optInToSMS = false,
                isShowSMSCheckbox = patient.isMobile && !patient.isSMS
            };

            var pinView = GetPINDialogView();
            // The dialog view reads the PIN entry through this binding, so SubmitPIN sees the
            // typed value in pin.vcPIN.
            pinView.BindingContext = pin;

            var pinResult = await ShowPINDialog(patient, pin, TextAlignment.Center);
            if (pinResult == PINResult.Ok)
            {
                SubmitPIN(pin, patient);
            }
            else if (pinResult == PINResult.Resend)
            {
                await ShowActivityIndicator(async () =>
                {
                    var error = await AccountController.SendAuthenticationPIN(pin);
                    if (!string.IsNullOrEmpty(error))
                    {
                        await ShowAlertAsync(AppResources.Get("Account_SendPIN"), error);
                        // When resending fails, the dialog is opened again with a new ValidateInfo
                        // after the error alert.
                        ValidatePatient(patient);
                    }
                });    
            }
        }

        async void DeletePatient(AccountPatient patient)
        {
            // The account holder's own entry cannot be removed.
            if (patient.idUserToken == patient.idPatientToken)
            {
                await ShowAlert(AppResources.Get("RemovePatient_CannotRemoveTitle"), AppResources.Get("RemovePatient_CannotRemove"));
                return;
            }

            var confirmed = await ShowDialog(AppResources.Get("RemovePatient_ConfirmTitle"), AppResources.Get("RemovePatient_ConfirmMsg"));
            if (confirmed)
            {
                await ShowActivityIndicator(async () =>
                {
                    var error = await AccountController.RemovePatient(patient);
                    if (!string.IsNullOrEmpty(error))
                    {
                        await ShowAlertAsync(AppResources.Get("Label_ErrorTitle"), error);
                    }
                    else
                    {
                        // The local list is changed only after the server call returns an empty
                        // error, so a failed call leaves the list as it was.
                        PatientAccounts.Remove(patient);
                        InitPatientListView();
                    }
                });
            }
        }

        public async void SubmitPIN(ValidateInfo pin, AccountPatient patient)
        {
            await ShowActivityIndicator(async () =>
            {
                // A PIN that fails the local format check never reaches the server. PatientClicked
                // sends the still-inactive patient back through ValidatePatient, which opens the
                // dialog again.
                if (!AccountController.IsValidPIN(pin.vcPIN))
                {
                    await ShowAlertAsync(AppResources.Get("Account_InvalidPIN"), AppResources.Get("Account_EnterPIN"));
                    PatientClicked(patient);
                    return;
                }

                var response = await AccountController.ValidatePatientPIN(pin);
                if (response.error)
                {
                    // Prefers errorMessage, then message, and falls back to a localized default
                    // when both are empty.
                    var errorMsg = string.IsNullOrEmpty(response.errorMessage) ? response.message : response.errorMessage;
                    if (string.IsNullOrEmpty(errorMsg))
                        errorMsg = AppResources.Get("Account_ValidateFail");
                    await ShowAlertAsync(AppResources.Get("Account_ValidateFailTitle"), errorMsg);
                    return;
                }

                // Setting the flag locally makes later taps on this patient skip the PIN step, and
                // the rebuild below shows the new state.
                patient.iActivated = true;
                await ShowAlertAsync(AppResources.Get("Account_ValidateSuccessTitle"), AppResources.Get("Account_ValidateSuccess"));

                InitPatientListView();

                await ShowActivityIndicator(async () =>
                {
                    var page = NavController.CurrentProcess.Title == "VaccineHistory" ? await AccountController.ShowVaccinations(patient) : await AccountController.ShowPrescriptions(patient);
                    NavController.SwitchPage(page);
                }, null, false);

            });
        }

        void AddPatient_Clicked(object sender, EventArgs e) 
        {
            var page = AccountController.ShowAddPatient();
            NavController.SwitchPage(page);
        }

        void Logout_Clicked(object sender, System.EventArgs e)
        {
            // The user is cleared before navigating, so the home page does not see the old
            // account.
            AccountController.ClearUser();
            NavController.GoHome();
        }

        /// <summary>
        /// Back always goes home and reports the action as handled. The awaited completed task only
        /// gives the lambda something to await.
        /// </summary>
        protected async override Task<bool> OnBackActionAsync()
        {
            await ShowActivityIndicator(async () =>
            {
                NavController.GoHome();
                await Task.FromResult(true);

            }, null, false);

            return true;
        }
    }
}
