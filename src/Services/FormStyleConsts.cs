using Xamarin.Forms;

namespace TorvaNia.Base.Services
{
    /// <summary>
    /// Keys of App.xaml resources read from code.
    /// </summary>
    public static class FormStyleConsts
    {
        public const string FormSeparatorColor = "FormSeparatorColor";
        public const string FormBackgroundColor = "FormBackgroundColor";
        public const string BaseLabel = "BaseLabel";
    }

    /// <summary>
    /// Art of the app; the files are blank placeholders.
    /// </summary>
    public static class Images
    {
        public static ImageSource TransferSubmitted { get; } = ImageSource.FromFile("transfer_submitted.png");
    }
}
