using System;
using System.Xml;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// What one import or export is asked to do: which transformer, for which project, and the
	/// source or target details that each kind adds.
	/// </summary>
	public abstract class DataExchangeProperty
	{
		Transformer _transformer;
		Guid _transformerId;

		public string ProjectName { get; set; }

		/// <summary>The name a saved exchange is listed under.</summary>
		public string Name { get; set; }

		/// <summary>
		/// Setting the transformer also sets its id; an id set alone leaves Transformer unset.
		/// </summary>
		public Transformer Transformer
		{
			get { return _transformer; }
			set
			{
				_transformer = value;
				if(value != null) _transformerId = value.Id;
			}
		}

		public Guid TransformerId
		{
			get { return _transformerId; }
			set { _transformerId = value; }
		}

		public virtual TransformerType TransformerType => TransformerType.None;

		/// <summary>
		/// Set when the import looks up one entry of a bibliography; Found tells whether it was.
		/// </summary>
		public BibliographyEntry BibliographyEntry { get; set; }

		public abstract DataExchangeProperty Clone();

		protected abstract void LoadDetails(XmlReader r);
	}

	/// <summary>
	/// One entry of a bibliography that an import looks up by its text.
	/// </summary>
	public class BibliographyEntry
	{
		public string Text { get; set; }

		public bool Found { get; set; }
	}
}
