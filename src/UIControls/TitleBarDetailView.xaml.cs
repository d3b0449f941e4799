using Xamarin.Forms;
using TorvaNia.Base.Services;

namespace TorvaNia.Base.UIControls
{
    public partial class TitleBarDetailView : ContentView
    {
        public TitleBarDetailView()
        {
            // Must run first; the named elements used below are null until the XAML is loaded.
            InitializeComponent();

            // Setting this on XAML would add padding and change the width of the content. So setting it 
            // from the code to make that affect only certain elements. 
            LabelArea.Padding = new Thickness(10, 0);

            // Overrides the XAML OnPlatform height (iOS 20, Android 0) with the value from Screen.
            StatusBar.HeightRequest = Screen.iOSStatusBarHeight;
        }

        /// <summary>
        /// The screen-reader name and accessibility flag are applied only when this getter is read,
        /// so the area stays unlabelled until a caller fetches it.
        /// </summary>
        public View MenuIcon
        {
            get
            {
                MenuIconArea.SetValue(AutomationProperties.NameProperty, "menu list button");
                MenuIconArea.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);

                return MenuIconArea;
            }
        }

        public View BackBtn
        {
            get
            {
                BackBtnArea.SetValue(AutomationProperties.NameProperty, "back button");
                BackBtnArea.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);

                return BackBtnArea;
            }
        }

        public string TitleBarText
        {
            get { return TitleBarLabel.Text; }
            set { TitleBarLabel.Text = value; }
        }
    }
}
