using System;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// Fixes issues with static ids in a project derived from a template. Its callers run it only when
	/// the fix was created beforehand (they test DesktopProjectConfiguration._staticIdFix), and no line of
	/// the program creates it, so the repair itself is not part of this build.
	/// </summary>
	internal class StaticIdFix
	{
		readonly DesktopProjectConfiguration _configuration;

		public StaticIdFix(DesktopProjectConfiguration configuration)
		{
			_configuration = configuration;
		}

		public Task ExecuteForDatabase(DbConnection connection, CancellationToken cancellationToken)
		{
			throw new NotSupportedException("The static-id repair of projects derived from a template is not part of this build.");
		}

		public Task ExecuteForCloud(CancellationToken cancellationToken)
		{
			throw new NotSupportedException("The static-id repair of projects derived from a template is not part of this build.");
		}
	}
}
