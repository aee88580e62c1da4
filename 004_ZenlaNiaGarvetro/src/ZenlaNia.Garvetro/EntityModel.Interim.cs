using System;
using System.Collections.Generic;
using System.Linq;

// The members of the object model that stand in while the entity links are not in the build (EntityLink.cs,
// TaskItem.cs and ImportGroup.cs wait for GarvetroEngine and other areas' types). EntityModel.EntityLinks.cs holds
// their full forms. To switch: in ZenlaNia.Garvetro.csproj drop the Remove lines that say "the entity-link half"
// (EntityInterfaces.cs, EntityModel.EntityLinks.cs, EntityLinkCollection.cs, TaskItemData.cs, EntityLinkData.cs,
// ImportGroupData.cs, CategoryChangeReproduction.cs, ImportGroupReferenceCollection.cs and the first-commit files
// that join with it) and add one for this file, but keep GetContact and ResolveCurrentUserContactKey (below) until
// Project.Engine.cs comes in. Checked so (14:38): the only errors left are TaskItem.cs's GarvetroEngine-cycle ones.
namespace ZenlaNia.Garvetro
{
	public abstract partial class GarvetroEntity
	{
		/// <summary>The value by which entities of different types are ordered among each other.</summary>
		public static string GetEntityCompareValue(GarvetroEntity entity)
		{
			if (entity == null) return string.Empty;
			return entity.GetType().Name + ":" + entity.FullName;
		}

		/// <summary>Orders this entity against one of another type.</summary>
		internal int CompareToOtherEntity(object obj) => GetEntityCompareValue(this).CompareTo(GetEntityCompareValue(obj as GarvetroEntity));

		/// <summary>The entity's links (none while links are not in the build).</summary>
		internal static object GetEntityLinksValue(GarvetroEntity entity) => null;
	}

	public sealed partial class ClonePool
	{
		private static partial GarvetroEntity CreateOtherClone(GarvetroEntity original, Project project, GarvetroEntityCloneOptions options)
		{
			throw new NotSupportedException("Entities of type " + original.GetType().Name + " cannot be copied.");
		}
	}

	public sealed partial class Project
	{
		/// <summary>The project's user named by <paramref name="contactKey"/>.</summary>
		public ContactInfo GetContact(string contactKey) => string.IsNullOrEmpty(contactKey) ? null : new ContactInfo(contactKey);

		/// <summary>The user of this computer.</summary>
		string ResolveCurrentUserContactKey() => ContactInfo.BuildKey(System.Environment.UserName, ContactInfoType.Desktop);

		/// <summary>The entity of this project with the given id, whatever its type; null if there is none.</summary>
		public GarvetroEntity FindId(Guid id)
		{
			return (GarvetroEntity)References.FindId(id)
				?? (GarvetroEntity)AllKnowledgeItems.FindId(id)
				?? (GarvetroEntity)AllLocations.FindId(id)
				?? (GarvetroEntity)AllAnnotations.FindId(id)
				?? (GarvetroEntity)Persons.FindId(id)
				?? (GarvetroEntity)Keywords.FindId(id)
				?? (GarvetroEntity)Publishers.FindId(id)
				?? (GarvetroEntity)Periodicals.FindId(id)
				?? (GarvetroEntity)SeriesTitles.FindId(id)
				?? (GarvetroEntity)Libraries.FindId(id)
				?? (GarvetroEntity)Groups.FindId(id)
				?? AllCategoriesInHierarchy.FirstOrDefault(category => category.Id == id);
		}

		/// <summary>A category (with its subcategories) joined the hierarchy.</summary>
		internal void OnCategoryAdded(Category category)
		{
			foreach (var added in new[] { category }.Concat(Descendants(category.Categories)))
				_persistenceManager.TrackAdded(added);
		}

		/// <summary>A category (with its subcategories) left the hierarchy: it is taken from all references and knowledge items.</summary>
		internal void OnCategoryRemoved(Category category)
		{
			foreach (var removed in new[] { category }.Concat(Descendants(category.Categories)))
			{
				_persistenceManager.TrackDeleted(removed);
				foreach (var reference in References.Where(reference => reference._categories.Contains(removed)).ToList()) reference._categories.Remove(removed);
				foreach (var item in AllKnowledgeItems.Where(item => item._categories.Contains(removed)).ToList()) item._categories.Remove(removed);
				removed.ReleaseEvents();
			}
		}

	}
}
