using System;
using System.ComponentModel;
using Microsoft.Win32;

namespace ZenlaNia
{
	/// <summary>Settings that an administrator puts into the machine's registry.</summary>
	public static class RegistryUtility
	{
		/// <summary>
		/// The value of <paramref name="valueName"/> under HKEY_LOCAL_MACHINE\<paramref name="keyPath"/>, converted to T (enums by name
		/// or number, bools also from 0/1); <paramref name="defaultValue"/> where the key or value is missing or can't be converted.
		/// </summary>
		public static T GetFromRegistryOrDefault<T>(string keyPath, string valueName, T defaultValue = default)
		{
			object value;
			try
			{
				using (var key = Registry.LocalMachine.OpenSubKey(keyPath, false))
					value = key?.GetValue(valueName);
			}
			catch (Exception e) when (e is System.Security.SecurityException || e is UnauthorizedAccessException || e is System.IO.IOException)
			{
				return defaultValue;
			}
			if (value == null) return defaultValue;
			if (value is T typed) return typed;

			try
			{
				var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
				var text = value.ToString().Trim();
				if (type.IsEnum) return (T)Enum.Parse(type, text, true);
				if (type == typeof(bool) && int.TryParse(text, out var number)) return (T)(object)(number != 0);
				return (T)TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is NotSupportedException || e is InvalidCastException)
			{
				return defaultValue;
			}
		}
	}
}
