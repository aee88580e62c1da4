/*
 * Exposes the rows of an in-memory DataTable as records, rendering each row as numbered field
 * lines.
 */
using System.Text;
using System.Data;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.DataExchange
{
	public class DataTableFetchResultSet : IFetchResultSet
	{
		#region Variables

		DataTable	_dataTable;

		#endregion

		#region Constructors

		public DataTableFetchResultSet(DataTable dataTable)
		{
			_dataTable = dataTable;
		}

		#endregion

		#region Properties

		public int Count { get { return _dataTable.Rows.Count; } }

		#endregion

		#region Methods

		/// <summary>
		/// Fields are numbered by column position, not by name, so a row holding "A" and 7 becomes
		/// "£0:A\n£1:7\n". A DBNull cell prints as empty text.
		/// </summary>
		public string GetRecord(int index)
		{
			StringBuilder record = new StringBuilder();
			int i = 0;
			foreach(DataColumn column in _dataTable.Columns)
			{
				record.Append("£" + i.ToString() + ":" + _dataTable.Rows[index][column].ToString() + "\n");
				i++;
			}

			return record.ToString();
		}

		public Task<string> GetRecordAsync(int index, CancellationToken token)
		{
			return Task.FromResult(GetRecord(index));
		}

		#endregion
	}
}
