using System;
using Xamarin.Forms;

namespace TorvaNia.Base.Services
{
    /// <summary>
    /// A failure the user must see: BasePage.ShowActivityIndicator shows its title and message.
    /// </summary>
    public class UserException : Exception
    {
        public string Title { get; }

        /// <summary>
        /// The page the app goes to once the message is seen; null stays on the page.
        /// </summary>
        public Page NextPage { get; set; }

        public UserException(string title, string message) : base(message)
        {
            Title = title;
        }
    }
}
