using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using Microsoft.Office.Interop.Word;

namespace ZenlaNia.Garvetro.WordAddIn.Interop
{
	/// <summary>
	/// Word document operations of the add-in: placeholder fields, macros and custom document properties (COM: only with Word).
	/// </summary>
	public static class DocumentUtility
	{
		/// <summary>
		/// Inserts an ADDIN field with <paramref name="code"/> inside a content control at <paramref name="range"/>;
		/// null if the macro failed (see <see cref="VBABridge.LastException"/>).
		/// </summary>
		public static WordField AddGarvetroPlaceholderField(Document document, Range range, string code)
		{
			var field = VBABridge.Run<Field>(document, WordMacro.AddGarvetroPlaceholderField, range, code);
			return field == null ? null : new WordField(field);
		}

		public static T RunMacro<T>(Document document, WordMacro macro, params object[] arguments)
		{
			return VBABridge.Run<T>(document, macro, arguments);
		}

		public static bool HasDocumentPropery(Document document, DocumentPropertyType type)
		{
			return FindDocumentProperty(document, type) != null;
		}

		/// <summary>The value of the custom property, converted to <typeparamref name="T"/>; default if the document has none.</summary>
		public static T GetDocumentProperty<T>(Document document, DocumentPropertyType type)
		{
			var property = FindDocumentProperty(document, type);
			if (property == null) return default(T);
			var value = property.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, property, null);
			return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}

		/// <summary>The custom document property named after <paramref name="type"/> (late bound, as Office's property objects are).</summary>
		static object FindDocumentProperty(Document document, DocumentPropertyType type)
		{
			if (!(document.CustomDocumentProperties is IEnumerable properties)) return null;
			foreach (var property in properties)
			{
				var name = property.GetType().InvokeMember("Name", BindingFlags.GetProperty, null, property, null) as string;
				if (name == type.ToString()) return property;
			}
			return null;
		}
	}
}
