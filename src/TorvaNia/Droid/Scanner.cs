using System;
using System.IO;
using TorvaNia.Base.BarcodeScanner;
using TorvaNia.Base.i18n;
using Xamarin.Forms;

namespace TorvaNia.Droid
{
    /// <summary>
    /// Stand-in for the phone's barcode scanner: the code is typed at the console, and an empty
    /// line cancels.
    /// </summary>
    public class Scanner : IScanner
    {
        /// <summary>
        /// Where the typed codes come from; tests hand in their own reader.
        /// </summary>
        public static TextReader Input { get; set; } = Console.In;

        public event EventHandler ScanCompleted;

        public void StartScan(Page page, string titleKey, string instructionKey)
        {
            Console.WriteLine($"scan: {AppResources.Get(titleKey)}: {AppResources.Get(instructionKey)} (type the code, an empty line cancels)");
            var code = Input.ReadLine();
            ScanCompleted?.Invoke(this, new ScannerResult(code, string.IsNullOrEmpty(code)));
        }
    }
}
