namespace ZenlaNia.Resources
{
	/// <summary>The texts of TeX.resx, read by key in the current UI culture (or <see cref="Culture"/>).</summary>
	public class TeX : ResourceTexts<TeX>
	{
		public static string FormulaSize1 => ResourceManager.GetString("FormulaSize1", Culture);
		public static string FormulaSize2 => ResourceManager.GetString("FormulaSize2", Culture);
		public static string FormulaSize3 => ResourceManager.GetString("FormulaSize3", Culture);
		public static string FormulaSize4 => ResourceManager.GetString("FormulaSize4", Culture);
		public static string FormulaSize5 => ResourceManager.GetString("FormulaSize5", Culture);
	}
}
