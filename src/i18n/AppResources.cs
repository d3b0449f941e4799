/*
 * Loads every XML manifest resource in this assembly into one lazily built, shared string table
 * and serves lookups that fall back to the key itself. The first call to Get or Instance builds
 * the table, so ProjectName must be set before then. Resources whose names contain "base" supply
 * defaults, and all other resources override them, whatever order they are enumerated in.
 */
using System;
using System.Reflection;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using Xamarin.Forms;
using TorvaNia.Base.Services.Diagnostics;
using System.Linq;
using Xamarin.Essentials;

namespace TorvaNia.Base.i18n
{
    /// <summary>
    /// A helper class for generating and applying string resources
    /// </summary>
    public sealed class AppResources
    {
        /// <summary>
        /// The name of the project, DOES NOT CHANGE
        /// </summary>
        public static string ProjectName;

        // Keys read as constants by the views.
        public const string Btn_Cancel = "Btn_Cancel";
        public const string Btn_Edit = "Btn_Edit";
        public const string PrescriptionItem_AutofillLabel = "PrescriptionItem_AutofillLabel";
        public const string RefillAutofill_Instruction1 = "RefillAutofill_Instruction1";
        public const string RefillAutofill_Instruction2 = "RefillAutofill_Instruction2";
        public const string RefillReview_AlertTitle = "RefillReview_AlertTitle";
        public const string RefillReview_ContactLabel = "RefillReview_ContactLabel";
        public const string RefillReview_ContactLabelFull = "RefillReview_ContactLabelFull";
        public const string RefillReview_PickupLabel = "RefillReview_PickupLabel";
        public const string RefillReview_RxLabel = "RefillReview_RxLabel";
        public const string RefillReview_Title = "RefillReview_Title";

        /// <summary>
        /// Double-checked lock: volatile plus the second null check inside the lock make sure that
        /// only one thread builds the table.
        /// </summary>
        static volatile AppResources instance;
        static object syncRoot = new Object();

        CultureInfo cultureInfo;

        ConcurrentDictionary<string, string> resources;

        /// <summary>
        /// Any throw here, such as an empty ProjectName, an unparsable resource or an element
        /// without a name attribute, leaves instance null, so the next access tries the whole load
        /// again.
        /// </summary>
        AppResources()
        {
            if (string.IsNullOrEmpty(ProjectName))
            {
                throw new Exception("Project Name is not set!");
            }

            if (cultureInfo == null)
            {
                cultureInfo = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            }

            Assembly assembly = typeof(AppResources).GetTypeInfo().Assembly;

            foreach (string resourceId in assembly.GetManifestResourceNames())
            {
                Console.WriteLine(resourceId);
                using (Stream stream = assembly.GetManifestResourceStream(resourceId))
                {
                    XDocument xml = XDocument.Load(stream);
                    IEnumerable<XElement> elements = xml.Root.DescendantNodes().OfType<XElement>();
                    if (resources == null || resources.Count == 0)
                    {
                        resources = new ConcurrentDictionary<string, string>();
                    }
                    // Base entries use TryAdd and others use AddOrUpdate, so a localized value
                    // wins either way. For example, if base gives Btn_Cancel "Cancel" and another
                    // file gives "Annuler", the table holds "Annuler" whichever file loads first.
                    // When several non-base files share a key, the one enumerated last wins.
                    if (resourceId.Contains("base"))
                    {
                        foreach (XElement element in elements)
                        {
                            resources.TryAdd(element.Attribute("name").Value, element.Value);
                        }
                    }
                    else
                    {
                        foreach (XElement element in elements)
                        {
                            resources.AddOrUpdate(element.Attribute("name").Value, element.Value, (key, value) => element.Value);
                        }
                    }
                }
            }
        }

        public static AppResources Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new AppResources();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Gets the resource for the given key, or the key if not found
        /// </summary>
        /// <returns>The string value</returns>
        /// <param name="key">The string key</param>
        public static string Get(string key)
        {
            // A missing or empty value returns the key itself, so Get("HomeMenu_Scheduler") with
            // no entry returns "HomeMenu_Scheduler". A null key or a failed load is logged and
            // gives back the key.
            try
            {
                Instance.resources.TryGetValue(key, out string value);
                return string.IsNullOrEmpty(value) ? key : value;
            }
            catch (Exception ex)
            {
                Analytics.LogException(ex);
                return key;
            }
        }
    }
}
