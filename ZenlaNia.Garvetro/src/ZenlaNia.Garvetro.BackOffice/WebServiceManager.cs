using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ZenlaNia.Garvetro.DataExchange;

namespace ZenlaNia.Garvetro.BackOffice
{
	/// <summary>The lists that the back office serves to the program's dialogs (<see cref="GarvetroEngine.WebServiceManager"/>).</summary>
	public class WebServiceManager
	{
		/// <summary>The OpenURL link resolvers the back office lists (its OpenUrl controller); none when it cannot be reached.</summary>
		public IEnumerable<OpenUrl> GetOpenUrlList()
		{
			return AsyncHelper.RunSync(() => new ServiceManager(ControllerType.OpenUrl).RunQueryAsync<OpenUrl>(new OpenUrlInfoQuery(), CancellationToken.None))
				?? Enumerable.Empty<OpenUrl>();
		}
	}
}
