/*
 * Drives a barcode scanner through native DLL calls behind the IBarcodeScanner interface. Connect
 * initialises the DLL on a serial port at 38400 baud, and TryConnect then polls the connection and
 * probes terminal numbers to set _nameBuffer. Clear and ReadData pass that buffer to every later
 * native command. AutoConnect walks ports 0 to 99 until Connect succeeds. A static flag set by
 * ForceDisconnect is shared by all instances and makes the next Disconnect skip its DLL shutdown.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.DataExchange
{
	public class BarcodeScannerScanndy : IBarcodeScanner
	{
		#region Fields

		BarcodeScannerType _barcodeScannerType;
		bool               _clearDataAfterTransfer = false;
		/// <summary>
		/// The value -1 means no working port is known. Connect and AutoConnect store the port that
		/// succeeded.
		/// </summary>
		int                _port = -1;
		/// <summary>
		/// This four-character name is passed to every native call. TryConnect replaces it with
		/// "000" followed by a terminal digit.
		/// </summary>
		char[]             _nameBuffer = new char[4] { 'A', 'n', 'y', ' ' };
		#endregion

		public BarcodeScannerScanndy(BarcodeScannerType barcodeScannerType)
		{
			_barcodeScannerType = barcodeScannerType;
		}

		#region Methods

		/// <summary>
		/// These are native return codes cast from int; this class only acts on DR_Ok and DR_Wait.
		/// </summary>
		private enum SCANNDYResult
		{
			DR_Timeout       =  -3,
			DR_Logout        =  -2,
			DR_Error         =  -1,
			DR_NotOk         =   0,
			DR_Ok            =   1,
			DR_Wait          =   2,
			DR_Busy          =   3,
			DR_FrameError    =   4,
			DR_NotPresent    =   5,
			DR_CmdTimeout    =   6,
			DR_IllegalCmd    =   7,
			DR_NotErased     =   8,
			DR_ScdyUnknown   =   9,
			DR_NotConnected  =  10,
			DR_IllegalScdy   =  11,
			DR_NoPage        =  12,
			DR_CmdPending    =  13,
			DR_NOkFromScdy   =  14,
			DR_IllegalPage   =  15,
			DR_IllegalIndex  =  16,
			DR_NoInit        =  17,
			DR_NoDataBuffer  =  18,
			DR_DataToBig     =  19,
			DR_ScdyIsClient  =  20,
			DR_ScdySpace     =  21,
		}

		/// <summary>
		/// By calling this method, the next time a call to Disconnect() is done nothing happens.
		/// Used to not break multiple instances scenarios
		/// </summary>
		static bool _isDisconnected = false;
		/// <summary>
		/// Shuts the DLL down at once and sets the shared flag, so the next Disconnect on any
		/// instance only clears the flag.
		/// </summary>
		public static void ForceDisconnect()
		{
			//Applies only if COM porta are on.
			UnsafeNativeMethods.exitSCANNDYDll();
			_isDisconnected = true;
		}

		//Connects to whatever device is connected but I have no idea which btw, so have to check that
		private bool TryConnect()
		{
			int i = 0;

			//Try if connected
			SCANNDYResult istConnectedResult = SCANNDYResult.DR_NotConnected;
			// Polls until DR_Ok, at most 11 calls. There are up to 10 sleeps of 250 ms, so the
			// wait is about 2.5 s.
			while(istConnectedResult != SCANNDYResult.DR_Ok)
			{
				istConnectedResult = (SCANNDYResult)UnsafeNativeMethods.isSCANNDYConnected(_nameBuffer);   
				i++;

				if(i > 10) break;

				System.Threading.Thread.Sleep(250);
			}
			//Try differnet terminal numbers if connected
			if(istConnectedResult == SCANNDYResult.DR_Ok)
			{
				// allowed only between 0 and 9 / name-terminal-nr ==1 if correct !!
				for (int y = 0; y < 10; y++ )
				{
					// Tries digits 0 to 9 and stops at the first one for which the version call
					// returns 1. If none matches, the buffer is left as "0009".
					_nameBuffer = new char[] { '0', '0', '0', Convert.ToChar(y.ToString()) };
					if (UnsafeNativeMethods.getSCANNDYVersion(_nameBuffer) == 1) break;
				}
			}
			if (Environment.VerboseLogging) Gibraltar.Agent.Log.Verbose(string.Empty, "Scanndy.TryConnect", "Value of \"isConnectedResult\" flag for Scanndy: {0}", istConnectedResult);

			// The result reflects only the polling above; whether a terminal digit matched does
			// not affect it.
			return istConnectedResult == SCANNDYResult.DR_Ok;
		}
		#endregion

		#region IBarcodeScanner Members

		public BarcodeScannerType BarcodeScannerType
		{
			get
			{
				return _barcodeScannerType;
			}
		}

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
		/// Try to connect to each port between 0 and 100
		/// </summary>
		/// <returns>True if connection is ok</returns>
		public bool AutoConnect(IProgress<PercentageAndTextProgressInfo> progress, CancellationToken token)
		{
			for (int port = 0; port < 100; port++)
			{
				token.ThrowIfCancellationRequested();
				// The port number doubles as the progress value, so ports 0 to 99 map onto the
				// percentage. A cancelled token throws out of the loop.
				progress.ReportSafe(ZenlaNia.Resources.Strings.CheckScannerPort.FormatSmart(port), port);

				if (this.Connect(port, progress, token))
				{
					_port = port;
					break;
				}
			}

			return (_port != -1);
		}

		public void Clear()
		{
			char[] output = new char[100];
			int outputLength = 1;
			// The result of CLEAR is only logged and is not returned to the caller.
			SCANNDYResult resultSetSCANNDYCommand = (SCANNDYResult)UnsafeNativeMethods.setSCANNDYCommand(_nameBuffer, CommandType.CLEAR, ref outputLength, output, output);
			if (Environment.VerboseLogging) Gibraltar.Agent.Log.Verbose(string.Empty, "Called Clear() for Scanndy", "Parameters \"{0}\".", resultSetSCANNDYCommand);
		}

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

		public unsafe bool Connect(int port, IProgress<PercentageAndTextProgressInfo> progress, CancellationToken token)
		{
			try
			{
				// A port of -1 means the port stored earlier is reused.
				if (port == -1) port = _port;

				progress.ReportSafe(port);

				// Any exception from the native calls is logged, and the method then returns
				// false.
				SCANNDYResult result = (SCANNDYResult)UnsafeNativeMethods.initSCANNDYDll(port, 38400, null);
				if (Environment.VerboseLogging) Gibraltar.Agent.Log.Verbose(string.Empty, "Scanndy-Init", "Port: \"{0}\", Status: \"{1}\".", port, result);

				if (result == SCANNDYResult.DR_Ok)
				{
					bool isConnected = this.TryConnect();
					if (isConnected)
					{
						_port = port;

						return true;
					}
				}
			}
			catch (Exception exception)
			{
				Gibraltar.Agent.Log.Warning(exception, string.Empty, exception.Message);
			}

			return false;
		}

		public void Disconnect()
		{
			//Applies only if COM porta are on.
			if (_isDisconnected) _isDisconnected = false;
			else
			{
				UnsafeNativeMethods.exitSCANNDYDll();
				if (Environment.VerboseLogging) Gibraltar.Agent.Log.Verbose(string.Empty, "Scanndy: Disconnect");
			}
		}

		public string ReadData()
		{
			char[] output = new char[100];
			int outputLength = 1;

			// The count is passed by reference, so the GET command sets it. After the call, the
			// loop reads pages 1 up to this count.
			int codesCount       = outputLength;
			const int firstPage  = 1; //Scanndy interface begins a 1_st CDD page
			int numPagesToGet    = firstPage;
			int emergencyCounter = 0;

			SCANNDYResult resultSetSCANNDYCommand = (SCANNDYResult)UnsafeNativeMethods.setSCANNDYCommand(_nameBuffer, CommandType.GET, ref codesCount, output, output);
			if (Environment.VerboseLogging) Gibraltar.Agent.Log.Verbose(string.Empty, "Called setSCANNDYCommand for Scanndy", "Resulting in status: \"{0}\"\n.", resultSetSCANNDYCommand);

			StringBuilder scanndyLog = new StringBuilder();
			if (resultSetSCANNDYCommand == SCANNDYResult.DR_Ok && codesCount > 0)
			{
				// The loop runs while numPagesToGet is at most codesCount. For example, a count of
				// 3 requests pages 1, 2 and 3, and the loop ends when the value reaches 4.
				while (!(codesCount < numPagesToGet))
				{
					byte[] b = new byte[129];

					SCANNDYResult resultGetSCANNDYDataResult = (SCANNDYResult)UnsafeNativeMethods.getSCANNDYData(_nameBuffer, firstPage, numPagesToGet, b);
					if (Environment.VerboseLogging) Gibraltar.Agent.Log.Verbose(string.Empty, "Called getSCANNDYData for Scanndy", "Resulting in: \"{0}\"\n.", resultGetSCANNDYDataResult);

					if (resultGetSCANNDYDataResult == SCANNDYResult.DR_Ok)
					{
						// The 129-byte buffer is decoded as UTF-8 and its NUL padding is removed.
						// Only text that contains ';' is kept, and then only the part between the
						// first and second ';'. Any other page is dropped.
						string resultString = Encoding.UTF8.GetString(b).Replace("\0", string.Empty);

						// Some FILO Codes start with [index;code]
						if (resultString.IndexOf(";") != -1)
						{
							scanndyLog.AppendLine(resultString.Split(';')[1]);
						}

						numPagesToGet += 1;
						emergencyCounter = 0;
					}
					else if (resultGetSCANNDYDataResult == SCANNDYResult.DR_Wait && emergencyCounter < 20)
					{
						Thread.Sleep(200);
						emergencyCounter += 1;
					}
					else
					{
						// Any other result, or running out of retries, moves past the last page
						// and ends the loop.
						numPagesToGet = codesCount + 1;
					}
				}
			}

			// The result holds one line per kept code. It is empty if GET failed or reported zero
			// codes.
			return scanndyLog.ToString();
		}
		#endregion
	}
}
