/*
 * Builds a read-only summary of a sent refill from the RefillModel: the message with the refill
 * number, the Rx numbers, the store text from the shared StoreText helper, the pickup time when
 * one was set, and a button home.
 */
using System.Linq;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.i18n;
using TorvaNia.Base.Models;
using TorvaNia.Base.UIControls.SelectedStoreViewConverter;
using Xamarin.Forms;

namespace TorvaNia.Base.Views
{
    /// <summary>
    /// The refill was received: what was sent, and the way home.
    /// </summary>
    public class RefillSubmitted : BasePage
    {
        public RefillSubmitted(RefillModel data, int refillNumber)
        {
            TitleBar.TitleBarText = AppResources.Get("RefillSubmitted_Title");
            var layout = new StackLayout { Style = FindStyle("FormView"), Spacing = 10 };
            // Appends a label with the given text and named style to the summary, in call order.
            void AddLine(string text, string style) => layout.Children.Add(new Label { Text = text, Style = FindStyle(style) });

            // The refill number fills the message's format placeholder.
            AddLine(string.Format(AppResources.Get("RefillSubmitted_Message"), refillNumber), "BaseLabel");
            AddLine(AppResources.Get(AppResources.RefillReview_RxLabel), "HeaderStyle");
            foreach (var rx in data.RxNumbers)
            {
                // Autofill numbers get the localized Autofill label appended in parentheses.
                AddLine(rx.IsAutofill ? $"{rx.RxNumber} ({AppResources.Get("Label_Autofill")})" : rx.RxNumber, "BaseLabel");
            }
            AddLine(AppResources.Get("RefillReview_StoreLabel"), "HeaderStyle");
            AddLine(StoreToStringConverter.StoreText(data.SelectedStore), "BaseLabel");
            if (data.PickupTime.HasValue)
            {
                AddLine(AppResources.Get(AppResources.RefillReview_PickupLabel), "HeaderStyle");
                // Short weekday and month, day, 12-hour time and AM/PM marker, with no year.
                AddLine(data.PickupTime.Value.ToString("ddd MMM d, h:mm tt"), "BaseLabel");
            }
            var home = new Button { Text = AppResources.Get("Btn_ReturnHome"), Style = FindStyle("ColorButton") };
            home.Clicked += (s, e) => NavController.GoHome();
            layout.Children.Add(home);
            MainContent = new ScrollView { Content = layout };
        }
    }
}
