using System;
using System.Globalization;

namespace ZenlaNia.Resources
{
	/// <summary>Texts that are put together from the resources.</summary>
	public static class ResourceHelper
	{
		/// <summary>
		/// The display name of an enum value: the Enums resource "&lt;Type&gt;_&lt;Member&gt;" in the given culture (default: the
		/// current UI culture); the member name where there is none.
		/// </summary>
		public static string GetEnumName(Enum value, CultureInfo culture = null)
		{
			if (value == null) return null;
			return Enums.ResourceManager.GetString($"{value.GetType().Name}_{value}", culture ?? CultureInfo.CurrentUICulture) ?? value.ToString();
		}

		/// <summary>The caption of an import progress step: the name of the entities (by its property id, e.g. "Categories") being imported.</summary>
		public static string ImportProgressStatusChangedCaption(string propertyId)
		{
			var name = Entities.ResourceManager.GetString(propertyId, Entities.Culture) ?? propertyId;
			return Strings.ImportProgressStatusChangedCaption.FormatString(name);
		}
	}
}
