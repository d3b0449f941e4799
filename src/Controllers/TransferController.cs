/*
 * Walks a prescription transfer through its steps and supports that flow. GetNextPage checks the
 * TransferModel's flags and fields in a fixed order (patient info, old pharmacy info, store
 * selection, review, submitted) and returns the page for the first step not yet done.
 * BackBtnClicked goes back by clearing some of those flags and asking GetNextPage again.
 * InsertOrGetContactId creates or updates the contact through the web API and caches its id in
 * SessionSettings. TakeTransferPhoto takes a label photo once permissions are granted and returns
 * its bytes, or an empty array.
 */
using System;
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;
using TorvaNia.Base.Models;
using TorvaNia.Base.Services;
using TorvaNia.Base.Views;
using TorvaNia.RxWebApi;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorvaNia.Base.Controllers
{
    /// <summary>
    /// Transfer controller, A controller to handle all transfer operations
    /// Implements <see cref="IAppProcessController" />
    /// </summary>
    /// <seealso cref="IAppProcessController" />
    public class TransferController : IAppProcessController
    {
        /// <summary>
        /// Gets the information for the next page in the app process.
        /// </summary>
        /// <param name="process">The app process model.</param>
        /// <returns>Task&lt;Page>.</returns>
        public async Task<Page> GetNextPage(AppProcess process)
        {
            // The process argument is not used; the page is worked out from a default
            // TransferModel.
            return await Task.FromResult(GetNextPage());
        }

        /// <summary>
        /// Gets the information for the next page in the app process.
        /// </summary>
        /// <param name="data">The transfer model.</param>
        /// <returns>ContentPage.</returns>
        public static ContentPage GetNextPage(TransferModel data = null)
        {
            //if no process is provided, get default process
            data = data ?? TransferModel.GetDefault();

            // The first step found unfinished wins, so these checks must stay in this order.
            // Setting the flag to false when ImageTransfer is null keeps the flag in line with the
            // missing data.
            if (!data.IsFinishedPatientInfo || data.ImageTransfer == null)
            {
                data.IsFinishedPatientInfo = false;
                return new TransferPatientInfo(data);
            }

            // Old pharmacy info counts as done only when the flag is set and both the store phone
            // and originating Rx number are non-empty.
            if (!data.IsFinishedOldPharmacyInfo || string.IsNullOrEmpty(data.ImageTransfer.vcStorePhone) || string.IsNullOrEmpty(data.ImageTransfer.vcOriginatingRxNumber))
            {
                data.IsFinishedOldPharmacyInfo = false;
                return new TransferOldPharmacyInfo(data);
            }

            if (!data.IsFinishedSelectStore || data.SelectedStore == null)
            {
                //display store selection window
                StoreLocatorModel model = new StoreLocatorModel
                {
                    Process = MainProcesses.Transfer,
                    ProcessModel = data,
                };
                // Store choice goes through StoreLocatorController, with this model passed as
                // ProcessModel and the process marked as Transfer.
                return StoreLocatorController.ShowStoreSearch(model);
            }

            // The review page keeps showing until IsSubmitted is set; only then is the success
            // page returned.
            if (!data.IsSubmitted)
            {
                //display review page
                return new TransferInfoReview(data);
            }

            //display success page
            return new TransferSubmitted(data, "");
        }

        /// <summary>
        /// Goes to previous page after back button is clicked.
        /// </summary>
        /// <param name="currentPage">The current page displayed.</param>
        /// <param name="data"></param>
        /// <returns>Task.</returns>
        public static async Task BackBtnClicked(TransferPages currentPage, TransferModel data)
        {
            // Back works by clearing flags and rerunning GetNextPage. For example, from
            // StoreSearch with patient info finished and ImageTransfer set, clearing
            // IsFinishedOldPharmacyInfo makes GetNextPage return TransferOldPharmacyInfo.
            switch (currentPage)
            {
                case TransferPages.PatientInfo:
                    NavController.GoHome();
                    break;
                case TransferPages.OldPharmacyInfo:
                    // Clearing both flags sends the user back to the patient info page.
                    data.IsFinishedPatientInfo = data.IsFinishedOldPharmacyInfo = false;
                    NavController.SwitchPage(GetNextPage(data), false);
                    break;
                case TransferPages.PhotoReview:
                    // No flag changes here, so the user lands on whatever step is first
                    // unfinished.
                    NavController.SwitchPage(GetNextPage(data), false);
                    break;
                case TransferPages.StoreSearch:
                    data.IsFinishedOldPharmacyInfo = false;
                    NavController.SwitchPage(GetNextPage(data), false);
                    break;
                case TransferPages.Review:
                    // Store selection is marked finished and old pharmacy info cleared, so back
                    // from review opens the old pharmacy page, not store search.
                    data.IsFinishedSelectStore = true;
                    data.IsFinishedOldPharmacyInfo = false;
                    NavController.SwitchPage(GetNextPage(data), false);
                    break;
                case TransferPages.Submitted:
                    NavController.GoHome();
                    break;
                default:
                    NavController.GoHome();
                    break;
            }

            // Awaits a completed task so the async method has something to await.
            await Task.FromResult<object?>(null);
        }

        /// <summary>
        /// Returns either the contact id or the API error message, both as a string. With no cached
        /// id it submits a new contact. With a cached id that parses as a Guid it updates that
        /// contact and returns the cached id.
        /// </summary>
        public static async Task<string?> InsertOrGetContactId(TransferModel data)
        {
            IWebApi api = DependencyService.Get<IWebApi>();
            if (string.IsNullOrEmpty(SessionSettings.ContactId))
            {
                var res = await api.Contact.SubmitRefillContactInfo(data.Contact);
                if (res.error)
                {
                    return res.errorMessage;
                }
                // The id is cached only after a successful submit.
                SessionSettings.ContactId = res.data;
                return res.data;
            }

            if (Guid.TryParse(SessionSettings.ContactId, out Guid guid))
            {
                var res = await api.Contact.UpdateRefillContactInfo(data.Contact, guid);
                if (res.error)
                {
                    return res.errorMessage;
                }
                return SessionSettings.ContactId;
            }

            // The cached id is not a Guid, so a new contact is submitted and its id replaces the
            // cached one.
            var post = await api.Contact.SubmitRefillContactInfo(data.Contact);
            if (post.error)
            {
                return post.errorMessage;
            }
            SessionSettings.ContactId = post.data;
            return post.data;
        }

        /// <summary>
        /// Take a picture of RX label
        /// </summary>
        /// <returns></returns>
        public static async Task<byte[]> TakeTransferPhoto()
        {
            // The file name uses DateTime.UtcNow turned into a string with the current culture's
            // format.
            StoreCameraMediaOptions mediaOptions = new StoreCameraMediaOptions
            {
                Directory = "Receipts",
                Name = $"RxLabel{DateTime.UtcNow}.jpg",
                PhotoSize = PhotoSize.Medium
            };

            GC.Collect();
            try
            {
                //check permissions for mobile device
                var cameraStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.CameraPermission>();
                var storageStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.StoragePermission>();
                // Permissions are requested only if either one is missing, and then both are
                // requested.
                if (cameraStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted || storageStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    cameraStatus = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.CameraPermission>();
                    storageStatus = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.StoragePermission>();
                }

                bool isInitialized = await CrossMedia.Current.Initialize();

                // A photo is taken only if the media plugin initialized and both permissions are
                // granted; otherwise the empty array is returned.
                if (isInitialized && cameraStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted && storageStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    //take the photo
                    var rxPhoto = await CrossMedia.Current.TakePhotoAsync(mediaOptions);
                    if (rxPhoto != null)
                    {
                        using (rxPhoto)
                        using (var photoStream = rxPhoto.GetStream())
                        {
                            // The buffer is sized to the stream's length and filled with a single
                            // ReadAsync call.
                            byte[] buffer = new byte[photoStream.Length];
                            await photoStream.ReadAsync(buffer, 0, (int)photoStream.Length);

                            return buffer;
                        }
                    }
                }
            }
            catch (OperationCanceledException oce)
            {
                // Errors are only written to the console, and control falls through to the
                // empty-array return.
                Console.Write("Operation canceled error:\n" + oce.StackTrace);
            }
            catch (Exception e)
            {
                Console.WriteLine("Take photo error:" + e.Message);
            }

            // An empty array means no photo was taken, whether from denial, a null result or an
            // exception.
            return new byte[] { };
        }
    }
}
