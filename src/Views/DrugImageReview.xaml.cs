/*
 * Shows a prescription's image at screen width and keeps the shared patient session timer tied to
 * this page's visibility. Appearing resets the timer. Leaving stops it, unless the exit came
 * through the back action, which sets a flag before popping the page.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorvaNia.Base.Services;
using TorvaNia.Base.Controllers;
using TorvaNia.RxWebApi;

namespace TorvaNia.Base.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class DrugImageReview : BasePage
  {
    bool _backwardsClicked;
    PatientSessionTimer PatientSessionTimer { get; set;}
    
    public DrugImageReview(PatientProfile prescription, PatientSessionTimer timer)
    {
      PatientSessionTimer = timer;
      _backwardsClicked = false;
	  InitializeComponent ();
      TitleBar.TitleBarText = "Rx Image";
      DrugImage.WidthRequest = Screen.Width;
      // AspectFit scales the image to fit the requested width without cropping or distorting it.
      DrugImage.Aspect = Aspect.AspectFit;
      DrugImage.Source = prescription.imageUrl;
	}

    protected override async Task<bool> OnBackActionAsync()
    {
      await ShowActivityIndicator(async () => {
        // This is set before PopPage, so the flag is already true whenever OnDisappearing runs
        // during or after the pop.
        _backwardsClicked = true;
        NavController.PopPage();
        await Task.FromResult(true);
      });
      return true;
    }

    protected override void OnAppearing()
    {
      PatientSessionTimer.ResetTimer();
      base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
      // A back navigation leaves the timer running; any other way of leaving stops it.
      if (!_backwardsClicked)
      {
        PatientSessionTimer.StopTimer();
      }
      base.OnDisappearing();
    }

  }
}
