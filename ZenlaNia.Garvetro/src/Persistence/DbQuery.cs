/*
 * Finds project entities that no row in the database refers to. Each method follows the same
 * steps. It takes the project's persistence manager, throwing NotImplementedException when there
 * is none. It opens a connection and runs a NOT EXISTS query written against a [Schema] qualifier
 * that is passed through ReplaceSchema. It then turns each returned ID into the matching in-memory
 * object through the project collection's FindId. An ID with no matching object is logged as a
 * warning and skipped, so the result can have fewer entries than the query returned rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Gibraltar.Agent;

namespace ZenlaNia.Garvetro.Persistence
{
    internal static class DbQuery
    {
        /// <summary>
        /// A group counts as unused only when neither ReferenceGroup nor KnowledgeItemGroup has a
        /// row with its ID; the result is an empty list when every group is used.
        /// </summary>
        internal static List<Group> GetUnusedGroups(Project project)
        {
            var result = new List<Group>();
            var persistenceManager = project.PersistenceManager;
            
            // This check happens before any connection is opened, so a project without a
            // persistence manager fails at once.
            if (persistenceManager == null) throw new NotImplementedException();

            // The nested using blocks dispose the reader, then the command, then the connection,
            // even when the query or the lookup throws.
            using (IDbConnection connection = persistenceManager.CreateAndOpenConnection())
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = persistenceManager.ReplaceSchema(@"SELECT [Group].ID FROM [Schema].[Group] WHERE (NOT EXISTS (SELECT [ReferenceGroup].[GroupID] FROM [Schema].[ReferenceGroup] WHERE [ReferenceGroup].[GroupID] = [Group].[ID])) AND (NOT EXISTS (SELECT [KnowledgeItemGroup].[GroupID] FROM [Schema].[KnowledgeItemGroup] WHERE [KnowledgeItemGroup].[GroupID] = [Group].[ID]))");

                    using (IDataReader record = command.ExecuteReader())
                    {
                        // Column 0 is the entity ID and is read with GetGuid, so it must hold a
                        // Guid value.
                        while (record.Read())
                        {
                            Group unusedGroup = project.Groups.FindId(record.GetGuid(0));

                            // A row is skipped here rather than added as null, so the list holds
                            // only objects the project actually has.
                            if (unusedGroup == null)
                            {
                                Log.Warning(string.Empty, "GetUnusedGroups() found a GroupID in the database which does not exist in the project's Groups collection.", "GroupID is {0}", record[0].ToString());
                                continue;
                            }

                            result.Add(unusedGroup);
                        }
                    }
                }

            // The query has no ORDER BY, so the list follows whatever row order the database
            // returns.
            return result;
        }

		/// <summary>
		/// A keyword is unused when neither ReferenceKeyword nor KnowledgeItemKeyword has a row
		/// with its ID.
		/// </summary>
		internal static List<Keyword> GetUnusedKeywords(Project project)
        {
            var result = new List<Keyword>();
            var persistenceManager = project.PersistenceManager;
            
            if (persistenceManager == null) throw new NotImplementedException();

			using (IDbConnection connection = persistenceManager.CreateAndOpenConnection())
				using (IDbCommand command = connection.CreateCommand())
				{
					command.CommandText = persistenceManager.ReplaceSchema(@"SELECT Keyword.ID FROM [Schema].Keyword WHERE (NOT EXISTS (SELECT ReferenceKeyword.KeywordID FROM [Schema].ReferenceKeyword WHERE ReferenceKeyword.KeywordID = Keyword.ID)) AND (NOT EXISTS (SELECT KnowledgeItemKeyword.KeywordID FROM [Schema].KnowledgeItemKeyword WHERE KnowledgeItemKeyword.KeywordID = Keyword.ID))");

					using (IDataReader record = command.ExecuteReader())
					{
						while (record.Read())
						{
							var unusedKeyword = project.Keywords.FindId(record.GetGuid(0));

							// Same handling as for groups: the orphan ID is logged and left out of
							// the result.
							if (unusedKeyword == null)
							{
								Log.Warning(string.Empty, "GetUnusedKeywords() found a KeywordID in the database which does not exist in the project's Keywords collection.", "KeywordID is {0}", record[0].ToString());
								continue;
							}

                            result.Add(unusedKeyword);
						}
					}
				}

            return result;
		}

        /// <summary>
        /// A library is unused when no Location row has its LibraryID; a library named by one
        /// Location is left out, while one with none is returned if FindId finds it.
        /// </summary>
        internal static List<Library> GetUnusedLibraries(Project project)
		{
			var result = new List<Library>();
            var persistenceManager = project.PersistenceManager;
            
            if (persistenceManager == null) throw new NotImplementedException();

			using (IDbConnection connection = persistenceManager.CreateAndOpenConnection())
				using (IDbCommand command = connection.CreateCommand())
				{
					command.CommandText = persistenceManager.ReplaceSchema(@"SELECT Library.ID FROM [Schema].Library WHERE NOT EXISTS (SELECT Location.LibraryID FROM [Schema].Location WHERE Location.LibraryID = Library.ID)");

					using (IDataReader record = command.ExecuteReader())
					{
						while (record.Read())
						{
							var unusedLibrary = project.Libraries.FindId(record.GetGuid(0));

							if (unusedLibrary == null)
							{
								Log.Warning(string.Empty, "GetUnusedLibraries() found a LibraryID in the database which does not exist in the project's Libraries collection.", "LibraryID is {0}", record[0].ToString());
								continue;
							}

                            result.Add(unusedLibrary);
						}
					}
				}

            return result;
		}

		/// <summary>
		/// A periodical is unused when no Reference row carries its ID in PeriodicalID.
		/// </summary>
		internal static List<Periodical> GetUnusedPeriodicals(Project project)
		{
			var result = new List<Periodical>();
            var persistenceManager = project.PersistenceManager;
            
            if (persistenceManager == null) throw new NotImplementedException();

			using (IDbConnection connection = persistenceManager.CreateAndOpenConnection())
				using (IDbCommand command = connection.CreateCommand())
				{
					command.CommandText = persistenceManager.ReplaceSchema(@"SELECT Periodical.ID FROM [Schema].Periodical WHERE NOT EXISTS (SELECT Reference.ID FROM [Schema].Reference WHERE Reference.PeriodicalID = Periodical.ID)");

					using (IDataReader record = command.ExecuteReader())
					{
						while (record.Read())
						{
							var unusedPeriodical = project.Periodicals.FindId(record.GetGuid(0));

							if (unusedPeriodical == null)
							{
								Log.Warning(string.Empty, "GetUnusedPeriodicals() found a PeriodicalID in the database which does not exist in the project's Periodicals collection.", "PeriodicalID is {0}", record[0].ToString());
								continue;
							}

                            result.Add(unusedPeriodical);
						}
					}
				}

            return result;
		}

		/// <summary>
		/// A person is unused only when they appear in none of the five link tables: author,
		/// collaborator, editor, others involved and organization. A person listed only as an
		/// editor is therefore excluded.
		/// </summary>
		internal static List<Person> GetUnusedPersons(Project project)
		{
			var result = new List<Person>();
            var persistenceManager = project.PersistenceManager;
            
            if (persistenceManager == null) throw new NotImplementedException();

			using (IDbConnection connection = persistenceManager.CreateAndOpenConnection())
				using (IDbCommand command = connection.CreateCommand())
				{
					command.CommandText = persistenceManager.ReplaceSchema(@"SELECT Person.ID FROM [Schema].Person 
WHERE (NOT EXISTS (SELECT ReferenceAuthor.PersonID FROM [Schema].ReferenceAuthor WHERE ReferenceAuthor.PersonID = Person.ID)) 
AND (NOT EXISTS (SELECT ReferenceCollaborator.PersonID FROM [Schema].ReferenceCollaborator WHERE ReferenceCollaborator.PersonID = Person.ID)) 
AND (NOT EXISTS (SELECT ReferenceEditor.PersonID FROM [Schema].ReferenceEditor WHERE ReferenceEditor.PersonID = Person.ID)) 
AND (NOT EXISTS (SELECT ReferenceOthersInvolved.PersonID FROM [Schema].ReferenceOthersInvolved WHERE ReferenceOthersInvolved.PersonID = Person.ID)) 
AND (NOT EXISTS (SELECT ReferenceOrganization.PersonID FROM [Schema].ReferenceOrganization WHERE ReferenceOrganization.PersonID = Person.ID))");

					using (IDataReader record = command.ExecuteReader())
					{
						while (record.Read())
						{
							// FindId maps the Guid back to the project's Person object, and null
							// means the database has an ID the collection lacks.
							var unusedPerson = project.Persons.FindId(record.GetGuid(0));

							if (unusedPerson == null)
							{
								Log.Warning(string.Empty, "GetUnusedPersons() found a PersonID in the database which does not exist in the project's Persons collection.", "PersonID is {0}", record[0].ToString());
								continue;
							}

                            result.Add(unusedPerson);
						}
					}
				}

            return result;
		}

		/// <summary>
		/// A publisher is unused when no ReferencePublisher row has its PublisherID.
		/// </summary>
		internal static List<Publisher> GetUnusedPublishers(Project project)
		{
			var result = new List<Publisher>();
            var persistenceManager = project.PersistenceManager;
            
            if (persistenceManager == null) throw new NotImplementedException();

			using (IDbConnection connection = persistenceManager.CreateAndOpenConnection())
				using (IDbCommand command = connection.CreateCommand())
				{
					command.CommandText = persistenceManager.ReplaceSchema(@"SELECT Publisher.ID FROM [Schema].Publisher WHERE NOT EXISTS (SELECT ReferencePublisher.PublisherID FROM [Schema].ReferencePublisher WHERE ReferencePublisher.PublisherID = Publisher.ID)");

					using (IDataReader record = command.ExecuteReader())
					{
						while (record.Read())
						{
							var unusedPublisher = project.Publishers.FindId(record.GetGuid(0));

							if (unusedPublisher == null)
							{
								Log.Warning(string.Empty, "GetUnusedPublishers() found a PublisherID in the database which does not exist in the project's Publishers collection.", "PublisherID is {0}", record[0].ToString());
								continue;
							}

                            result.Add(unusedPublisher);
						}
					}
				}
			// This holds only publishers that both the query returned and the project's Publishers
			// collection contains.
			return result;
		}

		/// <summary>
		/// A series title is unused when no Reference row carries its ID in SeriesTitleID.
		/// </summary>
		internal static List<SeriesTitle> GetUnusedSeriesTitles(Project project)
		{
			var result = new List<SeriesTitle>();
            var persistenceManager = project.PersistenceManager;
            
            if (persistenceManager == null) throw new NotImplementedException();

			using (IDbConnection connection = persistenceManager.CreateAndOpenConnection())
				using (IDbCommand command = connection.CreateCommand())
				{
					command.CommandText = persistenceManager.ReplaceSchema(@"SELECT SeriesTitle.ID FROM [Schema].SeriesTitle WHERE NOT EXISTS (SELECT Reference.ID FROM [Schema].Reference WHERE Reference.SeriesTitleID = SeriesTitle.ID)");

					using (IDataReader record = command.ExecuteReader())
					{
						while (record.Read())
						{
							var unusedSeriesTitle = project.SeriesTitles.FindId(record.GetGuid(0));

							if (unusedSeriesTitle == null)
							{
								Log.Warning(string.Empty, "GetUnusedSeriesTitles() found a SeriesTitleID in the database which does not exist in the project's SeriesTitles collection.", "SeriesTitleID is {0}", record[0].ToString());
								continue;
							}

                            result.Add(unusedSeriesTitle);
						}
					}
				}

            // This holds only series titles that both the query returned and the project's
            // SeriesTitles collection contains.
            return result;
		}
    }
}
