/*
 * Publishes Label styles keyed "ImplicitFont16" and "Font10" to "Font30" into the application
 * resources, with every size shifted by one offset. SetDynamicTypeFonts turns a text-size category
 * name into that offset and passes it to Set, which rebuilds every style from the public base-size
 * fields. Each call replaces the resource entries with new Style objects, so dynamic references
 * pick up the new sizes. The base fields stay unchanged, so repeated calls do not accumulate.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorvaNia.Base.FontSize
{
    public static class FontSize
    {
        /// <summary>
        /// Platform-dependent base: 16 on iOS and 15 on every other platform, read once when the
        /// class initializes.
        /// </summary>
        public static double ImplicitFont16 = Device.RuntimePlatform == Device.iOS ? 16 : 15;

        /// <summary>
        /// The base sizes are public mutable fields that Set reads on every call, so changing one
        /// takes effect only at the next Set.
        /// </summary>
        public static double Size10 = 10;
        public static double Size11 = 11;
        public static double Size12 = 12;
        public static double Size13 = 13;
        public static double Size14 = 14;
        public static double Size15 = 15;
        public static double Size16 = 16;
        public static double Size17 = 17;
        public static double Size18 = 18;
        public static double Size19 = 19;
        public static double Size20 = 20;
        public static double Size21 = 21;
        public static double Size22 = 22;
        public static double Size23 = 23;
        public static double Size24 = 24;
        public static double Size25 = 25;
        public static double Size26 = 26;
        public static double Size27 = 27;
        public static double Size28 = 28;
        public static double Size29 = 29;
        public static double Size30 = 30;


        /// <summary>
        /// Requires Application.Current to exist. The offset is added but never stored, so Set(2)
        /// followed by Set(0) returns Font14 to 14 rather than leaving it at 16. For example, a
        /// diff of -2 makes Font14 resolve to 12.
        /// </summary>
        public static void Set(double diff = 0)
        {
            // Each key gets a fresh Style rather than a mutated one; replacing the entry under the
            // key is what lets DynamicResource references update.
            Application.Current.Resources["ImplicitFont16"] = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Label.FontSizeProperty, Value = ImplicitFont16 + diff } }
            };
            Application.Current.Resources["Font10"] = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Label.FontSizeProperty, Value = Size10 + diff } }
            };
            Application.Current.Resources["Font11"] = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Label.FontSizeProperty, Value = Size11 + diff } }
            };
            Application.Current.Resources["Font12"] = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Label.FontSizeProperty, Value = Size12 + diff } }
            };
            Application.Current.Resources["Font13"] = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Label.FontSizeProperty, Value = Size13 + diff } }
            };
            Application.Current.Resources["Font14"] = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Label.FontSizeProperty, Value = Size14 + diff } }
            };
            Application.Current.Resources["Font15"] = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Label.FontSizeProperty, Value = Size15 + diff } }
            };
            Application.Current.Resources["Font16"] = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Label.FontSizeProperty, Value = Size16 + diff } }
            };
            Application.Current.Resources["Font17"] = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Label.FontSizeProperty, Value = Size17 + diff } }
            };
            Application.Current.Resources["Font18"] = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Label.FontSizeProperty, Value = Size18 + diff } }
            };
            Application.Current.Resources["Font19"] = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Label.FontSizeProperty, Value = Size19 + diff } }
            };
            Application.Current.Resources["Font20"] = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Label.FontSizeProperty, Value = Size20 + diff } }
            };
            Application.Current.Resources["Font21"] = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Label.FontSizeProperty, Value = Size21 + diff } }
            };
            Application.Current.Resources["Font22"] = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Label.FontSizeProperty, Value = Size22 + diff } }
            };
            Application.Current.Resources["Font23"] = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Label.FontSizeProperty, Value = Size23 + diff } }
            };
            Application.Current.Resources["Font24"] = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Label.FontSizeProperty, Value = Size24 + diff } }
            };
            Application.Current.Resources["Font25"] = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Label.FontSizeProperty, Value = Size25 + diff } }
            };
            Application.Current.Resources["Font26"] = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Label.FontSizeProperty, Value = Size26 + diff } }
            };
            Application.Current.Resources["Font27"] = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Label.FontSizeProperty, Value = Size27 + diff } }
            };
            Application.Current.Resources["Font28"] = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Label.FontSizeProperty, Value = Size28 + diff } }
            };
            Application.Current.Resources["Font29"] = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Label.FontSizeProperty, Value = Size29 + diff } }
            };
            // This is the last of the fixed keys; a new size needs both a base field and a
            // matching block here, since keys and fields are paired by hand.
            Application.Current.Resources["Font30"] = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Label.FontSizeProperty, Value = Size30 + diff } }
            };
        }

        /// <summary>
        /// Maps a category name to a size offset and applies it through Set. Categories below
        /// "Large" shrink fonts by whole points, from -4 for "Unspecified" up to -1 for "Medium",
        /// while categories above it grow by half a point per step.
        /// </summary>
        public static void SetDynamicTypeFonts(string newSize)
        {
            double diff = 0;
            double diffScale = 0.5; // This scale is to avoid a huge increment in fonts size.
            switch (newSize)
            {
                // Matching is exact and case-sensitive, so a name spelled differently falls to the
                // default.
                case "Unspecified":
                    diff = -4;
                    break;
                case "ExtraSmall":
                    diff = -3;
                    break;
                case "Small":
                    diff = -2;
                    break;
                case "Medium":
                    diff = -1;
                    break;
                case "Large":
                    diff = 0;
                    break;
                // For example, "ExtraLarge" gives 1 * 0.5 = 0.5, so Font16 becomes 16.5;
                // "AccessibilityExtraExtraExtraLarge" tops out at 4, making Font30 34.
                case "ExtraLarge":
                    diff = 1 * diffScale;
                    break;
                case "ExtraExtraLarge":
                    diff = 2 * diffScale;
                    break;
                case "ExtraExtraExtraLarge":
                    diff = 3 * diffScale;
                    break;
                case "AccessibilityMedium":
                    diff = 4 * diffScale;
                    break;
                case "AccessibilityLarge":
                    diff = 5 * diffScale;
                    break;
                case "AccessibilityExtraLarge":
                    diff = 6 * diffScale;
                    break;
                case "AccessibilityExtraExtraLarge":
                    diff = 7 * diffScale;
                    break;
                case "AccessibilityExtraExtraExtraLarge":
                    diff = 8 * diffScale;
                    break;
                // Unrecognized names and null both land here and give the same sizes as "Large".
                default:
                    diff = 0;
                    break;
            }
            // Runs on every call, even when the offset has not changed, because Set always
            // rebuilds all styles.
            Set(diff);
        }
    }
}
