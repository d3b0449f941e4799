/*
 * Draws one tappable dot for each item of ItemsSource and highlights the dot whose item equals
 * SelectedItem. Changing ItemsSource rebuilds the dots from a snapshot list. Changing SelectedItem
 * or either colour only recolours the dots already there. A tap writes that dot's own item to
 * SelectedItem, and its change callback then recolours the row.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace TorvaNia.Base.UIControls
{
    /// <summary>
    /// A row of small dots, one per item of ItemsSource; the dot of SelectedItem is in DotColor,
    /// the others in DotBackgroundColor. Tapping a dot selects its item.
    /// </summary>
    public class SliceDotView : ContentView
    {
        /// <summary>
        /// Diameter of each dot; CornerRadius is half of it, which makes the BoxView round.
        /// </summary>
        const double DotSize = 8;

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SliceDotView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SliceDotView)bindable).CreateDots());

        /// <summary>
        /// Two-way by default so a tapped dot writes its item back to the source; a one-way
        /// binding would be dropped by that write and the dots would stop following the source.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SliceDotView), null, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((SliceDotView)bindable).ColorDots());

        public static readonly BindableProperty DotColorProperty =
            BindableProperty.Create(nameof(DotColor), typeof(Color), typeof(SliceDotView), Color.DimGray,
                propertyChanged: (bindable, oldValue, newValue) => ((SliceDotView)bindable).ColorDots());

        public static readonly BindableProperty DotBackgroundColorProperty =
            BindableProperty.Create(nameof(DotBackgroundColor), typeof(Color), typeof(SliceDotView), Color.LightGray,
                propertyChanged: (bindable, oldValue, newValue) => ((SliceDotView)bindable).ColorDots());

        readonly StackLayout row;
        /// <summary>
        /// Snapshot of ItemsSource taken by CreateDots. ColorDots reads it by index in step with
        /// row.Children, so both must be rebuilt together.
        /// </summary>
        List<object> items = new List<object>();

        public SliceDotView()
        {
            row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 8,
                Padding = new Thickness(0, 10)
            };
            Content = row;
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public Color DotColor
        {
            get { return (Color)GetValue(DotColorProperty); }
            set { SetValue(DotColorProperty, value); }
        }

        public Color DotBackgroundColor
        {
            get { return (Color)GetValue(DotBackgroundColorProperty); }
            set { SetValue(DotBackgroundColorProperty, value); }
        }

        void CreateDots()
        {
            // The sequence is copied once. Only assigning a new ItemsSource calls CreateDots, so
            // adding to or removing from the same collection does not change the dots. Null gives
            // an empty list and no dots.
            items = ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            row.Children.Clear();
            for (int i = 0; i < items.Count; i++)
            {
                // Copied into a local so each tap lambda captures its own item. Capturing i would
                // make every dot read items[items.Count] when tapped.
                object item = items[i];
                var dot = new BoxView
                {
                    WidthRequest = DotSize,
                    HeightRequest = DotSize,
                    CornerRadius = DotSize / 2,
                    VerticalOptions = LayoutOptions.Center
                };
                // Spoken names are 1-based: the first dot is "page 1".
                AutomationProperties.SetName(dot, "page " + (i + 1));
                AutomationProperties.SetIsInAccessibleTree(dot, true);
                var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                tap.Tapped += (sender, e) => SelectedItem = item;
                dot.GestureRecognizers.Add(tap);
                row.Children.Add(dot);
            }
            // New BoxViews have no colour yet, so they are coloured right after they are built.
            ColorDots();
        }

        void ColorDots()
        {
            // The loop is bounded by both counts, so a mismatch between the two lists never
            // indexes past either one.
            for (int i = 0; i < row.Children.Count && i < items.Count; i++)
            {
                ((BoxView)row.Children[i]).Color = Equals(items[i], SelectedItem) ? DotColor : DotBackgroundColor;
            }
        }
    }
}
