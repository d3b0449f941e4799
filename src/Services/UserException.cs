using System;

namespace TorvaNia.Base.Services
{
    /// <summary>
    /// A failure the user must see: BasePage.ShowActivityIndicator shows its title and message.
    /// </summary>
    public class UserException : Exception
    {
        public string Title { get; }

        public UserException(string title, string message) : base(message)
        {
            Title = title;
        }
    }
}
