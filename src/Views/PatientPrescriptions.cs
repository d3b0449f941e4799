/*
 * Shows one card per prescription of a patient; each card's tap pushes a DrugImageReview for that
 * prescription with this page's session timer. A Refill button, shown only when any prescription
 * is refillable, gathers the ticked refillable cards into a new RefillModel that
 * RefillController.GetNextPage turns into the next page. The timer is reset on each refresh and
 * stopped whenever the page disappears. Back goes home when the account has one patient, otherwise
 * to the page AccountController.Validate(false) returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.i18n;
using TorvaNia.Base.Models;
using TorvaNia.Base.Services;
using TorvaNia.Base.UIControls;
using TorvaNia.RxWebApi;
using Xamarin.Forms;

namespace TorvaNia.Base.Views
{
    /// <summary>
    /// A patient's prescriptions as cards: tapping one shows its Rx image on top; ticked
    /// refillable cards are refilled together. The patient's data closes when left idle.
    /// </summary>
    public class PatientPrescriptions : BasePage
    {
        /// <summary>
        /// Kept alongside the layout so the Refill handler can read each card's checkbox.
        /// </summary>
        readonly List<PrescriptionItem> items = new List<PrescriptionItem>();
        /// <summary>
        /// One timer for this page and every Rx image page it opens.
        /// </summary>
        readonly PatientSessionTimer timer = new PatientSessionTimer();

        public PatientPrescriptions(AccountPatient patient, List<PatientProfile> prescriptions)
        {
            TitleBar.TitleBarText = $"{patient.nvcFirstName} {patient.nvcLastName}".Trim();
            var list = new StackLayout { Padding = new Thickness(0, 10) };
            // With no prescriptions only this label shows, and the refill button stays hidden
            // since Any finds nothing.
            if (prescriptions.Count == 0)
            {
                list.Children.Add(new Label { Text = AppResources.Get("PatientPrescriptions_None"), Margin = 15, Style = FindStyle("BaseLabel") });
            }
            foreach (var prescription in prescriptions)
            {
                // Each card's command captures its own prescription, so a tap opens the image for
                // that card; the push is not animated.
                var item = new PrescriptionItem(prescription)
                {
                    IsRefillable = prescription.bRefillable,
                    ClickCommand = new Command(() => Navigation.PushAsync(new DrugImageReview(prescription, timer), false))
                };
                items.Add(item);
                list.Children.Add(item);
            }
            // Visibility is decided once here from bRefillable, not from the cards' later state.
            var refill = new Button { Text = AppResources.Get("Btn_RefillSelected"), Style = FindStyle("ColorButton"), IsVisible = prescriptions.Any(p => p.bRefillable) };
            refill.Clicked += Refill_Clicked;
            MainContent = new ScrollView
            {
                BackgroundColor = (Color)Application.Current.Resources["FormBackgroundColor"],
                Content = new StackLayout { Children = { list, new StackLayout { Style = FindStyle("FormView"), Children = { refill } } } }
            };
        }

        protected override void OnPageRefreshed()
        {
            base.OnPageRefreshed();
            timer.ResetTimer();
        }

        protected override void OnDisappearing()
        {
            // The Rx image restarts the timer when it appears; any other page is outside the
            // patient's data.
            timer.StopTimer();
            base.OnDisappearing();
        }

        async void Refill_Clicked(object sender, System.EventArgs e)
        {
            // The Rx number step is marked finished up front, since the numbers come from the
            // ticked cards.
            var model = new RefillModel { IsFinishedRxNumber = true };
            // Both conditions are needed: a checked box on a card that isn't refillable is
            // ignored.
            foreach (var item in items.Where(i => i.IsRefillable && i.RefillCheckBox.Checked))
            {
                model.RxNumbers.Add(new RxNumberInfo { RxNumber = item.Prescription.vcRxNumber, RxEntryMethod = "Prescription" });
            }
            // Nothing ticked means an alert and no request.
            if (model.RxNumbers.Count == 0)
            {
                await ShowAlertAsync(AppResources.Get("RefillReview_AlertTitle"), AppResources.Get("PatientPrescriptions_NoneSelected"));
                return;
            }
            await ShowActivityIndicator(async () => NavController.SwitchPage(await RefillController.GetNextPage(model)));
        }

        protected override async Task<bool> OnBackActionAsync()
        {
            await ShowActivityIndicator(async () =>
            {
                // With one patient per account there is no patient list to return to.
                if (Features.IsOnePatientPerAccount)
                {
                    NavController.GoHome();
                    return;
                }
                NavController.SwitchPage(await AccountController.Validate(false), false);
            });
            return true;
        }
    }
}
