using System;
using System.Configuration;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Garvetro.Tests
{
	static class AppConfiguration
	{
		/// <summary>
		/// Keeps the test assembly's configuration (App.config: SqlCommandTimeout, which opening a project reads) for all
		/// tests. Under Mono the first use of System.Web's HttpRuntime (HttpUtility.UrlEncode with an encoding, as a
		/// catalogue search's SearchTerm calls it) puts a web configuration system in place, which in an AppDomain other
		/// than the first, as the test runner's, has no appSettings (the program runs in its first one and keeps them).
		/// Here that happens once, before any test, and the client configuration is put back.
		/// </summary>
		[ModuleInitializer]
		internal static void Keep()
		{
			if (Type.GetType("Mono.Runtime") == null) return;
			_ = ConfigurationManager.AppSettings;
			var field = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
			var client = field?.GetValue(null);
			var httpRuntime = Type.GetType("System.Web.HttpRuntime, System.Web, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
			if (client == null || httpRuntime == null) return;
			RuntimeHelpers.RunClassConstructor(httpRuntime.TypeHandle);
			field.SetValue(null, client);
		}
	}
}

namespace System.Runtime.CompilerServices
{
	/// <summary>The attribute that C# reads for a module initializer; .NET Framework 4.8 does not have it.</summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = false)]
	sealed class ModuleInitializerAttribute : Attribute { }
}
