/*
 * Renders each row of a worksheet-derived DataTable as lines of the form "£position:value\n", in
 * the same way as the DataTable result set.
 */
using System;
using System.Text;
using System.Data;
using System.Threading.Tasks;
using System.Threading;

namespace ZenlaNia.Garvetro.DataExchange
{
	internal class ExcelFetchResultSet : IFetchResultSet
	{
		#region Variables

		bool _firstLineIsHeader;

		StringBuilder   _recordStringBuilder;

		DataTable		_dataTable;

		#endregion

		#region Constructors

		public ExcelFetchResultSet(DataTable dataTable)
		{
			_dataTable = dataTable;
		}
		#endregion

		#region Properties

		public int Count { get { return _dataTable.Rows.Count; } }

		public bool FirstLineIsHeader
		{
			get { return _firstLineIsHeader; }
			set { _firstLineIsHeader = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// The builder is recreated on each call, so text from earlier calls never carries over. If
		/// reading a cell fails, for example because the index is past the last row, the exception
		/// goes to telemetry and the fields appended before the failure are returned instead.
		/// </summary>
		public string GetRecord(int index)
		{
			try
			{
				_recordStringBuilder = new StringBuilder();

				for(int i = 0; i < _dataTable.Columns.Count; i++)
				{
					_recordStringBuilder.Append(String.Format("£{0}:{1}\n", i.ToString(), _dataTable.Rows[ index ][ i ].ToString()));
				}
			}
			catch(Exception e)
			{
				ApplicationInsights.Telemetry.TrackException(e);
			}

			return _recordStringBuilder.ToString();
		}

		public Task<string> GetRecordAsync(int index, CancellationToken token)
		{
			return Task.FromResult(GetRecord(index));
		}

		#endregion
	}
}
