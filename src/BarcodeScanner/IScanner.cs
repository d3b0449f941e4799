using System;
using Xamarin.Forms;

namespace TorvaNia.Base.BarcodeScanner
{
    /// <summary>
    /// The platform's barcode scanner; ScanCompleted carries a ScannerResult.
    /// </summary>
    public interface IScanner
    {
        event EventHandler ScanCompleted;

        void StartScan(Page page, string titleKey, string instructionKey);
    }
}
