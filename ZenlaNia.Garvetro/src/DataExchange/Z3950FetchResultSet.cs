/*
 * Wraps a native Z3950 result-set handle. It reads the set's size once at construction and fetches
 * each record from native code only when first requested. The object owns the handle: Dispose or
 * the finalizer destroys it and sets it to zero, which is what IsDisposed reports.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.ApplicationInsights;

namespace ZenlaNia.Garvetro.DataExchange
{
	public class Z3950FetchResultSet : IFetchResultSet,IDisposable
	{
		#region Variables

		private uint              _count;
		private IntPtr            _resultSet;
		/// <summary>
		/// This array has one slot per record; a slot stays null until that record is first read.
		/// </summary>
		private Z3950Record[]     _records;

		private int               _textFormat            = 65001;
		private ImportRecordFormat _importRecordSyntax    = ImportRecordFormat.Usmarc;
		private SubEncoding       _subEncoding;

		#endregion

		#region Constructors

		internal Z3950FetchResultSet(IntPtr resultSet, ImportRecordFormat importRecordSyntax, int textFormat, SubEncoding subEncoding)
		{
			_resultSet			= resultSet;
			_importRecordSyntax = importRecordSyntax;
			_textFormat			= textFormat;
			_subEncoding        = subEncoding;
			CreateResultSet();
		}

		#endregion

		#region Properties

		public int Count { get { return (int)_count; } }

		public bool IsDisposed { get { return _resultSet == IntPtr.Zero; } }

		#endregion

		#region Methods

		[HandleProcessCorruptedStateExceptions]
		public string GetRecord(int index)
		{
			// An index at or past the count gives null, while a negative index fails inside the
			// try and is logged and rethrown wrapped in Exception.
			if(index >= _records.Length)
				return null;

			try
			{
				if(_records[ index ] == null)
				{
					IntPtr recordPtr;

					if(Environment.Is64BitProcess)
						recordPtr = NativeMethods.GetRecordX64(_resultSet, index);
					else recordPtr = NativeMethods.GetRecordX86(_resultSet, index);

					_records[ index ] = new Z3950Record(recordPtr, _importRecordSyntax);
				}

				return _records[ index ].ToString(_textFormat, _subEncoding, ImportRecordFormat.None);
			}
			catch(Exception e)
			{
				ApplicationInsights.Telemetry.TrackException(e, SeverityLevel.Error);
				throw new Exception(e.Message, e);
			}
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		[HandleProcessCorruptedStateExceptions]
		void Dispose(bool disposing)
		{
			if(IsDisposed)
				return;

			try
			{
				if(Environment.Is64BitProcess)
					NativeMethods.DestroyResultsetX64(_resultSet);
				else NativeMethods.DestroyResultsetX86(_resultSet);

				_resultSet = IntPtr.Zero;
			}
			catch { _resultSet = IntPtr.Zero; }
		}

		#endregion

		#region Private Methods

		[HandleProcessCorruptedStateExceptions]
		private void CreateResultSet()
		{
			try
			{
				if(Environment.Is64BitProcess)
					_count = NativeMethods.GetCountX64(_resultSet);
				else _count = NativeMethods.GetCountX86(_resultSet);
			}
			catch(Exception e)
			{
				ApplicationInsights.Telemetry.TrackException(e, SeverityLevel.Error);
				_count = 0;
			}

			// If reading the count failed, the array is empty and every GetRecord returns null.
			// For example, a count of 25 gives slots 0 to 24, and index 25 returns null.
			_records = new Z3950Record[ _count ];
		}
		#endregion

		#region IFetchResultSet Members

		[HandleProcessCorruptedStateExceptions]
		public Task<string> GetRecordAsync(int index, CancellationToken token)
		{
			return Task.FromResult(GetRecord(index));
		}

		#endregion

		~Z3950FetchResultSet()
		{
			Dispose(false);
		}
	}
}
