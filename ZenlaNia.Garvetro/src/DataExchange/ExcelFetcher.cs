/*
 * Reads one worksheet of a workbook file into a DataTable for the import pipeline. Fetch calls
 * Load, which calls Sheet2DataTable, and wraps the resulting table in a result set.
 * Sheet2DataTable first tries Excel automation. It falls back to extracting the xlsx archive and
 * parsing its XML parts. The static _isExcelInstalled flag is shared by every instance, so one
 * automation failure sends all later reads in the process straight to the XML path.
 */
namespace ZenlaNia.Garvetro.DataExchange
{
	#region

	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Xml;
	using ICSharpCode.SharpZipLib.Zip;

	#endregion

	public sealed class ExcelFetcher : MarshalByRefObject, IFetcher
	{
		#region Methods

		/// <summary>
		/// Holds the result set from the latest Fetch; each Fetch replaces it and Dispose clears
		/// it.
		/// </summary>
		private ExcelFetchResultSet _resultSet;

		public ExcelFetcher(Transformer transformer)
		{
			Transformer = transformer;
		}

		public IDisposable Context { get; set; }

		public DataExchangeProperty DataExchangeProperty { get; set; }

		public string Query { get; set; }

		public string SheetName { get; set; }

		public Transformer Transformer { get; set; }

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Only drops the reference to the last result set; nothing else is held.
		/// </summary>
		private void Dispose(bool disposing)
		{
			_resultSet = null;
		}

		public IFetchResultSet Fetch()
		{
			_resultSet = new ExcelFetchResultSet(Load());
			return _resultSet;
		}

		/// <summary>
		/// Runs the whole load synchronously and returns an already completed task; the token is
		/// not consulted.
		/// </summary>
		public Task<IFetchResultSet> FetchAsync(CancellationToken token)
		{
			return Task.FromResult(Fetch());
		}

		private DataTable Load()
		{
			DataTable source = new DataTable();
			try
			{
				// DataExchangeProperty must be a FileImportDataExchangeProperty, or the cast
				// throws, which is logged and rethrown below.
				var property = (FileImportDataExchangeProperty)DataExchangeProperty;
				// Args[0] holds the sheet name; -1 means no row limit. A sheet that cannot be read
				// is reported and fails the fetch rather than passing for an empty one.
				source = Sheet2DataTable(property.FileName, property.Args[0] as string, -1);
				// Drops the first row as the header; an empty sheet has none and stays empty.
				if (Transformer.FileImportSettings.FirstLineIsHeader && source.Rows.Count > 0)
					source.Rows.RemoveAt(0);
			}
			catch (Exception ex)
			{
				ZenlaNia.ApplicationInsights.Telemetry.TrackException(ex);
				throw;
			}
			return source;
		}

		/// <summary>
		/// Maps one character of a cell reference to a column offset. Digits give 0, and 'A' gives
		/// 0, 'B' gives 1, and so on.
		/// </summary>
		private static int ConvertExcelColumnName(char c)
		{
			var column = 0;

			if(int.TryParse(c.ToString(),out column))
			{
				return 0;
			}

			// The character code minus 65 ('A') gives the offset. Only single uppercase letters
			// give a meaningful result; the caller combines the letters of a multi-letter reference
			// positionally.
			column = Convert.ToInt16(c);
			column -= 65;

			return column;

		}

		/// <summary>
		/// Both paths are resolved to full paths first, so ".." segments are collapsed before the
		/// prefix test. For example, an entry "..\evil.xml" under C:\tmp\x\ resolves to
		/// C:\tmp\evil.xml and fails.
		/// </summary>
		private static bool IsInsideDirectory(string path, string directory)
		{
			// The trailing separator stops a sibling folder such as "GarvetroExcelImportX" from
			// matching the prefix.
			var basePath = Path.GetFullPath(directory);
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
				basePath += Path.DirectorySeparatorChar;
			return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
		}

		private static void ExtractArchive(string fileName, string directory)
		{
			// Every entry name is checked before anything is written, so one bad entry leaves the
			// folder empty.
			using (var zipFile = new ZipFile(fileName))
			{
				foreach (ZipEntry entry in zipFile)
				{
					if (!IsInsideDirectory(Path.Combine(directory, entry.Name), directory))
						throw new InvalidDataException("The workbook contains an entry outside of its folder: " + entry.Name);
				}
			}
			new FastZip().ExtractZip(fileName, directory, string.Empty);
		}

		/// <summary>
		/// Reads the sheet by chaining parts. workbook.xml maps the sheet name to a relationship
		/// id, workbook.xml.rels maps that id to a worksheet part, sharedStrings.xml supplies text,
		/// and the worksheet part supplies cells. A maxRowCount of -1 never equals the row count,
		/// so there is no limit; 0 stops before the first row and gives an empty table.
		/// </summary>
		internal static DataTable Sheet2DataTable2007(string fileName, string sheetName, int maxRowCount)
		{
			// Each call extracts into its own temp folder and deletes it afterwards.
			var tempDirectory = Path.Combine(Path.GetTempPath(), "GarvetroExcelImport", Guid.NewGuid().ToString("N") + "\\");
			Directory.CreateDirectory(tempDirectory);
			// Used as the worksheet path when no relationship matches the id.
			var sheetFileName = Path.Combine(tempDirectory, "xl" + Path.DirectorySeparatorChar + "worksheets" + Path.DirectorySeparatorChar + "sheet1.xml");

			var workbookFileName = Path.Combine(tempDirectory, "xl" + Path.DirectorySeparatorChar + "workbook.xml");
			var workbookRelsFileName = Path.Combine(tempDirectory, "xl" + Path.DirectorySeparatorChar + "_rels" + Path.DirectorySeparatorChar + "workbook.xml.rels");
			var result = new DataTable();

			try
			{
				// Extract the xlsx file
				ExtractArchive(fileName, tempDirectory);

				// Get the ID of the worksheet
				var sheets = new List<string>();
				// If no sheet carries the requested name, the lookup falls back to relationship
				// rId1.
				var sheetId = "rId1";
				using (FileStream stream = new FileStream(workbookFileName, FileMode.Open, FileAccess.Read))
				{
					using (XmlReader reader = XmlReader.Create(stream))
					{
						while (reader.ReadToElement())
						{
							if (reader.Name == "sheet" && reader.GetAttribute("name") == sheetName)
							{
								sheetId = reader.GetAttribute("r:id");
								break;
							}
						}
					}
				}

				// Get the name of the sheet we need
				using (FileStream stream = new FileStream(workbookRelsFileName, FileMode.Open, FileAccess.Read))
				{
					using (XmlReader reader = XmlReader.Create(stream))
					{
						while (reader.ReadToElement())
						{
							if (reader.Name == "Relationship" && reader.GetAttribute("Id") == sheetId)
							{
								// Targets are relative to the xl folder. For example,
								// "worksheets/sheet2.xml" becomes
								// tempDirectory\xl\worksheets\sheet2.xml.
								sheetFileName = Path.Combine(tempDirectory, "xl" + Path.DirectorySeparatorChar + reader.GetAttribute("Target").Replace("/", "" + Path.DirectorySeparatorChar));
								if (!IsInsideDirectory(sheetFileName, tempDirectory))
									throw new InvalidDataException("The worksheet path lies outside of the workbook: " + reader.GetAttribute("Target"));

								break;
							}
						}
					}
				}

				// We need the string table, because XSLX only contains indexes
				var sharedStringsFileName = tempDirectory + Path.DirectorySeparatorChar + "xl" + Path.DirectorySeparatorChar + "sharedStrings.xml";
				// A workbook without shared strings leaves the list empty, and any "s" cell then
				// fails its lookup and stays empty.
				if (File.Exists(sharedStringsFileName))
				using (FileStream stream = new FileStream(sharedStringsFileName, FileMode.Open, FileAccess.Read))
				{
					// With no resolver, external resources referenced from the XML are not
					// fetched.
					var settings = new XmlReaderSettings()
					{
						XmlResolver = null
					};
					using (XmlReader reader = XmlReader.Create(stream, settings))
					{
						while (reader.ReadToElement())
						{
							if (reader.NodeType == XmlNodeType.Element && reader.Name == "si")
							{
								// An si item is either a single t element or several rich-text
								// runs that each hold one. All their texts are joined, and rPh
								// phonetic runs are skipped so their readings are not mixed into
								// the text.
								var text = new StringBuilder();
								using (var item = reader.ReadSubtree())
								{
									item.Read();
									while (!item.EOF)
									{
										if (item.NodeType == XmlNodeType.Element && item.Name == "rPh")
											item.Skip();
										else if (item.NodeType == XmlNodeType.Element && item.Name == "t")
											text.Append(item.ReadElementString());
										else
											item.Read();
									}
								}
								// Exactly one entry is added per si, even an empty one, so list
								// positions match the indexes used by the cells.
								sheets.Add(text.ToString());
							}
						}
					}
				}


				// Read in all data
				using (FileStream stream = new FileStream(sheetFileName, FileMode.Open, FileAccess.Read))
				{
					using (XmlReader reader = XmlReader.Create(stream))
					{
						DataRow row = null;
						var column = 0;
						while (reader.ReadToElement())
						{
							// The limit counts rows already added, so a limit of 2 stops when the
							// third row element would be read.
							if (result.Rows.Count == maxRowCount)
								break;

							switch(reader.Name)
							{
								case "row":
									// The row is added as soon as its element is seen, so a row
									// element with no cells still yields an empty row.
									row = result.NewRow();
									result.Rows.Add(row);
									break;

								case "c":
									// The letters fold as base-26 digits that are one-based, then
									// the result is made zero-based. "AB12": A gives 0*26+0+1=1, B
									// gives 1*26+1+1=28, and 28-1=27 is column AB. "C3" gives 3,
									// then 2.
									var cellReference = reader.GetAttribute("r");
									column = 0;

									foreach (var chr in cellReference.ToCharArray())
									{
										if (char.IsLetter(chr))
											column = column * 26 + ConvertExcelColumnName(chr) + 1;
									}
									column--;

									// A new column is added the first time its index is reached.
									// The cell reference becomes the column name; skipped columns
									// before it get default names.
									while (result.Columns.Count < column)
									{
										result.Columns.Add();
									}
									// The column name is the reference of the first cell seen in
									// that column, such as "C1" rather than "C". If the first cell
									// read is C1, two unnamed columns are added and then "C1".
									if (result.Columns.Count <= column)
									{
										result.Columns.Add(cellReference);
									}

									if (result.Columns.Count > column)
									{
										var type = reader.GetAttribute("t");

										// An untyped empty element such as a blank styled cell has
										// no value to read and is skipped.
										if (!(type == null && reader.IsEmptyElement))
										{
											reader.Read(); // Read value of cell
											// For a formula cell the formula element is skipped so
											// the cached value is read. For type "str" it is not
											// skipped, so the formula text itself becomes the
											// value; this is why HYPERLINK is handled below.
											if (reader.NodeType == XmlNodeType.Element && reader.Name == "f" && type != "str")
												reader.Skip();
											// A formula with no cached value leaves the reader on
											// the end tag, and the cell stays empty.
											if (reader.NodeType != XmlNodeType.EndElement)
											{
												var value = reader.ReadElementString();

												try
												{
													if (type == "s")
													{
														int sheetIndex;
														if(int.TryParse(value, out sheetIndex))
														{
															row[column] = sheets[sheetIndex];
														}
													}
													else if (type == "str")
													{
														if (value.StartsWith("HYPERLINK"))
														{
															value = Regex.Match(value, @"""(?<LINK>.+?)"",").Groups["LINK"].Value;
														}
														row[column] = value;
													}
													else
														row[column] = value;
												}
												catch
												{ }
												column++;
											}
										}
									}
									break;
							}
						}
					}
				}
			}
			finally
			{
				// Cleanup temporary folder
				Directory.Delete(tempDirectory, true);
			}
			return result;
		}

		/// <summary>
		/// Starts true and is set false by the first automation failure; nothing sets it back, so
		/// it holds for the rest of the process.
		/// </summary>
		static bool _isExcelInstalled = true;

		/// <summary>
		/// Reads every cell of the used range through Excel automation as its displayed Text, so
		/// values come out formatted as Excel shows them. Columns are named column1 to columnN and
		/// typed as strings. An unknown sheet name leaves the worksheet null. The resulting
		/// exception is caught, clears _isExcelInstalled and gives null.
		/// </summary>
		static DataTable ConvertSheetToDataTableViaInterop(string fileName, string sheetName, int maxRowCount)
		{
			try
			{
				Microsoft.Office.Interop.Excel.Application app = null;
				Microsoft.Office.Interop.Excel.Workbook excelWorkbook = null;
				Microsoft.Office.Interop.Excel.Worksheet excelWorksheet = null;

				app = new Microsoft.Office.Interop.Excel.ApplicationClass();
				excelWorkbook = app.Workbooks.Open(fileName,
								Missing.Value,
								Missing.Value,
								Missing.Value,
								Missing.Value,
								Missing.Value,
								Missing.Value,
								Missing.Value,
								Missing.Value,
								Missing.Value,
								Missing.Value,
								Missing.Value,
								Missing.Value,
								Missing.Value,
								Missing.Value);

				foreach (Microsoft.Office.Interop.Excel.Worksheet sheet in excelWorkbook.Sheets)
				{
					if (string.Equals(sheetName, sheet.Name))
					{
						excelWorksheet = sheet;
						break;
					}
				}

				var dt = new DataTable("dtExcel");
				var ds = new DataSet();
				ds.Tables.Add(dt);
				StringBuilder sb = new StringBuilder();
				int countColumn = excelWorksheet.UsedRange.Cells.Columns.Count;
				int countRow = excelWorksheet.UsedRange.Cells.Rows.Count;

				for (int j = 1; j <= countColumn; j++)
				{
					dt.Columns.Add("column" + j.ToString(), Type.GetType("System.String"));
				}

				for (int i = 1; i <= countRow; i++)
				{
					// Rows are one-based, so a maxRowCount of 2 reads rows 1 and 2; -1 reads all
					// rows.
					if (i > maxRowCount && maxRowCount != -1)
						break;

					DataRow dataRow = ds.Tables["dtExcel"].NewRow();
					for (int j = 1; j <= countColumn; j++)
					{
						var value = (((Microsoft.Office.Interop.Excel.Range)excelWorksheet.Cells[i, j]).Text).ToString();
						dataRow["column" + j.ToString()] = value;
					}
					ds.Tables["dtExcel"].Rows.Add(dataRow);
				}

				excelWorkbook.Close(false, Missing.Value, Missing.Value);
				app.Quit();
				return dt;
			}
			catch (Exception ex)
			{
				_isExcelInstalled = false;
				ZenlaNia.ApplicationInsights.Telemetry.TrackException(ex);
				return null;
			}
		}

		/// <summary>
		/// A null from the automation path means it failed, and the XML path is used instead. The
		/// two paths name columns differently: column1, column2 from automation, and cell
		/// references such as "A1" from XML.
		/// </summary>
		public static DataTable Sheet2DataTable(string fileName, string sheetName, int maxRowCount)
		{
			DataTable dt = null;

			if (_isExcelInstalled)
			{
				try
				{
					dt = ConvertSheetToDataTableViaInterop(fileName, sheetName, maxRowCount);
					if (dt != null)
						return dt;
				}
				catch (Exception ex)
				{
					_isExcelInstalled = false;
					ZenlaNia.ApplicationInsights.Telemetry.TrackException(ex);
				}
			}
			return Sheet2DataTable2007(fileName, sheetName, maxRowCount);
		}

		/// <summary>
		/// Lists sheet names in the order their sheet elements appear in workbook.xml. It uses its
		/// own temp folder, which is deleted afterwards.
		/// </summary>
		private static List<string> GetWorksheets2007(string fileName)
		{
			var tempDirectory = Path.Combine(Path.GetTempPath(), "GarvetroExcelImport", Guid.NewGuid().ToString("N") + "\\");
			Directory.CreateDirectory(tempDirectory);
			var workBookFileName = Path.Combine(tempDirectory, "xl" + Path.DirectorySeparatorChar + "workbook.xml");
			var result = new List<string>();

			try
			{
				// Extract the xlsx file
				ExtractArchive(fileName, tempDirectory);

				using (FileStream stream = new FileStream(workBookFileName, FileMode.Open, FileAccess.Read))
				{
					using (XmlReader reader = XmlReader.Create(stream))
					{
						// Moves to the root element so the Read loop that follows walks its
						// descendants.
						reader.MoveToContent();

						while (reader.Read())
						{
							if (reader.NodeType == XmlNodeType.Element && reader.Name == "sheet")
							{
								result.Add(reader.GetAttribute("name"));
							}
						}
					}
				}
			}
			finally
			{
				// Cleanup temporary folder
				Directory.Delete(tempDirectory, true);
			}

			return result;
		}

		/// <summary>
		/// Always uses the XML path; Excel automation is never tried here.
		/// </summary>
		public static List<string> GetWorksheets(string fileName)
		{

			return GetWorksheets2007(fileName);
		}
		#endregion
	}
}
