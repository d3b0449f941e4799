using System;
using TorvaNia.Base.Controllers;
using Xamarin.Forms;

namespace TorvaNia.Base.Services
{
    /// <summary>
    /// Closes a patient's data and goes home when the user leaves it idle.
    /// </summary>
    public class PatientSessionTimer
    {
        public static TimeSpan Timeout { get; set; } = TimeSpan.FromMinutes(5);

        // Each start or stop makes the timers started before it stale.
        int generation;

        public void ResetTimer()
        {
            int started = ++generation;
            Device.StartTimer(Timeout, () =>
            {
                if (started == generation)
                {
                    NavController.GoHome();
                }
                return false;
            });
        }

        public void StopTimer()
        {
            generation++;
        }
    }
}
