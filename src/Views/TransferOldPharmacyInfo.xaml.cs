/*
 * Page in a prescription transfer flow that collects the old pharmacy's phone number and the
 * originating Rx number, with an optional label photo and an optional barcode scan for the Rx
 * number. The constructor prefills the phone from the shared TransferModel and sets up the camera
 * box and scanner icon. The camera command either opens the review page or takes a photo and
 * redraws the box through SetupCameraBox. Continue checks for missing fields, then validates phone
 * and Rx number before marking this step finished and switching to the page TransferController
 * picks. Back and Cancel hand off to TransferController and NavController.
 */
using TorvaNia.Base.BarcodeScanner;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.i18n;
using TorvaNia.Base.Models;
using TorvaNia.Base.Services;
using TorvaNia.Base.Services.Diagnostics;
using TorvaNia.Configs;
using System;
using System.Threading.Tasks;
using Plugin.Media;
using Xamarin.Forms;

namespace TorvaNia.Base.Views
{
    public partial class TransferOldPharmacyInfo : BasePage
    {
        /// <summary>
        /// The scanner command starts a scan only while this is true; being static, one value is
        /// shared by every instance of the page.
        /// </summary>
        public static bool IsScandit;

        /// <summary>
        /// Identifies this step to TransferController.BackBtnClicked.
        /// </summary>
        private TransferPages PageID = TransferPages.OldPharmacyInfo;
        public TransferModel Data { get; set; }

        public TransferOldPharmacyInfo(TransferModel data)
        {
            Data = data;
            Content.BindingContext = this;

            InitializeComponent();
            // Runs after InitializeComponent because it writes to CameraBoxControl, which that
            // call creates.
            SetupCameraBox();

            // The phone is prefilled only when the transfer already has an originating Rx number
            // and its stored phone passes validation; otherwise the field keeps its default.
            if(Data.ImageTransfer != null
                && !string.IsNullOrEmpty(Data.ImageTransfer.vcOriginatingRxNumber))
            {
                if(Data.ImageTransfer.vcStorePhone != null
                    && Validator.Instance.PhoneNumber.IsValid(Data.ImageTransfer.vcStorePhone))
                {
                    phone.Text = Validator.Instance.PhoneNumber.Format(Data.ImageTransfer.vcStorePhone);
                }
            }

            // The icon and its command are attached only when the scanner is enabled in config.
            rxNumber.HasTappedIcon = AppConfigs.BarcodeScannerEnabled;
            if(rxNumber.HasTappedIcon)
            {
                rxNumber.IconTapCommand = ScannerClicked;
            }

            TitleBar.TitleBarText = "Transfer Rx";
        }

        public string Transfer_OldPharmacy_Instruction2
        {
            get
            {
                // The same config flag picks the instruction text, so the text mentions a scanner
                // only when one is offered.
                if(AppConfigs.BarcodeScannerEnabled)
                {
                    return AppResources.Get("Transfer_OldPharmacy_Instruction2");
                }

                return AppResources.Get("Transfer_OldPharmacy_Instruction2NoScanner");
            }
        }

        public Command ScannerClicked
        {
            get
            {
                return new Command(() =>
                {
                    Analytics.LogInfo("Transfer_scanner", "User clicked scanner");
                    if(IsScandit)
                    {
                        var scanner = DependencyService.Get<TorvaNia.Base.BarcodeScanner.IScanner>();
                        // Subscribes once per tap; OnScanCompleted unsubscribes, so each started
                        // scan holds one handler until it completes.
                        scanner.ScanCompleted += OnScanCompleted;
                        scanner.StartScan(this, "BarcodeScanner_Title", "BarcodeScanner_Instruction");
                    }
                });
            }
        }

        void OnScanCompleted(object source, EventArgs args)
        {
            // DependencyService.Get returns a shared instance by default, so this is the scanner
            // the handler was added to.
            var scanner = DependencyService.Get<TorvaNia.Base.BarcodeScanner.IScanner>();
            scanner.ScanCompleted -= OnScanCompleted;
            // The cast throws InvalidCastException if the scanner raises the event with any other
            // EventArgs type.
            var result = (ScannerResult)args;
            if(!result.IsCancel)
            {
                // The scan may complete off the UI thread, so the entry is updated on the main
                // thread.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    rxNumber.Text = result.Barcode;
                });
            }
        }

        public Command CameraClicked
        {
            get
            {
                return new Command(async() =>
                {
                    Analytics.LogInfo("Transfer_camera", "User clicked camera");
                    // With a photo already taken, a tap opens the review page instead of retaking
                    // it.
                    if(Data.ImageTransfer.HasTransferImage)
                    {
                        await Navigation.PushAsync(new TransferReviewPhoto(Data));
                        return;
                    }

                    // On devices without a camera or photo support the tap does nothing.
                    if(CrossMedia.Current.IsCameraAvailable &&
                        CrossMedia.Current.IsTakePhotoSupported)
                    {
                        byte[] photo = await TransferController.TakeTransferPhoto();
                        Data.ImageTransfer.bTransferImage = photo;

                        // Redraws the box so the new photo appears.
                        SetupCameraBox();
                    }
                });
            }
        }

        /// <summary>
        /// Switches the box between the "after" state showing the stored photo and the "before"
        /// state with title, instruction and no icon, based on HasTransferImage.
        /// </summary>
        public void SetupCameraBox()
        {
            if (Data.ImageTransfer.HasTransferImage)
            {
                CameraBoxControl.LabelText = "";
                CameraBoxControl.InstructionText = AppResources.Get("CameraBoxView_InstructionAfter");
                CameraBoxControl.IsAfter = true;

                // The factory makes a new stream on every call, so the image source can load the
                // photo again each time it needs to.
                CameraBoxControl.IconSource = ImageSource.FromStream(() => {
                    return new System.IO.MemoryStream(Data.ImageTransfer.bTransferImage);
                });
            }
            else
            {
                CameraBoxControl.LabelText = AppResources.Get("CameraBoxView_TitleBefore");
                CameraBoxControl.InstructionText = AppResources.Get("CameraBoxView_InstructionBefore");
                CameraBoxControl.IsAfter = false;
                CameraBoxControl.IconSource = null;
            }
        }

        async void Continue_Clicked(object sender, EventArgs e)
        {
            await ShowActivityIndicator(async() =>
            {
                string message = GetMissingItems();
                // GetMissingItems returns the header alone when nothing is missing, so equal
                // length means no item was appended; each missing field adds "\n - " plus its
                // label.
                if(message.Length == AppResources.Get("Label_MissingRequiredInformation").Length )
                {
                    // The cleaned phone is stored in the model before validation, so it is saved
                    // even when the check below fails.
                    Data.ImageTransfer.vcStorePhone = Validator.Instance.PhoneNumber.Clean(phone.Text);
                    if(!Validator.Instance.PhoneNumber.IsValid(Data.ImageTransfer.vcStorePhone))
                    {
                        await ShowAlertAsync(AppResources.Get("Title_InvalidStorePhone"),
                                             AppResources.Get("Label_InvalidStorePhone"));
                    }
                    else if(!Validator.Instance.RxNumber.IsValidForTransfers(Data.ImageTransfer.vcOriginatingRxNumber))
                    {
                        await ShowAlertAsync(AppResources.Get("Title_InvalidRxNumber"),
                                             AppResources.Get("Label_InvalidRxNumber"));
                    }
                    else
                    {
                        // Set before GetNextPage, so the controller receives Data with this step
                        // marked finished.
                        Data.IsFinishedOldPharmacyInfo = true;
                        NavController.SwitchPage(TransferController.GetNextPage(Data), true);
                    }
                }
                else
                {
                    await ShowAlertAsync(AppResources.Get("Title_MissingRequiredInformation"), message);
                }
            });
        }

        string GetMissingItems()
        {
            string missingString = AppResources.Get("Label_MissingRequiredInformation");
            // The phone is checked from the entry's text, while the Rx number is checked on the
            // model.
            if (string.IsNullOrEmpty(phone.Text))
            {
                missingString += string.Format("\n - {0}", phone.LabelText);
            }

            if (string.IsNullOrEmpty(Data.ImageTransfer.vcOriginatingRxNumber))
            {
                missingString += string.Format("\n - {0}", rxNumber.LabelText);
            }

            return missingString;
        }

        protected override async Task<bool> OnBackActionAsync()
        {
            await ShowActivityIndicator(async() =>
            {
                await TransferController.BackBtnClicked(PageID, Data);
            });

            // Always returns true once BackBtnClicked has finished.
            return true;
        }

        void Cancel_Clicked(object sender, EventArgs e)
        {
            // Leaves the flow without validating or storing the entries.
            NavController.GoHome();
        }
    }
}
