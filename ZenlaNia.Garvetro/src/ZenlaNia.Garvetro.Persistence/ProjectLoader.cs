using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.ApplicationInsights;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>
	/// Builds a project's entities from the result sets of a batch of SELECTs, one result set per
	/// <see cref="CloudProjectSubset"/>, in the order the subsets are given. Entities are created
	/// with their stored ids and values and put into the project; link rows fill the lists of
	/// their owners. Rows of tables that the object model does not hold are passed over.
	/// </summary>
	internal class ProjectLoader
	{
		readonly Dictionary<Guid, GarvetroEntity> _loaded = new Dictionary<Guid, GarvetroEntity>();

		public ProjectLoader(Project project)
		{
			Project = project;
		}

		public Project Project { get; }

		/// <summary>The reader positioned on the first result set.</summary>
		public DbDataReader DataReader { get; set; }

		public async Task LoadAsync(CancellationToken cancellationToken, IProgress<PercentageAndTextProgressInfo> progress, IEnumerable<CloudProjectSubset> subsets)
		{
			var list = subsets.ToList();
			for (var i = 0; i < list.Count; i++)
			{
				cancellationToken.ThrowIfCancellationRequested();
				if (i > 0 && !await DataReader.NextResultAsync(cancellationToken))
					throw new InvalidOperationException($"The database returned no rows for {list[i]}.");

				await LoadSubsetAsync(list[i], cancellationToken);
				progress.ReportSafe(list[i].ToString(), (i + 1) * 100 / list.Count);
			}
		}

		async Task LoadSubsetAsync(CloudProjectSubset subset, CancellationToken cancellationToken)
		{
			var tableName = DbCommandHelper.GetTableName(subset);
			var columns = Enumerable.Range(0, DataReader.FieldCount).Select(DataReader.GetName).ToArray();

			var entityTable = EntityTable.ForTable(tableName);
			if (entityTable != null)
			{
				var hierarchy = new List<Tuple<Category, Guid?, int>>();
				while (await DataReader.ReadAsync(cancellationToken))
				{
					var id = EntityTable.GetGuid(DataReader["ID"]);
					if (id == null) continue;

					var entity = entityTable.Create(Project, id.Value);
					for (var column = 0; column < columns.Length; column++)
					{
						if (subset == CloudProjectSubset.Category && (columns[column] == "ParentCategoryID" || columns[column] == "Index")) continue;
						entityTable.SetColumnValue(entity, columns[column], DataReader.GetValue(column), Find);
					}
					_loaded[entity.Id] = entity;

					if (entity is Category category)
					{
						var index = DataReader["Index"];
						hierarchy.Add(Tuple.Create(category, EntityTable.GetGuid(DataReader["ParentCategoryID"]), index == DBNull.Value ? int.MaxValue : Convert.ToInt32(index)));
					}
					else
					{
						entityTable.Attach(entity);
					}
				}

				if (hierarchy.Count != 0) AttachCategories(hierarchy);
				return;
			}

			var linkTable = LinkTable.ForTable(tableName);
			if (linkTable != null)
			{
				while (await DataReader.ReadAsync(cancellationToken))
				{
					var owner = Find(EntityTable.GetGuid(DataReader[linkTable.OwnerColumn]));
					var item = Find(EntityTable.GetGuid(DataReader[linkTable.ItemColumn]));
					if (owner == null || item == null)
					{
						Telemetry.TrackTrace("Link row without entity skipped", SeverityLevel.Warning, ("Table", tableName));
						continue;
					}
					linkTable.Add(owner, item);
				}
				return;
			}

			// A table the object model does not hold (yet): its rows stay in the database.
			while (await DataReader.ReadAsync(cancellationToken)) { }
		}

		/// <summary>Puts the categories into the hierarchy, parents before their subcategories, each level in index order.</summary>
		void AttachCategories(List<Tuple<Category, Guid?, int>> hierarchy)
		{
			var byParent = hierarchy
				.GroupBy(entry => entry.Item2 is Guid parentId && _loaded.TryGetValue(parentId, out var parent) && parent is Category && parentId != entry.Item1.Id ? parentId : Guid.Empty)
				.ToDictionary(group => group.Key, group => group.OrderBy(entry => entry.Item3).Select(entry => entry.Item1).ToList());

			var queue = new Queue<ICategoryHierarchyParent>();
			queue.Enqueue(Project);
			var attached = new HashSet<Category>();
			while (queue.Count != 0)
			{
				var parent = queue.Dequeue();
				var key = parent is Category category ? category.Id : Guid.Empty;
				if (!byParent.TryGetValue(key, out var children)) continue;

				foreach (var child in children)
				{
					if (!attached.Add(child)) continue;
					parent.Categories.Add(child);
					queue.Enqueue(child);
				}
			}

			// Categories in a cycle of parents are not reachable from the top: they go to the top level.
			foreach (var entry in hierarchy.Where(entry => !attached.Contains(entry.Item1)))
				Project.Categories.Add(entry.Item1);
		}

		/// <summary>
		/// Builds the entity of the reader's current row (a row of <paramref name="subset"/>)
		/// without putting it into the project.
		/// </summary>
		public T LoadEntity<T>(Func<Project, Guid, T> create, CloudProjectSubset subset) where T : GarvetroEntity
		{
			var table = EntityTable.ForTable(DbCommandHelper.GetTableName(subset));
			var id = EntityTable.GetGuid(DataReader["ID"]) ?? Guid.Empty;
			var entity = create(Project, id);
			for (var column = 0; column < DataReader.FieldCount; column++)
				table?.SetColumnValue(entity, DataReader.GetName(column), DataReader.GetValue(column), Find);
			return entity;
		}

		GarvetroEntity Find(Guid id) => _loaded.TryGetValue(id, out var entity) ? entity : null;

		GarvetroEntity Find(Guid? id) => id == null ? null : Find(id.Value);
	}
}
