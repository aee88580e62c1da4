using System;
using System.Linq;

namespace ZenlaNia
{
	/// <summary>The switches of the program's command line ("/log" or "-log", case ignored).</summary>
	public static class CommandLineArgs
	{
		/// <summary>/log: extended logging and the offers that go with it (e.g. repairing a project).</summary>
		public static bool Log => Has("log");

		/// <summary>/sasinternal: the internal tools of the makers.</summary>
		public static bool SasInternal => Has("sasinternal");

		static bool Has(string name)
		{
			return System.Environment.GetCommandLineArgs().Skip(1)
				.Any(arg => (arg.StartsWith("/") || arg.StartsWith("-")) && arg.TrimStart('/', '-').Equals(name, StringComparison.OrdinalIgnoreCase));
		}
	}
}
