// Stand-in for the Android SDK types the app and its head name: Android.Content.Context (a renderer's
// constructor argument) and Android.Runtime.ResourceIdManager (called by the generated Resource class).
namespace Android.Content
{
    /// <summary>Stands in for an Android context; carries nothing.</summary>
    public class Context { }
}

namespace Android.Runtime
{
    /// <summary>Stands in for Xamarin.Android's resource id fix-up; there are no Android resources here.</summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}
