using System.ComponentModel;
using System.Data;
namespace FenviRia.TurboDB
{
	/// <summary>
	/// This class is not supported yet.
	/// </summary>
	[ToolboxItem(false)]
	public sealed class TurboDBCommandBuilder : Component 
	{
		/// <summary>
		/// Every member of this class delegates to the implementation object, which holds all the
		/// state.
		/// </summary>
		private TurboDBCommandBuilderImpl implementation;

		/// <summary>
		/// Initializes a new instance of the TurboDBCommandBuilder class.
		/// </summary>
		public TurboDBCommandBuilder() 
		{
			implementation = new TurboDBCommandBuilderImpl();
		}

		/// <summary>
		/// Initializes a new instance of the TurboDBCommandBuilder class.
		/// </summary>
		/// <param name="dataAdapter"></param>
		public TurboDBCommandBuilder(IDbDataAdapter dataAdapter) 
		{
			implementation = new TurboDBCommandBuilderImpl();
			// Only a TurboDBDataAdapter is accepted; any other adapter throws InvalidCastException
			// here.
			implementation.RegisterDataAdapter((TurboDBDataAdapter) dataAdapter);
		}

		/// <summary>
		/// Gets or sets a TurboDBDataAdapter object for which SQL statements are automatically generated.
		/// </summary>
		public TurboDBDataAdapter DataAdapter 
		{
			get { return implementation.DataAdapter;}
			set	{ implementation.DataAdapter = value; }
		}

		/// <summary>
		/// This method is not supported yet.
		/// </summary>
		/// <param name="command"></param>
		public static void DeriveParameters(TurboDBCommand command) 
		{
			// Has no effect; the parameters of the command are left unchanged.
			return;
		}

		/// <summary>
		/// Retrieves a deleting TurboDBCommand object.
		/// </summary>
		/// <returns>A TurboDBCommand</returns>
		public TurboDBCommand GetDeleteCommand() 
		{
			return implementation.GetDeleteCommand();
		}

		/// <summary>
		/// Retrieves an inserting TurboDBCommand object.
		/// </summary>
		/// <returns>An instance of the TurboDBCommand class.</returns>
		public TurboDBCommand GetInsertCommand() 
		{
			return implementation.GetInsertCommand();
		}

		/// <summary>
		/// Retrieves an updating TurboDBCommand object.
		/// </summary>
		/// <returns>A TurboDBCommand object.</returns>
		public TurboDBCommand GetUpdateCommand() 
		{
			return implementation.GetUpdateCommand();
		}

		/// <summary>
		/// Refreshes the database schema and information about stored procedure or tables parameters.
		/// </summary>
		public void RefreshSchema() 
		{
			implementation.RefreshSchema();
		}

		/// <summary>
		/// Disposes the object.
		/// </summary>
		/// <param name="disposing">If True, the object gets disposed.</param>
		protected override void Dispose(bool disposing) 
		{
			// The implementation is disposed before the base component so that it is released
			// while the builder is still in a valid state.
			if (implementation != null)
				implementation.Dispose();

			base.Dispose (disposing);
		}

		/// <summary>
		/// Returns the implementation class.
		/// </summary>
		internal TurboDBCommandBuilderImpl Implementation
		{	get { return implementation; } }
	}
}
