using System;
using System.IO;
using System.Linq;
using System.Threading;
using ZenlaNia.Garvetro.DataExchange;

namespace ZenlaNia.Garvetro.Shell
{
	// The picker's text imports through the engine's transformers: left out of the build with Program.Engine.cs (see the
	// Remove lines in Garvetro.csproj).
	internal partial class GarvetroCommunicationWindow
	{
		/// <summary>A hunter's records in the format it names (e.g. RIS): the transformer of that name (or file name) reads them.</summary>
		partial void ImportText(Project project, string format, string text, ref Reference imported)
		{
			var transformer = Program.Engine.TransformerManager.AllTransformers.FirstOrDefault(item => item != null && format.Length > 0 &&
				(string.Equals(item.Name, format, StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetFileNameWithoutExtension(item.FileName ?? string.Empty), format, StringComparison.OrdinalIgnoreCase)))
				?? throw new NotSupportedException("No transformer reads the picker's records (" + format + ").");
			using (var importer = new Importer(new FetcherFactory().Create(transformer, new FileImportDataExchangeProperty { Content = text }), project))
			{
				// The picker waits while the project's window holds on in a progress window: the import runs on the program's thread.
				GenericProgressDialog.RunTask(Program.ActiveProjectShellForm, () => importer.StartAsync(CancellationToken.None)).GetAwaiter().GetResult();
				imported = importer.References.LastOrDefault();
			}
		}
	}
}
