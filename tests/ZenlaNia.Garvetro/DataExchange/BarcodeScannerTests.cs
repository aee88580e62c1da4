using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZenlaNia.Garvetro.DataExchange;

namespace Garvetro.Tests.DataExchange
{
	// With no scanner attached, the automatic search tries every port, reports each, and finds none; reading and
	// clearing get nothing.
	public class BarcodeScannerTests
	{
		class Recorder : IProgress<PercentageAndTextProgressInfo>
		{
			public readonly List<PercentageAndTextProgressInfo> Reports = new List<PercentageAndTextProgressInfo>();
			public void Report(PercentageAndTextProgressInfo value) => Reports.Add(value);
		}

		[Theory]
		[InlineData(BarcodeScannerType.Opticon2001)]
		[InlineData(BarcodeScannerType.Scanndy)]
		public void AutoConnectTriesAllPortsAndFindsNoScanner(BarcodeScannerType type)
		{
			var scanner = BarcodeScannerFactory.Create(type);
			var progress = new Recorder();

			Assert.False(scanner.AutoConnect(progress, CancellationToken.None));
			// -1 marks that no port is held after the search.
			Assert.Equal(-1, scanner.Port);
			// Every port tried reports progress, and the last of the 200 reports stays at 99, not
			// 100.
			Assert.Equal(200, progress.Reports.Count);
			Assert.Equal(99, progress.Reports[199].Percentage);
			// Without a connection, reading gives an empty string, not null, and clearing and
			// disconnecting must not throw.
			Assert.Equal(string.Empty, scanner.ReadData());
			scanner.Clear();
			scanner.Disconnect();
		}
	}
}
