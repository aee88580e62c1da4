using System.Data;

namespace System.Transactions
{
	/// <summary>
	/// Creates the transaction scopes that the persistence code runs its connections in.
	/// </summary>
	public static class SasTransaction
	{
		/// <summary>
		/// Opens a scope that async code can flow across awaits (where the runtime can). SQLite knows only serialized
		/// transactions, so an unspecified level becomes Serializable there; SQL Server gets
		/// ReadCommitted when none is given.
		/// </summary>
		public static TransactionScope CreateTransactionScope(DatabaseType databaseType, TransactionScopeOption scopeOption, IsolationLevel isolationLevel)
		{
			if (isolationLevel == IsolationLevel.Unspecified)
			{
				isolationLevel = databaseType == DatabaseType.SqlServer ? IsolationLevel.ReadCommitted : IsolationLevel.Serializable;
			}
			else if (databaseType == DatabaseType.Sqlite && isolationLevel != IsolationLevel.ReadUncommitted)
			{
				isolationLevel = IsolationLevel.Serializable;
			}

			// An inner scope must ask for the level of the ambient transaction it joins.
			if (scopeOption == TransactionScopeOption.Required && Transaction.Current != null)
			{
				isolationLevel = Transaction.Current.IsolationLevel;
			}

			var options = new TransactionOptions
			{
				IsolationLevel = isolationLevel,
				Timeout = TransactionManager.MaximumTimeout
			};
			try
			{
				return new TransactionScope(scopeOption, options, TransactionScopeAsyncFlowOption.Enabled);
			}
			catch (NotImplementedException)
			{
				// Mono has no async flow; its scopes stay on the thread that opened them. SQLite's provider completes its
				// async calls on that thread. SqlClient's go on on another one, where disposing the scope throws "Transaction.Current
				// has changed" in place of the error that ended the work: SQL Server work runs without an ambient transaction there.
				return databaseType == DatabaseType.SqlServer ? new TransactionScope(TransactionScopeOption.Suppress) : new TransactionScope(scopeOption, options);
			}
		}
	}
}
