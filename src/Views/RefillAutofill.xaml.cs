/*
 * Lets the user change the autofill settings of a refill's prescriptions on copies of them.
 * Pressing Continue writes the copies back to the refill model and asks RefillController for the
 * next page. Going back hands the unchanged model to the controller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.Models;
using TorvaNia.Base.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using T = TorvaNia.Base.i18n.AppResources;

namespace TorvaNia.Base.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RefillAutofill : BasePage
    {
        public RefillModel Data { get; set; }

        public RxNumberInfo[] TempRxNumbers { get; set; }

        public RefillAutofill(RefillModel data)
        {
            this.Data = data;
            this.BindingContext = this;

            // Each entry is copied field by field, so edits touch Data.RxNumbers only when
            // Continue is pressed.
            this.TempRxNumbers = new RxNumberInfo[this.Data.RxNumbers.Count];
            for (int i = 0; i < this.TempRxNumbers.Length; i++)
            {
                var oldRxNumber = this.Data.RxNumbers[i];
                this.TempRxNumbers[i] = new RxNumberInfo
                {
                    RxNumber = oldRxNumber.RxNumber,
                    IsAutofill = oldRxNumber.IsAutofill,
                    Result = oldRxNumber.Result,
                    RxEntryMethod = oldRxNumber.RxEntryMethod,
                    vcCompanyStoreID = oldRxNumber.vcCompanyStoreID,
                };
            }

            // The copies already exist here, so the bindings find them when the page is built.
            this.InitializeComponent();

            TitleBar.TitleBarText = T.Get("PrescriptionItem_AutofillLabel");
        }

        void OnContinue(object s, EventArgs e)
        {
            // Swaps in a new list built from the edited copies.
            this.Data.RxNumbers = new List<RxNumberInfo>(this.TempRxNumbers);

            this.Exit(s, e);
        }

        private async void Exit(object s, EventArgs e)
        {
            await ShowActivityIndicator(async () =>
            {
                // The flag is cleared before RefillController picks the next page from Data.
                this.Data.ShowAutofill = false;
                NavController.SwitchPage(await RefillController.GetNextPage(this.Data), true, PagePushAnimationType.FromRight);
            }, null, false);
        }

        protected override async Task<bool> OnBackActionAsync()
        {
            // Back leaves Data.RxNumbers as it was, so edits made on this page are dropped.
            await ShowActivityIndicator(() => RefillController.BackBtnClicked(RefillPages.Autofill, this.Data), null, false);
            return true;
        }
    }
}
