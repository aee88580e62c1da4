/*
 * Turns raw bibliographic import text into a flat list of ImportItem values, driven by a
 * RecordLayout, a ReferenceTypeMapping, an ImportFieldMappingCollection and optional person-role
 * patterns. The mapping is built empty or read from XML, and Save writes it back in the element
 * order the reader needs. Matches first rewrites the input (TeX cleanup, Greek letter
 * substitution, Unicode normalization) and groups lines into tagged records. It then detects the
 * reference type and runs that type's field list over every record and subfield. Validate fills
 * reference types that lack a field mapping with clones of a fallback mapping.
 */
using ZenlaNia.ApplicationInsights;
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Policy;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace ZenlaNia.Garvetro.DataExchange
{
	public class Mapping
	{
		#region Fields

		ReferenceTypeMapping _referenceTypeMapping;
		ImportFieldMappingCollection _fieldMappingCollection;
		RecordLayout _recordLayout;
		TeXEncoding _teXEncoding;
		/// <summary>
		/// Keyed by reference type; the None key holds patterns for any type. Matches uses a type's
		/// own list instead of the None list, never both together.
		/// </summary>
		internal Dictionary<ImportReferenceType, List<(ImportFieldType, string)>> PersonRoleMappings { get;set;} = new Dictionary<ImportReferenceType, List<(ImportFieldType, string)>>();
		#endregion

		#region Constructors

		public Mapping(RecordLayout recordLayout)
		{
			_referenceTypeMapping = new ReferenceTypeMapping();
			_fieldMappingCollection = new ImportFieldMappingCollection();
			_recordLayout = recordLayout;
		}

		/// <summary>
		/// Reads sibling elements until ReadToElement reports no more; unknown element names are
		/// ignored. ReferenceTypeMapping must come before FieldMappingTable, because the field
		/// table reads DefaultReferenceType from it.
		/// </summary>
		internal Mapping(XmlReader reader, RecordLayout recordLayout)
		{
			while (XmlReaderUtility.ReadToElement(reader))
			{
				switch (reader.Name)
				{
					case "ReferenceTypeMapping":
						_referenceTypeMapping = new ReferenceTypeMapping(reader);
						break;

					case "FieldMappingTable":
						// The subtree reader limits the collection to this element, and disposing
						// it leaves the outer reader at the element's end.
						using (var ssr = reader.ReadSubtree())
						{
							_fieldMappingCollection = new ImportFieldMappingCollection(ssr, _referenceTypeMapping.DefaultReferenceType);
						}

						// Only for USMARC layouts that use a subfield delimiter does the
						// collection adjust its person-role tag.
						if (recordLayout.Format == ImportRecordFormat.Usmarc && !string.IsNullOrEmpty(recordLayout.SubfieldDelimiter))
						{
							_fieldMappingCollection.SetUSMARCPersonRoleFieldTag();
						}
						break;
					// Each PersonRoleMapping element adds one (type, pattern) pair; without a
					// referencetype attribute it goes under the None key.
					case "PersonRoleMappings":
						using(var ssr = reader.ReadSubtree())
						{
							while (XmlReaderUtility.ReadToElement(ssr))
							{
								if(reader.Name == "PersonRoleMapping")
								{
									// An exception while reading one element is tracked and only
									// that element is skipped; reading continues with the next
									// one.
									try
									{
										
										ssr.MoveToAttribute("type");
										var type = StringUtility.ParseEnum<ImportFieldType>(ssr.Value);
										ssr.MoveToAttribute("pattern");
										var pattern = reader.Value;
										var personReferenceType = ImportReferenceType.None;
										if(ssr.MoveToAttribute("referencetype"))
										{
											personReferenceType = StringUtility.ParseEnum<ImportReferenceType>(ssr.Value);
										}
										// A reference type's list is created on first use, so
										// repeated entries for one type accumulate in a single
										// list.
										if(!PersonRoleMappings.ContainsKey(personReferenceType))
										{
											PersonRoleMappings[personReferenceType] = new List<(ImportFieldType, string)>();
										}
										PersonRoleMappings[personReferenceType].Add((type, pattern));
									}
									catch(Exception e)
									{
										e.TrackException();
									}
								}
							}
						}
						break;
				}
			}

			_recordLayout = recordLayout;
		}

		#endregion

		#region Properties

		public ReferenceTypeMapping ReferenceTypeMapping
		{
			get { return _referenceTypeMapping; }
			set { _referenceTypeMapping = value; }
		}

		public ImportFieldMappingCollection FieldMappingCollection
		{
			get { return _fieldMappingCollection; }
			set { _fieldMappingCollection = value; }
		}

		/// <summary>
		/// Stays null until a library field is found, so the scan is repeated on later reads until
		/// then.
		/// </summary>
		private bool? _libraryHasRequiredPattern;

		/// <summary>
		/// Scans the default mapping's field list; when several LocationLibrary or
		/// ParentReferenceLocationLibrary fields exist, the last one decides. Returns false without
		/// caching when there is no default mapping or no such field.
		/// </summary>
		internal bool LibraryHasRequiredPattern
		{
			get
			{
				if (_libraryHasRequiredPattern.HasValue)
					return _libraryHasRequiredPattern.Value == true;

				if (_fieldMappingCollection.DefaultFieldMapping == null)
					return false;

				foreach (var field in _fieldMappingCollection.DefaultFieldMapping.FieldList)
				{
					if (field.FieldType == ImportFieldType.LocationLibrary || field.FieldType == ImportFieldType.ParentReferenceLocationLibrary)
					{
						_libraryHasRequiredPattern = !string.IsNullOrEmpty(field.RequiredPattern);
					}
				}

				return _libraryHasRequiredPattern == true;
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// The copy gets its own dictionary and lists for PersonRoleMappings, so adding patterns to
		/// the clone leaves the source unchanged. The TeX encoder is not copied; it is created
		/// again on first use.
		/// </summary>
		public Mapping Clone()
		{
			return new Mapping(_recordLayout.Clone()) { _fieldMappingCollection = _fieldMappingCollection.Clone(), _referenceTypeMapping = _referenceTypeMapping.Clone(), PersonRoleMappings = PersonRoleMappings.ToDictionary(pair => pair.Key, pair => pair.Value.ToList()) };
		}


		/// <summary>
		/// Escaped braces are parked in placeholders before conversion, so they survive the brace
		/// stripping and come back as literal braces. If TeXEncoding leaves it unchanged,
		/// "\textit{Foo} \{x\}" loses "\textit{" to the regex and the bare "}" afterwards, giving
		/// "Foo {x}".
		/// </summary>
		void ConvertTeXFormatString(ref string input)
		{
			if (_teXEncoding == null)
			{
				_teXEncoding = new TeXEncoding();
			}
			input = input.Replace("\\{", "$$$5");
			input = input.Replace("\\}", "$$$6");
			input = _teXEncoding.GetUnicodeString(input);
			input = WebUtility.HtmlDecode(input);

			// The lazy match removes a backslash command up to its first opening brace only; it
			// does not cross a line break.
			input = Regex.Replace(input, @"\\.+?\{", string.Empty);
			input = input.Replace("{", string.Empty);
			input = input.Replace("}", string.Empty);
			input = input.Replace("$$$5", "{");
			input = input.Replace("$$$6", "}");
		}

		/// <summary>
		/// Each pair of lines maps an upper-case and a lower-case Greek letter, mostly from a Latin
		/// letter framed by \x05 and \x06, some from single characters. The replacements run in
		/// sequence, so each one sees the text as changed by those before it.
		/// </summary>
		void ConvertGreekLettersFromRM(ref string record)
		{
			record = record.Replace('Ó', 'α');
			record = record.Replace("\x05" + "A" + "\x06", "Α");

			record = record.Replace('ß', 'β');
			record = record.Replace("\x05" + "B" + "\x06", "Β");

			record = record.Replace("\x05" + "g" + "\x06", "γ");
			record = record.Replace("Ô" + "\x06", "Γ");

			record = record.Replace("\x05" + "D" + "\x06", "Δ");
			record = record.Replace('Ù', 'δ');

			record = record.Replace('¯', 'ε');
			record = record.Replace("\x05" + "E" + "\x06", "Ε");

			record = record.Replace("\x05" + "z" + "\x06", "ζ");
			record = record.Replace("\x05" + "Z" + "\x06", "Ζ");

			record = record.Replace("\x05" + "h" + "\x06", "η");
			record = record.Replace("\x05" + "H" + "\x06", "Η");

			record = record.Replace('Ú', 'θ');
			record = record.Replace("\x05" + "Q" + "\x06", "Θ");

			record = record.Replace("\x05" + "I" + "\x06", "Ι");
			record = record.Replace("\x05" + "i" + "\x06", "ι");

			record = record.Replace("\x05" + "K" + "\x06", "Κ");
			record = record.Replace("\x05" + "k" + "\x06", "κ");

			record = record.Replace("\x05" + "L" + "\x06", "Λ");
			record = record.Replace("\x05" + "l" + "\x06", "λ");

			record = record.Replace("\x05" + "M" + "\x06", "Μ");
			record = record.Replace("\x05" + "µ", "μ");

			record = record.Replace("\x05" + "N" + "\x06", "Ν");
			record = record.Replace("\x05" + "n" + "\x06", "ν");

			record = record.Replace("\x05" + "X" + "\x06", "Ξ");
			record = record.Replace("\x05" + "x" + "\x06", "ξ");

			record = record.Replace("\x05" + "O" + "\x06", "Ο");
			record = record.Replace("\x05" + "o" + "\x06", "ο");

			record = record.Replace("\x05" + "P" + "\x06", "Π");
			record = record.Replace('Ò', 'π');

			record = record.Replace("\x05" + "R" + "\x06", "Ρ");
			record = record.Replace("\x05" + "r" + "\x06", "ρ");

			record = record.Replace('õ', 'Σ');
			record = record.Replace('Õ', 'σ');

			record = record.Replace("\x05" + "T" + "\x06", "Τ");
			record = record.Replace('þ', 'τ');

			record = record.Replace("\x05" + "U" + "\x06", "Υ");
			record = record.Replace("\x05" + "u" + "\x06", "υ");

			record = record.Replace("Þ", "Φ");
			record = record.Replace("\x05" + "f" + "\x06", "φ");

			record = record.Replace("\x05" + "C" + "\x06", "Χ");
			record = record.Replace("\x05" + "c" + "\x06", "χ");

			record = record.Replace("\x05" + "Y" + "\x06", "Ψ");
			record = record.Replace("\x05" + "y" + "\x06", "ψ");

			record = record.Replace("Û" + "\x05", "Ω");
			record = record.Replace("w" + "\x06", "ω");
		}

		/// <summary>
		/// Tries person fields of the default mapping in list order and returns the first
		/// successful match, or null. A default field mapping must be present.
		/// </summary>
		public Match GetFirstPersonMatch(string input)
		{
			foreach (var fieldMapping in _fieldMappingCollection.DefaultFieldMapping.FieldList)
			{
				if (fieldMapping.IsPersonField == true)
				{
					var match = fieldMapping.MatchFullText(input);

					if (match.Success)
						return match;
				}
			}
			return null;
		}

		/// <summary>
		/// Collects every match of every person field and strips the field's tag length from the
		/// front of each match. With a tag "AU  - " of 6 characters, the match "AU  - Smith, J"
		/// yields "Smith, J".
		/// </summary>
		public List<string> GetPersonNames(string input)
		{
			var lstPersonNames = new List<string>();
			foreach (var fieldMapping in _fieldMappingCollection.DefaultFieldMapping.FieldList)
			{
				if (fieldMapping.IsPersonField == true)
				{
					var matches = fieldMapping.MatchesFullText(input);
					foreach (Match match in matches)
					{
						lstPersonNames.Add(match.Value.Remove(0, fieldMapping.Tag.Length).Trim());
					}
				}
			}
			return lstPersonNames;
		}

		/// <summary>
		/// Splits on CR/LF with empty lines dropped. A line matching RecordTagLayout starts a new
		/// entry; any other line is trimmed and appended to the previous entry after CRLF. Lines
		/// before the first tagged line are dropped. With a layout like "^..  - ", the lines "AU  -
		/// Smith", "  Jr", "TI  - X" give ["AU  - Smith\r\nJr", "TI  - X"].
		/// </summary>
		List<string> FormatInputString(string input)
		{
			var inputSplit = input.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			var inputFormatted = new List<string>();
			foreach (var inputPart in inputSplit)
			{
				if (Regex.IsMatch(inputPart, _recordLayout.RecordTagLayout, RegexOptions.Multiline))
				{
					inputFormatted.Add(inputPart);
				}
				else if (inputFormatted.Count > 0)
				{
					inputFormatted[inputFormatted.Count - 1] += "\r\n" + inputPart.Trim();
				}
			}

			return inputFormatted;
		}
		#endregion

		#region Internal Methods

		/// <summary>
		/// importReferenceType enters as the starting type and leaves as the detected one. Null or
		/// empty input returns an empty list. An exception in the main pass is tracked, and the
		/// items gathered so far are still returned.
		/// </summary>
		internal List<ImportItem> Matches(string input, ref ImportReferenceType importReferenceType)
		{
			var retVal = new List<ImportItem>();

			if (string.IsNullOrEmpty(input))
			{
				return retVal;
			}
			
			try
			{
				if (_recordLayout.Format == ImportRecordFormat.TeX || 
					_recordLayout.Transformer.Id == Transformer.MendeleyTransfromerId ||
					_recordLayout.Transformer.Id == Transformer.ZoteroTransformerId)
				{
					ConvertTeXFormatString(ref input);
				}

				if (_recordLayout.Encoding == "850")
				{
					ConvertGreekLettersFromRM(ref input);
				}

				// Normalize() with no argument gives form C, so composed and decomposed characters
				// reach the patterns in one form.
				if (!input.IsNormalized())
				{
					input = input.Normalize();
				}


				var inputFormatted = FormatInputString(input);

				#region Determine Reftype

				// Taken for the starting reference type, before detection; it is used only for the
				// required-pattern check on empty location values.
				var fieldMapping = _fieldMappingCollection[importReferenceType];

				// First pass, type detection only. The break leaves just the subfield loop, so
				// later reference-type fields and later lines can still overwrite the type; the
				// last match wins.
				foreach (var inputPart in inputFormatted)
				{
					string[] recordSubfields;

					if (!string.IsNullOrEmpty(_recordLayout.SubfieldDelimiter))
					{
						recordSubfields = Regex.Split(inputPart, _recordLayout.SubfieldDelimiter);
					}
					else
					{
						recordSubfields = new string[] { inputPart };
					}

					// first get reference type
					foreach (var rtfields in ReferenceTypeMapping.GetImportFieldMatches(inputPart))
					{
						foreach (var subfield in recordSubfields)
						{
							if (rtfields.IsFieldMatch(subfield))
							{
								if (!string.IsNullOrEmpty(rtfields.Match(subfield)))
								{
									importReferenceType = rtfields.ReferenceTypeId;
									break;
								}
							}
						}
					}
				}

				// For MARC-like formats, a non-None control-field result overrides whatever the
				// line scan found.
				if (_recordLayout.Format == ImportRecordFormat.Usmarc || _recordLayout.Format == ImportRecordFormat.Unimarc || _recordLayout.Format == ImportRecordFormat.Opac)
				{
					var marcReftype = ReferenceTypeMapping.MatchMARCControlField(input);
					if (marcReftype != ImportReferenceType.None)
					{
						importReferenceType = marcReftype;
					}
				}


				// Exact string comparison against two layouts. In long format, TrimStart with an
				// empty array strips leading white space before tag and field matching.
				var is_long_format = _recordLayout.RecordTagLayout == "^.+?:" || _recordLayout.RecordTagLayout == "^...";
				List<(ImportFieldType, string)> personRoleMapping = PersonRoleMappings.ContainsKey(ImportReferenceType.None) ? PersonRoleMappings[ImportReferenceType.None] : null;
				if (PersonRoleMappings.ContainsKey(importReferenceType))
				{
					// there is a personrolemapping for this specific type
					personRoleMapping = PersonRoleMappings[importReferenceType];
				}

				#endregion

				#region Process individual lines

				// Second pass: the field list of the detected type is run against every grouped
				// line.
				foreach (var inputPart in inputFormatted)
				{
					string[] recordSubfields;

					if (!string.IsNullOrEmpty(_recordLayout.SubfieldDelimiter))
					{
						recordSubfields = Regex.Split(inputPart, _recordLayout.SubfieldDelimiter);
					}
					else
					{
						recordSubfields = new string[] { inputPart };
					}

					// Both trackers reset for each line, so call numbers and series titles are
					// merged only within one grouped line.
					var lastLibraryImportItem = new ImportItem { FieldType = ImportFieldType.None, Value = string.Empty };
					var lastImportItem = new ImportItem { FieldType = ImportFieldType.None, Value = string.Empty };


					var tagMatch = is_long_format ? inputPart.TrimStart(Array.Empty<char>()) : inputPart;

					foreach (var field in _fieldMappingCollection[importReferenceType].FieldList)
					{
						var fieldsFoundInThisLine = 0;

						// The tag is tested on the whole line and the field on each subfield, so
						// one field can yield several items from one line.
						if (field.IsTagMatch(tagMatch))
						{
							fieldsFoundInThisLine++;

							foreach (var recordSubfield in recordSubfields)
							{
								if (field.IsFieldMatch(is_long_format ? recordSubfield.TrimStart(Array.Empty<char>()) : recordSubfield))
								{
									#region Fields

									var importItem = new ImportItem();




									if (field.IsPersonField == true)
									{
										// If no "ParentReference" member exists for the role,
										// Enum.Parse throws and the outer catch ends processing
										// with the items gathered so far.
										var person_role = field.ValidatePerson(recordSubfield, inputPart, _recordLayout.SubfieldDelimiter, personRoleMapping);
										// A role found for a parent reference person field names the
										// parent reference's person of that role.
										if(field.FieldType.ToString().IndexOf("ParentReference")!=-1 && person_role.ToString().IndexOf("ParentReference")==-1)
										{
											// new feature: support parentreferencepersons
											person_role = (ImportFieldType)Enum.Parse(typeof(ImportFieldType), "ParentReference" + person_role.ToString());
										}

										importItem.FieldType = person_role;


										// Person notes are added as their own item, ahead of the
										// person item itself.
										var personNotes = field.GetPersonNotes(recordSubfield, inputPart, _recordLayout.SubfieldDelimiter);

										if (!personNotes.IsEmpty)
										{
											retVal.Add(personNotes);
										}
									}
									else if (field.IsOrganizationField)
									{
										// Organization fields reuse the person validation to
										// choose their field type.
										var organizationtype = field.ValidatePerson(recordSubfield, inputPart, _recordLayout.SubfieldDelimiter, personRoleMapping);
										importItem.FieldType = organizationtype;
									}
									else
									{

										// A None result means this subfield holds no electronic
										// location, so it yields no item.
										if (field.IsLocationElectronicField)
										{
											importItem.FieldType = field.ValidateElectronicLocation(recordSubfield, inputPart, _recordLayout.SubfieldDelimiter);

											if (importItem.FieldType == ImportFieldType.None)
											{
												// electronic location field but no location fields in this subfield
												continue;
											}

											importItem.Value = field.Match(is_long_format ? recordSubfield.TrimStart(Array.Empty<char>()) : recordSubfield);

											// also add notes (field 856 in marc)
											switch (importItem.FieldType)
											{
												case ImportFieldType.Abstract:
													importItem.FieldType = ImportFieldType.LocationElectronic;
													retVal.Add(importItem);
													lastImportItem = importItem;
													var abstractItem = new ImportItem();
													abstractItem.FieldType = ImportFieldType.LocationElectronicNotes;
													abstractItem.Value = "Abstract";
													retVal.Add(abstractItem);
													continue;
												// load abstract/content topic as electonic location
												case ImportFieldType.TableOfContents:
													importItem.FieldType = ImportFieldType.LocationElectronic;
													retVal.Add(importItem);
													lastImportItem = importItem;
													var tocItem = new ImportItem();
													tocItem.FieldType = ImportFieldType.LocationElectronicNotes;
													tocItem.Value = "TableOfContents";
													retVal.Add(tocItem);
													continue;
												default:
													retVal.Add(importItem);
													lastImportItem = importItem;
													continue;
											}
										}
										else
										{
											// is it a ISSN or ISSN-E field?
											if (field.IsIssnField && field.IsElectronicIssnMatch(recordSubfield, inputPart, _recordLayout.SubfieldDelimiter))
											{
												// set fieldtype to periodical issn_e or serial issn_e
												importItem.FieldType = (field.FieldType == ImportFieldType.PeriodicalIssn) ? ImportFieldType.PeriodicalIssnE : ImportFieldType.SerialIssnE;
											}
											else
											{
												importItem.FieldType = field.FieldType;
											}
										}
									}

									// Items with an empty value are not added; only the location
									// required-pattern check below looks at them.
									importItem.Value = field.Match(is_long_format ? recordSubfield.TrimStart(Array.Empty<char>()) : recordSubfield);

									if (!string.IsNullOrEmpty(importItem.Value))
									{
										// for a call number cascade, combine into one
										if (importItem.FieldType == ImportFieldType.LocationCallNumber && lastImportItem.FieldType == ImportFieldType.LocationCallNumber)
										{
											// first see if need to change the library
											if (!string.IsNullOrEmpty(lastLibraryImportItem.Value))
											{
												retVal.Add(lastLibraryImportItem);
											}
											// other wise combine them
											else if (field.Tag == "050" || field.Tag == "090" || field.Tag == "094" || field.Tag == "852" || field.Tag == "082")
											{
												// before adding the importitem, check the last one for patterns
												var lastItem = retVal[retVal.Count - 1];
												// remove it from the list
												retVal.RemoveAt(retVal.Count - 1);


												if (field.Tag == "852")
												{
													lastItem.Value += " " + importItem.Value;
												}
												else
												{
													lastItem.Value += importItem.Value;
												}



												importItem = lastItem;
											}
										}
										else
											if (importItem.FieldType == ImportFieldType.SeriesTitle && lastImportItem.FieldType == ImportFieldType.SeriesTitle)
										{
											// avoid direct concatenation of trailing 490 and 830 fields
											var lastItem = retVal[retVal.Count - 1];
											// remove it from the list
											retVal.RemoveAt(retVal.Count - 1);

											lastItem.Value += " " + importItem.Value;
											importItem = lastItem;
										}
										else if ((importItem.FieldType == ImportFieldType.Price || importItem.FieldType == ImportFieldType.ParentReferencePrice) && !field.ValidatePrice(importItem.Value))
										{
											continue;
										}

										retVal.Add(importItem);

										// save this in case next line is a callnumber so we can concatenate them
										if(importItem.FieldType == ImportFieldType.LocationLibrary)
											lastLibraryImportItem = importItem;

										lastImportItem = importItem;
									}
									else
									{
										// An empty call number or library value on a line that the
										// starting type's mapping marks as requiring a pattern
										// ends all field matching for that line.
										if (importItem.FieldType == ImportFieldType.LocationCallNumber || importItem.FieldType == ImportFieldType.LocationLibrary)
										{
											if (fieldMapping.IsLocationFieldWithRequiredPattern(inputPart))
											{
												goto NextInput;
											}
										}
									}

									#endregion
								}
							}
						}
					}

				// Target of the jump above; processing continues with the next grouped line.
				NextInput:;
				}

				#endregion

			}
			catch (Exception e)
			{
				e.TrackException();
			}

			// Special case: DownloadPdf fields have to be the last of pdf-related fields. If there are any, remove them, then add them at the end of the field collection.
			try
			{
				// Moves DownloadPdf items to the end while keeping their relative order. Except
				// yields distinct values and ImportItem compares by field values, so identical
				// items among the rest are also reduced to one.
				var downloadFieldMappings = retVal.Where(x => x.FieldType == ImportFieldType.DownloadPdf).ToList();
				if (downloadFieldMappings.Any())
				{
					retVal = retVal.Except(downloadFieldMappings).ToList();
					retVal.AddRange(downloadFieldMappings);
				}
			}
			catch (Exception e)
			{
				e.TrackException();
			}

			

			return retVal;
		}

		/// <summary>
		/// Writes the reference-type mapping before the field table, which is the order the XML
		/// constructor needs. PersonRoleMappings are written only when non-empty, one element per
		/// pair. The referencetype attribute is left out for the None key, which the reader maps
		/// back to None.
		/// </summary>
		internal void Save(XmlWriterSafe writer)
		{
			writer.WriteStartElement("Mapping");
			_referenceTypeMapping.Save(writer);
			_fieldMappingCollection.Save(writer);
			if(PersonRoleMappings?.Any()==true)
			{
				writer.WriteStartElement("PersonRoleMappings");
				foreach (var mapping in PersonRoleMappings)
				{
					foreach (var pair in mapping.Value)
					{
						writer.WriteStartElement("PersonRoleMapping");
						writer.WriteAttributeString("type", pair.Item1.ToString());
						writer.WriteAttributeString("pattern", pair.Item2 );
						if (mapping.Key != ImportReferenceType.None)
						{
							writer.WriteAttributeString("referencetype", mapping.Key.ToString());
						}
						writer.WriteEndElement();
					}
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Only ContributionInBookEdited and Unknown are collected as fallbacks, and only when they
		/// appear in the reference-type list and have a mapping. Missing types are filled after the
		/// full scan, so list order does not matter. A missing type whose name starts with
		/// "Contribution" prefers the ContributionInBookEdited mapping; other types use Unknown.
		/// Each receives a clone relabelled with its own reference type.
		/// </summary>
		internal void Validate()
		{
			try
			{
				List<ImportReferenceType> reftypesWithoutMapping = new List<ImportReferenceType>();
				Dictionary<ImportReferenceType, ImportFieldMapping> personFieldCounts = new Dictionary<ImportReferenceType, ImportFieldMapping>();
				foreach (var field in _referenceTypeMapping.FieldList)
				{
					if (!_fieldMappingCollection.HasMappingForReferenceType(field.ReferenceTypeId))
					{
						reftypesWithoutMapping.Add(field.ReferenceTypeId);
					}
					else
					{
						// collect this to get the city pattern
						if (field.ReferenceTypeId == ImportReferenceType.ContributionInBookEdited || field.ReferenceTypeId == ImportReferenceType.Unknown)
						{
							personFieldCounts[field.ReferenceTypeId] = _fieldMappingCollection[field.ReferenceTypeId];
						}
					}
				}
				foreach (var field in reftypesWithoutMapping)
				{
					ImportFieldMapping fieldMapping = null;
					// take mapping from article in book first, unknown afterwards
					if (field.ToString().StartsWith("Contribution") && personFieldCounts.ContainsKey(ImportReferenceType.ContributionInBookEdited))
					{
						fieldMapping = personFieldCounts[ImportReferenceType.ContributionInBookEdited].Clone();
					}
					else if (personFieldCounts.ContainsKey(ImportReferenceType.Unknown))
					{
						// Without an Unknown mapping the type keeps none and reads the default mapping.
						fieldMapping = personFieldCounts[ImportReferenceType.Unknown].Clone();
					}
					if (fieldMapping != null)
					{
						fieldMapping.ReferenceType = field;
						_fieldMappingCollection.Add(fieldMapping);
					}
				}
			}
			catch (Exception e)
			{
				e.TrackException();
			}
		}
		#endregion

		#region Helper Fields, Structs & Base Classes

		internal const string RISGarvetroTag = "M4  - Garvetro";

		#endregion
	}

	/// <summary>
	/// A value type. The merging code in Matches removes the list entry, changes a copy and adds it
	/// back, because changing a copy alone leaves the list unchanged.
	/// </summary>
	internal struct ImportItem
	{
		#region Fields

		/// <summary>
		/// Only this instance sets IsEmpty; a default-constructed item has IsEmpty false.
		/// </summary>
		internal static ImportItem Empty = new ImportItem { IsEmpty = true };

		internal bool IsEmpty;
		internal ImportFieldType FieldType;
		internal string Value;

		#endregion

		#region Overrides

		/// <summary>
		/// Gives "FieldType:Value", such as "LocationLibrary:Main"; a null value leaves nothing
		/// after the colon.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}:{1}", FieldType.ToString(), Value);
		}

		#endregion
	}
}
