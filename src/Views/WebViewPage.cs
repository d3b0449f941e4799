using Xamarin.Forms;

namespace TorvaNia.Base.Views
{
    /// <summary>
    /// A web page inside the app, such as the Scheduler.
    /// </summary>
    public class WebViewPage : BasePage
    {
        public WebViewPage(string title, string url)
        {
            TitleBar.TitleBarText = title;
            MainContent = new WebView { Source = url, VerticalOptions = LayoutOptions.FillAndExpand };
        }
    }
}
