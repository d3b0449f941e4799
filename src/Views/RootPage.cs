using TorvaNia.Base.Controllers;
using TorvaNia.Base.i18n;
using TorvaNia.Base.UIControls;
using Xamarin.Forms;

namespace TorvaNia.Base.Views
{
    /// <summary>
    /// The home screen: the company's banners and a tile for each home page process.
    /// </summary>
    public class RootPage : BasePage
    {
        readonly StackLayout tiles = new StackLayout { Spacing = 1 };

        public RootPage()
        {
            CanNavigateAway(false);
            MainContent = new ScrollView
            {
                Content = new StackLayout { Spacing = 0, Children = { new BannerCarouselView(), tiles } }
            };
            BuildTiles();
        }

        protected override void OnPageRefreshed()
        {
            base.OnPageRefreshed();
            TitleBar.TitleBarText = AppResources.Get("BrandName");
            BuildTiles();
        }

        /// <summary>
        /// The tiles follow the processes and the company's switches at the time of the call.
        /// </summary>
        public void BuildTiles()
        {
            tiles.Children.Clear();
            foreach (var process in ProcessControllerFactory.GetHomePageProcesses())
            {
                tiles.Children.Add(CreateProcessButton(process));
            }
        }
    }
}
