using System;
using System.Collections.Generic;

namespace ZenlaNia.Controls
{
	/// <summary>An entry of a <see cref="TextEditor"/> list: the value that the editor hands back and the text that it shows.</summary>
	public class ComboBoxHelper : IComparable<ComboBoxHelper>
	{
		public ComboBoxHelper(object value, string text)
		{
			Value = value;
			Text = text;
		}

		public object Value { get; }
		public string Text { get; }

		public int CompareTo(ComboBoxHelper other) => StringComparer.CurrentCultureIgnoreCase.Compare(Text, other?.Text);

		public override string ToString() => Text;
	}

	/// <summary>The entries of a <see cref="TextEditor"/> list.</summary>
	public class ComboBoxHelperCollection : List<ComboBoxHelper>
	{
		public ComboBoxHelper Add(object value, string text)
		{
			var item = new ComboBoxHelper(value, text);
			Add(item);
			return item;
		}
	}
}
