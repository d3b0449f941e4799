/*
 * A reusable Xamarin.Forms view that exposes a store object and a click command as bindable
 * properties, so pages can bind data and an action to its XAML layout.
 */
using TorvaNia.RxWebApi;
using Xamarin.Forms;

namespace TorvaNia.Base.UIControls
{
    public partial class NewRefillStoreView : ContentView
    {
        public static readonly BindableProperty ClickCommandProperty =
            BindableProperty.Create("ClickCommand", typeof(Command), typeof(NewRefillStoreView), null, BindingMode.OneWay);

        public static readonly BindableProperty StoreProperty =
            BindableProperty.Create("Store", typeof(CompanyStore), typeof(NewRefillStoreView), new CompanyStore(), BindingMode.OneWay);

        public Command ClickCommand
        {
            get { return (Command)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }

        public CompanyStore Store
        {
            get { return (CompanyStore)GetValue(StoreProperty); }
            set { SetValue(StoreProperty, value); }
        }

        public NewRefillStoreView()
        {
            // Loads the paired XAML markup, which builds the child controls.
            InitializeComponent();
        }
    }
}
