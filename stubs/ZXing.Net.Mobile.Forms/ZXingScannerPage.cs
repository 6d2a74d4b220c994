// Stand-in for the ZXing.Net.Mobile.Forms package, which is not served here. The camera is a
// device: the host hands the page the text that the camera read from a QR code (ReadCode), and the
// page raises OnScanResult with it as a ZXing.Result, as the real page does.
using System;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        public event Action<Result> OnScanResult;

        public bool IsScanning { get; set; } = true;

        public void ReadCode(string text)
        {
            if (IsScanning)
            {
                OnScanResult?.Invoke(new Result(text, null, null, BarcodeFormat.QR_CODE));
            }
        }
    }
}
