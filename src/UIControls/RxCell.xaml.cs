/*
 * A Xamarin.Forms list cell whose content is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorvaNia.Base.UIControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RxCell : ViewCell
    {
        public RxCell()
        {
            // Builds the XAML-defined views; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
