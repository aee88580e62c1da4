using System.Data;
using System.Data.Common;
namespace FenviRia.TurboDB {
	/// <summary>
	/// Provides data for the RowUpdated, TurboDBRowUpdatedEvent.
	/// This class cannot be inherited.
	/// </summary>
	public sealed class TurboDBRowUpdatedEventArgs : RowUpdatedEventArgs
	{
		private TurboDBDataAdapter turboDBDataAdapter = null;

		/// <summary>
		/// This constructor will create a new instance of the TurboDBRowUpdatedEventsArgs class.
		/// </summary>
		/// <param name="dataRow"></param>
		/// <param name="command"></param>
		/// <param name="statementType"></param>
		/// <param name="tableMapping"></param>
		/// <param name="adapter"></param>
		public TurboDBRowUpdatedEventArgs(	DataRow dataRow, 
			IDbCommand command, 
			StatementType statementType,
			DataTableMapping tableMapping,
			TurboDBDataAdapter adapter) : base (dataRow, command, statementType, tableMapping)
		{
			// The adapter that raised the event is kept.
			this.turboDBDataAdapter = adapter;
		}

		/// <summary>
		/// Gets the TurboDBCommand that was executed at Update
		/// </summary>
		public TurboDBCommand Command
		{	get { return base.Command as TurboDBCommand; }	}
	}
}
