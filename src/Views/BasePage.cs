/*
 * Base ContentPage that puts a custom title bar above the page's content and stacks overlay layers
 * in one Grid cell, where later children draw over earlier ones. Dialogs are built in code inside
 * dialogLayer and completed through a TaskCompletionSource, so callers simply await the answer.
 * Two counters, busyCount and openDialogs, together decide whether the activity indicator shows,
 * and keep it hidden while any dialog waits. Counter and dialog changes go through OnMain, so they
 * run on the main thread.
 */
using System;
using System.Threading.Tasks;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.i18n;
using TorvaNia.Base.Models;
using TorvaNia.Base.Services;
using TorvaNia.Base.Services.Diagnostics;
using TorvaNia.Base.UIControls;
using TorvaNia.RxWebApi;
using Xamarin.Forms;

namespace TorvaNia.Base.Views
{
    /// <summary>
    /// Every screen of the app: the title bar (back area and menu icon), the page's MainContent,
    /// and in-page layers for the side menu, the PIN dialog, dialogs and the activity indicator.
    /// </summary>
    public class BasePage : ContentPage
    {
        readonly ContentView mainContentHost = new ContentView { VerticalOptions = LayoutOptions.FillAndExpand };
        readonly StackLayout sideMenu = new StackLayout { IsVisible = false, BackgroundColor = Color.White, Padding = 20 };
        readonly StackLayout dialogLayer = new StackLayout { IsVisible = false, VerticalOptions = LayoutOptions.Center, Padding = 20 };
        readonly PINDialogView pinDialog = new PINDialogView { IsVisible = false };
        readonly ActivityIndicatorView activityIndicator = new ActivityIndicatorView { IsVisible = false };
        /// <summary>
        /// busyCount counts ShowActivityIndicator calls still running with show true. openDialogs
        /// counts open alert, question and PIN dialogs.
        /// </summary>
        int busyCount;
        int openDialogs;
        /// <summary>
        /// Read only by OnBackButtonPressed; CanNavigateAway keeps it in step with the back area's
        /// visibility.
        /// </summary>
        bool canNavigateAway = true;

        public TitleBarDetailView TitleBar { get; }

        public View MainContent
        {
            get => mainContentHost.Content;
            set => mainContentHost.Content = value;
        }

        public BasePage()
        {
            // The platform bar is hidden because TitleBar takes its place.
            NavigationPage.SetHasNavigationBar(this, false);
            TitleBar = new TitleBarDetailView();
            // This tap is not checked against canNavigateAway; CanNavigateAway hides the back area
            // instead.
            AddTap(TitleBar.BackBtn, async () => await OnBackActionAsync());
            // Toggles the menu; each opening rebuilds its rows.
            AddTap(TitleBar.MenuIcon, () => ShowSideMenu(!sideMenu.IsVisible));

            // Children share the single cell, and the order sets stacking: the menu draws over the
            // content, then the PIN dialog, the dialogs, and the indicator on top.
            var layers = new Grid();
            layers.Children.Add(new StackLayout { Spacing = 0, Children = { TitleBar, mainContentHost } });
            layers.Children.Add(sideMenu);
            layers.Children.Add(pinDialog);
            layers.Children.Add(dialogLayer);
            layers.Children.Add(activityIndicator);
            Content = layers;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            OnPageRefreshed();
        }

        /// <summary>
        /// Runs each time the page appears.
        /// </summary>
        protected virtual void OnPageRefreshed()
        {
        }

        /// <summary>
        /// The title bar's back area and the phone's back button. True means handled.
        /// </summary>
        protected virtual async Task<bool> OnBackActionAsync()
        {
            // The default back action goes home; pages override it for their own back behaviour.
            NavController.GoHome();
            return true;
        }

        protected override bool OnBackButtonPressed()
        {
            if (canNavigateAway)
            {
                // The back action is started without being awaited. True is returned in every
                // case, so the platform never navigates back on its own, and a press while
                // navigation is blocked is simply swallowed.
                _ = OnBackActionAsync();
            }
            return true;
        }

        /// <summary>
        /// false hides the back area and ignores the back button.
        /// </summary>
        protected void CanNavigateAway(bool canNavigate)
        {
            canNavigateAway = canNavigate;
            TitleBar.BackBtn.IsVisible = canNavigate;
        }

        /// <summary>
        /// Runs action under the activity indicator. A UserException is shown in a dialog (then its
        /// NextPage, if any); any other exception is logged and shown as a general error under title.
        /// </summary>
        public async Task ShowActivityIndicator(Func<Task> action, string title = null, bool show = true)
        {
            if (show)
            {
                // The matching decrement is in finally, so the count comes back down even when
                // action throws.
                SetBusy(+1);
            }
            try
            {
                await action();
            }
            catch (UserException ex)
            {
                // The exception's own title wins; title is only the fallback.
                await ShowAlertAsync(string.IsNullOrEmpty(ex.Title) ? title : ex.Title, ex.Message);
                if (ex.NextPage != null)
                {
                    // Navigation waits until the alert has been dismissed.
                    NavController.SwitchPage(ex.NextPage, true);
                }
            }
            catch (Exception ex)
            {
                // Any other exception is logged, and the user sees only the general error text.
                Analytics.LogException(ex);
                await ShowAlertAsync(title ?? AppResources.Get("Label_ErrorTitle"), AppResources.Get("Label_GeneralError"));
            }
            finally
            {
                if (show)
                {
                    SetBusy(-1);
                }
            }
        }

        public Task ShowAlert(string title, string message, string button = null, TextAlignment alignment = TextAlignment.Start)
        {
            // Passing no second button makes a single-button alert whose task completes with true.
            return OpenDialog(title, MessageLabel(message, alignment), button ?? AppResources.Get("Btn_Ok"), null);
        }

        public Task ShowAlertAsync(string title, string message, string button = null, TextAlignment alignment = TextAlignment.Start)
        {
            return ShowAlert(title, message, button, alignment);
        }

        /// <summary>
        /// A question with a yes and a no button; true when yes was tapped.
        /// </summary>
        public Task<bool> ShowDialog(string title, string message, string yes = null, string no = null, TextAlignment alignment = TextAlignment.Start)
        {
            return ShowDialog(title, MessageLabel(message, alignment), yes, no);
        }

        public Task<bool> ShowDialog(string title, View body, string yes = null, string no = null)
        {
            // Missing button texts fall back to the localized yes and no labels.
            return OpenDialog(title, body, yes ?? AppResources.Get("Btn_Yes"), no ?? AppResources.Get("Btn_No"));
        }

        public PINDialogView GetPINDialogView()
        {
            return pinDialog;
        }

        /// <summary>
        /// Shows the PIN dialog for patient and waits for Submit, Cancel or Send PIN.
        /// </summary>
        public async Task<PINResult> ShowPINDialog(AccountPatient patient, ValidateInfo pin, TextAlignment alignment = TextAlignment.Center)
        {
            // Reset runs before Set, so nothing left from a previous PIN entry carries over.
            pinDialog.Reset();
            pinDialog.Set(pin, patient);
            // Counted as an open dialog, so the activity indicator hides while the PIN is entered.
            SetDialogOpen(+1);
            var answer = await pinDialog.GetAnswer();
            SetDialogOpen(-1);
            // The awaited answer is cast to PINResult.
            return (PINResult)answer;
        }

        /// <summary>
        /// The menu entry's own label, or its localized HomeMenu_ title.
        /// </summary>
        public static string GetProcessLabel(AppProcess process)
        {
            // A non-empty CustomLabel is used as is; otherwise Title is appended to "HomeMenu_" to
            // form the resource key.
            return !string.IsNullOrEmpty(process.CustomLabel) ? process.CustomLabel : AppResources.Get("HomeMenu_" + process.Title);
        }

        /// <summary>
        /// A tappable row that starts process.
        /// </summary>
        protected View CreateProcessButton(AppProcess process, Action beforeStart = null)
        {
            var row = new StackLayout { Padding = new Thickness(10, 12), Children = { new Label { Text = GetProcessLabel(process), Style = FindStyle("BaseLabel") } } };
            AddTap(row, async () =>
            {
                beforeStart?.Invoke();
                // show is false, so no indicator appears here, but errors from starting the
                // process are still shown in a dialog.
                await ShowActivityIndicator(() => NavController.StartProcess(process), null, false);
            });
            return row;
        }

        void ShowSideMenu(bool show)
        {
            // Rows are cleared on every call and rebuilt only when opening, so the menu lists the
            // processes current at that moment.
            sideMenu.Children.Clear();
            if (show)
            {
                foreach (var process in ProcessControllerFactory.GetSideMenuProcesses())
                {
                    // Each row closes the menu before its process starts.
                    sideMenu.Children.Add(CreateProcessButton(process, () => ShowSideMenu(false)));
                }
            }
            sideMenu.IsVisible = show;
        }

        Task<bool> OpenDialog(string title, View body, string yes, string no)
        {
            // Completed only by Close, so the caller's await lasts until a button is tapped.
            var result = new TaskCompletionSource<bool>();
            OnMain(() =>
            {
                var box = new StackLayout { Style = FindStyle("DialogBoxStyle") };
                box.Children.Add(new Label { Text = title, Style = FindStyle("DialogTitleStyle") });
                box.Children.Add(body);
                void Close(bool answer)
                {
                    dialogLayer.Children.Remove(box);
                    // Several dialogs can be stacked; the layer hides only once the last one is
                    // removed.
                    dialogLayer.IsVisible = dialogLayer.Children.Count > 0;
                    SetDialogOpen(-1);
                    // TrySetResult does not throw if the dialog has already been answered.
                    result.TrySetResult(answer);
                }
                var yesButton = new Button { Text = yes, Style = FindStyle("ColorButton") };
                yesButton.Clicked += (s, e) => Close(true);
                box.Children.Add(yesButton);
                // A null no-text gives a single-button dialog.
                if (no != null)
                {
                    var noButton = new Button { Text = no, Style = FindStyle("WhiteButton") };
                    noButton.Clicked += (s, e) => Close(false);
                    box.Children.Add(noButton);
                }
                dialogLayer.Children.Add(box);
                dialogLayer.IsVisible = true;
                // Counted once the box is on screen; Close undoes it.
                SetDialogOpen(+1);
            });
            // The task is returned at once, even when the dialog is still queued to be built on
            // the main thread.
            return result.Task;
        }

        static Label MessageLabel(string message, TextAlignment alignment)
        {
            return new Label { Text = message, HorizontalTextAlignment = alignment, Style = FindStyle("DialogMessageStyle") };
        }

        /// <summary>
        /// The indicator hides while a dialog waits for the user.
        /// </summary>
        void SetBusy(int change)
        {
            OnMain(() =>
            {
                busyCount += change;
                // The indicator shows only while work is running and no dialog is open.
                activityIndicator.IsVisible = busyCount > 0 && openDialogs == 0;
            });
        }

        void SetDialogOpen(int change)
        {
            OnMain(() =>
            {
                openDialogs += change;
                activityIndicator.IsVisible = busyCount > 0 && openDialogs == 0;
            });
        }

        protected static void AddTap(View view, Action tapped)
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => tapped();
            view.GestureRecognizers.Add(tap);
        }

        protected static Style FindStyle(string key)
        {
            // Gives null when the key is missing or the resource is not a Style. This reads
            // Application.Current without a null check.
            return Application.Current.Resources.TryGetValue(key, out var style) ? style as Style : null;
        }

        static void OnMain(Action action)
        {
            // Runs at once on the main thread; from any other thread the action is queued, so it
            // may complete after this call returns.
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(action);
            }
            else
            {
                action();
            }
        }
    }
}
