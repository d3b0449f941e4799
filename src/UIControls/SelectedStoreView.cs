/*
 * Shows either a select-store button or a selected-store grid, choosing once at construction by
 * whether the application's persisted properties hold either of two store keys. Three bindable
 * properties carry a click command, a store object and a hide flag. Of these, only the hide flag
 * changes visibility afterward.
 */
using TorvaNia.RxWebApi;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Xaml;

namespace TorvaNia.Base.UIControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectedStoreView : ContentView
	{
		public static readonly BindableProperty ClickCommandProperty = BindableProperty.Create("ClickCommand", typeof(Command), typeof(SelectedStoreView), null, BindingMode.TwoWay, null, null, null);

		public Command ClickCommand
		{
			get { return (Command)GetValue(ClickCommandProperty); }
			set { SetValue(ClickCommandProperty, value); }
		}

		/// <summary>
		/// The default is one CompanyStore created when the property is registered, so every view
		/// that never sets Store shares that same instance.
		/// </summary>
		public static readonly BindableProperty StoreProperty = BindableProperty.Create("Store", typeof(CompanyStore), typeof(SelectedStoreView), new CompanyStore(), BindingMode.TwoWay, null, null, null);

		public CompanyStore Store
		{
			get { return (CompanyStore)GetValue(StoreProperty); }
			set { SetValue(StoreProperty, value); }
		}

		public static readonly BindableProperty HideSelectStoreProperty = BindableProperty.Create("HideSelectStore", typeof(bool), typeof(SelectedStoreView), false, BindingMode.TwoWay, null, null, null);

		public bool HideSelectStore
		{
			get { return (bool)GetValue(HideSelectStoreProperty); }
			set { SetValue(HideSelectStoreProperty, value); }
		}

		public SelectedStoreView()
		{
			InitializeComponent();

			SetupVisibility();
		}

		void SetupVisibility()
		{
			// Only the presence of either key counts; the stored values are never read.
			bool isSelectedStore = (Application.Current.Properties.ContainsKey("currentSelectedStore") || Application.Current.Properties.ContainsKey("selectStore"));

			// Starts from the no-store state so exactly one of the two elements ends up visible.
			SelectStoreButton.IsVisible = true;
			SelectedStoreGrid.IsVisible = false;

			if (isSelectedStore)
			{
				SelectStoreButton.IsVisible = false;
				SelectedStoreGrid.IsVisible = true;
			}
		}

		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			if (propertyName == "HideSelectStore")
			{
				// Only true acts here; setting the flag back to false leaves the button hidden.
				if (HideSelectStore)
				{
					SelectStoreButton.IsVisible = false;
				}
			}
		}
	}
}
