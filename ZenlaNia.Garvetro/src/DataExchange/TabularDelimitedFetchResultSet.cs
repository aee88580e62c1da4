/*
 * Holds delimited text lines and, on request, splits one into fields and renders them as numbered
 * field lines, treating the delimiter as a regular expression.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.DataExchange
{
	internal class TabularDelimitedFetchResultSet : IFetchResultSet
	{
		#region Variables

		string[] _records;
		string   _delimiter = String.Empty;

		#endregion

		#region Constructors

		public TabularDelimitedFetchResultSet(string[] records, string delimiter)
		{
			_records   = records;
			_delimiter = delimiter;
		}

		#endregion

		#region Properties

		public int Count { get { return _records.Length; } }

		#endregion

		#region Methods

		/// <summary>
		/// Because the delimiter is a regex pattern, metacharacters such as "|" must be escaped.
		/// With ";" the line "a;b;;c" gives "£0:a\n£1:b\n£2:\n£3:c\n", so empty fields keep their
		/// position.
		/// </summary>
		public string GetRecord(int index)
		{
			string   result = String.Empty;
			string[] record = Regex.Split(_records[ index ], _delimiter);
			int      i      = 0;

			foreach(string field in record)
			{
				result += String.Format("£{0}:{1}\n", i.ToString(), Regex.Replace(field, _delimiter, String.Empty));
				i++;
			}

			return result;
		}

		public Task<string> GetRecordAsync(int index, CancellationToken token)
		{
			return Task.FromResult(GetRecord(index));
		}

		#endregion
	}
}
