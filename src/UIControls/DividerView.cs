/*
 * Draws a horizontal separator line, one unit high, that stretches across its parent.
 */
using Xamarin.Forms;

namespace TorvaNia.Base.UIControls
{
    /// <summary>
    /// A one-unit line in the form separator colour.
    /// </summary>
    public class DividerView : ContentView
    {
        public DividerView()
        {
            HeightRequest = 1;
            HorizontalOptions = LayoutOptions.FillAndExpand;

            // The colour is read once, when the divider is built. A missing FormSeparatorColor,
            // one that is not a Color, or no running Application falls back to light grey.
            if (Application.Current != null && Application.Current.Resources.TryGetValue("FormSeparatorColor", out object color) && color is Color)
            {
                BackgroundColor = (Color)color;
            }
            else
            {
                BackgroundColor = Color.LightGray;
            }
        }
    }
}
