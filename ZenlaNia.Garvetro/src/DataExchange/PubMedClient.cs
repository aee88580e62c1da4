/*
 * Wraps NCBI web services for PubMed and PubMed Central. One method downloads an open-access PDF
 * through the PMC OA service, unpacking a tar.gz package when only that is offered. Three methods
 * convert between DOI, PMID and PMCID through the ID converter, and one searches PubMed and reads
 * the first PMID and title from a MEDLINE text report. Every method catches exceptions, reports
 * them to telemetry and returns null or a null pair instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Tar;
using ZenlaNia.ApplicationInsights;

namespace ZenlaNia.Garvetro.DataExchange
{
	public static class PubMedClient
	{
		/// <summary>
		/// Makes two requests in turn: the OA service names a file link, and then the file is
		/// fetched into memory in 4096-byte chunks.
		/// </summary>
		public static byte[] DownloadPDFFromPubmedCentral(string pmc, CancellationToken token)
		{
			var bytes = (byte[])null;
			try
			{
				var referenceString = "http://www.ncbi.nlm.nih.gov/pmc/utils/oa/oa.fcgi?id=" + pmc;
				token.ThrowIfCancellationRequested();
				string href;
				string format;
				using (var webResponse = WebRequest.Create(referenceString).GetResponse())
				{
					using (var responseStream = webResponse.GetResponseStream())
					{
						token.ThrowIfCancellationRequested();
						// Takes the first link element whose first attribute is format with the
						// value pdf or tgz, so the order of attributes in the response matters.
						var xelement = (from i in XDocument.Load(responseStream).Descendants(XName.Get("link"))
										where i.FirstAttribute.Name == "format" && (i.FirstAttribute.Value == "pdf" || i.FirstAttribute.Value == "tgz")
										select i).FirstOrDefault();
						if (xelement == null)
							return null;
						href = xelement.Attributes(XName.Get("href")).First().Value;
						format = xelement.Attributes(XName.Get("format")).First().Value;
					}
				}
				using (var webResponse = WebRequest.Create(href).GetResponse())
				{
					using (var stream1 = webResponse.GetResponseStream())
					{
						var buffer = new byte[4096];
						using (var memoryStream = new MemoryStream())
						{
							while (true)
							{
								var asyncResult = stream1.BeginRead(buffer, 0, buffer.Length, null, null);
								using (asyncResult.AsyncWaitHandle)
								{
									// WaitAny returns 0 only when the read finishes. Cancellation
									// (index 1) or ten seconds with no data ends the download with
									// null instead of an exception.
									if (WaitHandle.WaitAny(new WaitHandle[2]
									{
										asyncResult.AsyncWaitHandle,
										token.WaitHandle
									}, TimeSpan.FromSeconds(10.0)) != 0)
										return null;
								}
								token.ThrowIfCancellationRequested();
								var count = stream1.EndRead(asyncResult);
								if (count != 0)
									memoryStream.Write(buffer, 0, count);
								else
									break;
							}
							bytes = memoryStream.ToArray();
						}
					}
				}
				var pdfEntryCount = 0;
				if (format == "tgz")
				{
					// The gzip layer is fully expanded into a second buffer before the tar entries
					// are read.
					using (var memoryStream = new MemoryStream(bytes))
					{
						using (var gzipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
						{
							using (var tarMemoryStream = new MemoryStream())
							{
								gzipStream.CopyTo(tarMemoryStream);
								bytes = tarMemoryStream.ToArray();
							}
						}
					}
					using (var memoryStream = new MemoryStream(bytes))
					{
						using (var tarInputStream = new TarInputStream(memoryStream))
						{
							TarEntry nextEntry;
							while ((nextEntry = tarInputStream.GetNextEntry()) != null)
							{
								Path.GetDirectoryName(nextEntry.Name);
								Path.GetFileName(nextEntry.Name);
								// Entries are matched by names ending in 'pdf'. Only the first
								// such entry's bytes are kept, but the loop keeps counting the
								// rest.
								if (nextEntry.Name.EndsWith("pdf"))
								{
									++pdfEntryCount;
									if (pdfEntryCount == 1)
									{
										bytes = new byte[nextEntry.Size];
										tarInputStream.Read(bytes, 0, bytes.Length);
									}
								}
							}
						}
					}
				}
				// A package with several PDFs or none gives null. A direct pdf link leaves the
				// count at 0, so its bytes are returned as downloaded.
				if (pdfEntryCount > 1 || (format == "tgz" && pdfEntryCount == 0))
					return null;
				return bytes;
			}
			catch (Exception ex)
			{
				Telemetry.TrackException(ex);
			}
			return null;
		}

		/// <summary>
		/// Uses the first record element. The pmid attribute is required and pmcid is optional, so
		/// ('123', null) is a possible result.
		/// </summary>
		public static (string pubmedId, string pmcId) GetPubmedIdFromDOI(string doi)
		{
			try
			{
				using (var responseStream = WebRequest.Create("http://www.ncbi.nlm.nih.gov/pmc/utils/idconv/v1.0/?ids=" + doi).GetResponse().GetResponseStream())
				{
					var xelement = XDocument.Load(responseStream).Descendants(XName.Get("record")).FirstOrDefault();
					if (xelement == null)
					{
						Telemetry.TrackTrace("GetPubmedIdFromDOI failed. XDocument contains no record element.");
						return (null, null);
					}
					if (xelement.Attribute(XName.Get("pmid")) == null)
					{
						Telemetry.TrackTrace("GetPubmedIdFromDOI failed. XElement contains no pmid attribute.");
						return (null, null);
					}
					var pubmedId = xelement.Attribute(XName.Get("pmid")).Value;
					var pmcId = xelement.Attribute(XName.Get("pmcid"))?.Value;
					return (pubmedId, pmcId);
				}
			}
			catch (Exception ex)
			{
				Telemetry.TrackException(ex);
			}
			return (null, null);
		}

		/// <summary>
		/// Makes the same converter call as the DOI lookup, returning only the pmid attribute, or
		/// null when the record or the attribute is missing.
		/// </summary>
		public static string GetPubmedIdFromPMCId(string pmcid)
		{
			try
			{
				using (var responseStream = WebRequest.Create("http://www.ncbi.nlm.nih.gov/pmc/utils/idconv/v1.0/?ids=" + pmcid).GetResponse().GetResponseStream())
				{
					var xelement = XDocument.Load(responseStream).Descendants(XName.Get("record")).FirstOrDefault();
					if (xelement == null)
						return null;
					if (xelement.Attribute(XName.Get("pmid")) == null)
						return null;
					return xelement.Attribute(XName.Get("pmid")).Value;
				}
			}
			catch (Exception ex)
			{
				Telemetry.TrackException(ex);
			}
			return null;
		}

		public static string GetPMCIdFromPubMedId(string pubmedId)
		{
			try
			{
				// An empty id returns null before any request is made.
				if (string.IsNullOrEmpty(pubmedId))
					return null;
				using (var responseStream = WebRequest.Create("http://www.ncbi.nlm.nih.gov/pmc/utils/idconv/v1.0/?ids=" + pubmedId).GetResponse().GetResponseStream())
				{
					var xelement = XDocument.Load(responseStream).Descendants(XName.Get("record")).FirstOrDefault();
					if (xelement == null)
						return null;
					if (xelement.Attribute(XName.Get("pmcid")) == null)
						return null;
					return xelement.Attribute(XName.Get("pmcid")).Value;
				}
			}
			catch (Exception ex)
			{
				Telemetry.TrackException(ex);
			}
			return null;
		}

		/// <summary>
		/// The term is URL-encoded and the MEDLINE text report is searched line by line. A line
		/// 'PMID- 12345' gives '12345', and the title is the rest of the first 'TI  -' line,
		/// leading space included.
		/// </summary>
		public static async Task<(string pubmedId, string pubmedTitle)> SearchPubMedId(string term)
		{
			string reportUrl = "https://www.ncbi.nlm.nih.gov/pubmed/?report=medline&format=text&term=";
			term = HttpUtility.UrlEncode(term);
			string url = reportUrl + term;
			try
			{
				using (Stream stream = WebRequest.Create(url).GetResponse().GetResponseStream())
				{
					using (var reader = new StreamReader(stream))
					{
						var content = await reader.ReadToEndAsync();
						// Missing lines give empty strings, not null; the null pair comes only
						// from a failed request.
						var pubmedId = Regex.Match(content, "^PMID- (?<PMID>\\d+)", RegexOptions.Multiline).Groups["PMID"].Value;
						var pubmedTitle = Regex.Match(content, "^TI  -(?<TITLE>.+)$", RegexOptions.Multiline).Groups["TITLE"].Value;
						return (pubmedId, pubmedTitle);
					}
				}
			}
			catch (Exception ex)
			{
				Telemetry.TrackException(ex);
			}
			return (null, null);
		}
	}
}
