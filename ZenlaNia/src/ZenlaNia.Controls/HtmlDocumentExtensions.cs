using System;
using System.Linq;
using System.Windows.Forms;

namespace ZenlaNia.Controls
{
	/// <summary>Edits of the page shown in a <see cref="WebBrowserEx"/>.</summary>
	public static class HtmlDocumentExtensions
	{
		// The browser names the class attribute "className".
		const string ClassAttribute = "className";

		public static void RemoveAllScriptTags(this HtmlDocument document) => RemoveAll(document, "script");

		public static void RemoveAllIFrames(this HtmlDocument document) => RemoveAll(document, "iframe");

		static void RemoveAll(HtmlDocument document, string tagName)
		{
			foreach (var element in document.GetElementsByTagName(tagName).Cast<HtmlElement>().ToList())
				element.OuterHtml = string.Empty;
		}

		/// <summary>Gives the element the class <paramref name="className"/> beside the classes it has.</summary>
		public static void SetClass(this HtmlElement element, string className)
		{
			var classes = GetClasses(element);
			if (!classes.Contains(className)) element.SetAttribute(ClassAttribute, string.Join(" ", classes.Concat(new[] { className })));
		}

		/// <summary>Takes the class <paramref name="className"/> from the element.</summary>
		public static void RemoveClass(this HtmlElement element, string className)
		{
			var classes = GetClasses(element);
			if (classes.Contains(className)) element.SetAttribute(ClassAttribute, string.Join(" ", classes.Where(c => c != className)));
		}

		static string[] GetClasses(HtmlElement element) =>
			(element.GetAttribute(ClassAttribute) ?? string.Empty).Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
	}
}
