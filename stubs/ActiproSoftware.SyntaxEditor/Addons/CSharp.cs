// Stand-in for Actipro SyntaxEditor's C# and .NET add-ons: the C# language marker and the project resolver
// holding the assemblies the editor's code resolves against.
using System.Collections.Generic;

namespace ActiproSoftware.SyntaxEditor.Addons.CSharp
{
	public class CSharpSyntaxLanguage : SyntaxLanguage { }
}

namespace ActiproSoftware.SyntaxEditor.Addons.DotNet.Dom
{
	public class DotNetProjectResolver
	{
		readonly List<string> _externalReferences = new List<string>();

		/// <summary>The folder where resolved assembly information is cached.</summary>
		public string CachePath { get; set; }

		public IEnumerable<string> ExternalReferences => _externalReferences;

		public void AddExternalReference(string path) => _externalReferences.Add(path);

		public void AddExternalReferenceForMSCorLib() => _externalReferences.Add(typeof(object).Assembly.Location);

		public void AddExternalReferenceForSystemAssembly(string name) => _externalReferences.Add(name);

		public void RemoveExternalReference(string reference) => _externalReferences.Remove(reference);
	}
}
