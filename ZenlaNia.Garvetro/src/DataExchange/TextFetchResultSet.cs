/*
 * Holds text records that are already split and hands them out unchanged by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace ZenlaNia.Garvetro.DataExchange
{
	public class TextFetchResultSet : IFetchResultSet
	{
		#region Variables

		int _count;
		IEnumerable<string> _records;

		#endregion
		#region Constructors
		public TextFetchResultSet(IEnumerable<string> records)
		{
			_records = records;
			// The count is taken once, here, so later changes to a list passed in do not update
			// Count; a null sequence gives zero.
			_count =  records != null ? records.Count() : 0;
		}
		#endregion

		#region Properties

		public int Count { get { return _count;  } }

		#endregion

		#region Methods
		/// <summary>
		/// For sequences without indexed access, ElementAt walks from the start on every call.
		/// </summary>
		public string GetRecord(int index)
		{
			return _records.ElementAt(index);
		}

		public Task<string> GetRecordAsync(int index, CancellationToken token)
		{
			return Task.FromResult(GetRecord(index));
		}

		#endregion
	}
}
