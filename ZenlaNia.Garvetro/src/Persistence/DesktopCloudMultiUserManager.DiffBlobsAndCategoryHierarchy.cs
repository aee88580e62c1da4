/*
 * Combines gzip-compressed JSON diff blobs from a temporary blob container into one JObject, and
 * rebuilds a category tree from JSON category records before running the category synchronization
 * steps. The first UpdateCategoryHierarchy enumerates its input twice: once to build SyncCategory
 * objects and once to link parents. It sets _syncCategoryRoot, _allSyncCategories and
 * _categorySynchronization together, before the hierarchy is linked and before the numbered steps
 * run. The other overload handles local categories deleted remotely: locally added children are
 * moved out, and the rest are removed.
 */
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Specialized;
using Breeze.ContextProvider;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenlaNia.Garvetro.Metadata;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.Persistence
{
	internal partial class DesktopCloudMultiUserManager : DesktopMultiUserManager
	{
		/// <summary>
		/// Collects every blob name before reading any blob. The first blob becomes the base
		/// object, and each later blob is merged into it in listing order, with arrays concatenated
		/// and nulls merged. Returns null if the container holds no blobs.
		/// </summary>
		private static async Task<JObject> MergeDiffBlobs(DesktopCloudChangesetDiffResult diffInfo, CancellationToken cancellationToken)
		{
			var containerAccess = diffInfo.DesktopCloudChangesetDiffInfo.TemporaryContainerAccess;
			// The container client is authorized by appending the shared access signature to the
			// container URI.
			var temporaryContainer = new BlobContainerClient(new Uri(containerAccess.Uri + containerAccess.SharedAccessSignature));
			var mergeSettings = new JsonMergeSettings
			{
				MergeArrayHandling = MergeArrayHandling.Concat,
				MergeNullValueHandling = MergeNullValueHandling.Merge
			};
			JObject diff = null;
			var blockBlobClients = new List<global::Azure.Storage.Blobs.Specialized.BlockBlobClient>();
			await foreach (var blobItem in temporaryContainer.GetBlobsAsync())
				blockBlobClients.Add(temporaryContainer.GetBlockBlobClient(blobItem.Name));
			foreach (var blockBlobClient in blockBlobClients)
			{
				using var blobStream = await blockBlobClient.OpenReadAsync();
				using var zipStream = new GZipStream(blobStream, CompressionMode.Decompress);
				using var streamReader = new StreamReader(zipStream);
				var jsonTextReader = new JsonTextReader(streamReader);
				if (diff is null)
					diff = await JObject.LoadAsync(jsonTextReader, cancellationToken);
				else
					diff.Merge(await JObject.LoadAsync(jsonTextReader, cancellationToken), mergeSettings);
			}
			return diff;
		}
		
		#region CategoryUpdater


		/// <summary>
		/// Each JSON record is read by property name, and names not listed in the switch are
		/// ignored.
		/// </summary>
		private void UpdateCategoryHierarchy(IEnumerable<JToken> jsonCategoryHierarchy)
		{
			var allSyncCategories = new List<SyncCategory>();
			//Create all categories first
			foreach (var json in jsonCategoryHierarchy)
			{
				var syncCategory = new SyncCategory();
				foreach (var property in json.Children<JProperty>())
				{
					switch (property.Name)
					{
						case nameof(SyncCategory.Id):
							syncCategory.Id = new Guid(property.Values().First().Value<string>());
							break;
						case nameof(SyncCategory.Name):
							syncCategory.Name = property.Values().First().Value<string>();
							break;
						case nameof(SyncCategory.CreatedBy):
							syncCategory.CreatedBy = property.Values().First().Value<string>();
							break;
						case nameof(SyncCategory.CreatedOn):
							syncCategory.CreatedOn = property.Values().First().Value<DateTime>();
							break;
						case nameof(SyncCategory.Index):
							syncCategory.Index = property.Values().First().Value<int>();
							break;
						case "KnowledgeItems":
							syncCategory.KnowledgeItemIds = property.Values().First().Value<string>();
							break;
						case nameof(SyncCategory.ModifiedBy):
							syncCategory.ModifiedBy = property.Values().First().Value<string>();
							break;
						case nameof(SyncCategory.ModifiedOn):
							syncCategory.ModifiedOn = property.Values().First().Value<DateTime>();
							break;
						case nameof(SyncCategory.ReservedData):
							syncCategory.ReservedData = property.Values().First().Value<string>();
							break;
						case nameof(SyncCategory.StaticIds):
							// StaticIds is parsed from the property value's JSON text as a list of
							// GUIDs.
							syncCategory.StaticIds = JsonConvert.DeserializeObject<List<Guid>>(property.Value.ToString());
							break;
					}
				}
				// The matching local category is looked up by the same Id.
				syncCategory.ExistingCategory = Project.AllCategories.FindId(syncCategory.Id);
				allSyncCategories.Add(syncCategory);
			}
			var root = new SyncCategory { IsRoot = true, Name = "SyncCategoryRoot" };
			(_syncCategoryRoot, _allSyncCategories, _categorySynchronization) = (root, allSyncCategories, new CategorySynchronization(this, root, allSyncCategories));
			//Create the hierarchy
			foreach (var json in jsonCategoryHierarchy)
			{
				var id = new Guid(json.SelectToken(nameof(SyncCategory.Id)).Value<string>());
				// The object built in the first pass is found by Id. If Ids repeat, the first
				// match is used.
				var syncCategory = allSyncCategories.Where(syncCategory => syncCategory.Id == id).First();
				var parentIdToken = json.SelectToken("ParentCategory", false);
				var parentId = Guid.Empty;
				// A missing or JSON-null ParentCategory leaves parentId empty, which places the
				// category under the root.
				if (parentIdToken != null && parentIdToken.Type != JTokenType.Null)
				{
					parentId = new Guid(json.SelectToken("ParentCategory").Value<string>());
				}
				if (parentId == Guid.Empty)
				{
					//it has no parent, just add it to the root node
					syncCategory.Parent = root;
					root.Categories.Add(syncCategory);
				}
				else
				{
					// A parent Id that is not among the received records sends the category to the
					// root instead.
					var parentCategory = allSyncCategories.Where(syncCategory => syncCategory.Id == parentId).FirstOrDefault();
					if (parentCategory != null)
					{
						syncCategory.Parent = parentCategory;
						parentCategory.Categories.Add(syncCategory);
					}
					else
					{
						//add it to root as a fallback
						syncCategory.Parent = root;
						root.Categories.Add(syncCategory);
					}
				}
			}

			SortCategories(root.Categories);

			// Removes children with non-blank ReservedData, then recurses into the remaining
			// children. A category passed in is never removed itself, so top-level categories stay
			// even if they carry ReservedData.
			void RemoveStaticCategories(SyncCategory category)
			{
				if (category.Categories.Count == 0)
					return;

				// The list is snapshotted first because removing items while enumerating the same
				// collection would throw.
				var categoriesToRemove = category.Categories.Where(c => !string.IsNullOrWhiteSpace(c.ReservedData)).ToList();
				foreach (var categoryToRemove in categoriesToRemove)
					category.Categories.Remove(categoryToRemove);

				foreach (var cat in category.Categories)
					RemoveStaticCategories(cat);
			}

			for (var i = 0; i < root.Categories.Count; i++)
				RemoveStaticCategories(root.Categories[i]);

			for (var i = 0; i < root.Categories.Count; i++)
				RenameExistingCategoriesWithTheSameName(root.Categories[i]);

			// These steps run only after the tree is sorted and pruned, and in this fixed order.
			ProcessSyncCategoriesStep3();
			ProcessSyncCategoriesStep4();
			ProcessSyncCategoriesStep5();
			ProcessSyncCategoriesStep6();
			ProcessSyncCategoriesStep7();
			ProcessSyncCategoriesStep8();
			UpdateCategories(Project.Categories);
			AddUpdateCategories();
			
			// Only categories whose JSON carried KnowledgeItems, and that are found in the project
			// after the update steps, get an Id/KnowledgeItems pair queued.
			foreach (var category in allSyncCategories.Where(i => i.KnowledgeItemIds != null))
			{
				var todoCategory = Project.AllCategories.FindId(category.Id);
				if (todoCategory != null)
				{
					CategoryKnowledgeItemsPropertyValuesMap.Add(new List<PropertyValuePair<Category>>
					{
						new PropertyValuePair<Category>(CategoryPropertyDescriptor.Id, todoCategory.Id),
						new PropertyValuePair<Category>(CategoryPropertyDescriptor.KnowledgeItems, category.KnowledgeItemIds),
					});
				}
			}


			ApplicationInsights.Telemetry.TrackTrace("MultiUserManager.CategoryUpdater: Category hierarchy has been updated.");
		}

		private void UpdateCategoryHierarchy(IEnumerable<Category> remotelyDeletedCategories)
		{
			// Shallower categories are handled first, and siblings by Index. The ordering is lazy
			// until ToList below.
			remotelyDeletedCategories = remotelyDeletedCategories.OrderBy(c => c.Level).ThenBy(c => c.Index);
			// A category added locally whose parent was not also added is moved after the last
			// top-level project category. If its parent was added too, it is left where it is.
			// Children are then processed, and a category that is not added is removed from its
			// parent and from both maps. Example: deleted P has a locally added child A and an
			// existing child B. A moves to top level, B is removed, then P is removed.
			void RepositionAddedLocallyAndParentDeletedRemotely(Category category)
			{
				if (ChangeMapUtility.GetEntityState(Project.PersistenceManager.ChangeMap, category).HasFlag(Breeze.ContextProvider.EntityState.Added) ||
					ChangeMapUtility.GetEntityState(Project.PersistenceManager.LiveMap, category).HasFlag(Breeze.ContextProvider.EntityState.Added))
				{
					if (ChangeMapUtility.GetEntityState(Project.PersistenceManager.ChangeMap, category.ParentCategory).HasFlag(EntityState.Added) ||
						ChangeMapUtility.GetEntityState(Project.PersistenceManager.LiveMap, category.ParentCategory).HasFlag(EntityState.Added))
					{
						//There is an parent on the remote server, will be handled in the second step
						return;
					}
					category.Reposition(Project, Project.Categories.Last());
				}
				if (category.HasChildren)
				{
					// Iterates over a copy because the recursion repositions or removes children
					// from this collection.
					foreach (var innnerCategory in category.Categories.ToList())
					{
						RepositionAddedLocallyAndParentDeletedRemotely(innnerCategory);
					}
				}
				if (!ChangeMapUtility.GetEntityState(Project.PersistenceManager.ChangeMap, category).HasFlag(Breeze.ContextProvider.EntityState.Added) &&
					!ChangeMapUtility.GetEntityState(Project.PersistenceManager.LiveMap, category).HasFlag(Breeze.ContextProvider.EntityState.Added))
				{
					category.Parent.Categories.Remove(category);
					Project.PersistenceManager.ChangeMap.Remove(category);
					Project.PersistenceManager.LiveMap.Remove(category);
				}
			}
			foreach (var category in remotelyDeletedCategories.ToList())
			{
				RepositionAddedLocallyAndParentDeletedRemotely(category);
			}
		}
		#endregion
	}
}
