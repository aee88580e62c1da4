using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Gibraltar.Agent;
using ZenlaNia.Resources;

namespace ZenlaNia.Garvetro.DataExchange
{
    /// <summary>
    /// Klasse für die dynamische Bibliothek csp200dll.dll des Barcodelesers CS1504
    /// http://www.csptechnology.com/Support/DLLInfo/CSP200DLL.aspx
    /// </summary>
    public class BarcodeScannerCS1504 : IBarcodeScanner
    {
        /// <summary>
        /// Port, auf dem ein Barcodeleserder gefunden wurde.
        /// </summary>
        public int Port
        {
            get
            {
                return _port;
            }
            set
            {
                _port = value;
            }
        }

        /// <summary>
        /// Access to the type
        /// </summary>
        public BarcodeScannerType BarcodeScannerType
        {
            get
            {
                return _barcodeScannerType;
            }
        }


        /// <summary>
        /// A flag to determine if the content of the barcode-reader should be removed after the data was transferred.
        /// </summary>
        public bool ClearDataAfterTransfer
        {
            get
            {
                return _clearDataAfterTransfer;
            }
            set
            {
                _clearDataAfterTransfer = value;
            }
        }

        /// <summary>
        /// Ctor
        /// </summary>
        public BarcodeScannerCS1504(BarcodeScannerType barcodeScannerType)
        {
            _barcodeScannerType = barcodeScannerType;
        }

        // ========================================================================
        #region Methods

        public static void ForceDisconnect()
        {
            // DLL-Methoden aufrufen
            NativeMethods.csp2Restore();
            // The flag is static, so the next Disconnect on any instance skips the device calls
            // once.
            NativeMethods.csp2PowerDown();

            _isDisconnected = true;
        }

        /// <summary>
        /// Sucht automatisch einen Port, an dem ein Barcodeleser gefunden wurde.
        /// </summary>
        /// <returns>true, wenn ein Barcodeleser gefunden wurde</returns>
        public bool AutoConnect(IProgress<PercentageAndTextProgressInfo> progress, CancellationToken token)
        {
            // Ports 0 to 99 are tried in order and the first one that returns data is kept.
            const int maxPortNumber = 100;
            for (int i = 0; i < maxPortNumber; i++)
            {
                // If cancellation is requested, then...
                token.ThrowIfCancellationRequested();

                progress.ReportSafe(StringUtility.FormatSmart(Strings.CheckScannerPort, i), i);

                if (this.Connect(i, progress, token))
                {
                    _port = i;
                    break;
                }
            }
            // Connect sets _port to -1 on each failure, so after a full scan with no hit this is
            // false.
            return _port != -1;
        }

        /// <summary>
        /// Disconnect from the barcode-reader.
        /// </summary>
        public void Disconnect()
        {
            // Skips the device calls once after ForceDisconnect and clears the flag.
            if (_isDisconnected)
            {
                _isDisconnected = false;
            }
            else
            {
                // DLL-Methoden aufrufen
                NativeMethods.csp2Restore();
                NativeMethods.csp2PowerDown();
                _linesCount = 0;
                if (Environment.VerboseLogging)
                    Log.Verbose(String.Empty, "CS1504: Disconnect");
            }
        }

        /// <summary>
        /// Connect to a specific port.
        /// </summary>
        /// <param name="port">Connect to a specific port. If not specified, the current port will be used.</param>
        /// <returns>true, if a barcode reader with data was found on the port.</returns>
        public bool Connect(int port, IProgress<PercentageAndTextProgressInfo> progress, CancellationToken token)
        {
            // A port is found only when the device reports data; an empty scanner on the right
            // port counts as not found and resets _port to -1.
            _linesCount = 0;

            // Wenn kein Port angegeben wurde -> den Standardport verwenden
            if (port == -1)
            {
                port = _port;
            }

            if (Environment.VerboseLogging)
                Log.Verbose(string.Empty, "Checking port for CS1504", "Port {0}", port);

            progress.ReportSafe(port);
            // The result of init is ignored; only the read result decides success.
            var initCallResult = NativeMethods.csp2Init(port);
            var readDataResult = NativeMethods.csp2ReadData();
            if (readDataResult > 0)
            {
                if (Environment.VerboseLogging)
                    Log.Verbose(string.Empty, "Found port for CS1504.", "Port {0}", port);

                _port = port;
                _linesCount = readDataResult;
                return true;
            }
            else
            {
                if (Environment.VerboseLogging)
                    Log.Verbose(string.Empty, "Port not found for CS1504.", "Port {0}", port);
                _port = -1;
                return false;
            }
        }

        /// <summary>
        /// Read information from the barcode-reader.
        /// </summary>
        public string ReadData()
        {
            var data = new StringBuilder();

            // Reads packets 0 to _linesCount - 1 from the last successful Connect; with none, an
            // empty string is returned.
            for (int i = 0; i < _linesCount; i++)
            {
                byte[] pData = new byte[100];

                NativeMethods.csp2GetPacket(pData, i, 100);

                int barcodeLenght = pData[0];
                var barcodeType = pData[1];

                // Finde das Start-Terminierungszeichen
                for (int j = 0; j < pData.Length; j++)
                {
                    // The first 0xFC byte marks the end of the barcode and replaces the length
                    // from byte 0; after a two-byte header, 0xFC at index 10 gives 8 characters.
                    if (pData[j] == 0xfc)
                    {
                        barcodeLenght = j;
                        break;
                    }
                }

                // Schneide das Barcode-Type Kennzeichen und alle Terminierungszeichen ab.
                string barcode = Encoding.ASCII.GetString(pData, 2, barcodeLenght - 2);
                
                // Sometimes the barcodelength is false. 
                // So we will check if the barcodelength is longer than 13 chars.
                // If this is the case we will cut the string at 13 chars.
                if (barcode.Length > 13)
                {
                    barcode = barcode.Substring(0, 13);
                }

                data.AppendLine(barcode);
            }

            if (_linesCount > 0)
            {
                // The device is disconnected after each read that returned data.
                Disconnect();
            }

            return data.ToString();
        }


        /// <summary>
        /// Erase all data from the barcode reader
        /// </summary>
        public void Clear()
        {
            try
            {
                // With no port found there is nothing to clear; errors from the device are only
                // logged.
                if (_port == -1)
                {
                    return;
                }

                // DLL-Methoden aufrufen
                var res = NativeMethods.csp2Init(_port);

                res = NativeMethods.csp2ClearData();
            }
            catch (Exception ex)
            {
                Log.Warning(ex, string.Empty, ex.Message);
                // noop
            }
        }

        #endregion


        // ========================================================================
        #region Fields

        int _linesCount;

        BarcodeScannerType _barcodeScannerType;
        bool _clearDataAfterTransfer = false;
        int _port = -1;
        static bool _isDisconnected = false;
        #endregion
    }
}
