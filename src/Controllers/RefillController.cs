/*
 * Drives a refill as a chain of steps kept in one RefillModel: each page sets its step's flag and
 * calls GetNextPage again, which shows the first step still open. BackBtnClicked clears the flag
 * of the step before the current one and asks GetNextPage for the page, so both must list the
 * steps in the same order under the same feature switches. Once the review is finished,
 * SubmitRefill sends the contact and then the refill, and a UserException from it leaves the
 * review to be shown again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorvaNia.Base.i18n;
using TorvaNia.Base.Models;
using TorvaNia.Base.Services;
using TorvaNia.Base.Views;
using TorvaNia.RxWebApi;
using Xamarin.Forms;

namespace TorvaNia.Base.Controllers
{
    /// <summary>
    /// The Refill process: one page per step of RefillModel.
    /// </summary>
    public class RefillController : IAppProcessController
    {
        public async Task<Page> GetNextPage(AppProcess process)
        {
            return await GetNextPage(new RefillModel());
        }

        /// <summary>
        /// The page of the first unfinished step; once the review is finished, sends the refill
        /// and returns the submitted page.
        /// </summary>
        public static async Task<Page> GetNextPage(RefillModel data)
        {
            // An empty number list counts as unfinished even when flagged, and the flag is reset
            // so the number page starts unfinished.
            if (!data.IsFinishedRxNumber || data.RxNumbers.Count == 0)
            {
                data.IsFinishedRxNumber = false;
                return new RefillRxNumbers(data);
            }
            if (!data.IsFinishedContact || data.Contact == null)
            {
                return new RefillContact(data);
            }
            if (!data.IsFinishedSelectStore || data.SelectedStore == null)
            {
                // The store step goes through the shared store search;
                // StoreLocatorController.SelectStore sets the store and its flag and calls back
                // here.
                return StoreLocatorController.ShowStoreSearch(new StoreLocatorModel { Process = MainProcesses.Refill, ProcessModel = data });
            }
            // This step is marked by ShowAutofill rather than a finished flag; going back to it
            // sets ShowAutofill again.
            if (Features.IsEnableAutoRefill && data.ShowAutofill)
            {
                return new RefillAutofill(data);
            }
            // With pickup times off, or for a refill treated as a transfer, this step is skipped.
            if (HasPickupTime(data) && !data.IsFinishedPickupTime)
            {
                return new RefillPickupTime(data);
            }
            if (!data.IsFinishedReview)
            {
                return new RefillReview(data);
            }
            // Cleared first, so a refused submit shows the review again.
            data.IsFinishedReview = false;
            return new RefillSubmitted(data, await SubmitRefill(data));
        }

        /// <summary>
        /// Reopens the step before currentPage (home from the first step).
        /// </summary>
        public static async Task BackBtnClicked(RefillPages currentPage, RefillModel data)
        {
            // Rebuilt on each call from the same switches as GetNextPage; for example with
            // autofill off and pickup time on it is RxNumber, Contact, StoreSearch, PickupTime,
            // Review, so back from Review clears IsFinishedPickupTime.
            var steps = new List<RefillPages> { RefillPages.RxNumber, RefillPages.Contact, RefillPages.StoreSearch };
            if (Features.IsEnableAutoRefill)
            {
                steps.Add(RefillPages.Autofill);
            }
            if (HasPickupTime(data))
            {
                steps.Add(RefillPages.PickupTime);
            }
            steps.Add(RefillPages.Review);

            int index = steps.IndexOf(currentPage);
            // Both -1 (a page not in the list) and 0 (the first step) leave the process for home.
            if (index <= 0)
            {
                NavController.GoHome();
                return;
            }
            switch (steps[index - 1])
            {
                case RefillPages.RxNumber: data.IsFinishedRxNumber = false; break;
                case RefillPages.Contact: data.IsFinishedContact = false; break;
                case RefillPages.StoreSearch: data.IsFinishedSelectStore = false; break;
                case RefillPages.Autofill: data.ShowAutofill = true; break;
                // Only PickupTime reaches this case, since Review is always last and never the
                // step before another.
                default: data.IsFinishedPickupTime = false; break;
            }
            // false picks the backward animation.
            NavController.SwitchPage(await GetNextPage(data), false);
        }

        public static Task<ApiResponse<StorePickupInfo>> GetStorePickupInfo(CompanyStore store)
        {
            return DependencyService.Get<IWebApi>().Refills.GetStorePickupInfo(store.vcCompanyStoreID);
        }

        static bool HasPickupTime(RefillModel data)
        {
            return Features.IsEnableRefillPickupTime && !data.bTreatAsTransfer;
        }

        /// <summary>
        /// Sends the contact (as the transfer does) and then the refill; answers the refill number.
        /// </summary>
        static async Task<int> SubmitRefill(RefillModel data)
        {
            string title = AppResources.Get(AppResources.RefillReview_AlertTitle);
            // InsertOrGetContactId answers the id (a Guid) or the server's error message.
            string contactId = await TransferController.InsertOrGetContactId(new TransferModel { Contact = data.Contact });
            if (!Guid.TryParse(contactId, out _))
            {
                throw new UserException(title, contactId ?? AppResources.Get("Label_GeneralError"));
            }
            // Drops any pickup time the current switches would not ask for, so the request carries
            // none then.
            if (!HasPickupTime(data))
            {
                data.PickupTime = null;
            }
            var request = new RefillRequest
            {
                idUserToken = AccountController.UserInfo?.idUserToken ?? Guid.Empty,
                idContact = contactId,
                vcCompanyStoreID = data.SelectedStore.vcCompanyStoreID,
                dtPickupTime = data.PickupTime,
                RxNumbers = data.RxNumbers.Select(rx => new RefillRxNumber { vcRxNumber = rx.RxNumber, bAutofill = rx.IsAutofill }).ToList()
            };
            var res = await DependencyService.Get<IWebApi>().Refills.SubmitRefill(request);
            // An ended session throws CheckSession's exception before the general error check
            // below.
            AccountController.CheckSession(res);
            if (res.error)
            {
                throw new UserException(title, res.errorMessage);
            }
            return res.data;
        }
    }
}
