/*
 * A Xamarin.Forms list cell whose content is defined in its paired XAML.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorvaNia.Base.UIControls
{
    public partial class AutofillRxCell : ViewCell
    {
        public AutofillRxCell()
        {
            // Builds the XAML-declared views; without this call the cell shows nothing.
            InitializeComponent();
        }
    }
}
