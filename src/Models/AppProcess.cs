namespace TorvaNia.Base.Models
{
    public enum ProcessActionType
    {
        GoHome,
        Page,
        OpenApp,
        Logout,
        URL,
        MessageCenter
    }

    /// <summary>
    /// One menu entry. A struct: the factory writes changed copies back into its list.
    /// </summary>
    public struct AppProcess
    {
        public string Title { get; set; }
        public string CustomLabel { get; set; }
        public string HomeGroup { get; set; }
        public string DrawerGroup { get; set; }
        public string FontImageSource { get; set; }
        public ProcessActionType ActionType { get; set; }
        public string Controller { get; set; }
        public string URL { get; set; }
        public object Data { get; set; }
    }

    /// <summary>
    /// The third argument of NavController.SwitchPage only picks the animation.
    /// </summary>
    public static class NavType
    {
        public const int Settings = 2;
    }

    public static class PagePushAnimationType
    {
        public const int FromRight = 1;
    }
}
