/*
 * Keeps a per-project cache of contact records keyed by contact key and fills it from the key
 * itself, from SQL Server and the Windows domain directory, or from the web API, depending on the
 * project type. InitializeAsync loads project members first through LoadMembersAsync and then
 * every key referenced by the project's entities through LoadAsync, and new records reach the
 * cache through Add. Get answers from the cache, or returns a placeholder while a background
 * LoadAsync resolves the key. Cloud operations post JSON to the web API, update the cached records
 * and raise ProjectMembersChanged through Environment.SendEvent. Keys that cannot be resolved
 * while offline or logged out are kept and retried on the next LoadAsync call.
 */
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Azure;
using ZenlaNia.Garvetro.Licensing;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Net;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Transactions;

namespace ZenlaNia.Garvetro
{
    /// <summary>
    /// One instance belongs to one project: it is built either from an open Project or from a
    /// KnownProject entry plus an engine, and later methods branch on the ProjectType captured
    /// here.
    /// </summary>
    public class DesktopProjectContactCollection
    {
        #region Constructors

        /// <summary>
        /// Leaves Engine, Project, KnownProject and CloudProjectKey unset and ProjectType at its
        /// default value, so methods that switch on the type or read these members depend on how
        /// the instance is filled in afterwards.
        /// </summary>
        internal DesktopProjectContactCollection() { }
        /// <summary>
        /// For cloud projects the project's own Key is the cloud project key sent with every web
        /// API request; other project types leave CloudProjectKey null.
        /// </summary>
        public DesktopProjectContactCollection(Project project)
        {
            // Programmatically created projects might have an undefined project state.
            // In order to avoid an engine state generation which would fail because of null values,
            // we assing the engine directly.
            Engine = project.Engine;

            // Project is kept so the current user's role, the SQL Server connection info and the
            // persistence manager can be reached later; KnownProject stays null on this path.
            Project = project;
            ProjectType = project.ProjectType;
            if (ProjectType == ProjectType.DesktopCloud)
            {
                CloudProjectKey = Project.Key;
            }
        }
        /// <summary>
        /// Used when only the settings entry of a project is available, so Project stays null and
        /// methods that read project data, such as CollectEntities, return nothing or fall back to
        /// KnownProject.
        /// </summary>
        public DesktopProjectContactCollection(Settings.KnownProject knownProject, GarvetroEngine engine)
        {
            // Programmatically created projects might have an undefined project state.
            // In order to avoid an engine state generation which would fail because of null values,
            // we assing the engine directly.
            Engine = engine;

            KnownProject = knownProject;
            ProjectType = knownProject.ProjectType;
            if (knownProject.ProjectType == ProjectType.DesktopCloud)
            {
                // Without an open project the cloud key is parsed out of the stored connection
                // string instead of being read from Project.Key.
                var builder = new CloudCSBuilder(KnownProject.ConnectionString);
                CloudProjectKey = builder.Key;
            }
        }
        #endregion Constructors

        #region ProjectMembersChanged

        /// <summary>
        /// Raised for invitations, joins, role changes and removals; handlers receive the affected
        /// ContactInfo and the kind of change.
        /// </summary>
        public event EventHandler<ProjectMemberChangedEvent> ProjectMembersChanged;

        private void OnProjectMemberChanged(ContactInfo contact, ProjectMemberChangedType changedType)
        {
            // Returns early when nothing is subscribed, so no delegate is queued on the
            // environment.
            if (ProjectMembersChanged == null) return;

            // The handler call is handed to Environment.SendEvent as a delegate instead of being
            // raised inline on the caller's thread.
            Environment.SendEvent((d) =>
            {
                ProjectMembersChanged(this, new ProjectMemberChangedEvent(contact, changedType));
            });
        }

        #endregion ProjectMembersChanged
        #region Fields

        /// <summary>
        /// Contact key to record; concurrent because Get can start LoadAsync without awaiting it,
        /// so the cache may be written while callers read it.
        /// </summary>
        internal ConcurrentDictionary<string, ContactInfo> _cache = new ConcurrentDictionary<string, ContactInfo>();
        /// <summary>
        /// Memoized current user key; once it is non-empty GetCurrentContactKey returns it
        /// unchanged, so the user's identity stays fixed for the lifetime of this instance.
        /// </summary>
        string _currentContactKey;
        /// <summary>
        /// Keys that could not be resolved because the account was logged out or the network was
        /// down; LoadAsync merges them into its next lookup and clears the list.
        /// </summary>
        List<string> _failedLookups = new List<string>();
        /// <summary>
        /// Backing field for the lazily resolved directory service; it stays null until a SQL
        /// Server path first needs a display name.
        /// </summary>
        IUserPrincipalService _userPrincipalService;

        #endregion Fields
        #region Properties      

        private GarvetroEngine Engine { get; set; }
        private string CloudProjectKey { get; set; }
        private Settings.KnownProject KnownProject { get; set; }
        private IUserPrincipalService UserPrincipalService
        {
            get
            {
                // Resolved from the environment's service provider on first access and cached, so
                // later calls reuse the same instance.
                return _userPrincipalService ??= Environment.ServiceProvider.GetService<IUserPrincipalService>();
            }
        }
        private Project Project { get; set; }
        private ProjectType ProjectType { get; set; }
        #endregion Properties
        #region Methods

        /// <summary>
        /// Inserts or replaces the record for a key and returns the record that was passed in. For
        /// SQL Server AD contacts it first flags name clashes, so the UI can tell apart two
        /// directory users with the same display name.
        /// </summary>
        internal ContactInfo Add(string key, ContactInfo contact)
        {

            if (contact.ContactInfoType == ContactInfoType.SQLServer_AD)
            {
                // Compares full names with a case-insensitive current-culture comparison, so "Anna
                // Weber" and "anna weber" count as the same name.
                var existingADItems = _cache.Where(i => i.Value.ContactInfoType == ContactInfoType.SQLServer_AD && i.Value.FullName.Equals(contact.FullName, StringComparison.CurrentCultureIgnoreCase)).ToList();
                if (existingADItems.Any())
                {
                    // Both the incoming record and every existing AD record with that name lose
                    // HasUniqueName; the flag is only ever cleared here and never set back.
                    contact.HasUniqueName = false;
                    existingADItems.ForEach(i => i.Value.HasUniqueName = false);
                }
            }
            
            // Lets check if the key already exists
            // if so replace it because newer one is the more updated one.
            if (_cache.TryGetValue(key, out var existing))
            {
                // TryUpdate replaces the value only if it still equals the one just read; if
                // another thread changed the entry in between, the stored value stays as it is,
                // and the new record is still returned.
                _cache.TryUpdate(key, contact, existing);
                return contact;
            }

            // Also reached when the key was absent; if another thread inserted it meanwhile,
            // TryAdd returns false and the existing entry is kept.
            _cache.TryAdd(key, contact);
            return contact;
        }
        /// <summary>
        /// Adds each record under its own Key; used to push the members collected by
        /// LoadMembersAsync into the cache.
        /// </summary>
        void AddRange(IEnumerable<ContactInfo> contactInfos)
        {
            foreach (var item in contactInfos)
            {
                Add(item.Key, item);
            }
        }
        /// <summary>
        /// Fetches one cloud member from the server, caches it and raises Invited when the
        /// invitation is still pending, otherwise Joined.
        /// </summary>
        internal async Task AddMemberAsync(string contactKey)
        {
            var contact = await LoadCloudMemberAsync(contactKey);
            // LoadCloudMemberAsync returns null on a web API error, in which case nothing is
            // cached and no event is raised.
            if (contact == null) return;

            Add(contact.Key, contact);
            if (contact.InvitationPending)
            {
                OnProjectMemberChanged(contact, ProjectMemberChangedType.Invited);
            }
            else
            {
                OnProjectMemberChanged(contact, ProjectMemberChangedType.Joined);
            }
        }

        /// <summary>
        /// Changed the roles of the project members.
        /// </summary>
        /// <param name="newProjectRole"></param>
        /// <param name="projectRoleKeys"></param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException">Is thrown when a project is not a cloud project.</exception>
        public async Task<Dictionary<string, ChangeProjectRoleResult>> ChangeCloudProjectRoles(ProjectRoleType newProjectRole, IEnumerable<string> projectRoleKeys)
        {
            // Role changes exist only for cloud projects; every other type fails before any
            // request is sent.
            if (ProjectType != ProjectType.DesktopCloud)
                throw new NotSupportedException();

            // Request body: the cloud project key, the new role by enum name, and the role keys to
            // change.
            var request = new JObject();
            request.Add("ProjectKey", CloudProjectKey);
            request.Add("ProjectRoleType", newProjectRole.ToString());
            request.Add("ProjectRoleKeys", JArray.FromObject(projectRoleKeys));

            var response = await GarvetroWebApiClient.PostToGarvetroApiAsJsonAsync(GarvetroAccount.WebApiClient, "ChangeProjectRoles", request, true);
            var content = await response.Content.ReadAsStringAsync();
            // The response maps each role key to its own result, so a single call can partly
            // succeed.
            var results = JsonConvert.DeserializeObject<Dictionary<string, ChangeProjectRoleResult>>(content);

            foreach (var projectRole in results)
            {
                Telemetry.TrackTrace($"Change ProjectRole {projectRole.Key}: {projectRole.Value}");
                // Matched by ProjectRoleKey, not by contact key, because the server answers in
                // terms of the role keys that were sent.
                var member = _cache.Where(c => c.Value.ProjectRoleKey == projectRole.Key).Select(i => i.Value).FirstOrDefault();
                if (member == null)
                {
                    Telemetry.TrackTrace($"Change ProjectRole {projectRole.Key}: {projectRole.Value} - NOT FOUND");
                    continue;
                }
                // The role is changed on the cached record whatever result the server reported for
                // that key, since the loop does not look at projectRole.Value.
                member.ProjectRoleType = newProjectRole;
                // When the changed member is the current user, the project's configuration gets
                // the new role too; Project is null for instances built from a KnownProject, and
                // then this branch is skipped.
                if (member.Key == Project?.CurrentUserContactKey)
                {
                    Project.DesktopProjectConfiguration.ProjectRoleType = newProjectRole;
                }

                // One ProjectRoleChanged event is raised per matched member.
                OnProjectMemberChanged(member, ProjectMemberChangedType.ProjectRoleChanged);
            }
            // The raw server results are returned, including the keys that were not found in the
            // cache.
            return results;
        }
        /// <summary>
        /// Collects every entity type of the open project that carries contact keys, as one
        /// sequence; with no open project it is empty, so contributors and the key map come out
        /// empty as well.
        /// </summary>
        internal IEnumerable<GarvetroEntity> CollectEntities()
        {
            // Instances created from a KnownProject have no Project, which makes everything built
            // on this method empty.
            if (Project == null) return Enumerable.Empty<GarvetroEntity>();
            // Cast turns the first sequence into GarvetroEntity so the other collections can be
            // concatenated onto it; the sequence is lazy and reads the collections only when
            // enumerated.
            return Project.AllAnnotations.Cast<GarvetroEntity>()
            .Concat(Project.AllCategories)
            .Concat(Project.Groups)
            .Concat(Project.ImportGroups)
            .Concat(Project.AllKnowledgeItems)
            .Concat(Project.AllLocations)
            .Concat(Project.Keywords)
            .Concat(Project.Libraries)
            .Concat(Project.Periodicals)
            .Concat(Project.Persons)
            .Concat(Project.Publishers)
            .Concat(Project.References)
            .Concat(Project.SeriesTitles)
            .Concat(Project.AllTaskItems)
            .Concat(Project.EntityLinks);
        }

        /// <summary>
        /// Never throws: it returns the cached record, creates one locally for keys starting with
        /// "_", or returns a placeholder and starts a background load.
        /// </summary>
        public ContactInfo Get(string contactKey)
        {
            try
            {
                if (_cache.TryGetValue(contactKey, out var contactInfo))
                    return contactInfo;

                // Keys with a "_" prefix are local desktop users; their record is built from the
                // key alone and cached without any server call.
                if (contactKey.StartsWith("_"))
                {
                    contactInfo = new ContactInfo(contactKey, ContactInfoType.Desktop);
                    contactInfo.BuildFullName();
                    Add(contactKey, contactInfo);
                    return contactInfo;
                }

                // Before we return an UnknownContact, lets start an async loading operation.
                LoadAsync(new List<string> { contactKey });
                // The LoadAsync task above is not awaited, so this placeholder is returned at
                // once; a later Get for the same key returns whatever record the cache holds by
                // then.
                return new ContactInfo(contactKey);
            }
            catch (Exception e)
            {
                // Errors are reported to telemetry and the caller still gets a placeholder, so
                // display code never sees an exception from here.
                e.Track();
                return new ContactInfo(contactKey);
            }
        }
        /// <summary>
        /// Resolves the current user's key and then goes through Get, so a key not yet cached comes
        /// back as a placeholder.
        /// </summary>
        public ContactInfo GetCurrentContact() => Get(GetCurrentContactKey());
        /// <summary>
        /// Works out the key that identifies the current user in contact fields, a different way
        /// for each project type. Only values stored in _currentContactKey are memoized; the
        /// Desktop fallbacks that return directly are rebuilt on each call.
        /// </summary>
        public string GetCurrentContactKey()
        {
            // It is not allowed to create a new ContactKey if the Project.CurrentContactKey returns a wrong result.
            // Otherwise data consistency is interrupted. 
            if (!string.IsNullOrEmpty(_currentContactKey))
                return _currentContactKey;

            // Any project type not listed below throws ProjectTypeNotImplementedException.
            switch (ProjectType)
            {
                case ProjectType.DesktopCloud:
                    // The signed-in account's contact key is used as is; when the account has
                    // none, a Desktop key built from the configured user name is returned but not
                    // stored, so the account is asked again on the next call.
                    _currentContactKey = GarvetroAccount.ContactKey;
                    if (string.IsNullOrEmpty(_currentContactKey))
                        return ContactInfo.BuildKey(Engine.Settings.General.UserName, ContactInfoType.Desktop);
                    break;
                // SQL Server projects derive the key from the database identity of the connection;
                // any failure falls back to a Desktop key.
                case ProjectType.DesktopSqlServer:
                    try
                    {
                        // Runs in its own snapshot-isolation transaction scope with RequiresNew,
                        // so the lookup does not enlist in a transaction the caller may already
                        // have open.
                        using (var ts = SasTransaction.CreateTransactionScope(System.Data.DatabaseType.SqlServer, TransactionScopeOption.RequiresNew, IsolationLevel.Snapshot))
                        using (var connection = Project.DesktopProjectConfiguration.SqlServerProjectInfo.SqlServerInfo.CreateAndOpenConnection())
                        {
                            using (var command = connection.CreateCommand())
                            {
                                // Asks for the database principal that matches the current
                                // connection's user SID, returning its name and type code.
                                command.CommandText = "SELECT name, type FROM sys.database_principals WHERE sid = USER_SID()";
                                using (var reader = command.ExecuteReader())
                                {
                                    // The loop ends at the first row with a non-empty name,
                                    // whatever its type; a name is used only when that row's type
                                    // is "S".
                                    while (reader.Read())
                                    {
                                        var userOrGroupName = reader.GetValue(0).ToString();
                                        if (!string.IsNullOrEmpty(userOrGroupName))
                                        {
                                            var type = reader.GetValue(1).ToString();
                                            // Usertype "S" stands for SQL_USER
                                            if (!type.Equals("S", StringComparison.Ordinal))
                                                break;

                                            // A SQL Server user gets an SSU key built from its
                                            // database user name.
                                            _currentContactKey = ContactInfo.BuildKey(userOrGroupName, ContactInfoType.SQLServer_SSU);
                                            break;
                                        }
                                    }
                                }
                            }

                            // Reached when no SQL user was found, for example when the connection
                            // maps to a Windows login.
                            if (string.IsNullOrEmpty(_currentContactKey))
                            {
                                // No SQL_USER, lets just search for the loginName.
                                using (var command = connection.CreateCommand())
                                {
                                    // SUSER_SNAME returns the login name for the user's SID, which
                                    // is then looked up in the directory for a display name.
                                    command.CommandText = "SELECT SUSER_SNAME(USER_SID())";
                                    var loginName = command.ExecuteScalar().ToString();
                                    var displayName = UserPrincipalService.GetPrincipalDisplayName(loginName);
                                    // If the directory returns no display name, the login name is
                                    // used with the Desktop type instead, so the key is still
                                    // stable but is not marked as an AD contact.
                                    if (string.IsNullOrEmpty(displayName))
                                    {
                                        Telemetry.TrackTrace("ADLookup failed. Build ContactKey with loginName.");
                                        _currentContactKey = ContactInfo.BuildKey(loginName, ContactInfoType.Desktop);                                        
                                    }
                                    else
                                    {
                                        // AD keys are built from the display name, not the login,
                                        // which is why Add checks full names for duplicates among
                                        // AD contacts.
                                        _currentContactKey = ContactInfo.BuildKey(displayName, ContactInfoType.SQLServer_AD);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reset initial ContactKey to Desktop Mode
                        _currentContactKey = ContactInfo.BuildKey(Engine.Settings.General.UserName, ContactInfoType.Desktop);

                        // Unlike the other Desktop fallbacks, this one is stored in
                        // _currentContactKey, so after one failure the SQL Server lookup is not
                        // tried again on this instance.
                        Telemetry.TrackException(ex);
                    }
                    break;
                // Single-user project types always use a Desktop key from the configured user
                // name, rebuilt on each call.
                case ProjectType.DesktopSQLite:
                case ProjectType.WordAddIn:
                case ProjectType.Volatile:
                    return ContactInfo.BuildKey(Engine.Settings.General.UserName, ContactInfoType.Desktop);
                default:
                    throw new ProjectTypeNotImplementedException();
            }

            return _currentContactKey;
        }
        /// <summary>
        /// Uses the entities of the open project, so without one the result is empty.
        /// </summary>
        public IEnumerable<ContactInfo> GetContributors(ContactInfoContributorType contributorType = ContactInfoContributorType.ModifiedBy)
        {
            return GetContributors(CollectEntities().ToList(), contributorType);
        }
        /// <summary>
        /// Returns one record per distinct contact key found in the selected fields of the
        /// entities, sorted by full name. With only ModifiedBy set, an entity created by key A and
        /// modified by key B yields just B.
        /// </summary>
        public IEnumerable<ContactInfo> GetContributors(IEnumerable<GarvetroEntity> list, ContactInfoContributorType contributorType = ContactInfoContributorType.ModifiedBy)
        {
            var contributors = new List<ContactInfo>();

            // Shared across all three checks, so a key met as a creator is not added again as a
            // modifier or assignee.
            var contributorKeys = new System.Collections.Generic.HashSet<string>();

            foreach (var item in list)
            {
                // Flags are tested with HasFlag, so a value combining CreatedBy and ModifiedBy
                // collects both fields.
                if (contributorType.HasFlag(ContactInfoContributorType.CreatedBy) && !contributorKeys.Contains(item.CreatedBy))
                {
                    contributorKeys.Add(item.CreatedBy);
                    contributors.Add(item.Created);
                }

                if (contributorType.HasFlag(ContactInfoContributorType.ModifiedBy) && !contributorKeys.Contains(item.ModifiedBy))
                {
                    contributorKeys.Add(item.ModifiedBy);
                    contributors.Add(item.Modified);
                }

                // Task assignees are always collected, whatever the contributor type.
                if (item is TaskItem)
                {
                    var task = item as TaskItem;
                    if (!contributorKeys.Contains(task.AssignedTo))
                    {
                        contributorKeys.Add(task.AssignedTo);
                        contributors.Add(task.GetAssigned());
                    }
                }
            }

            // Sorted with string.CompareTo, which compares culture-sensitively.
            contributors.Sort((a, b) => a.FullName.CompareTo(b.FullName));
            return contributors;
        }
        /// <summary>
        /// Returns the project's members, computed per project type; the cloud and SQL Server paths
        /// read only the cache, so they rely on LoadMembersAsync having run first.
        /// </summary>
        public IEnumerable<ContactInfo> GetMembers()
        {
            switch (ProjectType)
            {
                case ProjectType.DesktopCloud:
                    // A cached contact counts as a member only while it has a role; RemoveMember
                    // clears the role instead of removing the entry, which drops it from this
                    // list.
                    return _cache.Where(i => i.Value.ProjectRoleType.HasValue && i.Value.IsCloudContact).Select(i => i.Value).ToList();
                case ProjectType.DesktopSqlServer:
                    // SQL Server members are cached AD or SSU contacts that have a role.
                    return _cache.Where(i => i.Value.ProjectRoleType.HasValue && (i.Value.IsSQLServerADContact || i.Value.IsSQLServerSSUContact)).Select(i => i.Value).ToList();
                case ProjectType.DesktopSQLite:
                case ProjectType.WordAddIn:
                case ProjectType.Volatile:
                    // Single-user projects have no member list, so the contacts that last modified
                    // something stand in for it.
                    var members = GetContributors(ContactInfoContributorType.ModifiedBy).ToList();
                    var currentKey = GetCurrentContactKey();
                    // The current user is appended as a placeholder record if no one with that key
                    // has modified anything yet, so the list is never empty here.
                    if (!members.Any(i => string.Equals(i.Key, currentKey, StringComparison.InvariantCulture)))
                    {
                        members.Add(new ContactInfo(currentKey));
                    }
                    return members;
                default:
                    throw new ProjectTypeNotImplementedException();
            }
        }
        /// <summary>
        /// Fills the cache for an opened project: members first, then every key referenced by
        /// entities plus the current user. Only the two loads are wrapped in the try, so errors
        /// from mapping entities or from GetCurrentContactKey still reach the caller.
        /// </summary>
        public async Task InitializeAsync()
        {
            List<string> contactInfos = null;
            // Only the keys of the map are used here; ReplaceAsync uses the entity references
            // behind them.
            contactInfos = MapContactKeyWithEntites().Select(i => i.Key).ToList();
            var currentContactKey = GetCurrentContactKey();
            // The current user is added so their record is resolved even if they have not yet
            // created or modified anything.
            if (!contactInfos.Contains(currentContactKey))
            {
                contactInfos.Add(currentContactKey);
            }

            try
            {
                // First load project members which don't require a server call
                await LoadMembersAsync();

                // Than load all other mentioned contacts
                await LoadAsync(contactInfos);
            }
            catch (Exception ex)
            {
                ex.Track();
            }
        }
        /// <summary>
        /// Cloud-only: invites the given email addresses with one role and an optional description,
        /// then loads each successfully invited user into the cache.
        /// </summary>
        public async Task<IEnumerable<InviteUserToProjectInfo>> InviteUsersToCloudProject(IEnumerable<string> emails, ProjectRoleType role, string description = null)
        {
            if (ProjectType != ProjectType.DesktopCloud)
                throw new NotSupportedException();

            var request = new JObject();
            request.Add("ProjectKey", CloudProjectKey);
            request.Add("Role", role.ToString());
            request.Add("Emails", JArray.FromObject(emails));
            request.Add("Description", description);

            // Request body: the cloud project key, the role by enum name, the email addresses and
            // the description, which may be null.
            var response = await GarvetroWebApiClient.PostToGarvetroApiAsJsonAsync(GarvetroAccount.WebApiClient, "InviteUsersToProject", request, true);
            var invitedUsers = await response.Content.ReadAsAsync<IEnumerable<InviteUserToProjectInfo>>();

            // Results are handled one after another; each success awaits its own member request
            // before the next one starts.
            foreach (var user in invitedUsers)
            {
                Telemetry.TrackTrace($"Invite {user.ContactKey} to project: {user.Result}");

                if (user.Result == InviteUserToProjectResult.Success)
                {
                    // AddMemberAsync fetches the new member and raises Invited or Joined,
                    // depending on whether the invitation is still pending.
                    await AddMemberAsync(user.ContactKey);
                }
            }
            return invitedUsers;

        }
        /// <summary>
        /// Convenience overload that forwards the keys as a sequence.
        /// </summary>
        public Task LoadAsync(params string[] contactKeys) => LoadAsync(contactKeys.AsEnumerable());
        /// <summary>
        /// Resolves keys that are not yet cached: keys with a "*", "+" or "_" prefix are built
        /// locally as AD, SSU or Desktop contacts, and the rest are fetched from the web API in
        /// batches of 20. All results are added to the cache at the end, replacing the Unknown
        /// placeholders added first.
        /// </summary>
        public async Task LoadAsync(IEnumerable<string> contactKeys)
        {
            // Empty and null keys are dropped and duplicates removed; the sequence stays lazy
            // until it is materialized below.
            contactKeys = contactKeys.Where(i => !string.IsNullOrEmpty(i)).Distinct();
            var newContacts = new List<ContactInfo>();

            // Find out which of the requests contacts are already known.
            var lookup = contactKeys.GroupJoin(_cache, newKey => newKey, cacheKey => cacheKey.Key, (newKey, j) => new { newKey, j = j.DefaultIfEmpty() }).SelectMany(a => a.j, (a, c) => new { a, c }).Where(a => a.c.Key == null).Select(a => a.a.newKey);
            // Left-joins the requested keys with the cache and keeps those with no match; the
            // default KeyValuePair of an empty group has a null Key, which is what marks a key as
            // missing.
            var lookupList = lookup.ToList();

            // Readd failed lookups to the lookup.
            if (_failedLookups.Any())
            {
                // Failed keys from earlier calls are retried even if they are already cached as
                // Unknown, because the cache check above has already run; Distinct removes keys
                // requested again.
                lookupList.AddRange(_failedLookups);
                _failedLookups.Clear();
                lookupList = lookupList.Distinct().ToList();
            }

            // Register the contacts to look up as unknown until they are resolved
            foreach (var key in lookupList)
            {
                // Each key is cached as Unknown right away, so a Get during the load finds an
                // entry instead of starting another LoadAsync for the same key.
                Add(key, new ContactInfo(key, ContactInfoType.Unknown));
            }

            // Start with all local users first.
            var localADUsers = lookupList.Where(i => i.StartsWith("*"));
            // The prefix queries are lazy, so each is enumerated while lookupList still holds the
            // previous list, and Except then removes the handled keys for the next step.
            if (localADUsers.Any())
            {
                foreach (var key in localADUsers)
                {
                    var info = new ContactInfo(key, ContactInfoType.SQLServer_AD);
                    info.BuildFullName();
                    newContacts.Add(info);
                }
                lookupList = lookupList.Except(localADUsers).ToList();
            }

            // Keys with a "+" prefix become SQL Server user contacts with a full name built from
            // the key.
            var sqlSSUUsers = lookupList.Where(i => i.StartsWith("+"));
            if (sqlSSUUsers.Any())
            {
                foreach (var key in sqlSSUUsers)
                {
                    var info = new ContactInfo(key, ContactInfoType.SQLServer_SSU);
                    info.BuildFullName();
                    newContacts.Add(info);
                }
                lookupList = lookupList.Except(sqlSSUUsers).ToList();
            }

            // Keys with a "_" prefix are local desktop users and are built the same way as in Get.
            var localDesktopUsers = lookupList.Where(i => i.StartsWith("_"));
            if (localDesktopUsers.Any())
            {
                foreach (var key in localDesktopUsers)
                {
                    var info = new ContactInfo(key, ContactInfoType.Desktop);
                    info.BuildFullName();
                    newContacts.Add(info);
                }
                lookupList = lookupList.Except(localDesktopUsers).ToList();
            }
            // Whatever remains has no local form and needs the web API.
            if (lookupList.Any())
            {
                // Desktop Mode does not need to resolve contacts
                if (!GarvetroAccount.IsLoggedIn || !NetworkInformation.IsNetworkAvailable)
                {
                    // Offline or logged out, the keys are parked in _failedLookups and stay cached
                    // as Unknown until a later call retries them.
                    _failedLookups.AddRange(lookupList);
                }
                else
                {

                    // Splits the keys into requests of at most 20 sent in parallel. With 45 keys:
                    // i = 0 takes 20, i = 20 takes 20, i = 40 takes the remaining 5, so three
                    // requests go out.
                    var length = lookupList.Count;
                    var take = 20;
                    List<System.Threading.Tasks.Task<IEnumerable<ContactInfo>>> tasks = new List<System.Threading.Tasks.Task<IEnumerable<ContactInfo>>>();

                    for (int i = 0; i < length; i += take)
                    {
                        // currentTake only shortens the last batch; Take would stop at the end of
                        // the list on its own as well.
                        var currentTake = (length - i) > take ? take : (length - i);
                        var list = lookupList.Skip(i).Take(currentTake);

                        // Each request is started here and runs while the loop keeps creating
                        // further requests.
                        var task = GarvetroWebApiClient.PostToGarvetroApiAsJsonAsync(GarvetroAccount.WebApiClient, "GetContactInfos", list, true);
                        tasks.Add(task.ContinueWith(r =>
                        {
                            // A completed HTTP task has its body read synchronously inside the
                            // continuation; a faulted or canceled request instead yields Unknown
                            // records for its batch.
                            if (r.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                            {
                                var readTask = r.Result.Content.ReadAsAsync<IEnumerable<ContactInfo>>();
                                System.Threading.Tasks.Task.WaitAll(readTask);
                                return readTask.Result;
                            }
                            // Because of this fallback a continuation normally completes, so
                            // failed batches come back as Unknown records rather than as a faulted
                            // task.
                            return list.Select(c => new ContactInfo(c, ContactInfoType.Unknown)); // return unknown contacts if the http request fails

                        }));
                    }
                    // Waits for every batch continuation before any result is added to the cache.
                    await System.Threading.Tasks.Task.WhenAll(tasks);
                    foreach (var task in tasks)
                    {
                        // Results of completed continuations are collected; Unknown fallback
                        // records among them replace the placeholders with equal Unknown records.
                        if (task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                        {
                            newContacts.AddRange(task.Result);
                        }
                        else
                        {
                            // add them again to failed lookups
                            _failedLookups.AddRange(task.Result.Select(i => i.Key));
                        }
                    }
                }

            }

            // New records are added only here, after all batches, so Add's replace logic
            // overwrites the Unknown placeholders cached earlier.
            foreach (var newContact in newContacts)
            {
                Add(newContact.Key, newContact);
            }
        }
        /// <summary>
        /// Loads a certain member of a garvetro cloud project.
        /// </summary>
        /// <param name="contactKey"></param>
        /// <exception cref="NotSupportedException">Is thrown when a project is not a cloud project.</exception>
        /// <returns></returns>
        private async Task<ContactInfo> LoadCloudMemberAsync(string contactKey)
        {
            // Member lookups exist only for cloud projects; other types throw before any request
            // is made.
            if (ProjectType != ProjectType.DesktopCloud)
                throw new NotSupportedException();

            try
            {
                // A project-scoped client for the account's data center is created and disposed
                // per call.
                using (var client = GarvetroWebApiClient.CreateProjectClient(CloudProjectKey, GarvetroAccount.DataCenterShortName))
                {
                    var response = await GarvetroWebApiClient.GetFromGarvetroApiAsync(client, $"GetProjectMember?contactKey={contactKey}", true);
                    return await response.Content.ReadAsAsync<ContactInfo>();
                }
            }
            catch (GarvetroWebApiException)
            {
                // Web API errors become null, which AddMemberAsync treats as nothing to add; other
                // exceptions still propagate.
                return null;
            }

        }
        /// <summary>
        /// Loads the project members from the project backend.
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<ContactInfo>> LoadMembersAsync()
        {
            // Collects members from the project's backend and caches them; the list is returned
            // even when the backend could only be partly read.
            var members = new List<ContactInfo>();
            switch (ProjectType)
            {
                case ProjectType.DesktopCloud:

                    // Without a network the method returns an empty list and leaves the cache
                    // untouched.
                    if (!NetworkInformation.IsNetworkAvailable)
                        return members;

                    // The reply is parsed as a JSON object with one array per role.
                    JToken result = null;
                    try
                    {
                        using (var client = GarvetroWebApiClient.CreateProjectClient(CloudProjectKey, GarvetroAccount.DataCenterShortName))
                        {
                            var response = await GarvetroWebApiClient.GetFromGarvetroApiAsync(client, $"GetProjectMembers", true);
                            result = JToken.Parse(await response.Content.ReadAsStringAsync());
                        }
                    }
                    catch (NotConnectedToCloudException)
                    {
                        // Not being connected to the cloud leaves the switch, so the empty list is
                        // returned and nothing is cached.
                        break;
                    }
                    catch (GarvetroWebApiException ex)
                    {
                        // HTTP 410 Gone is turned into CloudProjectNotFoundException for this
                        // project key; other API errors are rethrown unchanged, which
                        // InitializeAsync catches and reports.
                        if (ex.StatusCode == System.Net.HttpStatusCode.Gone)
                        {
                            throw new CloudProjectNotFoundException(CloudProjectKey);
                        }
                        throw;
                    }

                    // Each role array is optional; missing arrays are skipped and the rest are
                    // appended in the order authors, readers, managers, owners.
                    if (result["Authors"] != null)
                    {
                        var authors = JsonConvert.DeserializeObject<List<ContactInfo>>(result["Authors"].ToString());
                        members.AddRange(authors);
                    }
                    if (result["Readers"] != null)
                    {
                        var readers = JsonConvert.DeserializeObject<List<ContactInfo>>(result["Readers"].ToString());
                        members.AddRange(readers);
                    }
                    if (result["Managers"] != null)
                    {
                        var managers = JsonConvert.DeserializeObject<List<ContactInfo>>(result["Managers"].ToString());
                        members.AddRange(managers);
                    }
                    if (result["Owners"] != null)
                    {
                        var owners = JsonConvert.DeserializeObject<List<ContactInfo>>(result["Owners"].ToString());
                        members.AddRange(owners);
                    }
                    // Jumps to the shared tail, which caches the collected members.
                    goto case ProjectType.DesktopSQLite;
                case ProjectType.DesktopSqlServer:
                    // Load project members from backend
                    try
                    {
                        // Rows from the user list are sorted by principal type, each with its
                        // parsed role.
                        var sqlserverusers = new List<Tuple<string, ProjectRoleType>>();
                        var windowsusers = new List<Tuple<string, ProjectRoleType>>();
                        var windowsgroups = new List<Tuple<string, ProjectRoleType>>();

                        // We want to get a connection even when project is opened exclusively
                        var connectionString = new SqlCSBuilder(Engine.SqlServerInfo.ConnectionString) { Schema = Project != null ? Project.Name : KnownProject.Name }.ToString(false, PasswordHandling.WithNativeSecretKey);
                        var projectName = Project != null ? Project.Name : KnownProject.Name;

                        // Runs in its own snapshot-isolation transaction scope, like the
                        // current-user lookup.
                        using (var ts = SasTransaction.CreateTransactionScope(System.Data.DatabaseType.SqlServer, TransactionScopeOption.RequiresNew, IsolationLevel.Snapshot))
                        using (var connection = await SasSqlConnection.CreateAndOpenAsync(connectionString))
                        {
                            using (var command = connection.CreateCommand())
                            {
                                // Calls the stored procedure with the project name; each row is
                                // read as name, principal type and role name.
                                command.CommandText = "Garvetro6.ListUsers";
                                command.CommandType = System.Data.CommandType.StoredProcedure;
                                command.Parameters.Add(new SqlParameter("@ProjectName", projectName));
                                using (var reader = await command.ExecuteReaderAsync())
                                {
                                    try {
                                    
                                    while (reader.Read())
                                    {
                                        var name = reader.GetString(0);
                                        var type = reader.GetString(1);

                                        // The role column is parsed by enum name; rows with a type
                                        // other than the three below are ignored.
                                        var role = StringUtility.ParseEnum<ProjectRoleType>(reader.GetString(2));
                                        switch (type)
                                        {
                                            case "SQL_USER":
                                                sqlserverusers.Add(Tuple.Create(name, role));
                                                break;
                                            case "WINDOWS_USER":
                                                windowsusers.Add(Tuple.Create(name, role));
                                                break;
                                            case "WINDOWS_GROUP":
                                                windowsgroups.Add(Tuple.Create(name, role));
                                                break;
                                        }
                                    }
                                } catch(SqlException ex) when (ex.Message.Contains("suser_sname", StringComparison.OrdinalIgnoreCase))
                                {
                                    // A SqlException mentioning suser_sname ends the read; rows
                                    // read so far are kept, and an open project is flagged to show
                                    // a warning about it.
                                    if (Project != null)
                                        Project.DesktopProjectConfiguration.SqlServerProjectInfo.ShowSUserSNameWarning = true;
                                }
                                }
                            }
                        }
                        
                        // SQL users become SSU members keyed by the database user name; they are
                        // not looked up in the directory.
                        foreach (var sqluser in sqlserverusers)
                        {
                            var contact = new ContactInfo(ContactInfo.BuildKey(sqluser.Item1, ContactInfoType.SQLServer_SSU))
                            {
                                ProjectRoleType = sqluser.Item2
                            };
                            members.Add(contact);
                        }

                        // One domain context is shared by all user and group lookups below.
                        using (var principal = new PrincipalContext(ContextType.Domain))
                        {
                            // Users and groups whose role parses to the enum's zero value are
                            // skipped.
                            foreach (var windowsuser in windowsusers.Where(u => u.Item2 != 0))
                            {
                                var displayName = UserPrincipalService.GetPrincipalDisplayName(windowsuser.Item1, null, principal);
                                var fullname = string.IsNullOrEmpty(displayName) ? windowsuser.Item1 : displayName;
                                var contact = new ContactInfo(ContactInfo.BuildKey(fullname, ContactInfoType.SQLServer_AD))
                                {
                                    ProjectRoleType = windowsuser.Item2,
                                    FullName = fullname
                                };
                                members.Add(contact);
                            }

                            foreach (var windowsgroup in windowsgroups.Where(g => g.Item2 != 0))
                            {
                                
                                // Groups not found in the domain are skipped without error.
                                var group = GroupPrincipal.FindByIdentity(principal, windowsgroup.Item1);
                                if (group == null) continue;
                                // GetMembers(true) walks nested groups, so users of subgroups are
                                // included too.
                                foreach (var sam in group.GetMembers(true))
                                {
                                    // Only enabled user accounts are added; an unknown Enabled
                                    // value counts as disabled.
                                    if (sam is UserPrincipal && ((UserPrincipal)sam).Enabled.GetValueOrDefault())
                                    {
                                        var identityname = UserPrincipalService.GetPrincipalDisplayName(sam as UserPrincipal);
                                        var key = ContactInfo.BuildKey(identityname, ContactInfoType.SQLServer_AD);
                                        // A user already listed, directly or through an earlier
                                        // group, keeps the first role found for them.
                                        if(!members.Any(i=> i.Key == key))
                                        {
                                            var contact = new ContactInfo(key)
                                            {
                                                ProjectRoleType = windowsgroup.Item2,
                                                FullName = identityname
                                            };
                                            members.Add(contact);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Database connection might not be established.
                        ex.Track();
                    }
                    // Falls through to the shared tail, so members read before an error are still
                    // cached.
                    goto case ProjectType.DesktopSQLite;
                case ProjectType.DesktopSQLite:
                case ProjectType.WordAddIn:
                case ProjectType.Volatile:
                    // These kind of projects are "single user" projects, no members will be returned.
                    AddRange(members);
                    // Single-user project types reach this point with an empty list, so nothing is
                    // cached for them; the other types arrive here by goto with their collected
                    // members.
                    break;
                default:
                    throw new ProjectTypeNotImplementedException();
            }
            // Returns the same list that was added to the cache.
            return members;

        }

        /// <summary>
        /// Maps each contact key to the entity fields that hold it, as pairs of entity and property
        /// id; used by InitializeAsync for the keys and by ReplaceAsync for the fields to rewrite.
        /// </summary>
        private IDictionary<string, List<Tuple<GarvetroEntity, Enum>>> MapContactKeyWithEntites()
        {
            var map = new Dictionary<string, List<Tuple<GarvetroEntity, Enum>>>();
            foreach (var entity in CollectEntities().ToList())
            {
                // Both fields are recorded even when they hold the same key, so an entity created
                // and modified by one user appears twice under that key.
                if (!map.ContainsKey(entity.CreatedBy))
                    map[entity.CreatedBy] = new List<Tuple<GarvetroEntity, Enum>>();

                if (!map.ContainsKey(entity.ModifiedBy))
                    map[entity.ModifiedBy] = new List<Tuple<GarvetroEntity, Enum>>();

                // The property id tells ReplaceAsync which field of the entity to rewrite.
                map[entity.CreatedBy].Add(Tuple.Create<GarvetroEntity, Enum>(entity, GarvetroEntityPropertyId.CreatedBy));
                map[entity.ModifiedBy].Add(Tuple.Create<GarvetroEntity, Enum>(entity, GarvetroEntityPropertyId.ModifiedBy));

                // Task assignees are mapped under TaskItemPropertyId, which ReplaceAsync tells
                // apart by type.
                if (entity is TaskItem)
                {
                    var task = entity as TaskItem;
                    if (!map.ContainsKey(task.AssignedTo))
                        map[task.AssignedTo] = new List<Tuple<GarvetroEntity, Enum>>();

                    map[task.AssignedTo].Add(Tuple.Create<GarvetroEntity, Enum>(entity, TaskItemPropertyId.AssignedTo));
                }
            }

            return map;
        }

        /// <summary>
        /// Applies a role change pushed for the cloud project: reads the contact key and role name
        /// from the properties, makes sure the contact is cached and updates it.
        /// </summary>
        internal async Task OnCloudProjectRoleChanged(IDictionary<string, string> properties)
        {
            var contactKey = properties["ContactKey"];
            // A key not yet cached is loaded and awaited first, so Get below finds the resolved
            // record.
            if (!_cache.ContainsKey(contactKey))
            {
                await LoadAsync(new List<string> { contactKey });
            }

            // The role arrives as its enum name and is parsed before any comparison.
            var newRole = StringUtility.ParseEnum<ProjectRoleType>(properties["ProjectRoleType"]);
            var contact = Get(contactKey);
            // Contacts the server could not resolve are ignored.
            if (contact.IsUnknown)
                return;

            // Does nothing when the role is unchanged, so repeated notifications raise no events.
            if (contact.ProjectRoleType == newRole)
                return;

            // The current user's own role change also updates the project configuration.
            if (contact.Key == Project.CurrentUserContactKey)
            {
                Project.DesktopProjectConfiguration.ProjectRoleType = newRole;
            }

            contact.ProjectRoleType = newRole;
            OnProjectMemberChanged(contact, ProjectMemberChangedType.ProjectRoleChanged);
        }
        /// <summary>
        /// Rewrites every CreatedBy, ModifiedBy and task AssignedTo field that holds oldKey to
        /// newKey and returns the number of fields changed, not entities: an entity created and
        /// modified under oldKey counts 2. Equal keys, or an oldKey that no field holds, return 0.
        /// </summary>
        public async Task<int> ReplaceAsync(string oldKey, string newKey)
        {
            // Keys are compared by invariant culture; identical keys change nothing.
            if (string.Equals(oldKey, newKey, StringComparison.InvariantCulture))
                return 0;

            // The map is rebuilt from the current entities on every call.
            var map = MapContactKeyWithEntites();

            // Without a match no field is touched and no load is started.
            if (!map.TryGetValue(oldKey, out var replace))
                return 0;
            
            foreach (var entity in replace)
            {
                // Task assignee fields carry a TaskItemPropertyId; their value is written straight
                // into the task's _valueData.
                if (entity.Item2 is TaskItemPropertyId)
                {
                    (entity.Item1 as TaskItem)._valueData.AssignedTo = newKey;
                }
                else
                {
                    // Other entries carry a GarvetroEntityPropertyId and are written through the
                    // entity properties.
                    switch ((GarvetroEntityPropertyId)entity.Item2)
                    {
                        case GarvetroEntityPropertyId.CreatedBy:
                            entity.Item1.CreatedBy = newKey;
                            break;
                        case GarvetroEntityPropertyId.ModifiedBy:
                            entity.Item1.ModifiedBy = newKey;
                            break;
                    }
                }

                // Each changed field is reported to the persistence manager, if there is one, so
                // it is saved.
                if (Project.PersistenceManager != null)
                    Project.PersistenceManager.TrackModified(entity.Item1, entity.Item2);
            }
            // The new key is resolved so the cache has a record for it; the old key's entry stays
            // in the cache.
            await LoadAsync(newKey);
            // This count is the number of map entries, one per changed field.
            return replace.Count;
        }
        /// <summary>
        /// Removes a member locally by clearing its role; the record stays cached for display but
        /// drops out of GetMembers.
        /// </summary>
        internal void RemoveMember(string contactKey)
        {
            // Unknown keys, and contacts that already have no role, are ignored without raising an
            // event.
            if (!_cache.TryGetValue(contactKey, out var contact))
                return;
            if (!contact.ProjectRoleType.HasValue)
                return;
            contact.ProjectRoleType = null;
           
            OnProjectMemberChanged(contact, ProjectMemberChangedType.Removed);
        }
        /// <summary>
        /// Single-key wrapper; it returns the result of the first entry in the server's answer.
        /// </summary>
        public async Task<RemoveUserFromProjectResult> RemoveMemberFromCloudProject(string contactKey)
        {
            return (await RemoveMembersFromCloudProject(new string[] { contactKey })).First().Value;
        }
        /// <summary>
        /// Sends the keys to the server and, for each one reported as Success, clears its role
        /// locally and raises Removed.
        /// </summary>
        public async Task<Dictionary<string, RemoveUserFromProjectResult>> RemoveMembersFromCloudProject(IEnumerable<string> contactKeys)
        {
            var request = new JObject();
            request.Add("ProjectKey", CloudProjectKey);
            request.Add("ContactKeys", JArray.FromObject(contactKeys));

            // Request body: the cloud project key and the contact keys to remove.
            var response = await GarvetroWebApiClient.PostToGarvetroApiAsJsonAsync(GarvetroAccount.WebApiClient, "RemoveUsersFromProject", request, true);
            var content = await response.Content.ReadAsStringAsync();
            var results = JsonConvert.DeserializeObject<Dictionary<string, RemoveUserFromProjectResult>>(content);

            // Each result is logged; only successful removals change the cache.
            foreach (var user in results)
            {
                Telemetry.TrackTrace($"Remove {user.Key} from project: {user.Value}");
                if (user.Value == RemoveUserFromProjectResult.Success)
                {
                    RemoveMember(user.Key);
                }
            }

            return results;
        }
        /// <summary>
        /// Cloud-only: asks the server to send the invitation emails again for the given contacts
        /// and returns its per-contact results.
        /// </summary>
        public async Task<IEnumerable<InviteUserToProjectInfo>> ResendCloudProjectConfirmationEmails(IEnumerable<string> contactKeys)
        {
            if (ProjectType != ProjectType.DesktopCloud)
                throw new NotSupportedException();

            var request = new JObject();
            request.Add("ProjectKey", CloudProjectKey);
            request.Add("ContactKeys", JArray.FromObject(contactKeys));

            // Request body: the cloud project key and the contact keys whose invitations are
            // resent.
            var response = await GarvetroWebApiClient.PostToGarvetroApiAsJsonAsync(GarvetroAccount.WebApiClient, "ResendProjectInvitationEMails", request, true);
            var resendResults = await response.Content.ReadAsAsync<IEnumerable<InviteUserToProjectInfo>>();
            // Results are only logged to telemetry; the cache and member events are not touched.
            foreach (var resendResult in resendResults)
            {
                Telemetry.TrackTrace($"Invite {resendResult.ContactKey} to project: {resendResult.Result}");
            }
            return resendResults;
        }

        #endregion Methods
    }

}
