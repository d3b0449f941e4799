using Xamarin.Forms.Xaml;

// Compiled XAML leaves the manifest resources, which AppResources reads as string files.
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
