/*
 * Pairs a Guid with a text and converts it to and from the compound form "id:text". ToString
 * writes that form and FromCompoundText parses it back.
 */
using System;

namespace ZenlaNia.Garvetro
{
	internal struct GuidAndString
	{
		private Guid _id;

		private string _text;

		public GuidAndString(Guid id, string text)
		{
			_id = id;
			_text = text;
		}

		public Guid Id
		{
			get
			{
				return _id;
			}
			private set
			{
				_id = value;
			}
		}

		public string Text
		{
			get
			{
				return _text;
			}
			private set
			{
				_text = value;
			}
		}

		/// <summary>
		/// Splits at every colon, so a text that contains a colon is cut at its first colon:
		/// "id:a:b" gives Text "a".
		/// </summary>
		public static GuidAndString FromCompoundText(string compoundText)
		{
			string[] array = compoundText.Split(new char[]
			{
				':'
			});
			return new GuidAndString(new Guid(array[0]), array[1]);
		}

		public override string ToString()
		{
			return StringUtility.FormatString("{0}:{1}", this.Id, this.Text);
		}
	}
}
