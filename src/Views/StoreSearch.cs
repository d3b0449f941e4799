/*
 * Searches stores with the entered text through StoreLocatorController.SearchStores and lists the
 * results, each row shown through StoreToStringConverter. Tapping a row passes the model and that
 * store to StoreLocatorController.SelectStore, and a non-null returned message is shown as an
 * alert. Back hands the model to StoreLocatorController.BackFromSearch.
 */
using System.Threading.Tasks;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.i18n;
using TorvaNia.Base.Models;
using TorvaNia.Base.UIControls.SelectedStoreViewConverter;
using TorvaNia.RxWebApi;
using Xamarin.Forms;

namespace TorvaNia.Base.Views
{
    /// <summary>
    /// The store search: a search field, one row per matching store; tapping a row chooses it.
    /// </summary>
    public class StoreSearch : BasePage
    {
        readonly StoreLocatorModel model;

        public StoreSearch(StoreLocatorModel model)
        {
            this.model = model;
            TitleBar.TitleBarText = AppResources.Get("StoreSearch_Title");

            var searchText = new Entry { Placeholder = AppResources.Get("StoreSearch_Placeholder") };
            var row = new DataTemplate(typeof(TextCell));
            // The "." path binds each whole item, a CompanyStore, to the converter.
            row.SetBinding(TextCell.TextProperty, new Binding(".", converter: new StoreToStringConverter()));
            var stores = new ListView { ItemTemplate = row, VerticalOptions = LayoutOptions.FillAndExpand };
            stores.ItemTapped += async (sender, e) => await ShowActivityIndicator(async () =>
            {
                string message = await StoreLocatorController.SelectStore(model, (CompanyStore)e.Item);
                // Null from SelectStore means there is nothing to tell the user.
                if (message != null)
                {
                    await ShowAlertAsync(AppResources.Get("StoreSearch_Title"), message);
                }
            });
            var search = new Button { Text = AppResources.Get("StoreSearch_SearchBtn"), Style = FindStyle("ColorButton") };
            search.Clicked += async (sender, e) => await ShowActivityIndicator(async () =>
            {
                // The old rows are cleared before the search, so they don't stay on screen while
                // it runs; the new results replace them when it returns.
                stores.ItemsSource = null;
                stores.ItemsSource = await StoreLocatorController.SearchStores(searchText.Text);
            });

            MainContent = new StackLayout { Style = FindStyle("FormView"), Children = { searchText, search, stores } };
        }

        protected override async Task<bool> OnBackActionAsync()
        {
            await ShowActivityIndicator(() => StoreLocatorController.BackFromSearch(model));
            return true;
        }
    }
}
