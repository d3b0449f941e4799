/*
 * A page deriving from BasePage; its empty constructor only runs BasePage's parameterless
 * constructor.
 */
using TorvaNia.Base.ViewModels;

namespace TorvaNia.Base.Views
{
    public class ZxingScannerPage : BasePage
    {
        public ZxingScannerPage()
        {
        }
    }
}
