using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using TorvaNia.Base.i18n;
using TorvaNia.Base.Models;
using TorvaNia.Base.Services;
using TorvaNia.RxWebApi;

namespace TorvaNia.Base.ViewModels
{
    public class PickupTimeViewModel : INotifyPropertyChanged
    {
        List<DateTime> times = new List<DateTime>();
        int selectedTime = -1;

        public event PropertyChangedEventHandler PropertyChanged;

        public RefillModel Refill { get; }
        public Command ContinueClicked { get; set; }
        public Command CancelClicked { get; set; }

        /// <summary>
        /// The store's pickup times as the picker shows them.
        /// </summary>
        public List<string> PickupTimes { get; private set; } = new List<string>();

        /// <summary>
        /// The picked index in PickupTimes (-1: none); the picked time becomes Refill.PickupTime.
        /// </summary>
        public int SelectedTime
        {
            get => selectedTime;
            set
            {
                selectedTime = value;
                Refill.PickupTime = value >= 0 && value < times.Count ? times[value] : (DateTime?)null;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedTime)));
            }
        }

        public PickupTimeViewModel(RefillModel refill)
        {
            Refill = refill;
        }

        /// <summary>
        /// Shows the store's times, keeping the refill's time when the store still offers it.
        /// </summary>
        public void SetPickupInfo(ApiResponse<StorePickupInfo> info)
        {
            if (info.error)
            {
                throw new UserException(AppResources.Get("RefillPickupTime_Title"), info.errorMessage);
            }
            // Read first: the picker clears its selection when its choices change.
            var chosen = Refill.PickupTime;
            times = info.data.PickupTimes;
            PickupTimes = times.Select(t => t.ToString("ddd MMM d, h:mm tt")).ToList();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PickupTimes)));
            SelectedTime = chosen.HasValue ? times.IndexOf(chosen.Value) : -1;
        }
    }
}
