using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// One field a catalogue can be searched in. Value is the catalogue's own name or code for it;
	/// SetValue, where given, is searched with every query; a limiter (a year range) is merged into
	/// one range term.
	/// </summary>
	public class SearchAttribute
	{
		public SearchAttribute(SearchAttributeType type, string value)
		{
			Type = type;
			Value = value;
		}

		public SearchAttributeType Type { get; set; }

		public string Value { get; set; }

		public string SetValue { get; set; }

		public bool IsLimiter { get; set; }

		public SearchAttribute Clone() => (SearchAttribute)MemberwiseClone();
	}

	/// <summary>
	/// The fields of a catalogue and the words it takes for and, or and not.
	/// </summary>
	public class SearchAttributeCollection : List<SearchAttribute>
	{
		public SearchAttributeCollection()
		{
		}

		/// <summary>
		/// Reads a SearchAttributes element and its SearchAttribute children.
		/// </summary>
		internal SearchAttributeCollection(XmlReader reader)
		{
			var supportGroups = reader.GetAttribute("supportGroups");
			if(!string.IsNullOrEmpty(supportGroups)) SupportGroups = Convert.ToBoolean(supportGroups);
			AndValue = reader.GetAttribute("and") ?? AndValue;
			OrValue = reader.GetAttribute("or") ?? OrValue;
			NotValue = reader.GetAttribute("not") ?? NotValue;
			using(var subtree = reader.ReadSubtree())
			{
				subtree.Read();
				while(subtree.ReadToElement())
				{
					if(subtree.Name != "SearchAttribute") continue;
					if(!Enum.TryParse(subtree.GetAttribute("type"), out SearchAttributeType type)) continue;
					Add(new SearchAttribute(type, subtree.GetAttribute("value") ?? string.Empty)
					{
						SetValue = subtree.GetAttribute("setValue"),
						IsLimiter = string.Equals(subtree.GetAttribute("isLimiter"), "true", StringComparison.OrdinalIgnoreCase)
					});
				}
			}
		}

		/// <summary>
		/// Null when the catalogue does not say; see the query builders for what that means.
		/// </summary>
		public bool? SupportGroups { get; set; }

		public string AndValue { get; set; } = "AND";

		public string OrValue { get; set; } = "OR";

		public string NotValue { get; set; } = "NOT";

		/// <summary>
		/// The attribute of that type; a type the catalogue lacks gives its any-field attribute.
		/// </summary>
		public SearchAttribute this[SearchAttributeType type]
		{
			get
			{
				return Find(attribute => attribute.Type == type)
					?? Find(attribute => attribute.Type == SearchAttributeType.AnyField)
					?? throw new KeyNotFoundException(type.ToString());
			}
		}

		public SearchAttributeCollection Clone()
		{
			var clone = new SearchAttributeCollection { SupportGroups = SupportGroups, AndValue = AndValue, OrValue = OrValue, NotValue = NotValue };
			clone.AddRange(this.Select(attribute => attribute.Clone()));
			return clone;
		}

		internal void Save(XmlWriterSafe writer)
		{
			writer.WriteStartElement("SearchAttributes");
			if(SupportGroups.HasValue) writer.WriteAttributeString("supportGroups", SupportGroups.Value.ToString().ToLowerInvariant());
			writer.WriteAttributeString("and", AndValue);
			writer.WriteAttributeString("or", OrValue);
			writer.WriteAttributeString("not", NotValue);
			foreach(var attribute in this)
			{
				writer.WriteStartElement("SearchAttribute");
				writer.WriteAttributeString("type", attribute.Type.ToString());
				writer.WriteAttributeString("value", attribute.Value);
				if(!string.IsNullOrEmpty(attribute.SetValue)) writer.WriteAttributeString("setValue", attribute.SetValue);
				if(attribute.IsLimiter) writer.WriteAttributeString("isLimiter", "true");
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}
	}
}
