/*
 * Builds the app's navigation shell at startup and keeps the navigation bar's text color in step
 * with stack depth. The constructor records the starting thread, loads XAML, sets up Screen and
 * the experimental view flags, then calls Init. Init wraps RootPage in a NavigationPage and gives
 * its navigation to NavController, which UpdateStatusBar reads.
 */
using TorvaNia.Base.Controllers;
using TorvaNia.Base.FontSize;
using TorvaNia.Base.Services;
using TorvaNia.Base.Views;
using System;
using Xamarin.Forms;

namespace TorvaNia
{
    public partial class App : Application
    {
        public App()
        {

            Console.WriteLine("##App Ctor##");
            ThreadsControl.Initialize(System.Environment.CurrentManagedThreadId);
            InitializeComponent();
            Screen.Initialize();
            Console.WriteLine("##App End Ctor##");
            // Enables the experimental carousel, indicator and swipe views before Init creates any
            // pages.
            Xamarin.Forms.Device.SetFlags(new[] {"CarouselView_Experimental",
                                  "IndicatorView_Experimental",
                                  "SwipeView_Experimental" });
            Init();

            
        }

        private RootPage RootPage;

        public void Init()
        {
            Console.WriteLine("##App Init##");
            RootPage = new RootPage();
            var nav = new NavigationPage(RootPage)
            {
                BarTextColor = (Color)Xamarin.Forms.Application.Current.Resources["StatusBarHomeTextColor"]
            };
            // Both pushes and pops change CurrentPage, so the bar color is recomputed after every
            // navigation.
            nav.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "CurrentPage")
                {
                    UpdateStatusBar();
                }
            };
            MainPage = nav;
            FontSize.Set(0);
            Console.WriteLine("##App Nav Init##");
            // UpdateStatusBar reads NavController.Navigation, so this must run before any
            // navigation happens.
            NavController.Initialize(RootPage.Navigation);
        }


        public static void UpdateStatusBar(bool goingHome = false)
        {
            var count = NavController.Navigation.NavigationStack.Count;
            var nav = Xamarin.Forms.Application.Current.MainPage as NavigationPage;
            // Exactly two pages on the stack, or an explicit goingHome, selects the home color; a
            // count of 1 or 3 gives StatusBarTextColor.
            if (count == 2 || goingHome)
            {
                nav.BarTextColor = (Color)Xamarin.Forms.Application.Current.Resources["StatusBarHomeTextColor"];
            }
            else
            {
                nav.BarTextColor = (Color)Xamarin.Forms.Application.Current.Resources["StatusBarTextColor"];
            }
        }

    }
}
