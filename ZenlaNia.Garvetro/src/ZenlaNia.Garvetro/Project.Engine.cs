using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

// The members of Project that need the engine's types (GarvetroEngine, DesktopProjectConfiguration, ProjectAddresses,
// DesktopProjectContactCollection).
namespace ZenlaNia.Garvetro
{
	public sealed partial class Project
	{
		GarvetroEngine _engine;
		DesktopProjectConfiguration _desktopProjectConfiguration;
		ProjectAddresses _addresses;
		DesktopProjectContactCollection _contacts;

		/// <summary>A project of <paramref name="engine"/> in the database the configuration names; its content comes with PersistenceManager.LoadAsync.</summary>
		public Project(GarvetroEngine engine, DesktopProjectConfiguration configuration) : this(configuration.ProjectType)
		{
			_engine = engine ?? throw new ArgumentNullException(nameof(engine));
			_desktopProjectConfiguration = configuration;
			configuration.Project = this;
			Name = System.IO.Path.GetFileNameWithoutExtension(configuration.ConnectionIdentifier ?? string.Empty);
		}

		/// <summary>The engine the project belongs to; null for a volatile project.</summary>
		public GarvetroEngine Engine => _engine;

		public DesktopProjectConfiguration DesktopProjectConfiguration => _desktopProjectConfiguration;

		/// <summary>The project's folders (attachments...).</summary>
		public ProjectAddresses Addresses => _addresses ?? (_addresses = new ProjectAddresses(this));

		/// <summary>The path of one of the project's folders (<see cref="ProjectAddresses.GetFolderPath"/>).</summary>
		public string GetFolderPath(GarvetroFolder folder) => Addresses.GetFolderPath(folder);

		bool _ignoreSharedAttachmentPath;

		/// <summary>The attachments are kept in the default folder beside the project, not in the shared folder its settings name (a project archive keeps its own files).</summary>
		public bool IgnoreSharedAttachmentPath
		{
			get => _ignoreSharedAttachmentPath;
			set
			{
				_ignoreSharedAttachmentPath = value;
				_addresses?.ResetAttachmentsFolderPath();
			}
		}

		/// <summary>
		/// A new project of the engine, created as <paramref name="options"/> say, that holds copies of this project's entities: the category
		/// hierarchy, the persons, keywords, publishers, periodicals, series titles, libraries and groups, the references with their
		/// locations and knowledge items (their categories and parent references copied along), and the knowledge items of no reference.
		/// <paramref name="cloneOptions"/> say whether the copies keep the ids and what becomes of their linked files. The copy is not saved yet.
		/// </summary>
		public async System.Threading.Tasks.Task<Project> CopyToNewProjectAsync(ProjectCreationOptions options, GarvetroEntityCloneOptions cloneOptions, IProgress<System.Threading.Tasks.PercentageAndTextProgressInfo> progress, System.Threading.CancellationToken cancellationToken)
		{
			var target = await Engine.Projects.AddAsync(options, progress, cancellationToken);
			ClonePool.Reset();
			var pool = ClonePool.Instance;
			pool.CopyEntireProject = true;
			try
			{
				void CopyCategories(CategoryHierarchyCollection originals, CategoryHierarchyCollection copies)
				{
					foreach (var category in originals)
					{
						var copy = (Category)pool.Clone(category, target, cloneOptions, false);
						copies.Add(copy);
						CopyCategories(category.Categories, copy.Categories);
					}
				}
				CopyCategories(Categories, target.Categories);

				var keyed = Persons.Cast<GarvetroEntity>().Concat(Keywords).Concat(Publishers).Concat(Periodicals).Concat(SeriesTitles).Concat(Libraries).Concat(Groups);
				foreach (var entity in keyed.ToList()) pool.Clone(entity, target, cloneOptions, true);

				foreach (var reference in References.ToList())
				{
					cancellationToken.ThrowIfCancellationRequested();
					target.References.Add((Reference)pool.Clone(reference, target, cloneOptions, false));
				}
				foreach (var reference in References.ToList())
				{
					var copy = (Reference)pool.Clone(reference, target, cloneOptions, false);
					copy._categories.AddRange(reference._categories.Select(category => (Category)pool.Clone(category, target, cloneOptions, false)).ToList());
					if (reference._parentReference != null) copy._parentReference = (Reference)pool.Clone(reference._parentReference, target, cloneOptions, false);
				}
				foreach (var item in AllKnowledgeItems.ToList())
				{
					var copy = (KnowledgeItem)pool.Clone(item, target, cloneOptions, false);
					if (item.Reference == null) target.AllKnowledgeItems.Add(copy);
					copy._categories.AddRange(item._categories.Select(category => (Category)pool.Clone(category, target, cloneOptions, false)).ToList());
				}
			}
			finally
			{
				ClonePool.Reset();
			}
			return target;
		}

		/// <summary>The users of the project.</summary>
		public DesktopProjectContactCollection Contacts => _contacts ?? (_contacts = new DesktopProjectContactCollection(this));

		/// <summary>
		/// The name of the project's cache folder: a cloud project's key, else a fixed value derived from the
		/// connection identifier (so the same database always finds its cache).
		/// </summary>
		public string CacheKey
		{
			get
			{
				if (ProjectType == ProjectType.DesktopCloud || _desktopProjectConfiguration == null) return Key;
				using (var md5 = MD5.Create())
				{
					var hash = md5.ComputeHash(Encoding.UTF8.GetBytes((_desktopProjectConfiguration.ConnectionIdentifier ?? string.Empty).ToLowerInvariant()));
					return new Guid(hash).ToString();
				}
			}
		}

		/// <summary>The project's user named by <paramref name="contactKey"/>.</summary>
		public ContactInfo GetContact(string contactKey)
		{
			if (string.IsNullOrEmpty(contactKey)) return null;
			return _engine == null ? new ContactInfo(contactKey) : Contacts.Get(contactKey);
		}

		/// <summary>The user as the project's members know them (the user of this computer for a volatile project).</summary>
		string ResolveCurrentUserContactKey()
		{
			return _engine == null ? ContactInfo.BuildKey(System.Environment.UserName, ContactInfoType.Desktop) : Contacts.GetCurrentContactKey();
		}
	}
}

namespace ZenlaNia.Garvetro
{
	public static partial class PersonTextParser
	{
		/// <summary>The engine whose settings the parser follows (set when the engine starts).</summary>
		public static GarvetroEngine GarvetroEngine { get; set; }
	}
}

namespace ZenlaNia.Garvetro
{
	public sealed partial class Reference
	{
		/// <summary>Stores the image as the reference's cover (a JPEG file in the project's covers folder).</summary>
		void SetCoverFromBitmap(System.Drawing.Bitmap bitmap)
		{
			var folder = Project.Addresses.GetFolderPath(GarvetroFolder.Covers);
			System.IO.Directory.CreateDirectory(folder);
			var fileName = Id.ToString() + ".jpg";
			bitmap.Save(System.IO.Path.Combine(folder, fileName), System.Drawing.Imaging.ImageFormat.Jpeg);
			CoverPath = fileName;
		}
	}
}

namespace ZenlaNia.Garvetro
{
	/// <summary>Attachments of entities with a linked file: a unique new file in the project's folder for it.</summary>
	internal static class LinkedResourceOwner
	{
		/// <summary>Reserves (creates empty) a new file in the attachments folder, named as <paramref name="naming"/> says.</summary>
		public static string CreateUniqueAttachmentFile(object owner, string fileNameOrExtension, AttachmentNaming naming)
		{
			var path = FileNameUtility.ProposeLocalFilePath(owner, fileNameOrExtension, naming != AttachmentNaming.OriginalFileName);
			System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
			using (System.IO.File.Create(path)) { }
			return path;
		}
	}

	public sealed partial class Location : IHasLinkedResourceInternal
	{
		GarvetroFolder IHasLinkedResourceInternal.GarvetroFolder => GarvetroFolder.Attachments;

		GarvetroEntity IHasLinkedResourceInternal.GarvetroEntity => this;

		string IHasLinkedResourceInternal.CreateUniqueAttachmentFile(string fileNameOrExtension, AttachmentNaming naming)
			=> LinkedResourceOwner.CreateUniqueAttachmentFile(_reference, fileNameOrExtension, naming);

		void IHasLinkedResourceInternal.NotifyChange(bool track, bool updateModificationInfo)
			=> OnPropertyChanged(Metadata.LocationPropertyDescriptor.Address, null, null, track);
	}

	public sealed partial class KnowledgeItem : IHasLinkedResourceInternal
	{
		GarvetroFolder IHasLinkedResourceInternal.GarvetroFolder => GarvetroFolder.Attachments;

		GarvetroEntity IHasLinkedResourceInternal.GarvetroEntity => this;

		string IHasLinkedResourceInternal.CreateUniqueAttachmentFile(string fileNameOrExtension, AttachmentNaming naming)
			=> LinkedResourceOwner.CreateUniqueAttachmentFile(this, fileNameOrExtension, naming);

		void IHasLinkedResourceInternal.NotifyChange(bool track, bool updateModificationInfo)
			=> OnPropertyChanged(Metadata.KnowledgeItemPropertyDescriptor.Address, null, null, track);
	}

	public sealed partial class Reference : IHasLinkedResourceInternal
	{
		/// <summary>A reference's linked file is its cover.</summary>
		LinkedResource IHasLinkedResource.Address
		{
			get => CoverPath;
			set => CoverPath = value;
		}

		GarvetroFolder IHasLinkedResourceInternal.GarvetroFolder => GarvetroFolder.Covers;

		GarvetroEntity IHasLinkedResourceInternal.GarvetroEntity => this;

		string IHasLinkedResourceInternal.CreateUniqueAttachmentFile(string fileNameOrExtension, AttachmentNaming naming)
			=> LinkedResourceOwner.CreateUniqueAttachmentFile(this, fileNameOrExtension, naming);

		void IHasLinkedResourceInternal.NotifyChange(bool track, bool updateModificationInfo)
			=> OnPropertyChanged(Metadata.ReferencePropertyDescriptor.CoverPath, null, null, track, updateModificationInfo);
	}
}
