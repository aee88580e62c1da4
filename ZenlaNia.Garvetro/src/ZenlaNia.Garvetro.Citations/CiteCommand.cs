namespace ZenlaNia.Garvetro.Citations
{
	/// <summary>
	/// A LaTeX citation command that placeholders are written with when they go into a TeX editor
	/// (<see cref="AddressableTextEditor.InsertPlaceholders"/>), such as \cite, \citep or \parencite.
	/// </summary>
	public class CiteCommand
	{
		/// <summary>The command's name without the backslash, e.g. "cite".</summary>
		public string Name { get; set; } = "cite";

		/// <summary>Whether it is the command in use (<see cref="Settings.LaTeXCiteCommandCollection.ActiveTeXCommand"/>).</summary>
		public bool IsActive { get; set; }

		/// <summary>
		/// The command with the (comma-separated) BibTeX keys, e.g. "\citep{Mann1924,Roe1999}"; a placeholder of the user's
		/// own, where one is given, stands instead of it.
		/// </summary>
		public string Format(string bibTeXKeys, string overridingPlaceholder)
		{
			if (!string.IsNullOrEmpty(overridingPlaceholder)) return overridingPlaceholder;
			return "\\" + Name + "{" + bibTeXKeys + "}";
		}
	}
}
