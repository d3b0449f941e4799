/*
 * Shows a PIN entry dialog for a patient and lets calling code await which button was pressed. Set
 * fills the prompt text, the SMS opt-in checkbox and a fresh numeric entry, makes the view visible
 * and raises DialogShowed. GetAnswer then polls the shared Answer field on a background thread
 * until a button handler sets it to a non-zero code, hides the view and returns that code. Typed
 * digits and the checkbox state are written straight into the ValidateInfo held in Pin, so Set
 * must run before those handlers fire.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TorvaNia.Base.Services;
using TorvaNia.RxWebApi;
using Xamarin.Forms;

using AppResources = TorvaNia.Base.i18n.AppResources;

namespace TorvaNia.Base.UIControls
{
    public partial class PINDialogView : Xamarin.Forms.ContentView
    {
        protected Entry IdNumber;

        public ValidateInfo Pin { get; set; }
        public AccountPatient Patient { get; set; }
        public bool ShowCheckbox { get; set; }

        public delegate void DialogShowedEventHandler(Object source, EventArgs args);

        public event DialogShowedEventHandler DialogShowed;

        // Hold the response code the screen will wait for.
        private int? Answer = 0;

        public PINDialogView()
        {
            InitializeComponent();
        }

        public void Set(ValidateInfo pin, AccountPatient patient)
        {
            Answer = 0;

            Pin = pin;

            Patient = patient;

            // Keeps the last four characters of primaryPhone, and Math.Max covers shorter numbers:
            // "123" gives ", ending in: 123". An empty or whitespace phone gives no suffix.
            string lastFourDigitsOfPhoneNumber = !string.IsNullOrWhiteSpace(patient.primaryPhone) ? string.Format(", ending in: {0}", patient.primaryPhone.Substring(Math.Max(0, patient.primaryPhone.Length - 4))) : string.Empty;

            PINDialogWillBeSent.Text = string.Format(AppResources.Get("Account_PinWillBeSent"), lastFourDigitsOfPhoneNumber);

            ShowCheckbox = Pin.isShowSMSCheckbox;
            // Shown or hidden on each call, as one page's dialog serves each patient in turn.
            smsCheckBox.IsVisible = Pin.isShowSMSCheckbox;
            smsCheckBoxLabel.IsVisible = Pin.isShowSMSCheckbox;
            if (Pin.isShowSMSCheckbox)
            {
                // Copies the checkbox's current state into the new Pin, because the checkbox keeps
                // its value from the previous call.
                Pin.optInToSMS = smsCheckBox.Checked;
            }
            SetupIdNumber();

            ThreadsControl.EnsureUIThread(() =>
            {
                IsVisible = true;
            });

            OnDialogShowed();
        }

        private void SetupIdNumber()
        {
            int defaultMargin = 10;
            PINIdNumberFrame.Padding = defaultMargin;
            // A new entry replaces the frame's content on every Set, so digits typed for an
            // earlier patient are not carried over.
            IdNumber = new EntryWithPadding(-1, defaultMargin, -1, 0);
            PINIdNumberFrame.Padding = 0;

            IdNumber.Keyboard = Keyboard.Numeric;
            IdNumber.FontSize = 48;
            IdNumber.HorizontalTextAlignment = TextAlignment.Center;
            IdNumber.IsSpellCheckEnabled = false;
            IdNumber.IsTextPredictionEnabled = false;
            IdNumber.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
            IdNumber.SetValue(AutomationProperties.NameProperty, AppResources.Get("Account_PINNumber"));
            IdNumber.MaxLength = 10;
            IdNumber.TextChanged += IdNumberChanged;
            PINIdNumberFrame.Content = IdNumber;
        }

        private void IdNumberChanged(object sender, TextChangedEventArgs args)
        {
            Entry entry = (Entry)sender;
            if (entry == null)
                return;
            // Writing the cleaned text back to Text can raise TextChanged again, and that second
            // pass works on text that is already cleaned.
            entry.Text = Validator.Instance.PhoneNumber.Clean(args.NewTextValue);
            // An emptied entry empties vcPIN too, so no earlier PIN is submitted.
            Pin.vcPIN = entry.Text;
        }

        public void Reset()
        {
            Answer = 0;
            // A third child in the button grid is removed, and Yes and No are put back in row 0.
            if (PINDialogButtons.Children.Count == 3)
            {
                PINDialogButtons.Children.RemoveAt(2);
                YesBtn.SetValue(Grid.RowProperty, 0);
                NoBtn.SetValue(Grid.RowProperty, 0);
            }
        }

        /// <summary>
        /// Returns 1 for Yes, 2 for No and 3 for Send PIN, checking every 10 ms. Set or Reset must
        /// put Answer back to 0 first, or the previous code is returned at once.
        /// </summary>
        public async Task<int> GetAnswer()
        {
            await Task.Run(() =>
            {
                // The Dialog onscreen will wait here until a button is pressed
                // while the Dialog code stays active
                while (Answer == 0)
                {
                    Thread.Sleep(10);
                }

                ThreadsControl.EnsureUIThread(() =>
                {
                    IsVisible = false;
                });
            });

            return (int)Answer;
        }

        private void Yes_Clicked(object sender, EventArgs e)
        {
            Answer = 1;
        }

        private void No_Clicked(object sender, EventArgs e)
        {
            Answer = 2;
        }

        private void SendPIN_Clicked(object sender, EventArgs e)
        {
            Answer = 3;
        }

        private void OnSMS_ValueChanged(object source, EventArgs e)
        {
            var checkbox = (CheckBox)source;
            Pin.optInToSMS = checkbox.Checked;
        }

        protected virtual void OnDialogShowed()
        {
            DialogShowed?.Invoke(this, EventArgs.Empty);
        }
    }
}
