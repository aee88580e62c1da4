/*
 * Exposes the cursor as a public reader whose constructor opens the handle, and adds foreach
 * support. The enumerator's Reset marks the cursor fresh so the next MoveNext starts again at the
 * first record. MoveNext is the cursor's Read, and Current builds a new array of the row's values
 * on each access.
 */
using System.Data;
using System.Data.Common;
using System.Collections;

namespace FenviRia.TurboDB
{
	[System.ComponentModel.LicenseProvider(typeof(TurboDBLicenseProvider))]
	public sealed class TurboDBDataReader : TurboDBCursor, IDataReader, IEnumerable
	{
		public TurboDBDataReader(TurboDBConnection connection, short aTableHdl, int recordsAffected, CommandBehavior commandBehavior) {
			Open(connection, aTableHdl, recordsAffected, commandBehavior);
		}

		public IEnumerator GetEnumerator() {
			return new TurboDBCursorEnumerator(this);
		}
	}

	public sealed class TurboDBCursorEnumerator : IEnumerator
	{
		private TurboDBCursor cursor;

		// Avoids new so only TurboDB classes can instantiate this class.
		internal TurboDBCursorEnumerator(TurboDBCursor cursor) {
			this.cursor = cursor;
			Reset();
		}

		public object Current {
			get {
				object[] entry = new object[cursor.FieldCount];
				cursor.GetValues(entry);
				return entry;
			}
		}

		public void Reset() {
			cursor.Fresh = true;
		}

		public bool MoveNext() {
			return cursor.Read();
		}
	}
}
