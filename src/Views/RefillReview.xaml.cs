/*
 * Code-behind for the refill review step, which shows the collected refill data and lets the user
 * reopen a section, confirm, cancel or go back. Each edit handler clears one section's completion
 * flag and IsFinishedReview on the shared RefillModel. It then asks RefillController.GetNextPage
 * for the page to show and switches to it, so routing follows those flags. Continue instead sets
 * IsFinishedReview to true. The page binds to its own properties, which the constructor sets
 * before the binding context is assigned.
 */
using System;
using System.Threading.Tasks;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.i18n;
using TorvaNia.Configs;
using TorvaNia.Base.Services;
using Xamarin.Forms;
using TorvaNia.Base.Models;

namespace TorvaNia.Base.Views
{
    public partial class RefillReview : BasePage
    {
        /// <summary>
        /// Identifies this step to RefillController.BackBtnClicked when the user navigates back.
        /// </summary>
        readonly RefillPages PageID = RefillPages.Review;
        public RefillModel Data { get; set; }
        /// <summary>
        /// Holds the same reference as Data, not a copy, so a change made through either property
        /// is visible through both.
        /// </summary>
        public RefillModel DataDupe { get; set; }
        public bool DisplayRefillPickupTime { get; set; }
        public RxNumberInfo[] TempRxNumbers { get; set; }

        public string ContactLabel { get; set; }
        public bool IsAutoRefillEnabled { get; set; }
        public bool IsAutoRefillDisabled { get; set; }

        public RefillReview(RefillModel data)
        {
            Data = data;
            this.DataDupe = data;
            // The pickup time row is hidden for refills treated as a transfer, even when the
            // feature is switched on.
            DisplayRefillPickupTime = Features.IsEnableRefillPickupTime && !Data.bTreatAsTransfer;
            // These two flags are set as exact opposites here and are not recomputed after
            // construction.
            IsAutoRefillEnabled = Features.IsEnableAutoRefill;
            IsAutoRefillDisabled = !Features.IsEnableAutoRefill;

            //Changed label based on name
            if (AppConfigs.EnableFirstNameForRefill)
            {
                ContactLabel = AppResources.Get(AppResources.RefillReview_ContactLabelFull);
            }
            else {
                ContactLabel = AppResources.Get(AppResources.RefillReview_ContactLabel);
            }

            // These are plain auto-properties with no change notification, so they are assigned
            // before the binding context is set for bindings to read their final values.
            Content.BindingContext = this;
            InitializeComponent();

            TitleBar.TitleBarText = AppResources.Get(AppResources.RefillReview_Title);
        }
        /// <summary>
        /// Builds a new view on every get, one row per Rx number, and RxButton_Clicked uses it as a
        /// dialog body. Rows sit on a separator-coloured stack with spacing 1, so the 1-unit gaps
        /// show as divider lines. For example, three Rx numbers give three rows with two dividers
        /// between them.
        /// </summary>
        public ScrollView RxListView
        {
            get
            {
                var scrollM = new StackLayout()
                {
                    Spacing = 1,
                    BackgroundColor = (Color)Application.Current.Resources[FormStyleConsts.FormSeparatorColor],
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Fill
                };
                foreach (var item in Data.RxNumbers)
                {
                    var grid = new Grid();
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    // This fixed 30-unit column stays empty, because the label is placed only in
                    // column 0.
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) });
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    grid.BackgroundColor = (Color)Application.Current.Resources[FormStyleConsts.FormBackgroundColor];
                    grid.Padding = 10;

                    var texto = new Label
                    {
                        Text = item.RxNumber,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.Start,
                        Style = (Style)Application.Current.Resources[FormStyleConsts.BaseLabel]
                    };

                    grid.Children.Add(texto, 0, 0);
                    scrollM.Children.Add(grid);
                }

                // A 1-unit line in the form background colour closes the list after the last row.
                var line = new BoxView();
                line.HeightRequest = 1;
                line.BackgroundColor = (Color)Application.Current.Resources[FormStyleConsts.FormBackgroundColor];
                scrollM.Children.Add(line);

                return new ScrollView { Content = scrollM };
            }
        }
        /// <summary>
        /// Builds a new edit control on every get. The outer stack carries the accessibility name
        /// and help text, and the inner stack holds an icon label above a text label.
        /// </summary>
        public StackLayout EditButtonLayout
        {
            get
            {
                StackLayout stackLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HeightRequest = 50,
                    WidthRequest = 44
                };
                stackLayout.SetValue(AutomationProperties.NameProperty, TorvaNia.Base.i18n.AppResources.Get(TorvaNia.Base.i18n.AppResources.Btn_Edit));
                stackLayout.SetValue(AutomationProperties.HelpTextProperty, TorvaNia.Base.i18n.AppResources.Get(TorvaNia.Base.i18n.AppResources.Btn_Edit));
                stackLayout.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                StackLayout layout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };

                var editBtn = new Label
                {
                    Style = (Style)Application.Current.Resources["ReviewPage_EditIconStyle"],
                    Text = "L"
                };

                var editLabel = new Label
                {
                    Text = TorvaNia.Base.i18n.AppResources.Get(TorvaNia.Base.i18n.AppResources.Btn_Edit),
                    Margin = new Thickness(0, -10, 0, 0),
                    Style = (Style)Application.Current.Resources["EditInfo"]
                };

                stackLayout.Children.Add(layout);
                layout.Children.Add(editBtn);
                layout.Children.Add(editLabel);

                return stackLayout;
            }
        }
        /// <summary>
        /// Reopens store selection by clearing its completion flag and the review flag, so the next
        /// page is computed from the updated flags.
        /// </summary>
        async void StoreReview_Clicked(object s, EventArgs e)
        {
            await ShowActivityIndicator(async () =>
            {
                Data.IsFinishedSelectStore = Data.IsFinishedReview = false;
                // Edit handlers pass false to SwitchPage, while Continue passes true.
                NavController.SwitchPage(await RefillController.GetNextPage(Data), false);
            }, AppResources.Get(AppResources.RefillReview_RxLabel), false);
        }
        async void ContactInfoReview_Clicked(object s, EventArgs e)
        {
            await ShowActivityIndicator(async () =>
            {
                Data.IsFinishedContact = Data.IsFinishedReview = false;
                NavController.SwitchPage(await RefillController.GetNextPage(Data), false);
            }, AppResources.Get(AppResources.RefillReview_RxLabel), false);
        }
        async void RxReview_Clicked(object s, EventArgs e)
        {
            await ShowActivityIndicator(async () =>
            {
                Data.IsFinishedRxNumber = Data.IsFinishedReview = false;
                NavController.SwitchPage(await RefillController.GetNextPage(Data), false);
            }, AppResources.Get(AppResources.RefillReview_RxLabel), false);
        }
        async void RxButton_Clicked(object sender, EventArgs e)
        {
            // ShowDialog returns true when the Edit button is chosen. The Rx edit handler is then
            // reused, and it ignores its null sender and event arguments.
            bool didTapEdit = await ShowDialog(AppResources.Get(AppResources.RefillReview_RxLabel), RxListView, AppResources.Get(AppResources.Btn_Edit), AppResources.Get(AppResources.Btn_Cancel));
            if (didTapEdit) { RxReview_Clicked(null, null); }
        }

        async void AutofillClicked(object s, EventArgs e)
        {
            // The two instruction strings are joined with a blank line between them and shown
            // centred.
            await ShowAlert(AppResources.Get(AppResources.PrescriptionItem_AutofillLabel), $"{AppResources.Get(AppResources.RefillAutofill_Instruction1)}\n\n{AppResources.Get(AppResources.RefillAutofill_Instruction2)}",null, TextAlignment.Center);
        }
        async void PickupReview_Clicked(object s, EventArgs e)
        {
            await ShowActivityIndicator(async () =>
            {
                Data.IsFinishedPickupTime = Data.IsFinishedReview = false;
                NavController.SwitchPage(await RefillController.GetNextPage(Data), false);
            }, AppResources.Get(AppResources.RefillReview_PickupLabel), false);
        }
        /// <summary>
        /// This is the only handler on the page that sets IsFinishedReview to true rather than
        /// clearing it.
        /// </summary>
        async void Continue_Clicked(object sender, EventArgs e)
        {
            await ShowActivityIndicator(async () =>
            {
                Data.IsFinishedReview = true;
                NavController.SwitchPage(await RefillController.GetNextPage(Data), true);
            }, AppResources.Get(AppResources.RefillReview_AlertTitle), false);
        }
        void Cancel_Clicked(object sender, EventArgs e)
        {
            // Leaves the flow without changing any completion flags on Data.
            NavController.GoHome();
        }
        /// <summary>
        /// Lets RefillController decide where back leads for this page, and returns true only after
        /// that call has finished inside the activity indicator.
        /// </summary>
        protected override async Task<bool> OnBackActionAsync()
        {
            await ShowActivityIndicator(async () =>
            {
                await RefillController.BackBtnClicked(PageID, Data);
            });
            return true;
        }
    }
}
