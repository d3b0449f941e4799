/*
 * Builds a list row for a PatientViewModel: a bold name above a status line on the left, and a
 * remove button on the right. All of them are bound by property name to the row's BindingContext.
 * The button runs DeleteCommand and is visible only while HasPatient is true. Tapping the row runs
 * ClickedCommand.
 */
using TorvaNia.Base.i18n;
using TorvaNia.Base.ViewModels;
using Xamarin.Forms;

namespace TorvaNia.Base.UIControls
{
    /// <summary>
    /// A PatientViewModel's row: the name and whether it is validated; tapping the row opens the
    /// patient, the remove button removes it.
    /// </summary>
    public class PatientListCell : ViewCell
    {
        public PatientListCell()
        {
            // Styles come from Application.Current.Resources by key. A missing BaseLabel or
            // WhiteButton entry throws here, when the cell is created.
            var name = new Label { Style = (Style)Application.Current.Resources["BaseLabel"], FontAttributes = FontAttributes.Bold };
            name.SetBinding(Label.TextProperty, nameof(PatientViewModel.Name));
            var status = new Label { Style = (Style)Application.Current.Resources["BaseLabel"] };
            status.SetBinding(Label.TextProperty, nameof(PatientViewModel.Status));
            var remove = new Button { Text = AppResources.Get("Btn_Remove"), Style = (Style)Application.Current.Resources["WhiteButton"], VerticalOptions = LayoutOptions.Center };
            remove.SetBinding(Button.CommandProperty, nameof(PatientViewModel.DeleteCommand));
            remove.SetBinding(VisualElement.IsVisibleProperty, nameof(PatientViewModel.HasPatient));

            View = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(15, 5),
                Children =
                {
                    new StackLayout { Spacing = 0, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { name, status } },
                    remove
                }
            };
        }

        /// <summary>
        /// The as cast with ?. skips the command when the BindingContext is null or not a
        /// PatientViewModel.
        /// </summary>
        protected override void OnTapped()
        {
            base.OnTapped();
            (BindingContext as PatientViewModel)?.ClickedCommand.Execute(null);
        }
    }
}
