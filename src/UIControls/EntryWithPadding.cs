using Xamarin.Forms;

namespace TorvaNia.Base.UIControls
{
    /// <summary>
    /// An entry whose text has its own padding; a phone's renderer applies Padding, and a side of
    /// -1 keeps the platform's default for that side.
    /// </summary>
    public class EntryWithPadding : Entry
    {
        public EntryWithPadding(int left, int top, int right, int bottom)
        {
            Padding = new Thickness(left, top, right, bottom);
        }

        public Thickness Padding { get; set; }
    }
}
