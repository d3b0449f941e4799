/*
 * Code-behind for an activity indicator content view; it only loads its XAML.
 */
using Xamarin.Forms;

namespace TorvaNia.Base.UIControls
{
    public partial class ActivityIndicatorView : ContentView
    {
        public ActivityIndicatorView()
        {
            InitializeComponent();
        }
    }
}
