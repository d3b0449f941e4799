/*
 * Calls ProcessControllerFactory's static setup methods directly, with no app started, to check
 * how brand overrides, custom processes, group orders, app-launch links, URL overrides and the
 * controller manifest shape the process lists. The factory keeps static state, so every test calls
 * Init first to start from the built-in processes. The tests that change that state call Init
 * again at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.Models;
using Xunit;

namespace TorvaNia.Tests
{
    public class ProcessControllerFactoryTests
    {
        /// <summary>
        /// Reduces a process list to its titles so that whole lists can be compared in order.
        /// </summary>
        static List<string> Titles(List<AppProcess> processes) => processes.Select(p => p.Title).ToList();

        [Fact]
        public void BrandCallsChangeWhatTheMenusShow()
        {
            ProcessControllerFactory.Init();
            // An override changes the fields of the built-in process with the same Title. An entry
            // whose title matches no process does not show up in the process list.
            ProcessControllerFactory.OverrideProcess(new[]
            {
                new AppProcess { Title = "Refill", CustomLabel = "Refill Rx", HomeGroup = "Store", DrawerGroup = "Store", ActionType = ProcessActionType.Page, Controller = "Refill" },
                new AppProcess { Title = "NoSuchTitle", HomeGroup = "Store" }
            });
            ProcessControllerFactory.AddCustomProcesses(new[] { new AppProcess { Title = "Coupons", HomeGroup = "Deals", DrawerGroup = "Deals", ActionType = ProcessActionType.URL, Controller = "WebView" } });
            // Home groups follow the given order, Deals before Store, so the custom Coupons comes
            // first and the Store group's processes follow. An empty side menu group list still
            // leaves Home first in the side menu.
            ProcessControllerFactory.SetHomePageGroups(new[] { "Deals", "Store" });
            ProcessControllerFactory.SetSideMenuGroups(new string[0]);

            var home = Titles(ProcessControllerFactory.GetHomePageProcesses());
            Assert.Equal(new[] { "Coupons", "Refill", "Grocery", "StoreLocator" }, home);
            Assert.Equal("Refill Rx", ProcessControllerFactory.GetProcess("Refill").CustomLabel);
            Assert.DoesNotContain("NoSuchTitle", Titles(ProcessControllerFactory.GetAppProcesses()));
            Assert.Equal("Home", ProcessControllerFactory.GetSideMenuProcesses().First().Title);
            ProcessControllerFactory.Init();
        }

        [Fact]
        public void OpenAppUrlsNeedEveryFieldAndOverrideUrlsChangeTheFirstMatch()
        {
            ProcessControllerFactory.Init();
            // This entry lacks the iOS fields and is not attached to the process. Once every field
            // is set, the same object becomes the process's Data.
            ProcessControllerFactory.SetOpenAppURLs(new[] { new OpenAppURL { ProcessKey = "Grocery", AndroidAppKey = "app://", AndroidStoreURL = "https://store.test/" } });
            Assert.Null(ProcessControllerFactory.GetProcess("Grocery").Data);

            var complete = new OpenAppURL { ProcessKey = "Grocery", AndroidAppKey = "app://", AndroidStoreURL = "https://store.test/", IOSAppKey = "app://", IOSStoreURL = "https://ios.test/" };
            ProcessControllerFactory.SetOpenAppURLs(new[] { complete });
            Assert.Equal(complete, ProcessControllerFactory.GetProcess("Grocery").Data);

            // The scheduler's URL takes the override's value, and the entry with an unknown key
            // does not stop the call.
            ProcessControllerFactory.SetOverrideURLs(new[] { new OverrideURL { Key = "Scheduler", URL = "https://book.test/" }, new OverrideURL { Key = "Unknown", URL = "https://x.test/" } });
            Assert.Equal("https://book.test/", ProcessControllerFactory.GetProcess("Scheduler").URL);
            ProcessControllerFactory.Init();
        }

        [Fact]
        public void ControllerManifestKeepsBuiltInsAndUnknownIdsGiveNull()
        {
            ProcessControllerFactory.Init();
            // Adding WebView again does not replace the built-in controller, while the new Deals
            // id maps to its given type. An id with no entry gives null rather than throwing.
            ProcessControllerFactory.AddToControllerManifest(new Dictionary<string, Type> { { "WebView", typeof(HomeController) }, { "Deals", typeof(WebViewController) } });

            Assert.IsType<WebViewController>(ProcessControllerFactory.GetProcessController("WebView"));
            Assert.IsType<WebViewController>(ProcessControllerFactory.GetProcessController("Deals"));
            Assert.Null(ProcessControllerFactory.GetProcessController("Nothing"));
            ProcessControllerFactory.Init();
        }

        [Fact]
        public void SchedulerWithoutUrlOpensNoPage()
        {
            ProcessControllerFactory.Init();
            // Right after Init the scheduler has no URL set, and the web view controller gives no
            // page for it.
            var page = new WebViewController().GetNextPage(ProcessControllerFactory.GetProcess("Scheduler")).Result;
            Assert.Null(page);
        }
    }
}
