using System.Threading.Tasks;
using Xamarin.Forms;
using TorvaNia.Base.Controllers;
using System;
using TorvaNia.Base.Services;
using System.IO;
using TorvaNia.Base.Models;

namespace TorvaNia.Base.Views
{
    public partial class TransferReviewPhoto : BasePage
	{
		private TransferModel Data;
		private TransferPages PageID = TransferPages.PhotoReview;

		public TransferReviewPhoto (TransferModel data)
		{
			Data = data;
			InitializeComponent ();

			TitleBar.TitleBarText = "Transfer Rx";

			// The stream is created once and the lambda returns that same instance, so the image
			// can be loaded from it only once; a reload reads from the end.
			var photoData = new MemoryStream(data.ImageTransfer.bTransferImage);

			ReviewPhoto.Source = ImageSource.FromStream(() => photoData);

			// Height equals screen width, so with Fill the photo is drawn square.
			ReviewPhoto.HeightRequest = Services.Screen.Width;
			ReviewPhoto.Aspect = Aspect.Fill;
		}

		async void Cancel_Clicked(object sender, EventArgs e)
		{
			await TransferController.BackBtnClicked(PageID, Data);
		}

		async void ConfirmUsePhoto(object sender, EventArgs e)
		{
			await TransferController.BackBtnClicked(PageID, Data);
		}

		async void RetakePhoto(object sender, EventArgs e)
		{
			// The page is popped before the camera opens, so the page shown after retaking comes
			// from GetNextPage, not from this page.
			await Navigation.PopAsync();
			
			if (Plugin.Media.CrossMedia.Current.IsCameraAvailable && Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
			{
				// If the camera is unavailable, the old photo is kept unchanged.
				Data.ImageTransfer.bTransferImage = await TransferController.TakeTransferPhoto();
			}

			NavController.SwitchPage(TransferController.GetNextPage(Data));
		}

		protected override async Task<bool> OnBackActionAsync()
		{
			await ShowActivityIndicator(async () =>
			{
				await TransferController.BackBtnClicked(PageID, Data);
			});

			return true;
		}
	}
}
