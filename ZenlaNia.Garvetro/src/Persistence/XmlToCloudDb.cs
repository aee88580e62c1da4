/*
 * Copies an XML export into a SQL database, one table at a time, with new GUIDs for every entity.
 * WriteAsync checks the GarvetroExchangeData root. It then matches each table element against the
 * table descriptors in their fixed order and fills a fresh DataTableWrapper. Entity tables go
 * through LoadEntitiesSubtreeAsync and LoadEntityRowAsync. Link tables go through
 * LoadMtoNSubtreeAsync. Each filled table is bulk-copied at once. All loads share _idDictionary,
 * which maps old ids to new ones, so a link table can resolve its ids only after they were met in
 * an earlier table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>
	/// One instance holds the id map for a whole import, so ids stay consistent across all tables
	/// written through it.
	/// </summary>
	class XmlToCloudDb
	{
		/// <summary>
		/// Entity ids and Guid-typed fields both add to this map. A reference met before its entity
		/// gets the new id that the entity later reuses. Link tables read it with the indexer, so
		/// an id never seen before throws KeyNotFoundException.
		/// </summary>
		internal Dictionary<System.Guid, System.Guid> _idDictionary = new Dictionary<System.Guid, System.Guid>();

		/// <summary>
		/// The <see cref="SqlBulkCopy"/>.
		/// </summary>
		public SqlBulkCopy Bulk { get; private set; }

		public XmlToCloudDb(SqlConnection connection)
        {
            // No external transaction is passed. The timeout is in seconds (1200 = 20 minutes).
            // NotifyAfter at int.MaxValue keeps the rows-copied event from firing in practice.
            Bulk = new SqlBulkCopy( connection, SqlBulkCopyOptions.CheckConstraints | SqlBulkCopyOptions.FireTriggers, null )
			{
				//Not sure if this should hardcoded as some models could have fields with lots of text
				BulkCopyTimeout = 1200,

				NotifyAfter = int.MaxValue
			};
        }

		#region Load

		/// <summary>
		///     Loads a <see cref="DataTableWrapper"/> from <see cref="XmlReader"/> using the <see cref="ITableFieldDescriptor"/>s of tableWrapper.
		/// </summary>
		/// <param name="subtree">The <see cref="XmlReader"/>.</param>
		/// <param name="tableWrapper">The <see cref="DataTableWrapper"/>.</param>
		/// <param name="cancellationToken">The <see cref="CancellationToken"/>.</param>
		/// <returns></returns>
		async System.Threading.Tasks.Task LoadEntitiesSubtreeAsync(XmlReader subtree, DataTableWrapper tableWrapper, CancellationToken cancellationToken)
		{
			// Each element named like the table is one row; the loop ends when the subtree has no
			// more such elements.
			var entityName = tableWrapper.Name;
			while (subtree.ReadToFollowing(entityName))
			{
				await LoadEntityRowAsync(subtree, tableWrapper, cancellationToken);
			}
		}

		/// <summary>
		///     Loads a <see cref="DataTableWrapper"/> from <see cref="XmlReader"/> using the <see cref="ITableFieldDescriptor"/>s of tableWrapper.
		/// </summary>
		/// <param name="subtree">The <see cref="XmlReader"/>.</param>
		/// <param name="tableWrapper">The <see cref="DataTableWrapper"/>.</param>
		/// <param name="cancellationToken">The <see cref="CancellationToken"/>.</param>
		/// <returns></returns>
		async System.Threading.Tasks.Task LoadEntityRowAsync(XmlReader subtree, DataTableWrapper tableWrapper, CancellationToken cancellationToken)
		{
			var entityName = tableWrapper.Name;
			// The enumerator and descriptorNumber move together and only forward. descriptorNumber
			// is the DataTable column index, because the wrapper added columns in descriptor
			// order. So XML field elements must appear in descriptor order.
			var fieldEnumerator = tableWrapper.FieldDescriptors.GetEnumerator();
			fieldEnumerator.MoveNext();
			var descriptorNumber = 0;

			// Columns that no element fills keep their DefaultValue, or DBNull if there is none.
			var row = tableWrapper.DataTable.NewRow();

			// The entity's first attribute must hold its old GUID; column 0 receives the new id
			// mapped from it.
			subtree.MoveToFirstAttribute();

			var oldId = new Guid(await subtree.ReadContentAsStringAsync());
			if (!_idDictionary.TryGetValue(oldId, out var newId))
			{
				newId = Guid.NewGuid();
				_idDictionary[oldId] = newId;
			}

			row[descriptorNumber] = newId;

			// The reader goes back to the element so that ReadSubtree spans the whole entity.
			subtree.MoveToElement();

			using (var fieldSubtree = subtree.ReadSubtree())
			{
				//ignore first element
				await fieldSubtree.ReadToElementAsync();

				// Reading an element's content leaves the reader on the next node, which may already be
				// the next field element.
				var onNextElement = false;
				while (onNextElement || await fieldSubtree.ReadToElementAsync())
				{
					// Skips descriptors until one matches the element name. For example, with
					// descriptors [A, Title, Year] and elements Title then Year, descriptorNumber
					// goes 0→1 for Title and 1→2 for Year. A skipped descriptor leaves its column
					// at its default.
					while (!fieldSubtree.Name.Equals(fieldEnumerator.Current.FieldName.ToString(), StringComparison.Ordinal))
					{
						if (!fieldEnumerator.MoveNext()) //Field not found
						{
							// This is also reached when an element comes after its descriptor has
							// been passed, i.e. out of order.
							throw new NotImplementedException(StringUtility.FormatString("FieldDescriptor for {0}.{1} not found.", entityName, fieldSubtree.Name));
						}
						descriptorNumber++;
					} //element found

					var fieldDescriptor = fieldEnumerator.Current;
					// Nullable types are unwrapped, so an int? field is read as int, matching the
					// unwrapped column types.
					var dataType = Nullable.GetUnderlyingType(fieldDescriptor.DataType) ?? fieldDescriptor.DataType;
					if (dataType == typeof(Guid))
					{
						// Guid fields are remapped through the same dictionary as entity ids, so
						// references point at the new ids. Empty content fails GUID parsing with
						// FormatException.
						var oldGuid = new Guid(await fieldSubtree.ReadElementContentAsStringAsync());
						if (!_idDictionary.TryGetValue(oldGuid, out var newGuid))
						{
							newGuid = Guid.NewGuid();
							_idDictionary[oldGuid] = newGuid;
						}
						row[descriptorNumber] = newGuid;
					}
					else if (dataType == typeof(string)) row[descriptorNumber] = await fieldSubtree.ReadElementContentAsStringAsync();
					else if (dataType == typeof(int)) row[descriptorNumber] = fieldSubtree.ReadElementContentAsInt();
					else if (dataType == typeof(bool)) row[descriptorNumber] = fieldSubtree.ReadElementContentAsBoolean();
					else if (dataType == typeof(DateTime)) row[descriptorNumber] = fieldSubtree.ReadElementContentAsDateTime();
					else if (dataType == typeof(long)) row[descriptorNumber] = fieldSubtree.ReadElementContentAsLong();
					else
					{
						//Type of value not supported
						throw new NotImplementedException();
					}
					// The typed ReadElementContent calls move past the end tag. If the next node
					// is already an element, the flag skips the next ReadToElementAsync so that
					// element is not passed over.
					onNextElement = fieldSubtree.NodeType == XmlNodeType.Element;
				} // while

				// The row is added only after all its fields are read.
				tableWrapper.DataTable.Rows.Add(row);
			}
		}

		/// <summary>
		///     Loads a <see cref="DataTableWrapper"/> from <see cref="XmlReader"/> using the <see cref="ITableFieldDescriptor"/>s of tableWrapper.
		/// </summary>
		/// <param name="subtree">The <see cref="XmlReader"/>.</param>
		/// <param name="tableWrapper">The <see cref="DataTableWrapper"/>.</param>
		/// <param name="cancellationToken">The <see cref="CancellationToken"/>.</param>
		/// <returns></returns>
		async System.Threading.Tasks.Task LoadMtoNSubtreeAsync(XmlReader subtree, DataTableWrapper tableWrapper, CancellationToken cancellationToken, bool withManualIndex = false)
		{
			// The first test catches a reader already on the next OnetoN, where the previous
			// ReadElementContentAsStringAsync left it. ReadToFollowing alone would skip that
			// element.
			while ((subtree.NodeType == XmlNodeType.Element && subtree.Name == "OnetoN") || subtree.ReadToFollowing("OnetoN"))
			{
				// The content is "parent;child1;child2…". For example, "P;A;B" gives rows (P,A,0)
				// and (P,B,1), with all ids mapped to new ones.
				var onetoNInput = await subtree.ReadElementContentAsStringAsync();
				// After continue, the while condition rechecks the current node, which the read
				// has already advanced.
				if (string.IsNullOrEmpty(onetoNInput)) continue;
				var ids = onetoNInput.Split(';');
				var parentId = new Guid(ids.First());
				var childIds = ids.Skip(1);
				var indexCounter = 0;
				// With no children, one row keeps the parent alone, with a null child and index 0.
				// The parent must be non-empty and already mapped.
				if (!childIds.Any())
				{
					//create empty row with parent column only for import group reference
					var row = tableWrapper.DataTable.NewRow();
					var fieldCounter = -1;

					// Columns are filled by position: 0 is the parent, 1 the child, 2 the index.
					// Any further columns keep their defaults. The loop variable is only used for
					// counting.
					foreach (var fieldEnumerator in tableWrapper.FieldDescriptors)
					{
						if (++fieldCounter == 0)
						{
							if (parentId == Guid.Empty) throw new InvalidOperationException();
							row[fieldCounter] = _idDictionary[parentId];
						}
						else if (fieldCounter == 1)
						{
							row[fieldCounter] = DBNull.Value;
						}
						else if (fieldCounter == 2)
						{
							row[fieldCounter] = indexCounter;
						}
					}

					tableWrapper.DataTable.Rows.Add(row);
				}
				else
				{
					foreach (var id in childIds)
					{
						var manualIndex = -1;
						Guid childId;
						if (withManualIndex)
						{
							// With a manual index, each child is "guid:index", split at the last
							// colon. For example, "B:3" gives child B and index 3. A non-numeric
							// index makes int.Parse throw.
							var colonIndex = id.LastIndexOf(':');
							childId = new Guid(id.Substring(0, colonIndex));
							manualIndex = int.Parse(id.Substring(colonIndex + 1));
						}
						else
						{
							childId = new Guid(id);
						}

						var row = tableWrapper.DataTable.NewRow();
						var fieldCounter = -1;

						foreach (var fieldEnumerator in tableWrapper.FieldDescriptors)
						{
							if (++fieldCounter == 0)
							{
								// An empty parent GUID is stored as DBNull rather than looked up.
								row[fieldCounter] = parentId == Guid.Empty ? DBNull.Value : (object)_idDictionary[parentId];
							}
							else if (fieldCounter == 1)
							{
								row[fieldCounter] = _idDictionary[childId];
							}
							else if (fieldCounter == 2)
							{
								row[fieldCounter] = withManualIndex ? manualIndex : indexCounter;
							}
						}

						tableWrapper.DataTable.Rows.Add(row);
						// Without a manual index, children are numbered 0..n-1 in the order they
						// appear in the text.
						indexCounter++;
						
					}
				}
			}
		}

		/// <summary>
		/// Loads data from <see cref="XmlReader"/> and writes it to the cloud database.
		/// </summary>
		/// <param name="r">The <see cref="XmlReader"/>.</param>
		/// <param name="cancellationToken">The <see cref="CancellationToken"/>.</param>
		/// <param name="progress">Details about progress for the reader.</param>
		internal async System.Threading.Tasks.Task WriteAsync(XmlReader r, CancellationToken cancellationToken, IProgress<PercentageAndTextProgressInfo> progress)
		{
			// The root and its Version attribute are required; new Version throws on a malformed
			// value.
			if (!r.ReadToFollowing("GarvetroExchangeData")) throw new XmlException(@"Invalid XML. Root node ""GarvetroExchangeData"" not found.");
			if (!r.MoveToAttribute("Version")) throw new XmlException(@"Invalid XML. Attribute ""Version"" of root node ""GarvetroExchangeData"" not found.");
			var version = new Version(r.Value);

			// The reader returns to the root element so reading goes on from there.
			r.MoveToElement();

			// Descriptors are walked once, forward only, so table elements must follow descriptor
			// order. The first descriptor gets its wrapper before the loop.
			var tableDescriptors = TableDescriptor.GetTableDescriptors();
			var tableEnumerator = tableDescriptors.GetEnumerator();
			tableEnumerator.MoveNext();
			var tableDescriptor = tableEnumerator.Current;
			var tableWrapper = new DataTableWrapper(tableDescriptor);
			var total = tableDescriptors.Count();
			var counter = 0;

            Debug.WriteLine("start writing to datatable");
			try
			{
				string progressText = null;
				var endOfTables = false;
				while (await r.ReadToElementAsync())
				{
                    // Moves to the descriptor whose plural name matches this element, with a new
                    // wrapper for each descriptor passed. If no remaining descriptor matches, the
                    // whole import stops.
                    while (!r.Name.Equals(tableEnumerator.Current.TableNamePlural, StringComparison.Ordinal))
					{
						if (!tableEnumerator.MoveNext())
						{
							endOfTables = true;
							break;
						}
						tableDescriptor = tableEnumerator.Current;
						tableWrapper = new DataTableWrapper(tableDescriptor);
					}
					if (endOfTables) break;
					
					// counter counts table elements handled; the percentage uses integer division.
					// For example, the 3rd of 30 tables reports 10.
					counter++;

					var entityText = Resources.Entities.ResourceManager.GetString(tableDescriptor.TableNamePlural);
                    
					// If the resource has no text, the previous table's text is reused. Nothing is
					// reported until some text is found.
					if (!string.IsNullOrEmpty(entityText))
					{
						progressText = StringUtility.FormatString(Resources.Strings.CopyEntity, entityText);
					}

					if (!string.IsNullOrEmpty(progressText))
					{
						// Suppress runs the progress report outside any ambient transaction.
						using (var transactionScope = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Suppress))
						{						
							progress.ReportSafe(progressText, counter * 100 / total);
							transactionScope.Complete();
                        }
                    }
                    if (tableDescriptor.TableName == TableDescriptorId.Reference)
                    {
                        Debug.WriteLine(">>>Writing reference data...");
                    }
                   
					// Entity tables are loaded as rows. Link tables are loaded from OnetoN lists,
					// and two of them take "guid:index" children. Any other table throws.
					switch (tableDescriptor.TableName)
					{
						case TableDescriptorId.Annotation:
						case TableDescriptorId.Category:
						case TableDescriptorId.EntityLink:
						case TableDescriptorId.Group:
						case TableDescriptorId.ImportGroup:
						case TableDescriptorId.Keyword:
						case TableDescriptorId.KnowledgeItem:
						case TableDescriptorId.Library:
						case TableDescriptorId.Location:
						case TableDescriptorId.Periodical:
						case TableDescriptorId.Person:
						case TableDescriptorId.Publisher:
						case TableDescriptorId.Reference:
						case TableDescriptorId.SeriesTitle:
						case TableDescriptorId.TaskItem:
							using (var subtree = r.ReadSubtree())
							{
								await LoadEntitiesSubtreeAsync(subtree, tableWrapper, cancellationToken);
							}
							break;

						case TableDescriptorId.CategoryCategory:
						case TableDescriptorId.ImportGroupReference:
						case TableDescriptorId.KnowledgeItemGroup:
						case TableDescriptorId.ReferenceAuthor:
						case TableDescriptorId.ReferenceCategory:
						case TableDescriptorId.ReferenceCollaborator:
						case TableDescriptorId.ReferenceEditor:
						case TableDescriptorId.ReferenceGroup:
						case TableDescriptorId.ReferenceKeyword:
						case TableDescriptorId.ReferenceOrganization:
						case TableDescriptorId.ReferenceOthersInvolved:
						case TableDescriptorId.ReferencePublisher:
						case TableDescriptorId.ReferenceReference:
						case TableDescriptorId.ReferenceTranslator:
						case TableDescriptorId.SeriesTitleEditor:
							using (var subtree = r.ReadSubtree())
							{
								await LoadMtoNSubtreeAsync(subtree, tableWrapper, cancellationToken);
							}
							break;

						case TableDescriptorId.KnowledgeItemCategory:
						case TableDescriptorId.KnowledgeItemKeyword:
							using (var subtree = r.ReadSubtree())
							{
								await LoadMtoNSubtreeAsync(subtree, tableWrapper, cancellationToken, true);
							}
							break;

						default:
							throw new NotImplementedException(StringUtility.FormatString("No WriteAsync for entity {0} implemented in XmlToCloudDb", tableDescriptor.TableName));
					}
                    
					//if we're processing an entity, write its data to bulkCopy
					//otherwise data accumulates and if one entity can't be written, it causes subsequent entities with larger
					//numbers of rows to fail each time (until we reach right size entity)
					await WriteToServer(tableWrapper, cancellationToken);

				}//topmost while
			}
			finally
			{
				// Runs even on failure or cancellation. It reports 100 with the name of the last
				// descriptor reached.
				using (var transactionScope = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Suppress))
				{
					progress.ReportSafe(Resources.Entities.ResourceManager.GetString(tableDescriptor.TableNamePlural), 100);
					transactionScope.Complete();
                }
			}
		}

		/// <summary>
		/// Unwraps the wrapper so that only its DataTable is bulk-copied.
		/// </summary>
		private Task WriteToServer(DataTableWrapper table, CancellationToken cancellationToken)
		{
			return WriteToServer(table.DataTable, cancellationToken);
		}

        private Task WriteToServer(DataTable dataTable, CancellationToken cancellationToken)
		{
            // The DataTable name is already bracketed, so schema "dbo" and table Reference give
            // "[dbo].[Reference]".
            var schemaName = System.Configuration.ConfigurationManager.AppSettings["CloudDbSchema"];
			Bulk.DestinationTableName = "[" + schemaName + "]." + dataTable.TableName;

            Debug.WriteLine($"mappings - before add count: {Bulk.ColumnMappings.Count}");


			// Bulk is shared by every table, so the previous table's mappings must go first.
			// Mapping by name makes the server's column order irrelevant.
			Bulk.ColumnMappings.Clear();
			foreach (DataColumn c in dataTable.Columns)
			{
				Bulk.ColumnMappings.Add(c.ColumnName, c.ColumnName);
            }

            Debug.WriteLine($"mappings - after add count: {Bulk.ColumnMappings.Count}");
            
            // The returned task is awaited by WriteAsync before the next table is read, so uploads
            // never overlap.
            return Bulk.WriteToServerAsync(dataTable, cancellationToken);
		}

		#endregion

		#region Helper
		
		/// <summary>
		/// Pairs a DataTable with the ordered field descriptors the loaders use to find column
		/// positions.
		/// </summary>
		internal class DataTableWrapper
		{
			/// <summary>
			/// By default, only stored fields are used, with primary key fields removed.
			/// </summary>
			public DataTableWrapper(TableDescriptor tableDescriptor)
				: this(tableDescriptor, tableDescriptor.GetCloudDbXmlTableFieldDescriptors(onlyStoredFields: true, removePrimaryKeyFields: true))
			{
			}

			public DataTableWrapper(TableDescriptor tableDescriptor, IEnumerable<ITableFieldDescriptor> fieldDescriptors)
			{
				var tableName = tableDescriptor.TableName.ToString();
				Name = tableName;
				// The name is bracketed here, which WriteToServer relies on when it builds the
				// destination name.
				DataTable = new DataTable("[" + tableName + "]");

				FieldDescriptors = fieldDescriptors;

				foreach (var f in fieldDescriptors)
				{
					var dataType = f.DataType;
					// DataColumn does not take Nullable types, so the underlying type is used.
					// DefaultValue fills columns that the XML leaves unset.
					if (Nullable.GetUnderlyingType(dataType) != null) dataType = Nullable.GetUnderlyingType(dataType);
					var dataColumn = DataTable.Columns.Add(f.FieldName.ToString(), dataType);
					if (f.DefaultValue != null) dataColumn.DefaultValue = f.DefaultValue;
				}
			}

			/// <summary>
			///     The <see cref="DataTable"/>.
			/// </summary>
			public DataTable DataTable { get; private set; }

			/// <summary>
			///     The name of the entity that is read from XML.
			/// </summary>
			public string Name { get; private set; }

			/// <summary>
			/// The order of these descriptors is the DataTable column order.
			/// </summary>
			public IEnumerable<ITableFieldDescriptor> FieldDescriptors { get; private set; }
		}

		#endregion
	}
}
