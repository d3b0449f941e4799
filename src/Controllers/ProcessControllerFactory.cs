/*
 * Holds the app's process registry as static state: Init builds the built-in process list, the
 * controller manifest from key to type, and the default home and side-menu group lists, and the
 * setters then adjust that state. Init must run before any other member, because the lists are
 * null until it does, and a second Init discards every change except CustomMenuAOrder. Menu
 * queries walk the configured group names in order and collect available processes from the list.
 * GetProcessController turns a process's controller key into a fresh controller instance through
 * the manifest. Processes are matched by Title throughout, and each lookup takes the first match.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using TorvaNia.Base.Models;
using TorvaNia.Base.Services;
using TorvaNia.Base.Services.Diagnostics;
using TorvaNia.Base.i18n;
using TorvaNia.Configs;

namespace TorvaNia.Base.Controllers
{
    /// <summary>
    /// Pairs a process Title (Key) with a URL; SetOverrideURLs applies only entries where both
    /// values are non-empty.
    /// </summary>
    public struct OverrideURL
    {
        public string Key { get; set; }
        public string URL { get; set; }
    }

    /// <summary>
    /// Per-platform app keys and store links for an open-app process; SetOpenAppURLs stores one in
    /// the matching process's Data only when all five fields are non-empty.
    /// </summary>
    public struct OpenAppURL
    {
        public string ProcessKey { get; set; }
        public string AndroidAppKey { get; set; }
        public string AndroidStoreURL { get; set; }
        public string IOSAppKey { get; set; }
        public string IOSStoreURL { get; set; }
    }

    public static class ProcessControllerFactory
    {
        static readonly string[] DefaultHomePageGroups = { "Prescription", "Store" };
        static readonly string[] DefaultSideMenuGroups = { "Default", "Prescription", "Store", "Logout" };

        public static List<AppProcess> AppProcesses { get; private set; }
        public static Dictionary<string, Type> ControllerManifest { get; private set; }
        public static List<string> HomePageGroups { get; private set; }
        public static List<string> SideMenuGroups { get; private set; }
        /// <summary>
        /// Stays null until SetMenuAOrder gets a non-empty array; Init neither sets nor clears it.
        /// </summary>
        public static List<string> CustomMenuAOrder { get; private set; }

        public static void Init()
        {
            AppProcesses = new List<AppProcess>();
            ControllerManifest = new Dictionary<string, Type>();
            HomePageGroups = new List<string>(DefaultHomePageGroups);
            SideMenuGroups = new List<string>(DefaultSideMenuGroups);

            // Controller values are keys into ControllerManifest, not type names; VaccineHistory
            // reuses the Patient key, and Grocery and MessageCenter carry no controller key.
            AppProcesses.Add(new AppProcess { Title = "Home", HomeGroup = "Default", DrawerGroup = "Default", FontImageSource = "H", ActionType = ProcessActionType.GoHome, Controller = "Home" });
            AppProcesses.Add(new AppProcess { Title = "Refill", HomeGroup = "Prescription", DrawerGroup = "Prescription", FontImageSource = "G", ActionType = ProcessActionType.Page, Controller = "Refill" });
            AppProcesses.Add(new AppProcess { Title = "Patient", HomeGroup = "Prescription", DrawerGroup = "Prescription", FontImageSource = "B", ActionType = ProcessActionType.Page, Controller = "Patient" });
            if (AppConfigs.IsEnableVaccineHistory)
            {
                AppProcesses.Add(new AppProcess { Title = "VaccineHistory", HomeGroup = "Prescription", DrawerGroup = "Prescription", FontImageSource = "W", ActionType = ProcessActionType.Page, Controller = "Patient" });
            }
            AppProcesses.Add(new AppProcess { Title = "Transfer", HomeGroup = "Prescription", DrawerGroup = "Prescription", FontImageSource = "E", ActionType = ProcessActionType.Page, Controller = "Transfer" });
            AppProcesses.Add(new AppProcess { Title = "Grocery", HomeGroup = "Store", DrawerGroup = "Store", FontImageSource = "C", ActionType = ProcessActionType.OpenApp, Data = null });
            AppProcesses.Add(new AppProcess { Title = "StoreLocator", HomeGroup = "Store", DrawerGroup = "Store", FontImageSource = "F", ActionType = ProcessActionType.Page, Controller = "StoreLocator" });
            AppProcesses.Add(new AppProcess { Title = "Logout", HomeGroup = "Logout", DrawerGroup = "Logout", FontImageSource = "B", ActionType = ProcessActionType.Logout, Controller = "Logout" });
            AppProcesses.Add(new AppProcess { Title = "ChangePassword", HomeGroup = "Logout", DrawerGroup = "Logout", FontImageSource = "N", ActionType = ProcessActionType.Page, Controller = "Settings" });
            AppProcesses.Add(new AppProcess { Title = "ResetPassword", HomeGroup = "Logout", DrawerGroup = "Logout", FontImageSource = "N", ActionType = ProcessActionType.Page, Controller = "Settings" });
            AppProcesses.Add(new AppProcess { Title = "Settings", HomeGroup = "Logout", DrawerGroup = "Logout", FontImageSource = "D", ActionType = ProcessActionType.Page, Controller = "Settings" });
            if (AppConfigs.EnableUrbanAirship)
            {
                AppProcesses.Add(new AppProcess { Title = "MessageCenter", HomeGroup = "Logout", DrawerGroup = "Logout", FontImageSource = "M", ActionType = ProcessActionType.MessageCenter, Controller = null });
            }

            // Scheduler starts with an empty URL, which WebViewController turns into a null page
            // until SetOverrideURLs or OverrideProcessURL supplies one; its home group is
            // Prescription but its drawer group is Store.
            AppProcesses.Add(new AppProcess { Title = "Scheduler", HomeGroup = "Prescription", DrawerGroup = "Store", FontImageSource = "V", ActionType = ProcessActionType.URL, Controller = "WebView", URL = string.Empty });

            // TryAdd keeps the first type for each key, so these built-ins cannot be replaced
            // later through AddToControllerManifest.
            ControllerManifest.TryAdd("Home", typeof(HomeController));
            ControllerManifest.TryAdd("Refill", typeof(RefillController));
            ControllerManifest.TryAdd("Patient", typeof(AccountController));
            ControllerManifest.TryAdd("Transfer", typeof(TransferController));
            ControllerManifest.TryAdd("StoreLocator", typeof(StoreLocatorController));
            ControllerManifest.TryAdd("WebView", typeof(WebViewController));
            ControllerManifest.TryAdd("Logout", typeof(LogoutController));
            ControllerManifest.TryAdd("Settings", typeof(SettingsController));
        }

        /// <summary>
        /// Replaces the whole entry whose Title matches, including its groups and controller key;
        /// only the first match is replaced, and titles not already in the list are ignored rather
        /// than added.
        /// </summary>
        public static void OverrideProcess(AppProcess[] overrideProcesses)
        {
            foreach (AppProcess overrideProcess in overrideProcesses)
            {
                var i = AppProcesses.FindIndex(obj => obj.Title == overrideProcess.Title);

                if (i > -1)
                {
                    AppProcesses[i] = overrideProcess;
                }
            }
        }

        /// <summary>
        /// Appends without checking titles, so a custom process sharing a built-in Title is
        /// shadowed by the built-in in GetProcess and in the title-based setters, which all take
        /// the first match.
        /// </summary>
        public static void AddCustomProcesses(AppProcess[] processes)
        {
            if (processes.Length == 0)
            {
                return;
            }
            AppProcesses.AddRange(processes);
        }

        /// <summary>
        /// Merges extra controller types; an existing key, whether built-in or added earlier, keeps
        /// its type because TryAdd does not overwrite.
        /// </summary>
        public static void AddToControllerManifest(Dictionary<string, Type> controllers)
        {
            if (controllers.Keys.Count == 0)
            {
                return;
            }
            foreach (string key in controllers.Keys)
            {
                ControllerManifest.TryAdd(key, controllers[key]);
            }
        }

        /// <summary>
        /// Replaces the group list wholesale, and its order becomes the menu order; an empty array
        /// leaves the current list in place, as it does in SetSideMenuGroups.
        /// </summary>
        public static void SetHomePageGroups(string[] groups)
        {
            if (groups.Length == 0)
            {
                return;
            }
            HomePageGroups = new List<string>(groups);
        }

        public static void SetSideMenuGroups(string[] groups)
        {
            if (groups.Length == 0)
            {
                return;
            }
            SideMenuGroups = new List<string>(groups);
        }

        public static void SetMenuAOrder(string[] groups)
        {
            if (groups.Length == 0)
            {
                return;
            }
            CustomMenuAOrder = new List<string>(groups);
        }

        public static void SetOpenAppURLs(OpenAppURL[] urls)
        {
            if (urls.Length == 0)
            {
                return;
            }
            foreach (OpenAppURL url in urls)
            {
                // An entry missing any of the five values is skipped without notice.
                if (!string.IsNullOrEmpty(url.ProcessKey) && !string.IsNullOrEmpty(url.AndroidAppKey) &&
                    !string.IsNullOrEmpty(url.AndroidStoreURL) && !string.IsNullOrEmpty(url.IOSAppKey) &&
                    !string.IsNullOrEmpty(url.IOSStoreURL))
                {
                    SetOpenAppData(url);
                }
            }
        }

        static void SetOpenAppData(OpenAppURL url)
        {
            var i = AppProcesses.FindIndex(obj => obj.Title == url.ProcessKey);

            if (i > -1)
            {
                // The element is read, changed and stored back, which keeps the change in the list
                // whether AppProcess is a value type or a reference type.
                var process = AppProcesses[i];
                process.Data = url;
                AppProcesses[i] = process;
            }
        }

        public static void SetOverrideURLs(OverrideURL[] overrides)
        {
            if (overrides.Length == 0)
            {
                return;
            }
            foreach (OverrideURL ov in overrides)
            {
                if (!string.IsNullOrEmpty(ov.Key) && !string.IsNullOrEmpty(ov.URL))
                {
                    OverrideProcessURL(ov.Key, ov.URL);
                }
            }
        }

        /// <summary>
        /// Sets URL on the first process with this Title and stops; an unknown title changes
        /// nothing.
        /// </summary>
        public static void OverrideProcessURL(string processTitle, string url)
        {
            for (int i = 0; i < AppProcesses.Count; ++i)
            {
                if (AppProcesses[i].Title == processTitle)
                {
                    AppProcess process = AppProcesses[i];
                    process.URL = url;
                    AppProcesses[i] = process;
                    break;
                }
            }
        }

        public static List<AppProcess> GetAppProcesses()
        {
            return AppProcesses;
        }

        /// <summary>
        /// Result order follows HomePageGroups first and list order within each group: with the
        /// defaults that is Refill, Patient, VaccineHistory if enabled, Transfer and Scheduler,
        /// then Grocery and StoreLocator, each kept only if IsAppProcessAvailable allows it. A
        /// group named twice yields its processes twice.
        /// </summary>
        public static List<AppProcess> GetHomePageProcesses()
        {
            List<AppProcess> list = new List<AppProcess>();
            foreach (string name in HomePageGroups)
            {
                list.AddRange(AppProcesses.FindAll(p => p.HomeGroup == name && IsAppProcessAvailable(p)));
            }
            return list;
        }

        /// <summary>
        /// Same walk over SideMenuGroups using DrawerGroup, so Scheduler appears under Store here
        /// though it sits under Prescription on the home page.
        /// </summary>
        public static List<AppProcess> GetSideMenuProcesses()
        {
            List<AppProcess> list = new List<AppProcess>();
            foreach (string name in SideMenuGroups)
            {
                list.AddRange(AppProcesses.FindAll(p => p.DrawerGroup == name && IsAppProcessAvailable(p)));
            }
            return list;
        }

        /// <summary>
        /// Gating is by Title only, so a process keeps its flag check even if OverrideProcess gives
        /// it another controller, and VaccineHistory is not checked against the account flag
        /// although it uses the Patient controller key.
        /// </summary>
        public static bool IsAppProcessAvailable(AppProcess process)
        {
            switch (process.Title)
            {
                case "Transfer":
                    return Features.IsEnableRxTransfer;
                case "Patient":
                    return Features.IsEnableRxAccount;
                case "Grocery":
                    return Features.IsEnableGrocery;
                case "MessageCenter":
                    return AppConfigs.EnableUrbanAirship;
                case "Scheduler":
                    return AppConfigs.EnableScheduler;
                default: // Allow anything else
                    return true;
            }
        }

        /// <summary>
        /// Returns the first process with this Title, or the default value of AppProcess when none
        /// matches.
        /// </summary>
        public static AppProcess GetProcess(string key)
        {
            return AppProcesses.Find(p => p.Title == key);
        }

        /// <summary>
        /// Creates a new controller on every call through its parameterless constructor; a missing
        /// key, a null type, a failed construction or a type that is not an IAppProcessController
        /// all end in null. A null controllerId makes TryGetValue throw, which is also caught and
        /// gives null.
        /// </summary>
        public static IAppProcessController GetProcessController(string controllerId)
        {
            try
            {
                if (ControllerManifest.TryGetValue(controllerId, out Type controller) && controller != null)
                {
                    return (IAppProcessController)Activator.CreateInstance(controller);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return null;
        }
    }
}
