/*
 * Presents a cloud publication as a citation document. It always reports the Word file format and
 * returns the publication's placeholders cast to the base Placeholder type.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro.Citations
{
	class CloudCitationDocument : CitationDocument
	{
		internal CloudCitationDocument(CloudPublication publication)
		{
			this.CloudPublication = publication;
		}

		internal override IEnumerable<Placeholder> GetPlaceholders()
		{
			return this.CloudPublication.Placeholders.Cast<Placeholder>();
		}
		#region Properties
		public CloudPublication CloudPublication { get; private set; }
		public override DocumentFileFormat FileFormat { get { return DocumentFileFormat.Word; } }
		public override Publication Publication { get { return this.CloudPublication; } }
		#endregion
	}
}
