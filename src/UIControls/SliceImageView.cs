/*
 * Shows the selected carousel item through a single view built from ItemTemplate, and opens the
 * selected banner's link when the control is tapped. Setting the template builds that view once.
 * Each later SelectedItem change only rebinds it and shows or hides it.
 */
using System.Collections;
using TorvaNia.Base.Controllers;
using TorvaNia.RxWebApi;
using Xamarin.Forms;

namespace TorvaNia.Base.UIControls
{
    /// <summary>
    /// Shows SelectedItem, one of ItemsSource, through ItemTemplate. A tap opens the selected
    /// banner's linkUrl.
    /// </summary>
    public class SliceImageView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SliceImageView), null);

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SliceImageView), null, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((SliceImageView)bindable).ShowSelectedItem());

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SliceImageView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SliceImageView)bindable).CreateItemView());

        /// <summary>
        /// Null until ItemTemplate is set, or when the template's content is not a View;
        /// ShowSelectedItem then only updates the accessible name.
        /// </summary>
        View itemView;

        public SliceImageView()
        {
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // The recognizer sits on the whole control, so a tap anywhere on it opens the link.
            tap.Tapped += (sender, e) => OpenLink();
            GestureRecognizers.Add(tap);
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

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// One view is made from the template and reused; each selection only changes its
        /// BindingContext.
        /// </summary>
        void CreateItemView()
        {
            // A template whose content is not a View gives null here, and the control shows
            // nothing.
            itemView = ItemTemplate?.CreateContent() as View;
            Content = itemView;
            // SelectedItem may be set before the template arrives, so the new view takes the
            // current selection straight away.
            ShowSelectedItem();
        }

        void ShowSelectedItem()
        {
            object item = SelectedItem;
            if (itemView != null)
            {
                itemView.BindingContext = item;
                // With no selection the view stays in place but is hidden.
                itemView.IsVisible = item != null;
            }
            // The accessible name is the banner title; any other kind of item clears it to null.
            AutomationProperties.SetName(this, (item as BannerPage)?.nvcTitle);
        }

        void OpenLink()
        {
            // A tap with no banner selected, or one with an empty linkUrl, does nothing.
            string url = (SelectedItem as BannerPage)?.linkUrl;
            if (!string.IsNullOrEmpty(url))
            {
                NavController.OpenURL(url);
            }
        }
    }
}
