/*
 * Holds a scanned barcode string and a cancel flag, passed as event arguments.
 */
using System;
namespace TorvaNia.Base.BarcodeScanner
{
    public class ScannerResult : EventArgs
    {
        public string Barcode { get; set; }
        public bool IsCancel { get; set; }

        public ScannerResult(string barcode, bool isCancel)
        {
            Barcode = barcode;
            IsCancel = isCancel;
        }
    }
}
