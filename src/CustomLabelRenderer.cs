/*
 * Registers CustomLabelRenderer as the Android renderer for Xamarin.Forms Label, inheriting
 * LabelRenderer's behavior unchanged.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Label), typeof(CustomLabelRenderer))]
public class CustomLabelRenderer : LabelRenderer
{
    /// <summary>
    /// Passes the Android context straight through to LabelRenderer.
    /// </summary>
    public CustomLabelRenderer(Context context) : base(context)
    {
    }
}
