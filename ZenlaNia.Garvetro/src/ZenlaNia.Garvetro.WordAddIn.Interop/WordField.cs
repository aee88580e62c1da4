using System.Collections.Generic;
using Microsoft.Office.Interop.Word;

namespace ZenlaNia.Garvetro.WordAddIn.Interop
{
	/// <summary>
	/// A field of a Word document with the code and tag last read or written, so they can be compared
	/// without asking Word again.
	/// </summary>
	public class WordField
	{
		public WordField(Field field)
		{
			Field = field;
			if (field == null) return;
			Code = field.Code?.Text;
			StoryType = field.Result?.StoryType ?? default(WdStoryType);
		}

		public Field Field { get; private set; }

		/// <summary>The field code (e.g. ADDIN GarvetroPlaceholder{…}).</summary>
		public string Code { get; set; }

		/// <summary>The tag of the field and of its content control (GarvetroPlaceholder#&lt;guid&gt;).</summary>
		public string Tag { get; set; }

		/// <summary>The story the field is in (main text, footnotes, …).</summary>
		public WdStoryType StoryType { get; set; }

		/// <summary>The field's result, inside the content control that holds the placeholder.</summary>
		public Range Result => Field?.Result;
	}

	/// <summary>
	/// The placeholder fields of a document, in the order they were read.
	/// </summary>
	public class WordFieldCollection
	{
		public List<WordField> InnerList { get; } = new List<WordField>();
	}
}
