/*
 * Loads the text of an import file, converts it from a library character set when needed, and cuts
 * it into records with the delimiter regex. Only pieces that match the record-tag regex are kept,
 * and they are returned as a TextFetchResultSet. All patterns and the encoding code come from
 * Transformer.RecordLayout.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.DataExchange
{
	public class TextFetcher : Fetcher
	{
		#region Constructors

		public TextFetcher(Transformer transformer)
		{
			Transformer   = transformer;
		}

		#endregion

		#region Methods

		public async override Task<IFetchResultSet> FetchAsync(CancellationToken token)
		{
			// DataExchangeProperty must be a FileImportDataExchangeProperty, because any other
			// type gives null here and the next line then throws.
			var fileImportDataExchangeProperty = DataExchangeProperty as FileImportDataExchangeProperty;

			var encoding     = fileImportDataExchangeProperty.Encoding;
			var textToImport = String.Empty;

			// Sources are tried in order: inline Content, then Stream, then the file path. When
			// none of them is usable, FileNotFoundException is raised.
			if(!String.IsNullOrEmpty(fileImportDataExchangeProperty.Content))
			{
				textToImport = fileImportDataExchangeProperty.Content;
			}
			else if(fileImportDataExchangeProperty.Stream != null)
			{
				using(var reader = new StreamReader(fileImportDataExchangeProperty.Stream, encoding))
				{
					textToImport = await reader.ReadToEndAsync();
				}
			}
			else if(File.Exists(fileImportDataExchangeProperty.FileName))
			{
				using(var reader = new StreamReader(fileImportDataExchangeProperty.FileName, encoding))
				{
					textToImport = await reader.ReadToEndAsync();
				}
			}
			else throw new FileNotFoundException();

			// Encoding "0" selects the ANSEL conversion and "1" the Mab2 conversion; any other
			// value leaves the text as it was read.
			if(Transformer.RecordLayout.Encoding == "0")
			{
				var ansel        = new CharSetConverter();
				    textToImport = ansel.ConvertFromAnselString(textToImport);
			}
			else if(Transformer.RecordLayout.Encoding == "1")
			{
				var mab          = new CharSetConverter();
					textToImport = mab.ConvertFromMab2String(textToImport);
			}

			var splitter = new Regex(Transformer.RecordLayout.RecordDelimiter, RegexOptions.Multiline);
			var records = new System.Collections.Generic.List<string>();
			var filter = new Regex(Transformer.RecordLayout.RecordTagLayout, RegexOptions.Multiline);

			// Pieces that do not match the tag pattern are dropped, such as the empty piece after
			// a final delimiter, unless the pattern also matches empty text.
			foreach(string s in splitter.Split(textToImport))
			{
				if(filter.IsMatch(s))
				{
					records.Add(s);
				}
			}

			return new TextFetchResultSet(records);
		}
		#endregion
	}
}
