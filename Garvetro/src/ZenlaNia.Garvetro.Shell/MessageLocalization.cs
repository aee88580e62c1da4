using System.Resources;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// Messages by key, read from MessageLocalization.resx (in the UI culture where a translation
	/// exists). An unknown key yields the key itself.
	/// </summary>
	public static class MessageLocalization
	{
		static readonly ResourceManager ResourceManager = new ResourceManager(typeof(MessageLocalization));

		public static string GetMessage(string key)
		{
			return ResourceManager.GetString(key) ?? key;
		}
	}
}
