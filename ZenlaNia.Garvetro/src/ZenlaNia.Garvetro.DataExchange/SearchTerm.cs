using System;
using System.Text;
using System.Web;
using System.Xml;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// One term of a catalogue search: the text, the field it is searched in, the operator that
	/// joins it to the term before, and whether a group opens or closes at it.
	/// </summary>
	public class SearchTerm
	{
		SearchAttribute _searchAttribute;

		public SearchTerm()
		{
		}

		/// <summary>
		/// Reads a SearchTerm element with the child elements BeginGroup, EndGroup, Operator, Text
		/// and SearchAttributeType.
		/// </summary>
		internal SearchTerm(XmlReader reader)
		{
			while(reader.ReadToElement())
			{
				switch(reader.Name)
				{
					case "BeginGroup":
						BeginGroup = Convert.ToBoolean(reader.ReadString());
						break;
					case "EndGroup":
						EndGroup = Convert.ToBoolean(reader.ReadString());
						break;
					case "Operator":
						if(Enum.TryParse(reader.ReadString(), true, out SearchTermOperator op)) Operator = op;
						break;
					case "Text":
						Text = reader.ReadString();
						break;
					case "SearchAttributeType":
						if(Enum.TryParse(reader.ReadString(), true, out SearchAttributeType type)) SearchAttributeType = type;
						break;
				}
			}
		}

		public bool BeginGroup { get; set; }

		public bool EndGroup { get; set; }

		public SearchTermOperator Operator { get; set; }

		public string Text { get; set; }

		public SearchAttributeType SearchAttributeType { get; set; } = SearchAttributeType.AnyField;

		/// <summary>
		/// Setting the attribute also sets the type.
		/// </summary>
		public SearchAttribute SearchAttribute
		{
			get { return _searchAttribute; }
			set
			{
				_searchAttribute = value;
				if(value != null) SearchAttributeType = value.Type;
			}
		}

		public SearchTerm Clone() => (SearchTerm)MemberwiseClone();

		/// <summary>
		/// Empty when nothing is left of the text once the catalogue's query rules have run.
		/// </summary>
		public bool IsEmptySearchTerm(Transformer transformer)
		{
			if(string.IsNullOrWhiteSpace(Text)) return true;
			var querySettings = transformer?.OnlineImportSettings?.QuerySettings;
			return querySettings != null && string.IsNullOrWhiteSpace(querySettings.CleanUpQuery(Text));
		}

		SearchAttribute ResolveAttribute(Transformer transformer)
		{
			return _searchAttribute ?? transformer.OnlineImportSettings.QuerySettings.SearchAttributes[SearchAttributeType];
		}

		/// <summary>
		/// The text after the catalogue's query rules (substitutions) have run on it.
		/// </summary>
		string CleanText(Transformer transformer) => transformer.OnlineImportSettings.QuerySettings.CleanUpQuery(Text ?? string.Empty).Trim();

		/// <summary>
		/// The cleaned text, URL-encoded in the catalogue's code page where it names one.
		/// </summary>
		string EncodeText(Transformer transformer)
		{
			var codePage = transformer.OnlineImportSettings.QuerySettings.Encoding;
			var encoding = codePage > 0 ? Encoding.GetEncoding(codePage) : Encoding.UTF8;
			return HttpUtility.UrlEncode(CleanText(transformer), encoding);
		}

		/// <summary>
		/// The term in a web catalogue's query form, by the transformer's Format with the
		/// placeholders {SearchAttribute} and {Term}, else as attribute="term".
		/// </summary>
		public string ToHttpQueryStringEx(Transformer transformer)
		{
			var format = transformer.OnlineImportSettings.QuerySettings.Format;
			if(string.IsNullOrEmpty(format))
				format = "{0}=\"{1}\"";
			else
				format = format.Replace("{Term}", "{1}").Replace("{SearchAttribute}", "{0}");
			return string.Format(format, ResolveAttribute(transformer).Value, EncodeText(transformer));
		}

		/// <summary>
		/// The older web form: the attribute's value directly followed by the URL-encoded text.
		/// </summary>
		public string ToHttpQueryString()
		{
			return (_searchAttribute?.Value ?? string.Empty) + HttpUtility.UrlEncode(Text ?? string.Empty);
		}

		/// <summary>
		/// The term as the numbered PICA search parameters: ACTn (SRCH for the first term, then *,
		/// + or - for and, or, not), IKTn (the field code) and TRMn (the text).
		/// </summary>
		public string ToPICAQueryString(Transformer transformer, int index)
		{
			string action;
			if(index == 0)
				action = "SRCH";
			else
				switch(Operator)
				{
					case SearchTermOperator.Or: action = "%2B"; break;
					case SearchTermOperator.Not: action = "-"; break;
					default: action = "*"; break;
				}
			return string.Format("&ACT{0}={1}&IKT{0}={2}&TRM{0}={3}", index, action, ResolveAttribute(transformer).Value, EncodeText(transformer));
		}

		/// <summary>
		/// The term as a Z39.50 type-1 (prefix) query: the attribute's value holds the bib-1
		/// attributes, e.g. "1=4" for a title.
		/// </summary>
		public string ToZ3950QueryString(Transformer transformer)
		{
			var builder = new StringBuilder();
			foreach(var attribute in (ResolveAttribute(transformer).Value ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
				builder.Append("@attr ").Append(attribute).Append(' ');
			builder.Append('"').Append(CleanText(transformer).Replace("\"", string.Empty)).Append('"');
			return builder.ToString();
		}

		internal void Save(XmlWriterSafe writer, string localName)
		{
			writer.WriteStartElement(localName);
			writer.WriteElementString("BeginGroup", BeginGroup.ToString());
			writer.WriteElementString("EndGroup", EndGroup.ToString());
			writer.WriteElementString("Operator", Operator.ToString());
			writer.WriteElementString("Text", Text);
			writer.WriteElementString("SearchAttributeType", SearchAttributeType.ToString());
			writer.WriteEndElement();
		}
	}
}
