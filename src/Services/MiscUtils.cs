using System;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.Services.Diagnostics;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorvaNia.Base.Services
{
    public static class MiscUtils
    {
        /// <summary>
        /// A missing app property reads as false.
        /// </summary>
        public static bool GetAppBoolProperty(string key)
        {
            var properties = Application.Current?.Properties;
            return properties != null && properties.ContainsKey(key) && properties[key].ToBool();
        }

        public static void UpdateAppProperty(string key, object value)
        {
            Application.Current.Properties[key] = value;
        }

        public static void MakePhoneCall(string number)
        {
            try
            {
                PhoneDialer.Open(number);
            }
            catch (Exception ex)
            {
                Analytics.LogException(ex);
            }
        }

        /// <summary>
        /// Opens the e-mail app addressed to the company's feedback address; false when there is
        /// none or the e-mail app cannot open.
        /// </summary>
        public static bool LeaveFeedbackEmail()
        {
            var address = HomeController.CompanyInfo.feedbackEmail;
            if (string.IsNullOrEmpty(address))
            {
                return false;
            }
            try
            {
                Email.ComposeAsync(new EmailMessage("App feedback", string.Empty, address));
                return true;
            }
            catch (Exception ex)
            {
                Analytics.LogException(ex);
                return false;
            }
        }
    }
}
