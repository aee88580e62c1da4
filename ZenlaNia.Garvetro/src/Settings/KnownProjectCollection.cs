/*
 * Keeps the list of projects the user knows about and raises change notifications through its base
 * collection. The public Add and Insert overloads, and base inserts that ask for checks, all go
 * through InsertWithChecks. That method uses Match to find an equal entry, and an entry already
 * present is reused instead of duplicated. Other members rebuild or prune the list from outside
 * sources: cloud project lists, project files found on disk, legacy file scans and replayed change
 * events. Validate drops entries whose files are missing and duplicate identifiers, then sorts by
 * project type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Collections;
using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro.Settings
{
	[Serializable]
	public class KnownProjectCollection : NotificationCollection<KnownProject>
	{
		/// <summary>
		/// Filled only by ScanMissingLegacyProjectsOnDisk and kept apart from the main list;
		/// JsonIgnore keeps it out of Newtonsoft.Json output.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public List<KnownProject> LegacyKnownProjects = new List<KnownProject>();

		public KnownProjectCollection() : this(null) { }

		internal KnownProjectCollection(IEnumerable<KnownProject> collection) : base(false, false, false, true, collection) { }

		#region API (Incl. Handlers)

		/// <summary>
		/// Appending means inserting at Count, so it gets the same duplicate checks as Insert.
		/// </summary>
		public KnownProject Add(ProjectType projectType, string connectionString)
		{
			return Insert(Count, projectType, connectionString);
		}

		public KnownProject Add(Project project) => Insert(Count, new KnownProject(project));

		public KnownProject Add(KnownProject item) => Insert(Count, item);

		public IEnumerable<KnownProject> AddRange(IEnumerable<KnownProject> collection) => InsertRange(Count, collection);

		internal void AddCloudProjectsAndValidate(IEnumerable<KnownProject> cloudProjets)
		{
			// A null cloud list leaves the collection unchanged, whereas an empty one removes
			// every DesktopCloud entry.
			if (cloudProjets == null) return;

			// Taken before any removal. New cloud projects are added only if the list was empty at
			// the start; otherwise only existing entries are updated.
			var knownProjectsIsEmpty = Count == 0;

			// Remove Desktop Cloud projects that don't exist
			foreach (var kp in this.ToList())
			{
				// Iterating a snapshot lets Remove run inside the loop. An entry is dropped when
				// its ConnectionIdentifier is missing from the cloud list or its connection string
				// fails the cloud name pattern.
				if (kp.ProjectType == ProjectType.DesktopCloud && !cloudProjets.Any(kp2 => kp2.ConnectionIdentifier == kp.ConnectionIdentifier)) Remove(kp);
				if (kp.ProjectType == ProjectType.DesktopCloud && CloudCSBuilder.CloudProjectNameRegex.IsMatch(kp.ConnectionString) == false) this.Remove(kp);
			}

			// Add new Desktop Cloud projects and update names of Desktop Cloud projects
			foreach (var kp in cloudProjets)
			{
				var item = this.FirstOrDefault(kp2 => kp2.ConnectionIdentifier == kp.ConnectionIdentifier);

				if (item == null)
				{
					if (knownProjectsIsEmpty) Add(kp);

					continue;
				}

				// Matched by ConnectionIdentifier. The name and color scheme come from the cloud
				// copy, and all other fields keep their local values.
				item.Name = kp.Name;
				item.ColorSchemeIdentifier = kp.ColorSchemeIdentifier;
			}
		}

		public void ChangeColorScheme(Project project, ColorScheme colorScheme)
		{
			// The temporary KnownProject serves only as a lookup key; a project that is not in the
			// list is not added.
			var knownProject = new KnownProject(project);
			var existingItem = this.Match(knownProject, out bool existsAlready);
			if (existsAlready)
				existingItem.ColorSchemeIdentifier = colorScheme.Identifier;
		}

		public KnownProject Insert(int index, ProjectType projectType, string connectionString)
		{
			var item = new KnownProject(projectType, connectionString);

			return Insert(index, item);
		}

		public KnownProject Insert(int index, Project project)
		{
			var item = new KnownProject(project);

			// Copies the project's color scheme into the new entry. If an equal entry already
			// exists, that entry is returned instead and this value is not applied to it.
			item.ColorSchemeIdentifier = project.ProjectSettings.ColorScheme.Identifier;

			return Insert(index, item);
		}

		public KnownProject Insert(int index, KnownProject item)
		{
			item = InsertWithChecks(index, item);

			return item;
		}

		/// <summary>
		/// Base inserts that request checks are routed into the de-duplicating path; unchecked ones
		/// go directly to the base list.
		/// </summary>
		protected override void InsertItem(int index, KnownProject item, bool performChecks)
		{
			if (performChecks)
				InsertWithChecks(index, item);
			else
				base.InsertItem(index, item, performChecks);
		}

		protected override void InsertItemRange(int index, IEnumerable<KnownProject> collection, bool performChecks)
		{
			if (performChecks)
				InsertWithChecks(index, collection);
			else
				base.InsertItemRange(index, collection, performChecks);
		}

		public IEnumerable<KnownProject> InsertRange(int index, IEnumerable<KnownProject> collection)
		{
			collection = InsertWithChecks(index, collection);

			return collection;
		}

		internal KnownProject InsertWithChecks(int index, KnownProject item)
		{
			// Parsed only for SQL Server projects. A parse failure is logged and leaves the
			// builder null, which skips the password merge below.
			SqlCSBuilder sqlCSBuilder = null;
			if (item.ProjectType == ProjectType.DesktopSqlServer) 
			{
				try
				{
					sqlCSBuilder = new SqlCSBuilder(item.ConnectionString);
				}
				catch (Exception ex)
				{
					ZenlaNia.ApplicationInsights.Telemetry.TrackException(ex);
				}
			}

			item = Match(item, out bool existsAlready);

			if (existsAlready)
			{
				if (sqlCSBuilder != null)
				{
					try
					{
						var sqlCSBuilderNew = new SqlCSBuilder(item.ConnectionString);
						// When the stored entry holds a masked password and the incoming string
						// holds a real one, the real password is written back into the stored
						// connection string unmasked.
						if (sqlCSBuilderNew.IsPasswordMasked && !sqlCSBuilder.IsPasswordMasked)
						{
							sqlCSBuilderNew.Password = sqlCSBuilder.Password;
							item.ConnectionString = sqlCSBuilderNew.ToString(true, PasswordHandling.Unmasked);
						}
					}
					catch (Exception ex)
					{
						ZenlaNia.ApplicationInsights.Telemetry.TrackException(ex);
					}
				}

				// An existing entry is moved rather than re-added. Index 0 passes null as the
				// reference item. Any other index is capped at the last position, so index 9 with
				// 5 entries uses the entry at 4, and the item is moved relative to that entry.
				if (IndexOf(item) != index)
				{
					if (index == 0)
					{
						Move(item, null);
					}
					else
					{
						index = Math.Min(index, Count - 1);
						var kp = this[index];

						Move(item, kp);
					}
				}
			}
			else
			{
				// A new entry goes in at the requested index, with no capping here.
				base.InsertItem(index, item, false);
			}

			return item;
		}

		internal IEnumerable<KnownProject> InsertWithChecks(int index, IEnumerable<KnownProject> collection)
		{
			var itemsToAdd = new List<KnownProject>();

			// Match fills itemsToAdd with the entries not yet present, and only those are
			// inserted, together, at index. Entries already present are neither moved nor updated
			// by the password merge.
			collection = Match(collection, ref itemsToAdd);

			base.InsertItemRange(index, itemsToAdd, false);

			// Returns one list instance per distinct input: the existing entry for a known
			// project, or the input itself for a new one.
			return collection;
		}

		internal KnownProject Match(KnownProject item, out bool existsAlready)
		{
			if (item == null) throw new ArgumentNullException();

			// Equality uses KnownProject.Equals rather than reference identity.
			var matched = this.FirstOrDefault(kp => kp.Equals(item));

			if (matched == null)
			{
				existsAlready = false;
				return item;
			}

			item = matched;

			existsAlready = true;
			return item; // Item already exists: Return the existing copy of it.
		}

		internal IEnumerable<KnownProject> Match(IEnumerable<KnownProject> collection, ref List<KnownProject> newItems)
		{
			// An empty input is returned as it is and newItems stays empty.
			if (!collection.Any())
			{
				return collection;
			}

			// Equal inputs collapse first, so a project listed twice is added once.
			collection = collection.Distinct();

			var matchedProjects = new List<KnownProject>(collection.Count());

			// This method returns the set of all items in 'collection (and 'newItems').

			try
			{
				// Notifications are paused during the matching loop and resumed in finally even if
				// Match throws, for example on a null element.
				SuspendNotification();

				foreach (var item in collection)
				{
					var match = Match(item, out bool existsAlready);

					matchedProjects.Add(match);

					if (existsAlready == false)
					{
						newItems.Add(match);
					}
				}
			}
			finally
			{
				ResumeNotification();
			}

			return matchedProjects;
		}

		public void Remove(string connectionIdentifier)
		{
			if (string.IsNullOrEmpty(connectionIdentifier)) return;

			// Matches ConnectionIdentifier ignoring case and removes only the first hit; a null or
			// empty identifier does nothing.
			var item = this.FirstOrDefault(kp => kp.ConnectionIdentifier.Equals(connectionIdentifier, StringComparison.OrdinalIgnoreCase));

			if (item == null) return;

			Remove(item);
		}

		/// <summary>
		/// Remove all projects that point to a file for older versions of Garvetro.
		/// </summary>
		internal void RemoveLegacyProjectsFromList()
		{
			foreach (var knownProject in this.ToList())
			{
				// Only SQLite entries are tested. Each dot in the pattern matches any character,
				// so the test is on the ending: "ct", one more character, then 3, 4 or 5.
				if (knownProject.ProjectType == ProjectType.DesktopSQLite && Regex.IsMatch(knownProject.ConnectionString, ".ct.3$|.ct.4$|.ct.5$"))
				{
					Remove(knownProject);
				}
			}
		}

		public void Reset(string projectsFolderPath)
		{
			var projectsFolder = new DirectoryInfo(projectsFolderPath);
			// A missing folder leaves the list untouched; otherwise the list is rebuilt from the
			// files on disk alone.
			if (!projectsFolder.Exists) return;

			Reset(projectsFolder, false);
		}

		public void Reset(DirectoryInfo projectsFolder, bool scanProjectsFolderOnly)
		{
			// With scanProjectsFolderOnly true, the current entries are kept and the files found
			// are appended. With false, the result holds only the files found under the folder, so
			// projects of every other type are dropped.
			var knownProjects = (scanProjectsFolderOnly) ? new List<KnownProject>(this) : new List<KnownProject>();
			var infos = projectsFolder.GetFiles("*.ct?6", SearchOption.AllDirectories);

			foreach (var fileInfo in infos)
			{
				{
					// Paths already in the working list are skipped, compared ignoring case.
					if (knownProjects.Any(item => item.ConnectionString.Equals(fileInfo.FullName, StringComparison.OrdinalIgnoreCase))) continue;

					var kp = new KnownProject(ProjectType.DesktopSQLite, fileInfo.FullName);

					// A rebuilt entry keeps the color scheme of an equal entry already in the
					// list.
					var matchedProject = this.FirstOrDefault(item => item.Equals(kp));
					if (matchedProject != null)
						kp.ColorSchemeIdentifier = matchedProject.ColorSchemeIdentifier;

					knownProjects.Add(kp);
					Telemetry.TrackTrace("KnownProject", SeverityLevel.Verbose, ("fileInfo", fileInfo.FullName));
				}
			}

			ReplaceBy(knownProjects);
		}

		public void Validate()
		{
			try
			{
				foreach (var item in this.ToList())
				{
					// SQLite entries use ConnectionIdentifier as a file path, and a file that no
					// longer exists drops its entry.
					if (item.ProjectType == ProjectType.DesktopSQLite && !File.Exists(item.ConnectionIdentifier))
						Remove(item);
				}

				foreach (var kp in this.ToList().Distinct())
				{
					// The count is taken again after each removal, so an entry is dropped only
					// while another entry still shares its identifier.
					if (this.Count(i => i.ConnectionIdentifier == kp.ConnectionIdentifier) != 1)
						Remove(kp);
				}

				// Compares b with a, so higher ProjectType values come first.
				Sort((a, b) => b.ProjectType.CompareTo(a.ProjectType));
			}
			catch (Exception ex)
			{
				// Any exception is logged and swallowed, leaving the list as far as validation
				// got.
				Telemetry.TrackException(ex);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ReproduceCollectionChange(CollectionChangedEventArgs<KnownProject> e)
		{
			// An event without records does nothing.
			if (!e.HasRecords) return;

			// Add records are replayed through Insert, so a project already present is moved
			// rather than duplicated, with NewIndex capped at Count. Remove records are looked up
			// by ConnectionString through Remove(string). Other change types are ignored.
			switch (e.ChangeType)
			{
				case CollectionChangeType.Add:
					for (var i = 0; i < e.Records.Count; i++)
					{
						var record = e.Records[i];
						Insert(Math.Min(Count, record.NewIndex), record.Item);
					}
					break;
				case CollectionChangeType.Remove:
					for (var i = 0; i < e.Records.Count; i++)
					{
						var record = e.Records[i];
						Remove(record.Item.ConnectionString);
					}
					break;
			}
		}

		/// <summary>
		/// Finds projects with legacy file extensions.
		/// </summary>
		public void ScanMissingLegacyProjectsOnDisk(string legacyProjectsFolder)
		{
			try
			{
				var projectsFolder = new DirectoryInfo(legacyProjectsFolder);
				if (!projectsFolder.Exists) return;

				// Collects the files for every legacy search pattern, searching all subfolders.
				var infos = KnownProject.LegacyFileExtensionSearchPattern.SelectMany(p => projectsFolder.GetFiles(p, SearchOption.AllDirectories)).ToList();

				foreach (var fileInfo in infos)
				{
					// Results go into LegacyKnownProjects, not the main list; paths already there
					// are skipped ignoring case, so a repeat scan adds only new files.
					if (LegacyKnownProjects.Any(item => item.ConnectionString.Equals(fileInfo.FullName, StringComparison.OrdinalIgnoreCase))) continue;

					var kp = new KnownProject(ProjectType.DesktopSQLite, fileInfo.FullName);
					LegacyKnownProjects.Add(kp);
					Telemetry.TrackTrace("LoadLegacyProjects", SeverityLevel.Verbose, ("fileInfo", fileInfo.FullName));
				}
			}
			catch (Exception ex)
			{
				// A failure such as a folder that cannot be read is logged at Error level and ends
				// the scan early.
				Telemetry.TrackException(ex, SeverityLevel.Error);
			}
		}

		#endregion
	}
}
