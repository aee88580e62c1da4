// Plain stand-in for the TurboDB vendor's private ADO.NET provider build (ThirdPartyAssemblyPrivate*),
// which BibliographixImport falls back to for databases of Bibliographix versions before 6. That
// provider runs on the vendor's native engine of the old file format, which is not rebuilt: opening
// a database fails with a plain message, which the import logs before it goes on without rows.
// Only the members that BibliographixImport calls.
using System;
using System.Data;

namespace FenviRia.TurboDB
{
	public sealed class ThirdPartyAssemblyPrivateConnection : IDisposable
	{
		public ThirdPartyAssemblyPrivateConnection(string databasePath)
		{
			DatabasePath = databasePath;
		}

		public string DatabasePath { get; }

		public void Open()
		{
			throw new NotSupportedException("The database engine of Bibliographix versions before 6 is not available: " + DatabasePath);
		}

		public void Close()
		{
		}

		public void Dispose() => Close();
	}

	public sealed class ThirdPartyAssemblyPrivateCommand
	{
		public ThirdPartyAssemblyPrivateCommand(string commandText, ThirdPartyAssemblyPrivateConnection connection)
		{
			CommandText = commandText;
			Connection = connection;
		}

		public string CommandText { get; }

		public ThirdPartyAssemblyPrivateConnection Connection { get; }
	}

	public sealed class ThirdPartyAssemblyPrivateDataAdapter
	{
		public ThirdPartyAssemblyPrivateCommand SelectCommand { get; set; }

		public int Fill(DataTable dataTable)
		{
			SelectCommand.Connection.Open();
			return 0;
		}
	}
}
