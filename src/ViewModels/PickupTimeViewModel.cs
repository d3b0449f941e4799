using System;
using Xamarin.Forms;
using TorvaNia.Base.Models;
using TorvaNia.RxWebApi;

namespace TorvaNia.Base.ViewModels
{
    public class PickupTimeViewModel
    {
        public RefillModel Refill { get; }
        public Command ContinueClicked { get; set; }
        public Command CancelClicked { get; set; }

        public PickupTimeViewModel(RefillModel refill) => throw new NotImplementedException("Refill flow");

        public void SetPickupInfo(ApiResponse<StorePickupInfo> info) => throw new NotImplementedException("Refill flow");
    }
}
