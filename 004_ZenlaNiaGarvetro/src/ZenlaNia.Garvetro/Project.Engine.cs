using System;
using System.Security.Cryptography;
using System.Text;

// The members of Project that need the engine's types (GarvetroEngine, DesktopProjectConfiguration, ProjectAddresses,
// DesktopProjectContactCollection). They join with those files, together with EntityModel.EntityLinks.cs, and
// replace GetContact and ResolveCurrentUserContactKey of EntityModel.Interim.cs.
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
