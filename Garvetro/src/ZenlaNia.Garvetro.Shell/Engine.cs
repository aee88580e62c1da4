namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// How the Shell's code is hosted. Inside Program the name Engine still means Program.Engine
	/// (a member comes before a type), so this class hides it nowhere.
	/// </summary>
	public static class Engine
	{
		/// <summary>
		/// True when the desktop program started the engine: then the program's add-ins sit next to
		/// it. False when the Shell runs without it (e.g. hosted by the Word add-in), where they come
		/// from the shared application folder.
		/// </summary>
		public static bool DesktopMode => Program.Engine != null && Program.Engine.EngineType != GarvetroEngineType.WordAddIn;
	}
}
