/*
 * Asks for an e-mail address and sends it to AccountController.SubmitSynoLinRecover, with the
 * constructor's flag choosing username or password recovery. The same flag picks the title, which
 * is reused for alerts and the activity indicator. After the server's message is shown, and on
 * Back, the page goes to whatever AccountController.Validate(false) returns.
 */
using System.Threading.Tasks;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.i18n;
using TorvaNia.Base.Services;
using TorvaNia.Base.UIControls;
using Xamarin.Forms;

namespace TorvaNia.Base.Views
{
    /// <summary>
    /// SynoLin's recover username and recover password: the account's e-mail address, to which the
    /// server sends the username or a temporary password.
    /// </summary>
    public class SynoLinRecover : BasePage
    {
        readonly TextBox Email;

        public SynoLinRecover(bool recoverUsername)
        {
            string title = AppResources.Get(recoverUsername ? "SynoLin_RecoverUsername_Title" : "SynoLin_RecoverPassword_Title");
            TitleBar.TitleBarText = title;

            Email = new TextBox { LabelText = AppResources.Get("Label_Email"), IsRequired = true, KeyboardType = Keyboard.Email };
            var sendButton = new Button { Text = AppResources.Get("SynoLin_Recover_SendBtn"), Style = FindStyle("ColorButton") };
            sendButton.Clicked += async (sender, e) => await ShowActivityIndicator(async () =>
            {
                // An invalid address gives an alert and nothing is sent; the page stays.
                if (!Validator.Instance.Email.IsValid(Email.Text))
                {
                    await ShowAlertAsync(title, AppResources.Get("Label_InvalidEmail"));
                    return;
                }
                // Whatever message the controller returns is shown as it is before leaving the
                // page.
                string message = await AccountController.SubmitSynoLinRecover(recoverUsername, Email.Text);
                await ShowAlertAsync(title, message);
                NavController.SwitchPage(await AccountController.Validate(false), false);
            }, title);

            MainContent = new StackLayout
            {
                Style = FindStyle("FormView"),
                Spacing = 20,
                Children =
                {
                    new Label { Text = AppResources.Get("SynoLin_Recover_Instruction"), Style = FindStyle("BaseLabel") },
                    Email,
                    sendButton
                }
            };
        }

        protected override async Task<bool> OnBackActionAsync()
        {
            // Back leads to the same page as a finished send, without the activity indicator.
            NavController.SwitchPage(await AccountController.Validate(false), false);
            return true;
        }
    }
}
