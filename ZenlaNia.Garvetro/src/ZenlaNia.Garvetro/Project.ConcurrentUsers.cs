using System;
using System.Threading;
using ZenlaNia.ApplicationInsights;
using DatabaseType = System.Data.DatabaseType;

namespace ZenlaNia.Garvetro
{
	public sealed partial class Project
	{
		/// <summary>How often the user's row in the database server's ProjectUser table is renewed (SqlServerInfo lists the users seen in the last two minutes).</summary>
		static readonly TimeSpan ConcurrentUserInfoInterval = TimeSpan.FromMinutes(1);

		Timer _concurrentUserInfoTimer;

		/// <summary>True while unsaved changes of an earlier session are kept in the restore change map.</summary>
		public bool RestoreChangeMapExists => PersistenceManager.RestoreManager.RestoreChangeMapExists;

		/// <summary>
		/// Starts telling the database server, now and every minute until the project is disposed, that the
		/// user works in this project, with whether the user takes a concurrent licence (no per-seat entry).
		/// Only a project on a SQL Server has such a table; for the others nothing is written.
		/// </summary>
		public void StartConcurrentUserInfoTimer()
		{
			if (_concurrentUserInfoTimer != null || PersistenceManager.DatabaseType != DatabaseType.SqlServer) return;

			_concurrentUserInfoTimer = new Timer(_ => UpdateConcurrentUserInfo(), null, TimeSpan.Zero, ConcurrentUserInfoInterval);
			Disposed += (sender, e) => _concurrentUserInfoTimer?.Dispose();
		}

		void UpdateConcurrentUserInfo()
		{
			try
			{
				using (var connection = PersistenceManager.CreateAndOpenConnection())
				using (var command = connection.CreateCommand())
				{
					command.CommandText =
						"merge Garvetro6.ProjectUser as target using (select SUSER_SNAME() as UserId, @ProjectName as ProjectName) as source " +
						"on target.UserId = source.UserId and target.ProjectName = source.ProjectName " +
						"when matched then update set LastAccess = SYSDATETIME() " +
						"when not matched then insert (UserId, ProjectName, Concurrent, LastAccess) values (source.UserId, source.ProjectName, " +
						"case when exists (select 1 from Garvetro6.GarvetroUser where PrincipalId = DATABASE_PRINCIPAL_ID() and PerSeat = 1) then 0 else 1 end, SYSDATETIME());";
					var parameter = command.CreateParameter();
					parameter.ParameterName = "@ProjectName";
					parameter.Value = PersistenceManager.Schema ?? Name ?? string.Empty;
					command.Parameters.Add(parameter);
					command.ExecuteNonQuery();
				}
			}
			catch (Exception exception)
			{
				// A server without the table, or one that is not reachable, leaves the user out of the list; the work goes on.
				Telemetry.TrackException(exception);
			}
		}
	}
}
