using System;
using System.Linq;
using System.Threading.Tasks;
using TorvaNia.Base.Models;
using TorvaNia.Base.Services;
using TorvaNia.Base.Services.Diagnostics;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorvaNia.Base.Controllers
{
    /// <summary>
    /// A controller of a menu process: gives the page the process opens with.
    /// </summary>
    public interface IAppProcessController
    {
        Task<Page> GetNextPage(AppProcess process);
    }

    /// <summary>
    /// Moves between pages. The home page stays at the bottom of the stack; SwitchPage shows one
    /// page above it, PopPage leaves a page pushed on top of another.
    /// </summary>
    public static class NavController
    {
        /// <summary>
        /// Animation choices for SwitchPage's third argument.
        /// </summary>
        public static class NavOption
        {
            public const int Default = 0;
            public const int Custom = 3;
        }

        public static INavigation Navigation { get; private set; }

        /// <summary>
        /// The process last started from a menu.
        /// </summary>
        public static AppProcess CurrentProcess { get; private set; }

        public static void Initialize(INavigation navigation)
        {
            Navigation = navigation;
        }

        /// <summary>
        /// Shows page above the home page in place of whatever was shown; null is ignored. forward
        /// and option only pick the animation.
        /// </summary>
        public static void SwitchPage(Page page, bool forward = true, int option = NavOption.Default)
        {
            if (page == null)
            {
                return;
            }
            OnMainThread(async () =>
            {
                var stack = Navigation.NavigationStack;
                if (stack.Count == 1)
                {
                    await Navigation.PushAsync(page, false);
                    return;
                }
                var top = stack[stack.Count - 1];
                foreach (var between in stack.Skip(1).Take(stack.Count - 2).ToList())
                {
                    Navigation.RemovePage(between);
                }
                Navigation.InsertPageBefore(page, top);
                await Navigation.PopAsync(false);
            });
        }

        public static void GoHome()
        {
            OnMainThread(async () =>
            {
                await Navigation.PopToRootAsync(false);
                App.UpdateStatusBar(true);
            });
        }

        /// <summary>
        /// Leaves a page that was pushed on top of another, showing the one under it.
        /// </summary>
        public static void PopPage()
        {
            OnMainThread(async () =>
            {
                if (Navigation.NavigationStack.Count > 1)
                {
                    await Navigation.PopAsync(false);
                }
            });
        }

        public static void OpenURL(string url)
        {
            Browser.OpenAsync(url);
        }

        /// <summary>
        /// Runs a menu process by its ActionType and remembers it as CurrentProcess.
        /// </summary>
        public static async Task StartProcess(AppProcess process)
        {
            CurrentProcess = process;
            switch (process.ActionType)
            {
                case ProcessActionType.GoHome:
                    GoHome();
                    break;
                case ProcessActionType.OpenApp:
                    await OpenApp(process.Data as OpenAppURL?);
                    break;
                case ProcessActionType.MessageCenter:
                    PushHandler.DisplayMessageCenter();
                    break;
                default:
                    var controller = ProcessControllerFactory.GetProcessController(process.Controller);
                    if (controller != null)
                    {
                        SwitchPage(await controller.GetNextPage(process));
                    }
                    break;
            }
        }

        /// <summary>
        /// Opens the other app when it is installed, else its store page.
        /// </summary>
        static async Task OpenApp(OpenAppURL? urls)
        {
            if (urls == null)
            {
                return;
            }
            if (await Launcher.CanOpenAsync(urls.Value.AndroidAppKey))
            {
                await Launcher.OpenAsync(urls.Value.AndroidAppKey);
            }
            else
            {
                await Launcher.OpenAsync(urls.Value.AndroidStoreURL);
            }
        }

        static void OnMainThread(Func<Task> action)
        {
            async void Run()
            {
                try
                {
                    await action();
                }
                catch (Exception ex)
                {
                    Analytics.LogException(ex);
                }
            }
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(Run);
            }
            else
            {
                Run();
            }
        }
    }
}
