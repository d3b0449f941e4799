/*
 * Lets the user build the refill's list of Rx numbers in the shared RefillModel. Add validates the
 * typed number, appends it unless already present and redraws the list, and each row's Remove
 * button drops its entry and redraws. Continue first adds any number still in the field, requires
 * at least one number, marks the Rx number step finished and lets RefillController.GetNextPage
 * choose the next page. Cancel goes home.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.i18n;
using TorvaNia.Base.Models;
using TorvaNia.Base.Services;
using TorvaNia.Base.UIControls;
using Xamarin.Forms;

namespace TorvaNia.Base.Views
{
    /// <summary>
    /// The refill's first step: one or more Rx numbers, each checked before it is added.
    /// </summary>
    public class RefillRxNumbers : BasePage
    {
        readonly RefillModel Data;
        readonly TextBox rxNumber = new TextBox { LabelText = AppResources.Get("Label_RxNumber"), KeyboardType = Keyboard.Numeric, TopMargin = 0 };
        /// <summary>
        /// Holds one row per Rx number; ShowNumbers rebuilds it from Data.RxNumbers each time.
        /// </summary>
        readonly StackLayout numbers = new StackLayout();

        public RefillRxNumbers(RefillModel data)
        {
            Data = data;
            TitleBar.TitleBarText = AppResources.Get("HomeMenu_Refill");
            var add = new Button { Text = AppResources.Get("Btn_Add"), Style = FindStyle("WhiteButton") };
            add.Clicked += async (s, e) => await Add();
            var next = new Button { Text = AppResources.Get("Btn_Continue"), Style = FindStyle("ColorButton") };
            next.Clicked += Continue_Clicked;
            var cancel = new Button { Text = AppResources.Get("Btn_Cancel"), Style = FindStyle("WhiteButton") };
            cancel.Clicked += (s, e) => NavController.GoHome();
            MainContent = new ScrollView
            {
                Content = new StackLayout
                {
                    Style = FindStyle("FormView"),
                    Spacing = 10,
                    Children = { new Label { Text = AppResources.Get("RefillRxNumbers_Instruction"), Style = FindStyle("BaseLabel") }, rxNumber, add, numbers, next, cancel }
                }
            };
            // Numbers already in the model, as when this page is shown again, appear at once.
            ShowNumbers();
        }

        void ShowNumbers()
        {
            numbers.Children.Clear();
            // Iterates a copy, so the list in the model can change without disturbing this loop.
            foreach (var rx in Data.RxNumbers.ToList())
            {
                var remove = new Button { Text = AppResources.Get("Btn_Remove"), Style = FindStyle("WhiteButton") };
                // Each button removes the exact entry it was built for, then the rows are rebuilt.
                remove.Clicked += (s, e) => { Data.RxNumbers.Remove(rx); ShowNumbers(); };
                var number = new Label { Text = rx.RxNumber, Style = FindStyle("BaseLabel"), HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.Center };
                numbers.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { number, remove } });
            }
        }

        /// <summary>
        /// Adds the typed number when it is valid; false (after an alert) when it is not.
        /// </summary>
        async Task<bool> Add()
        {
            // An empty field gives null here, which goes to the validator as it is.
            string number = rxNumber.Text?.Trim();
            if (!Validator.Instance.RxNumber.IsValid(number))
            {
                await ShowAlertAsync(AppResources.Get("Title_InvalidRxNumber"), AppResources.Get("Label_InvalidRxNumber"));
                return false;
            }
            // A number already listed is not added twice, yet the field is still cleared and true
            // returned: adding 123 twice leaves one entry and counts as success.
            if (!Data.RxNumbers.Any(rx => rx.RxNumber == number))
            {
                Data.RxNumbers.Add(new RxNumberInfo { RxNumber = number });
            }
            rxNumber.Text = "";
            ShowNumbers();
            return true;
        }

        async void Continue_Clicked(object sender, EventArgs e)
        {
            // A typed number not yet added counts too.
            if (!string.IsNullOrWhiteSpace(rxNumber.Text) && !await Add())
            {
                // An invalid typed number stops Continue; its alert was already shown by Add.
                return;
            }
            if (Data.RxNumbers.Count == 0)
            {
                await ShowAlertAsync(AppResources.Get("Title_InvalidRxNumber"), AppResources.Get("RefillRxNumbers_NoRxNumber"));
                return;
            }
            await ShowActivityIndicator(async () =>
            {
                // The flag is set only once at least one valid number is in the model.
                Data.IsFinishedRxNumber = true;
                NavController.SwitchPage(await RefillController.GetNextPage(Data));
            }, null, false);
        }
    }
}
