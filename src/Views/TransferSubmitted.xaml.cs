/*
 * Builds the confirmation page shown after a transfer, optionally replacing its reason text with a
 * caller-supplied message; the continue handler calls RateApp.ManageRating, then navigates home.
 */
using System;

using TorvaNia.Base.Controllers;
using TorvaNia.Base.Services;
using TorvaNia.Base.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorvaNia.Base.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferSubmitted : BasePage
    {
        public TransferSubmitted(TransferModel data, string specialMessage = "")
        {
            TitleBar.TitleBarText = "Transfer Rx";
            CanNavigateAway(false);
            InitializeComponent();

            // A null or empty message leaves the reason text defined in the XAML unchanged.
            if (!string.IsNullOrEmpty(specialMessage))
            {
                ReasonText.Text = specialMessage;
            }
        }

        void Continue_Clicked(object sender, EventArgs e)
        {
            // Rating is handled before navigation away from the page.
            RateApp.ManageRating();
            NavController.GoHome();
        }
    }
}
