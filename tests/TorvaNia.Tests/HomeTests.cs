/*
 * Drives the started app through TextScreen, a text rendering of the current page that tests
 * search, tap and inspect. It checks the home tiles, the side menu, the grocery fallback, the
 * feature toggles, the status bar colours and the label renderer. Each test calls TestApp.Start
 * first, and the toggle test restarts with the toggles back on in finally so that other tests see
 * the full menus.
 */
using System.Collections.Generic;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.Models;
using TorvaNia.Base.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace TorvaNia.Tests
{
    public class HomeTests
    {
        [Fact]
        public void HomeScreenShowsATilePerHomeProcess()
        {
            TestApp.Start();
            Assert.IsType<RootPage>(TextScreen.CurrentPage);
            foreach (var tile in new[] { "Refill", "My Prescriptions", "Transfer", "Grocery", "Store Locator" })
            {
                // Find gives -1 when the text is absent. The rendered screen is passed as the
                // failure message, so a missing tile shows what was drawn instead.
                Assert.True(TextScreen.Find(tile) > 0, TextScreen.Render());
            }
        }

        [Fact]
        public void SideMenuListsTheDrawerProcessesAndHomeReturns()
        {
            TestApp.Start();
            TextScreen.Tap("menu list button");
            Assert.True(TextScreen.Shows("Settings"), TextScreen.Render());
            // Schedule, a drawer entry, opens a web view page at the scheduler address. Home in
            // the same menu returns to the root page.
            TextScreen.Tap("Schedule");
            Assert.IsType<WebViewPage>(TextScreen.CurrentPage);
            Assert.True(TextScreen.Shows("web: https://scheduler.pharmacy-app.example/book"), TextScreen.Render());
            TextScreen.Tap("menu list button");
            TextScreen.Tap("Home");
            Assert.IsType<RootPage>(TextScreen.CurrentPage);
        }

        [Fact]
        public void GroceryOpensTheStorePageWhenTheAppIsNotInstalled()
        {
            TestApp.Start();
            TextScreen.Tap("Grocery");
            // With no grocery app on the device, tapping the tile logs a launcher call for the
            // store listing and leaves the root page in place.
            Assert.True(TestApp.Logged("launcher: open https://play.google.com/store/apps/details?id=com.torvania.grocery"));
            Assert.IsType<RootPage>(TextScreen.CurrentPage);
        }

        [Fact]
        public void TogglesHideTheirProcessesFromTheMenus()
        {
            // Start takes comma-separated name=value settings. With both toggles off, the grocery
            // tile is gone and the scheduler is missing from the side menu.
            TestApp.Start("EnableScheduler=false,IsEnableGrocery=false");
            try
            {
                Assert.Equal(-1, TextScreen.Find("Grocery"));
                Assert.DoesNotContain(ProcessControllerFactory.GetSideMenuProcesses(), p => p.Title == "Scheduler");
            }
            finally
            {
                TestApp.Start("EnableScheduler=true,IsEnableGrocery=true");
            }
        }

        [Fact]
        public void StatusBarUsesTheHomeColourOnlyOneLevelDeep()
        {
            TestApp.Start();
            // WaitIdle lets the switch to the web view finish before the bar colours are read.
            TextScreen.OnMain(() => NavController.SwitchPage(new WebViewPage("web", "https://example.test/")));
            TextScreen.WaitIdle();
            TextScreen.OnMain(() =>
            {
                var nav = (NavigationPage)Application.Current.MainPage;
                // With one page on the stack the bar text uses the home colour. Once
                // UpdateStatusBar(false) has run and a second page is pushed, it uses the ordinary
                // status bar colour.
                App.UpdateStatusBar();
                Assert.Equal((Color)Application.Current.Resources["StatusBarHomeTextColor"], nav.BarTextColor);
                App.UpdateStatusBar(false);
                nav.PushAsync(new WebViewPage("on top", "https://example.test/2"), false);
                Assert.Equal((Color)Application.Current.Resources["StatusBarTextColor"], nav.BarTextColor);
            });
        }

        [Fact]
        public void LabelsAreDrawnThroughTheHeadsRenderer()
        {
            TestApp.Start();
            // The renderer registered for Label is looked up by type, not by drawing a label.
            Assert.Equal(typeof(CustomLabelRenderer), TextScreen.GetRendererType(typeof(Label)));
        }
    }
}
