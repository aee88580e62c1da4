using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.DataExchange
{
    public interface IBarcodeScanner
    {
        BarcodeScannerType BarcodeScannerType { get; }
        bool ClearDataAfterTransfer { get; set; }
        /// <summary>
        /// Both connect methods report success as a bool and accept progress reporting and a
        /// cancellation token.
        /// </summary>
        bool AutoConnect(IProgress<PercentageAndTextProgressInfo> progress, CancellationToken token);
        void Clear();
        bool Connect(int port, IProgress<PercentageAndTextProgressInfo> progress, CancellationToken token);
        void Disconnect();
        int Port { get; set; }

        string ReadData();
    }

    /// <summary>
    /// CS1504 is zero and so the default scanner type.
    /// </summary>
    public enum BarcodeScannerType
    {
        CS1504,
        Scanndy,
        Opticon2001
    }
}
