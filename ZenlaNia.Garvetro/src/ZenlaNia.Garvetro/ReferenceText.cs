using System;
using System.Text.RegularExpressions;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// A formatted text of a reference (abstract, evaluation, table of contents). It has the id of its reference,
	/// and a change is a change of the reference.
	/// </summary>
	public abstract partial class ReferenceText : GarvetroEntity
	{
		internal ReferenceTextData _valueData = new ReferenceTextData();
		readonly ReferencePropertyDescriptor _property;

		internal ReferenceText(Reference reference, ReferencePropertyDescriptor property) : base(reference.Project, reference.Id, false)
		{
			Reference = reference;
			_property = property;
		}

		public Reference Reference { get; }

		public override bool IsBound => Reference.IsBound;

		/// <summary>The plain text; setting it drops the formatting.</summary>
		public string Text
		{
			get => _valueData.Text;
			set
			{
				value = _property.Clean(value);
				if (string.CompareOrdinal(value, _valueData.Text) == 0 && string.IsNullOrEmpty(_valueData.TextRtf)) return;
				var oldValue = _valueData.Text;
				_valueData.Text = value;
				_valueData.TextRtf = string.Empty;
				Reference.OnPropertyChanged(_property, oldValue);
			}
		}

		/// <summary>The text as RTF; setting it also sets <see cref="Text"/> to the RTF's plain text.</summary>
		public string TextRtf
		{
			get => _valueData.TextRtf;
			set
			{
				value = value ?? string.Empty;
				if (string.CompareOrdinal(value, _valueData.TextRtf) == 0) return;
				var oldValue = _valueData.Text;
				_valueData.TextRtf = value;
				_valueData.Text = _property.Clean(value.RtfToPlainText());
				Reference.OnPropertyChanged(_property, oldValue);
			}
		}

		public override string ToString() => Text;
	}

	[Serializable]
	internal sealed class ReferenceTextData
	{
		public string Text = string.Empty;
		public string TextRtf = string.Empty;

		public ReferenceTextData Clone() => (ReferenceTextData)MemberwiseClone();
	}

	public sealed class ReferenceAbstract : ReferenceText
	{
		internal ReferenceAbstract(Reference reference) : base(reference, ReferencePropertyDescriptor.Abstract) { }
	}

	public sealed class ReferenceEvaluation : ReferenceText
	{
		internal ReferenceEvaluation(Reference reference) : base(reference, ReferencePropertyDescriptor.Evaluation) { }
	}

	public sealed class ReferenceTableOfContents : ReferenceText
	{
		internal ReferenceTableOfContents(Reference reference) : base(reference, ReferencePropertyDescriptor.TableOfContents) { }
	}
}
