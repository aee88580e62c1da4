using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using FenviRia.TurboDB;
using Xunit;

namespace Garvetro.Tests.TurboDB
{
	// The provider runs over the plain engine stand-in (stubs/TurboDBEngine), which opens sessions
	// but has no tables or SQL: commands and fills report that plainly.
	public class TurboDBProviderTests
	{
		// As the Bibliographix import uses it: open a database folder, run a statement, fill a
		// table through the adapter, close; a missing database fails on Open.
		[Fact]
		public void ConnectionCommandAndAdapterRunAndReportEngineErrors()
		{
			string folder = Path.Combine(Path.GetTempPath(), "TurboDBTest" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				var states = new List<ConnectionState>();
				using (var connection = new TurboDBConnection(folder))
				{
					connection.StateChange += (s, e) => states.Add(e.CurrentState);
					connection.Open();
					Assert.Equal(ConnectionState.Open, connection.State);

					using (var command = new TurboDBCommand("alter table data modify Autor VARCHAR(250) ", connection))
					{
						var error = Assert.Throws<TurboDBException>(() => command.ExecuteNonQuery());
						Assert.StartsWith("Preparing statement: alter table data", error.Message);
						Assert.Contains("engine", error.Message);
					}

					var dataTable = new DataTable();
					var dataAdapter = new TurboDBDataAdapter { SelectCommand = new TurboDBCommand("SELECT * FROM data", connection) };
					Assert.Throws<TurboDBException>(() => dataAdapter.Fill(dataTable));
					Assert.Equal(0, dataTable.Rows.Count);

					connection.Close();
					Assert.Equal(ConnectionState.Closed, connection.State);
				}
				Assert.Equal(new[] { ConnectionState.Open, ConnectionState.Closed }, states.ToArray());

				var missing = new TurboDBConnection(Path.Combine(folder, "missing.bx9"));
				var openError = Assert.Throws<TurboDBException>(() => missing.Open());
				Assert.Contains("Opening session", openError.Message);
				Assert.Contains("missing.bx9\" not found", openError.Message);
				Assert.Equal(ConnectionState.Closed, missing.State);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		// The connection string: keys in any case, quoted values unquoted, only "True" sets a flag,
		// and an unknown key is refused.
		[Fact]
		public void ConnectionStringKeepsItsRules()
		{
			var connection = new TurboDBConnection();
			connection.ConnectionString = "datasource=\"/tmp/db\";EXCLUSIVE=true;ReadOnly=yes;";
			Assert.Equal("DataSource=/tmp/db;Exclusive=True;ReadOnly=False", connection.ConnectionString);
			Assert.Throws<FormatException>(() => connection.ConnectionString = "Server=x");
		}

		// A command whose Prepare fails in the engine is left unprepared, so running it again
		// reports the engine's error again instead of "already prepared".
		[Fact]
		public void CommandThatFailedToPrepareRunsAgain()
		{
			using (var connection = new TurboDBConnection(Path.GetTempPath()))
			{
				connection.Open();
				using (var command = new TurboDBCommand("SELECT * FROM data", connection))
				{
					Assert.StartsWith("Preparing statement", Assert.Throws<TurboDBException>(() => command.ExecuteNonQuery()).Message);
					Assert.StartsWith("Preparing statement", Assert.Throws<TurboDBException>(() => command.ExecuteReader()).Message);
				}
			}
		}

		// An Open that the engine refuses leaves no session behind, so Open works once the
		// database is there.
		[Fact]
		public void FailedOpenCanBeRetried()
		{
			string folder = Path.Combine(Path.GetTempPath(), "TurboDBTest" + Guid.NewGuid().ToString("N"));
			try
			{
				using (var connection = new TurboDBConnection(folder))
				{
					Assert.Throws<TurboDBException>(() => connection.Open());
					Directory.CreateDirectory(folder);
					connection.Open();
					Assert.Equal(ConnectionState.Open, connection.State);
				}
			}
			finally
			{
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
		}

		// CreateDatabase reports an engine failure, and an open connection keeps its session.
		[Fact]
		public void CreateDatabaseReportsFailureAndKeepsOpenSession()
		{
			using (var connection = new TurboDBConnection(Path.GetTempPath()))
			{
				connection.Open();
				var error = Assert.Throws<TurboDBException>(() => connection.CreateDatabase(TurboDBDatabaseType.Directory));
				Assert.StartsWith("Creating database", error.Message);
				Assert.Equal(ConnectionState.Open, connection.State);
				using (var command = new TurboDBCommand("SELECT * FROM data", connection))
					Assert.StartsWith("Preparing statement", Assert.Throws<TurboDBException>(() => command.ExecuteNonQuery()).Message);
			}
		}

		// A reader that closes its connection may be closed and then disposed by a using block.
		[Fact]
		public void ReaderWithCloseConnectionClosesTwice()
		{
			var connection = new TurboDBConnection(Path.GetTempPath());
			connection.Open();
			using (var reader = new TurboDBDataReader(connection, 0, -1, CommandBehavior.CloseConnection))
			{
				reader.Close();
				Assert.Equal(ConnectionState.Closed, connection.State);
			}
		}

		// Update raises RowUpdating and RowUpdated with the command it runs for the row: the
		// insert command for an added row, the delete command for a deleted one.
		[Fact]
		public void RowUpdateEventsCarryTheCommandRunForTheRow()
		{
			using (var connection = new TurboDBConnection(Path.GetTempPath()))
			{
				connection.Open();
				var adapter = new TurboDBDataAdapter
				{
					InsertCommand = new TurboDBCommand("INSERT INTO data VALUES (:Id)", connection),
					DeleteCommand = new TurboDBCommand("DELETE FROM data WHERE Id = :Id", connection),
					UpdateCommand = new TurboDBCommand("UPDATE data SET Id = :Id", connection),
					ContinueUpdateOnError = true
				};
				var updating = new List<TurboDBCommand>();
				var updated = new List<TurboDBCommand>();
				adapter.RowUpdating += (s, e) => updating.Add(((TurboDBRowUpdatingEventArgs) e).Command);
				adapter.RowUpdated += (s, e) => updated.Add(((TurboDBRowUpdatedEventArgs) e).Command);

				var table = new DataTable("data");
				table.Columns.Add("Id", typeof(int));
				table.Rows.Add(1).AcceptChanges();
				table.Rows[0].Delete();
				table.Rows.Add(2);
				adapter.Update(table);

				Assert.Equal(new[] { adapter.DeleteCommand, adapter.InsertCommand }, updating.ToArray());
				Assert.Equal(new[] { adapter.DeleteCommand, adapter.InsertCommand }, updated.ToArray());
			}
		}

		// A view without an open record set has no rows, and finds none.
		[Fact]
		public void ViewWithoutRecordSetContainsNoRow()
		{
			var view = new TurboDBRecordSetView();
			Assert.Equal(0, view.Count);
			Assert.False(view.Contains(new object()));
			Assert.Equal(-1, view.IndexOf(new object()));
		}

		// A command needs an open connection before it is prepared.
		[Fact]
		public void CommandOnClosedConnectionIsRefused()
		{
			var command = new TurboDBCommand("SELECT * FROM data", new TurboDBConnection(Path.GetTempPath()));
			var error = Assert.Throws<TurboDBException>(() => command.ExecuteNonQuery());
			Assert.Equal("Open the connection before executing a command against it.", error.Message);
		}
	}
}
