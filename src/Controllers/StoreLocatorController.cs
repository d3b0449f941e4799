using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TorvaNia.Base.i18n;
using TorvaNia.Base.Models;
using TorvaNia.Base.Services;
using TorvaNia.Base.Views;
using TorvaNia.RxWebApi;
using Xamarin.Forms;

namespace TorvaNia.Base.Controllers
{
    /// <summary>
    /// The StoreLocator process and the store search that the other flows open.
    /// </summary>
    public class StoreLocatorController : IAppProcessController
    {
        public async Task<Page> GetNextPage(AppProcess process)
        {
            return await Task.FromResult<Page>(ShowStoreSearch(new StoreLocatorModel { Process = MainProcesses.StoreLocator }));
        }

        public static BasePage ShowStoreSearch(StoreLocatorModel model)
        {
            return new StoreSearch(model);
        }

        /// <summary>
        /// The stores matching text; an empty text, a failed call or no match throws a UserException.
        /// </summary>
        public static async Task<List<CompanyStore>> SearchStores(string text)
        {
            string title = AppResources.Get("StoreSearch_Title");
            if (string.IsNullOrWhiteSpace(text))
            {
                throw new UserException(title, AppResources.Get("StoreSearch_NoText"));
            }
            var response = await DependencyService.Get<IWebApi>().Stores.Search(text.Trim());
            if (response.error)
            {
                throw new UserException(title, response.errorMessage);
            }
            if (response.data == null || response.data.Count == 0)
            {
                throw new UserException(title, AppResources.Get("StoreSearch_NoMatch"));
            }
            return response.data;
        }

        /// <summary>
        /// The chosen store goes to the flow that opened the search, which goes on. From the
        /// StoreLocator menu it becomes the user's store and the text saying so is returned.
        /// </summary>
        public static async Task<string> SelectStore(StoreLocatorModel model, CompanyStore store)
        {
            string json = JsonConvert.SerializeObject(store);
            if (model.Process == MainProcesses.StoreLocator)
            {
                MiscUtils.UpdateAppProperty("selectStore", json);
                return string.Format(AppResources.Get("StoreSearch_MyStore"), store.nvcStoreName);
            }

            // SelectedStoreView shows the store (instead of its pick button) only when this
            // property exists.
            MiscUtils.UpdateAppProperty("currentSelectedStore", json);
            switch (model.ProcessModel)
            {
                case TransferModel transfer:
                    transfer.SelectedStore = store;
                    transfer.IsFinishedSelectStore = true;
                    NavController.SwitchPage(TransferController.GetNextPage(transfer));
                    break;
                case RefillModel refill:
                    // Pickup times are the store's own: another store asks for its time again.
                    refill.IsFinishedPickupTime &= refill.SelectedStore?.vcCompanyStoreID == store.vcCompanyStoreID;
                    refill.SelectedStore = store;
                    refill.IsFinishedSelectStore = true;
                    NavController.SwitchPage(await RefillController.GetNextPage(refill));
                    break;
                case AddPatientModel patient:
                    patient.SelectedStore = store;
                    NavController.SwitchPage(new AddPatient(patient), false);
                    break;
                case CreateAccountModel account:
                    account.SelectedStore = store;
                    NavController.SwitchPage(new CreateAccount(account), false);
                    break;
            }
            return null;
        }

        /// <summary>
        /// Back from the store search: the step before it, the form it came from, or home.
        /// </summary>
        public static async Task BackFromSearch(StoreLocatorModel model)
        {
            switch (model.ProcessModel)
            {
                case TransferModel transfer:
                    await TransferController.BackBtnClicked(TransferPages.StoreSearch, transfer);
                    break;
                case RefillModel refill:
                    await RefillController.BackBtnClicked(RefillPages.StoreSearch, refill);
                    break;
                case AddPatientModel patient:
                    NavController.SwitchPage(new AddPatient(patient), false);
                    break;
                case CreateAccountModel account:
                    NavController.SwitchPage(new CreateAccount(account), false);
                    break;
                default:
                    NavController.GoHome();
                    break;
            }
        }
    }
}
