using Xamarin.Forms;
using TorvaNia.Base.Services;
using TorvaNia.Base.UIControls.PrescriptionItemConverter;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using TorvaNia.Base.ViewServices;
using TorvaNia.Base.ServerRequestServices.Models;

namespace TorvaNia.Base.UIControls
{
    public partial class PrescriptionItem : ContentView
    {
        /// <summary>
        /// XAML binds the Frame to this control itself, so ClickCommand, Prescription, IsRefillable
        /// come from its own properties.
        /// </summary>
        public PrescriptionItem() => InitializeComponent();
    }
}
