/*
 * Finds the value paired with a given property descriptor in a list of property-value pairs.
 */
using System.Linq;
using System.Collections.Generic;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro.Persistence
{
	internal static class PropertyValuesExtensions
	{
		public static object GetValue<T>(this List<PropertyValuePair<T>> propertyValues, GarvetroPropertyDescriptor<T> property)
		{
			// The first matching pair wins, and no match gives null.
			return propertyValues.Where(pair => pair.Property == property).Select( pair => pair.Value ).FirstOrDefault();
		}
	}
}
