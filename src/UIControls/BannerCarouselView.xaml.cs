/*
 * Builds a banner carousel once the screen width is known. A background task polls Screen.Width
 * every 10 ms, then LoadView runs on the main thread. If the company has no pages, the content
 * collapses to zero height. Otherwise a view model becomes the binding context, and RebuildLayout
 * stacks an image carousel above a row of dots, both bound by path to "Pages" and "CurrentPage".
 * The whole block is sized from the screen width and HomeController.BannerRatio.
 */
using System;
using System.Threading.Tasks;
using TorvaNia.Base.ViewModels;
using TorvaNia.Base.Services;
using Xamarin.Forms;
using TorvaNia.Base.Controllers;
using System.Linq;
using TorvaNia.Base.Services.Diagnostics;

namespace TorvaNia.Base.UIControls
{
    public partial class BannerCarouselView : ContentView
    {
        public static readonly BindableProperty IsBottomDateProperty = BindableProperty.Create(nameof(IsBottomDate), typeof(bool), typeof(BannerCarouselView), false, BindingMode.OneWay);
        /// <summary>
        /// IsCustomPip is read only in CreateDots during RebuildLayout, so a value set after the
        /// layout is built has no effect on the dots already created.
        /// </summary>
        public static readonly BindableProperty IsCustomPipProperty = BindableProperty.Create(nameof(IsCustomPip), typeof(bool), typeof(BannerCarouselView), false, BindingMode.OneWay);

        public bool IsBottomDate
        {
            get
            {
                return (bool)GetValue(IsBottomDateProperty);
            }
            set
            {
                SetValue(IsBottomDateProperty, value);
            }
        }

        public bool IsCustomPip
        {
            get
            {
                return (bool)GetValue(IsCustomPipProperty);
            }
            set
            {
                SetValue(IsCustomPipProperty, value);
            }
        }

        /// <summary>
        /// Stays null when there are no pages, because LoadView returns before creating it.
        /// </summary>
        BannerCarouselViewModel viewModel;
        StackLayout layout;

        public BannerCarouselView()
        {
            InitializeComponent();

            // The width is needed to size the banner, so it is polled off the UI thread; this lets
            // the constructor return immediately.
            Task.Run(() =>
            {
                while (true)
                {
                    if (Screen.Width > 0)
                        break;
                    System.Threading.Thread.Sleep(10);
                }
                // Content and bindings are changed here, so this work has to run on the main
                // thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    LoadView();
                });
            });
        }

        void LoadView()
        {
            if (HomeController.CompanyInfo.Pages == null || HomeController.CompanyInfo.Pages.Count == 0)
            {
                // Content here is still the view set up by InitializeComponent, so the control
                // takes no vertical space.
                Content.HeightRequest = 0;
                return;
            }

            viewModel = new BannerCarouselViewModel(true);
            // The binding context is set before the children are built, so the "Pages" and
            // "CurrentPage" path bindings resolve against this view model.
            BindingContext = viewModel;
            RebuildLayout();
        }

        SliceImageView CreateBannerCarousel()
        {
            var collectionView = new SliceImageView
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                ItemTemplate = new DataTemplate(typeof(BannerView))
            };

            collectionView.SetBinding(SliceImageView.ItemsSourceProperty, "Pages");
            // This binding is explicitly two-way, so a selection made in the carousel is written
            // back to the view model's CurrentPage.
            collectionView.SetBinding(SliceImageView.SelectedItemProperty, "CurrentPage", mode: BindingMode.TwoWay);
            return collectionView;
        }

        void RebuildLayout()
        {
            try
            {
                layout = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Start
                };

                var collectionView = CreateBannerCarousel();
                var dots = CreatePageDotsContainer();

                layout.Children.Add(collectionView);
                layout.Children.Add(dots);

                // Example: a width of 400 and a ratio of 0.5 give 400 * 0.5 + 30 = 230.
                var absoluteLayout = new AbsoluteLayout { HeightRequest = Screen.Width * HomeController.BannerRatio + 30 };
                // With AbsoluteLayoutFlags.All, the bounds (0.5, 0.5, 1, 1) are proportional, so
                // the stack is centred and fills the whole absolute layout.
                absoluteLayout.Children.Add(layout, new Rectangle(0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All);
                Content = absoluteLayout;
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so Content keeps whatever it held
                // before.
                Analytics.LogException(e);
            }
        }

        View CreatePageDotsContainer()
        {
            var dotsSurroundingStackView = new StackLayout();
            dotsSurroundingStackView.Children.Add(CreateDots());
            return dotsSurroundingStackView;
        }

        View CreateDots()
        {
            SliceDotView dots;
            if (IsCustomPip)
            {
                // The indexer of Application.Current.Resources throws if either key is missing;
                // that exception is caught and logged by RebuildLayout.
                dots = new SliceDotView()
                {
                    DotColor = (Color)Application.Current.Resources["CustomPipColor"],
                    DotBackgroundColor = (Color)Application.Current.Resources["CustomPipBackgroundColor"]
                };
            }
            else
                dots = new SliceDotView();

            dots.SetBinding(SliceDotView.ItemsSourceProperty, "Pages");
            dots.SetBinding(SliceDotView.SelectedItemProperty, "CurrentPage");

            return dots;
        }
    }
}
