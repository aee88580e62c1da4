namespace ZenlaNia.Garvetro.Citations
{
	partial class LaTeXDocument
	{
		/// <param name="engine">The engine whose settings (the TeX project folder) the publication works with.</param>
		public LaTeXDocument(GarvetroEngine engine, string fileName) : this(fileName)
		{
			Engine = engine;
		}

		public GarvetroEngine Engine { get; private set; }
	}
}
