/*
 * Shows one banner as an image that fills the view, cropped by AspectFill where needed. The image
 * source is bound to imageUrl and the screen-reader name to nvcTitle of the view's BindingContext.
 */
using Xamarin.Forms;

namespace TorvaNia.Base.UIControls
{
    /// <summary>
    /// One banner; its BindingContext is a BannerPage.
    /// </summary>
    public class BannerView : ContentView
    {
        public BannerView()
        {
            var image = new Image
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            image.SetBinding(Image.SourceProperty, "imageUrl");
            image.SetBinding(AutomationProperties.NameProperty, "nvcTitle");
            // This puts the image in the accessibility tree, so a screen reader announces the
            // bound title.
            AutomationProperties.SetIsInAccessibleTree(image, true);
            Content = image;
        }
    }
}
