using System;
using System.Xml;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>
	/// A transformer in one of the favourite lists of the data exchange settings.
	/// </summary>
	public class DataExchangeFavorite : IEquatable<DataExchangeFavorite>
	{
		public DataExchangeFavorite() { }

		public DataExchangeFavorite(Guid id, bool isChecked = false)
		{
			Id = id;
			IsChecked = isChecked;
		}

		/// <summary>The id of the transformer.</summary>
		public Guid Id { get; set; }

		/// <summary>Whether the favourite is ticked in its list.</summary>
		public bool IsChecked { get; set; }

		/// <summary>Writes a "Favorite" element with the id as attribute, as the settings import reads it.</summary>
		public void Save(XmlWriter writer)
		{
			writer.WriteStartElement("Favorite");
			writer.WriteAttributeString("id", Id.ToString());
			writer.WriteEndElement();
		}

		public bool Equals(DataExchangeFavorite other) => other != null && other.Id == Id && other.IsChecked == IsChecked;

		public override bool Equals(object obj) => Equals(obj as DataExchangeFavorite);

		public override int GetHashCode() => Id.GetHashCode();
	}
}
