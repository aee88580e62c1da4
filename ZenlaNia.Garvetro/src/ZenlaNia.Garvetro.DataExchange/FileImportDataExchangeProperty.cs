using System.IO;
using System.Text;
using System.Xml;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// Import from a file. Content, when set, is used instead of the file, and Stream before
	/// FileName. Args carry what a fetcher needs besides (the sheet of a workbook, the table of a
	/// database).
	/// </summary>
	public class FileImportDataExchangeProperty : DataExchangeProperty
	{
		Encoding _encoding;

		public string FileName { get; set; }

		public Stream Stream { get; set; }

		public string Content { get; set; }

		/// <summary>
		/// The encoding set here, else the one the transformer's record layout names, else UTF-8.
		/// </summary>
		public Encoding Encoding
		{
			get
			{
				if(_encoding != null) return _encoding;
				// ANSEL and MAB2 text is read byte for byte and converted by the fetcher.
				var layout = Transformer?.RecordLayout;
				if(layout != null && (layout.Encoding == "0" || layout.Encoding == "1")) return Encoding.GetEncoding(28591);
				return layout?.EncodingResolved ?? Encoding.UTF8;
			}
			set { _encoding = value; }
		}

		public object[] Args { get; set; } = new object[0];

		public override TransformerType TransformerType => TransformerType.FileImport;

		public override DataExchangeProperty Clone()
		{
			return new FileImportDataExchangeProperty
			{
				ProjectName = ProjectName,
				Transformer = Transformer,
				TransformerId = TransformerId,
				FileName = FileName,
				Stream = Stream,
				Content = Content,
				_encoding = _encoding,
				Args = (object[])Args?.Clone()
			};
		}

		protected override void LoadDetails(XmlReader r)
		{
			if(r.MoveToAttribute("fileName")) FileName = r.Value;
			r.MoveToElement();
		}
	}
}
