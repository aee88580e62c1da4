/*
 * Turns an XML document into per-record text blocks. The constructor collects every DOCUMENT
 * element at any depth and stores the count once. GetRecord and GetRecordAsync both call
 * ParseElement, which writes one or more "NAME_£££: value" lines for each child element of the
 * chosen record. Deriving from MarshalByRefObject lets callers in another application domain use
 * an instance by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Threading.Tasks;
using System.Threading;
using System.Text.RegularExpressions;

namespace ZenlaNia.Garvetro.DataExchange
{
	class ResultSet : MarshalByRefObject, IFetchResultSet
	{
		private int _count;
		private XmlDocument _doc;
		private XmlNodeList _records;


		public ResultSet(XmlDocument doc)
		{
			_doc = doc;
			_records = _doc.GetElementsByTagName("DOCUMENT");
			_count = _records.Count;
		}


		public int Count
		{
			get { return _count; }
		}

		/// <summary>
		/// Builds the text for one record by switching on each child element's name. Each child is
		/// cast to XmlElement, so a text or comment node directly under the record throws
		/// InvalidCastException. An index outside 0..Count-1 leaves document null.
		/// </summary>
		string ParseElement(int index)
		{
			var builder = new StringBuilder();
			var document = _records[index] as XmlElement;
			// Collects first words from every CTGN child, without duplicates and in first-seen
			// order, so they are written once as the final line.
			List<string> CTGNs = new List<string>();




			foreach (XmlElement child in document.ChildNodes)
			{
				switch (child.Name)
				{
					
					case "PN-LIST":
					var pubnumbers = new StringBuilder();
					
					foreach (XmlElement cc in child.ChildNodes)
					{

						String publicationNumber = cc != null ? cc["XPN"].InnerText : string.Empty;
						String kind = cc != null ? cc["KIND"].InnerText : string.Empty;


						pubnumbers.Append(publicationNumber + " " + kind + "; ");

					}

					// Trimming removes the trailing space and then the trailing semicolon, so "A
					// 1; B 2; " becomes "A 1; B 2".
					builder.AppendLine("XPN_£££: " + pubnumbers.ToString().Trim().TrimEnd(new char[] { ';' }));



						break;

					// EPRD children produce no output.
					case "EPRD":
						break;

					case "PR-LIST":
						var prioritynumbers = new StringBuilder();

						foreach (XmlElement cb in child.ChildNodes)
						{
							String priorityText = cb.InnerText;
							// Keeps only the first yyyy-mm-dd date in each entry, or an empty
							// string if there is none.
							Match dateMatch = Regex.Match(priorityText, @"\d\d\d\d-\d\d-\d\d");
							String date = dateMatch.Value;

							prioritynumbers.Append(date + "; ");
						}

						builder.AppendLine("PRIODATE_£££:" + prioritynumbers.ToString().Trim().TrimEnd(new char[] { ';' }));
						// Only the first PR-LIST entry writes output, because loop becomes 1 after
						// it.
						int loop = 0;
						foreach (XmlElement cc in child.ChildNodes)
						{
							// Example: "2019US-0012345 2019-03-04" gives jaar "2019", sarray "US"
							// and da_de "2019-03-04". Inserting the year before the hyphen and
							// removing every hyphen yields "US20190012345 20190304", which is cut
							// at the space to "US20190012345". Input with no space or no hyphen
							// throws.
							string inneretext =cc.ChildNodes[0].InnerText.Trim();
							var da_de = inneretext.Split(' ')[1].Trim();

							var jaar = inneretext.Substring(0, 4);

							inneretext = inneretext.Substring(4);
							var hyphen_pos = inneretext.IndexOf("-");
							var sarray = inneretext.Substring(0, hyphen_pos);

							inneretext = inneretext.Insert(hyphen_pos, jaar);

							inneretext = inneretext.Replace("-", string.Empty);
							if (loop == 0)
							{
								if (inneretext.IndexOf(" ") != -1)
								{
									inneretext = inneretext.Substring(0, inneretext.IndexOf(" "));
								}
								
								builder.AppendLine("PR_£££: " + inneretext);
								
								builder.AppendLine("CPC_£££: " + sarray.Trim());
								builder.AppendLine("DATE_£££: " + da_de.Trim());

								loop++;
							}
						}
					
						break;

					case "PD-LIST":
						// Uses the first child's text, so it must be at least four characters
						// long.
						string year= child.ChildNodes[0].InnerText.Substring(0, 4);
						builder.AppendLine("ISSUEYEAR_£££: " + year);
						builder.AppendLine("ISSUEDATE_£££: " + child.ChildNodes[0].InnerText);
						break;

					case "XCT-LIST":
						List<string> citedpatents = new List<string>();
						foreach (XmlElement cc in child.ChildNodes)
						{
							citedpatents.Add(cc.InnerText);
						}

						builder.AppendLine("XCT_£££: " + citedpatents.ToString("; "));

						break;
					case "CTGN":

						// Splits the serialized inner XML on the literal "<br />" and keeps only
						// the first space-delimited word of each segment.
						string[] ctgLines = Regex.Split(child.InnerXml, "<br />");

						for (int x = 0; x < ctgLines.Length; x++)
						{
							var ctgLine = ctgLines[x];

							string ctg = ctgLine.Trim();
							if (ctg.IndexOf(" ") != -1)
							{
								ctg = ctg.Substring(0, ctg.IndexOf(" ")).Trim();
							}

							if (CTGNs.Contains(ctg))
							{ }
							else
								CTGNs.Add(ctg);
						}
						break;


					case "IC-LIST":
						var iclist = new StringBuilder();
						foreach (XmlElement cc in child.ChildNodes)
						{
							iclist.Append(cc.InnerText.Trim() + "; ");
						}

						builder.AppendLine("IC_£££: " + iclist.ToString().Trim().TrimEnd(new char[] { ';' }));
						break;

					case "CPC-LIST":

						var cpclist = new StringBuilder();
						foreach (XmlElement cc in child.ChildNodes)
						{

							cpclist.Append(cc.InnerText.Trim() + "; ");
						}

						builder.AppendLine("CPC_£££: " + cpclist.ToString().Trim().TrimEnd(new char[] { ';' }));


						break;

					case "PCL":

						// For each segment, keeps the first word and then only the part after its
						// first "=". For example, "k=ABC rest" gives "ABC". The output has one PCL
						// line per segment.
						string[] lines = Regex.Split(child.InnerXml, "<br />");

						for (int x = 0; x < lines.Length; x++)
						{
							var line = lines[x];

							string firstWord = line.Trim();
							if (firstWord.IndexOf(" ") != -1)
							{
								firstWord = firstWord.Substring(0, firstWord.IndexOf(" ")).Trim();
							}
							if (firstWord.IndexOf("=") != -1)
							{
								firstWord = firstWord.Substring(firstWord.IndexOf("=")+1).Trim();
							}
							builder.AppendLine(child.Name + "_£££: " + firstWord.Trim());
						}
						break;

					case "CLMS":
						// Rebuilds an opening tag from the original attribute before the text,
						// which throws if that attribute is missing. OBJ and ADB below follow the
						// same pattern.
						string tag_claims = "<CLMS original=\"" + child.Attributes["original"].Value + "\">";
						builder.AppendLine(child.Name + "_£££: " + tag_claims+"\r\n" + child.InnerText.Trim());

						break;

					case "OBJ":

						string tag_OBJ = "<OBJ original=\"" + child.Attributes["original"].Value + "\">";
						builder.AppendLine(child.Name + "_£££: " + tag_OBJ + "\r\n" + child.InnerText.Trim());

						break;

					case "ADB":

						string tag_ADB = "<ADB original=\"" + child.Attributes["original"].Value + "\">";
						builder.AppendLine(child.Name + "_£££: " + tag_ADB + "\r\n" + child.InnerText.Trim());

						break;
					case "IMAGE-URL":

						builder.AppendLine(child.Name + "_£££: " + child.InnerText.Trim());
						break;

					case "IN-LIST":
						foreach (XmlElement cc in child.ChildNodes)
						{
							builder.AppendLine("IN_£££: " + cc.InnerText.Trim());
						}
						break;

					case "PA-LIST":
						foreach (XmlElement cc in child.ChildNodes)
						{
							builder.AppendLine("PA_£££: " + cc.InnerText.Trim());
						}
						break;

					case "AB":
						builder.AppendLine(child.Name + "_£££: " + child.InnerText.Trim());
						// The first two characters of AB's original attribute become ISSUECOUNTRY.
						builder.AppendLine("ISSUECOUNTRY_£££: " + child.Attributes["original"].Value.Substring(0, 2));

						break;

					// Any other element is written under its own name with its trimmed text.
					default:
						builder.AppendLine(child.Name + "_£££: " + child.InnerText.Trim());
						break;
				}
			}


			
			builder.AppendLine("CTGN_£££: " + CTGNs.ToString("; "));

			return builder.ToString();
		}


		public string GetRecord(int index)
		{
			return ParseElement(index);
		}

		/// <summary>
		/// Parses synchronously on the calling thread and returns a task that has already
		/// completed.
		/// </summary>
		public Task<string> GetRecordAsync(int index, CancellationToken token)
		{
			return Task.FromResult(GetRecord(index));
		}
	}
}
