using System.Data;
using System.Data.Common;
namespace FenviRia.TurboDB {
	/// <summary>
	/// Provides the data for the RowUpdating, TurboDbRowUpdatingEvent.
	/// This class cannot be inherited.
	/// </summary>
	public sealed class TurboDBRowUpdatingEventArgs : RowUpdatingEventArgs
	{
		/// <summary>
		/// Keeps the adapter that raised the event.
		/// </summary>
		private TurboDBDataAdapter turboDBDataAdapter = null;

		/// <summary>
		/// Wird von TurboDButtom intern benötigt.
		/// </summary>
		internal TurboDBRowUpdatingEventArgs(DataRow dataRow,
			IDbCommand command,
			StatementType statementType,
			DataTableMapping tableMapping,
			TurboDBDataAdapter adapter) : 
		base (dataRow, command, statementType, tableMapping)
		{	this.turboDBDataAdapter = adapter; }

		/// <summary>
		/// Gibt den Befehl, der am Server ausgeführt wurde zurück.
		/// </summary>
		public TurboDBCommand Command
		{	get { return base.Command as TurboDBCommand;	} }
	}
}
