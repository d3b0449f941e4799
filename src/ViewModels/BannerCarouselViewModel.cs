using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TorvaNia.Base.Controllers;
using TorvaNia.RxWebApi;
using Xamarin.Forms;

namespace TorvaNia.Base.ViewModels
{
    /// <summary>
    /// The home screen's banners and the one shown.
    /// </summary>
    public class BannerCarouselViewModel : INotifyPropertyChanged
    {
        static readonly TimeSpan AdvanceInterval = TimeSpan.FromSeconds(5);

        BannerPage currentPage;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With autoAdvance the shown banner moves to the next one every 5 seconds, back to the
        /// first after the last; the timer stops once fewer than two pages are left.
        /// </summary>
        public BannerCarouselViewModel(bool autoAdvance)
        {
            Pages = HomeController.CompanyInfo?.Pages ?? new List<BannerPage>();
            currentPage = Pages.Count > 0 ? Pages[0] : null;

            if (autoAdvance && Pages.Count > 1)
            {
                Device.StartTimer(AdvanceInterval, () =>
                {
                    if (Pages.Count < 2)
                    {
                        return false;
                    }
                    int index = Pages.IndexOf(CurrentPage);
                    CurrentPage = Pages[(index + 1) % Pages.Count];
                    return true;
                });
            }
        }

        public List<BannerPage> Pages { get; }

        public BannerPage CurrentPage
        {
            get { return currentPage; }
            set
            {
                if (currentPage == value)
                {
                    return;
                }
                currentPage = value;
                OnPropertyChanged();
            }
        }

        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
