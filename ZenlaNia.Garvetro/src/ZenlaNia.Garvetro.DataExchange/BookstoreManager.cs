using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ZenlaNia.Garvetro.BackOffice;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>The bookstores the back office lists (<see cref="GarvetroEngine.BookstoreManager"/>).</summary>
	public class BookstoreManager
	{
		List<Bookstore> _bookstoreList;

		/// <summary>
		/// The back office's bookstores (its Bookstore controller, asked with the same name/culture query as the
		/// OpenURL list), read once; none, and asked again next time, while it cannot be reached.
		/// </summary>
		public IEnumerable<Bookstore> BookstoreList
		{
			get
			{
				if (_bookstoreList != null) return _bookstoreList;
				var bookstores = AsyncHelper.RunSync(() => new ServiceManager(ControllerType.Bookstore).RunQueryAsync<Bookstore>(new OpenUrlInfoQuery(), CancellationToken.None));
				if (bookstores == null) return Enumerable.Empty<Bookstore>();
				return _bookstoreList = bookstores.ToList();
			}
		}
	}
}
