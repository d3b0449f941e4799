/*
 * Shows a patient's vaccine history page and handles its back action. Each refresh sets the title,
 * rebuilds the shared static VaccinesView from the VaccinePatientModel given to the constructor,
 * and places it in the list container. Back navigation either goes home or revalidates the account
 * and switches to the page that validation returns, depending on whether the account holds one
 * patient.
 */
namespace TorvaNia.Base.Views
{
    using TorvaNia.Base.Controllers;
    using TorvaNia.Base.i18n;
    using TorvaNia.Base.Models;
    using TorvaNia.Base.Services;
    using TorvaNia.Base.UIControls;
    using TorvaNia.RxWebApi;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VaccinePatientDetails : BasePage
    {
        VaccinePatientModel Vaccines { get; set; }

        AccountPatient Patient { get; set; }

        public bool _backwardsClicked = false;

        public bool _resetTimerCalled = false;

        PatientSessionTimer PatientSessionTimer { get; set; }

        /// <summary>
        /// Static, so one view instance is shared by every page of this type, and each refresh
        /// replaces it.
        /// </summary>
        public static StackLayout VaccinesView;

        public VaccinePatientDetails(VaccinePatientModel vaccines, AccountPatient patient)
        {
            Vaccines = vaccines;
            Patient = patient;

            Content.BindingContext = this;
            InitializeComponent();
            _backwardsClicked = false;
            _resetTimerCalled = false;
        }

        protected override void OnPageRefreshed()
        {
            base.OnPageRefreshed();

            TitleBar.TitleBarText = AppResources.Get("Account_VaccineHistory");
            // Passing true forces a rebuild on every refresh, so the shared view is always rebuilt
            // from this page's own model.
            LoadVaccines(true);

            VaccineListViewContainer.Content = VaccinesView;
        }

        private void LoadVaccines(bool force)
        {
            // Without force, an existing view is reused as it is.
            if (VaccinesView == null || force)
            {
                VaccinesView = new StackLayout()
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.Fill,
                    BackgroundColor = (Color)Application.Current.Resources["FormBackgroundColor"]
                };

                // A null or empty profile list shows one centered notice instead of any items.
                if (Vaccines.VaccinePatientProfiles == null || Vaccines.VaccinePatientProfiles.Count == 0)
                {
                    var noVaccinesAvailableLabel = new Label()
                    {
                        Text = AppResources.Get("VaccineItem_NoVaccinationStatement"),
                        Margin = new Thickness(15),
                        HorizontalOptions = LayoutOptions.Center,
                        Style = (Style)Application.Current.Resources["BaseLabel"]
                    };
                    VaccinesView.BackgroundColor = (Color)Application.Current.Resources["FormBackgroundColor"];
                    VaccinesView.Children.Add(noVaccinesAvailableLabel);
                }
                else
                {
                    var historyStatementLabel = new Label()
                    {
                        Text = AppResources.Get("VaccineItem_HistoryStatement"),
                        Margin = new Thickness(10),
                        HorizontalOptions = LayoutOptions.Center,
                        Style = (Style)Application.Current.Resources["BaseLabel"]
                    };
                    VaccinesView.Children.Add(historyStatementLabel);

                    // With spacing 1, the one-unit gaps between rows show this light-gray
                    // background as dividers. For example, three profiles give five children: the
                    // statement label, three items and the closing box.
                    VaccinesView.BackgroundColor = Color.LightGray;
                    VaccinesView.Spacing = 1;

                    foreach (var profile in Vaccines.VaccinePatientProfiles)
                    {
                        VaccinesView.Children.Add(new VaccinePatientDetailsItem(profile));
                    }

                    // This one-unit row in the form color follows the last item, so the gap under
                    // the final item shows gray like the gaps between the others.
                    var lastBoxView = new BoxView()
                    {
                        HeightRequest = 1,
                        BackgroundColor = (Color)Application.Current.Resources["FormBackgroundColor"]
                    };
                    VaccinesView.Children.Add(lastBoxView);
                }
            }
        }

        protected override async Task<bool> OnBackActionAsync()
        {
            // Single-patient accounts skip the patient list and go straight home.
            if (Services.Features.IsOnePatientPerAccount)
            {
                await ShowActivityIndicator(async () =>
                {
                    await Task.Run(() => NavController.GoHome());
                });
            }
            else
            {
                // goes back to multiple patient page
                await ShowActivityIndicator(async () =>
                {
                    // The account is revalidated, and the page this returns slides in from the
                    // right.
                    var page = await AccountController.Validate(false);
                    NavController.SwitchPage(page, false, PagePushAnimationType.FromRight);
                });
            }
            return true; // Return true to cancel regular onBackPressed
        }
    }
}
