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

			// The lambda makes a new stream on every call, so the image can be loaded again.
			ReviewPhoto.Source = ImageSource.FromStream(() => new MemoryStream(data.ImageTransfer.bTransferImage));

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
				// If the camera is unavailable or the user leaves it without a photo, the old photo is
				// kept unchanged.
				var photo = await TransferController.TakeTransferPhoto();
				if (photo.Length > 0)
					Data.ImageTransfer.bTransferImage = photo;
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
