namespace ZenlaNia.Garvetro.Persistence.SqlScripts.SQLite
{
	/// <summary>
	/// The schema of a new SQLite project file (.ctv6), run as one command by
	/// SQLiteProjectCreator. The tables and columns follow the SQL Server project script and the
	/// Garvetro 6 conversion scripts; the DBVersion row carries GarvetroEngine.DBVersion and
	/// GarvetroEngine.SQLiteServiceRelease.
	/// </summary>
	public class CreateSQLiteProject : CreateSQLiteProjectBase
	{
		/// <summary>
		/// Produces the whole script as one text. Statement order matters: every table exists
		/// before the triggers that fire on it, and each trigger is created after the tables its
		/// body touches.
		/// </summary>
		public virtual string TransformText()
		{
			this.Write(@"-- Garvetro 6 project database (SQLite). One file per project; the tables follow the SQL Server
-- project schema, with SQLite types and rowid tables.

CREATE TABLE DBVersion (
    DummyPK INT,
    Version TEXT,
    ServiceRelease INT,
    PRIMARY KEY (DummyPK) ON CONFLICT REPLACE);

INSERT INTO DBVersion (DummyPK, Version, ServiceRelease) VALUES (0, '6.0.3', 2);

CREATE TABLE ProjectSettings (
    [Key] TEXT CONSTRAINT PK_ProjectSettings PRIMARY KEY ON CONFLICT REPLACE,
    [Value] TEXT);

CREATE TABLE ProjectUserSettings (
    [Key] TEXT CONSTRAINT PK_ProjectUserSettings PRIMARY KEY ON CONFLICT REPLACE,
    [Value] TEXT);

CREATE TABLE Changeset (
    Number INTEGER NOT NULL,
    EntityName TEXT NOT NULL,
    ID GUID NOT NULL,
    ChangeType TINYINT NOT NULL,
    UpdatedFields TEXT);

CREATE UNIQUE INDEX IX_Changeset ON Changeset (Number, EntityName, ID);

CREATE TABLE Annotation (
    ID GUID CONSTRAINT PK_Annotation PRIMARY KEY,
    CreatedBy TEXT,
    CreatedByUserId TEXT,
    CreatedOn DATETIME,
    ModifiedBy TEXT,
    ModifiedByUserId TEXT,
    ModifiedOn DATETIME,
    LocationID GUID NOT NULL,
    Notes TEXT,
    OriginalColor TEXT,
    Quads TEXT,
    Visible BOOL NOT NULL CONSTRAINT DF_Annotation_Visible DEFAULT 1,
    ReservedData TEXT);

CREATE INDEX IX_Annotation_LocationID ON Annotation (LocationID);

CREATE TABLE Category (
    ID GUID CONSTRAINT PK_Category PRIMARY KEY,
    CreatedBy TEXT,
    CreatedByUserId TEXT,
    CreatedOn DATETIME,
    ModifiedBy TEXT,
    ModifiedByUserId TEXT,
    ModifiedOn DATETIME,
    [Name] TEXT,
    Notes TEXT,
    StaticIDs TEXT NOT NULL CONSTRAINT DF_Category_StaticIDs DEFAULT '[]',
    ReservedData TEXT);

CREATE TABLE CategoryCategory (
    ParentCategoryID GUID,
    SubcategoryID GUID CONSTRAINT PK_CategoryCategory PRIMARY KEY ON CONFLICT REPLACE,
    [Index] SMALLINT DEFAULT 0);

CREATE TABLE EntityLink (
    ID GUID CONSTRAINT PK_EntityLink PRIMARY KEY,
    CreatedBy TEXT,
    CreatedByUserId TEXT,
    CreatedOn DATETIME,
    ModifiedBy TEXT,
    ModifiedByUserId TEXT,
    ModifiedOn DATETIME,
    Indication TEXT,
    Notes TEXT,
    Source TEXT,
    SourceType TEXT,
    SourceID GUID,
    SourceData TEXT,
    Target TEXT,
    TargetType TEXT,
    TargetID GUID,
    TargetData TEXT,
    RelationType SMALLINT,
    ReservedData TEXT);

CREATE INDEX IX_EntityLink_SourceID ON EntityLink (SourceID);
CREATE INDEX IX_EntityLink_TargetID ON EntityLink (TargetID);

CREATE TABLE [Group] (
    ID GUID CONSTRAINT PK_Group PRIMARY KEY,
    CreatedBy TEXT,
    CreatedByUserId TEXT,
    CreatedOn DATETIME,
    ModifiedBy TEXT,
    ModifiedByUserId TEXT,
    ModifiedOn DATETIME,
    DisplayType INT NOT NULL CONSTRAINT DF_Group_DisplayType DEFAULT 0,
    [Name] TEXT,
    Notes TEXT,
    ReservedData TEXT);

CREATE TABLE ImportGroup (
    ID GUID CONSTRAINT PK_ImportGroup PRIMARY KEY,
    CreatedBy TEXT,
    CreatedByUserId TEXT,
    CreatedOn DATETIME,
    ModifiedBy TEXT,
    ModifiedByUserId TEXT,
    ModifiedOn DATETIME,
    ImportGroupType INT NOT NULL CONSTRAINT DF_ImportGroup_ImportGroupType DEFAULT 0,
    Notes TEXT,
    Source TEXT,
    ReservedData TEXT);

CREATE TABLE ImportGroupReference (
    ImportGroupID GUID,
    ReferenceID GUID,
    PRIMARY KEY (ImportGroupID, ReferenceID));

CREATE TABLE Keyword (
    ID GUID CONSTRAINT PK_Keyword PRIMARY KEY,
    CreatedBy TEXT,
    CreatedByUserId TEXT,
    CreatedOn DATETIME,
    ModifiedBy TEXT,
    ModifiedByUserId TEXT,
    ModifiedOn DATETIME,
    [Name] TEXT,
    Notes TEXT,
    [Protected] BOOL NOT NULL CONSTRAINT DF_Keyword_Protected DEFAULT 0,
    ReservedData TEXT);

CREATE TABLE KnowledgeItem (
    ID GUID CONSTRAINT PK_KnowledgeItem PRIMARY KEY,
    CreatedBy TEXT,
    CreatedByUserId TEXT,
    CreatedOn DATETIME,
    ModifiedBy TEXT,
    ModifiedByUserId TEXT,
    ModifiedOn DATETIME,
    Address TEXT,
    AddressInfo INT,
    CoreStatement TEXT,
    CoreStatementUpdateType INT NOT NULL CONSTRAINT DF_KnowledgeItem_CoreStatementUpdateType DEFAULT 0,
    ImageDescription TEXT,
    KnowledgeItemType INT NOT NULL CONSTRAINT DF_KnowledgeItem_KnowledgeItemType DEFAULT 0,
    Notes TEXT,
    PageRange TEXT,
    QuotationIndex INT,
    QuotationType INT NOT NULL CONSTRAINT DF_KnowledgeItem_QuotationType DEFAULT 0,
    ReferenceID GUID,
    Relevance INT NOT NULL CONSTRAINT DF_KnowledgeItem_Relevance DEFAULT 0,
    StaticIDs TEXT NOT NULL CONSTRAINT DF_KnowledgeItem_StaticIDs DEFAULT '[]',
    [Text] TEXT,
    TextFormatted TEXT,
    TextComplexity TINYINT NOT NULL CONSTRAINT DF_KnowledgeItem_TextComplexity DEFAULT 0,
    TextSourceTextFormat INT NOT NULL CONSTRAINT DF_KnowledgeItem_TextSourceTextFormat DEFAULT 0,
    ReservedData TEXT);

CREATE INDEX IX_KnowledgeItem_ReferenceID ON KnowledgeItem (ReferenceID);

CREATE TABLE KnowledgeItemCategory (
    KnowledgeItemID GUID,
    CategoryID GUID,
    KnowledgeItemIndex INT,
    PRIMARY KEY (KnowledgeItemID, CategoryID));

CREATE TABLE KnowledgeItemGroup (
    KnowledgeItemID GUID,
    GroupID GUID,
    PRIMARY KEY (KnowledgeItemID, GroupID));

CREATE TABLE KnowledgeItemKeyword (
    KnowledgeItemID GUID,
    KeywordID GUID,
    KnowledgeItemIndex INT,
    PRIMARY KEY (KnowledgeItemID, KeywordID));

CREATE TABLE Library (
    ID GUID CONSTRAINT PK_Library PRIMARY KEY,
    CreatedBy TEXT,
    CreatedByUserId TEXT,
    CreatedOn DATETIME,
    ModifiedBy TEXT,
    ModifiedByUserId TEXT,
    ModifiedOn DATETIME,
    Abbreviation TEXT,
    [Name] TEXT,
    Notes TEXT,
    Priority INT,
    ReservedData TEXT);

CREATE TABLE Location (
    ID GUID CONSTRAINT PK_Location PRIMARY KEY,
    CreatedBy TEXT,
    CreatedByUserId TEXT,
    CreatedOn DATETIME,
    ModifiedBy TEXT,
    ModifiedByUserId TEXT,
    ModifiedOn DATETIME,
    Address TEXT,
    AddressInfo INT,
    CallNumber TEXT,
    FullTextExtractionResult TEXT,
    LibraryID GUID,
    LocationType INT NOT NULL CONSTRAINT DF_Location_LocationType DEFAULT 0,
    MirrorsReferencePropertyId TEXT,
    Notes TEXT,
    PreviewBehaviour INT,
    ReferenceID GUID,
    ReservedData TEXT);

CREATE INDEX IX_Location_ReferenceID ON Location (ReferenceID);

CREATE TABLE Periodical (
    ID GUID CONSTRAINT PK_Periodical PRIMARY KEY,
    CreatedBy TEXT,
    CreatedByUserId TEXT,
    CreatedOn DATETIME,
    ModifiedBy TEXT,
    ModifiedByUserId TEXT,
    ModifiedOn DATETIME,
    ISSN TEXT,
    [Name] TEXT,
    Notes TEXT,
    [Protected] BOOL NOT NULL CONSTRAINT DF_Periodical_Protected DEFAULT 0,
    StandardAbbreviation TEXT,
    UserAbbreviation1 TEXT,
    UserAbbreviation2 TEXT,
    ReservedData TEXT);

CREATE TABLE Person (
    ID GUID CONSTRAINT PK_Person PRIMARY KEY,
    CreatedBy TEXT,
    CreatedByUserId TEXT,
    CreatedOn DATETIME,
    ModifiedBy TEXT,
    ModifiedByUserId TEXT,
    ModifiedOn DATETIME,
    Abbreviation TEXT,
    FirstName TEXT,
    LastName TEXT,
    LastNameForSorting TEXT,
    MiddleName TEXT,
    Notes TEXT,
    Prefix TEXT,
    [Protected] BOOL NOT NULL CONSTRAINT DF_Person_Protected DEFAULT 0,
    Sex INT NOT NULL CONSTRAINT DF_Person_Sex DEFAULT 0,
    Suffix TEXT,
    Title TEXT,
    ReservedData TEXT);

CREATE TABLE Publisher (
    ID GUID CONSTRAINT PK_Publisher PRIMARY KEY,
    CreatedBy TEXT,
    CreatedByUserId TEXT,
    CreatedOn DATETIME,
    ModifiedBy TEXT,
    ModifiedByUserId TEXT,
    ModifiedOn DATETIME,
    [Name] TEXT,
    Notes TEXT,
    [Protected] BOOL NOT NULL CONSTRAINT DF_Publisher_Protected DEFAULT 0,
    ReservedData TEXT);

CREATE TABLE Reference (
    ID GUID CONSTRAINT PK_Reference PRIMARY KEY,
    CreatedBy TEXT,
    CreatedByUserId TEXT,
    CreatedOn DATETIME,
    ModifiedBy TEXT,
    ModifiedByUserId TEXT,
    ModifiedOn DATETIME,
    Abstract TEXT,
    AbstractFormatted TEXT,
    AbstractComplexity TINYINT NOT NULL CONSTRAINT DF_Reference_AbstractComplexity DEFAULT 0,
    AbstractSourceTextFormat INT NOT NULL CONSTRAINT DF_Reference_AbstractSourceTextFormat DEFAULT 0,
    AccessDate TEXT,
    Additions TEXT,
    Affiliation TEXT,
    ArxivID TEXT,
    BibTeXKey TEXT,
    CitationKey TEXT,
    CitationKeyUpdateType INT NOT NULL CONSTRAINT DF_Reference_CitationKeyUpdateType DEFAULT 0,
    CoverPath TEXT,
    CustomField1 TEXT,
    CustomField2 TEXT,
    CustomField3 TEXT,
    CustomField4 TEXT,
    CustomField5 TEXT,
    CustomField6 TEXT,
    CustomField7 TEXT,
    CustomField8 TEXT,
    CustomField9 TEXT,
    [Date] TEXT,
    Date2 TEXT,
    DOI TEXT,
    Edition TEXT,
    eISBN TEXT,
    Evaluation TEXT,
    EvaluationFormatted TEXT,
    EvaluationComplexity TINYINT NOT NULL CONSTRAINT DF_Reference_EvaluationComplexity DEFAULT 0,
    EvaluationSourceTextFormat INT NOT NULL CONSTRAINT DF_Reference_EvaluationSourceTextFormat DEFAULT 0,
    HasLabel1 BOOL NOT NULL CONSTRAINT DF_Reference_HasLabel1 DEFAULT 0,
    HasLabel2 BOOL NOT NULL CONSTRAINT DF_Reference_HasLabel2 DEFAULT 0,
    IEEEID TEXT,
    ISBN TEXT,
    [Language] TEXT,
    [LanguageCode] TEXT,
    Notes TEXT,
    [Number] TEXT,
    NumberOfVolumes TEXT,
    OnlineAddress TEXT,
    OriginalCheckedBy TEXT,
    OriginalPublication TEXT,
    PageCount TEXT,
    PageRange TEXT,
    ParallelTitle TEXT,
    PeriodicalID GUID,
    PlaceOfPublication TEXT,
    PMCID TEXT,
    Price TEXT,
    PublicationType TEXT,
    PubMedID TEXT,
    Rating INT NOT NULL CONSTRAINT DF_Reference_Rating DEFAULT 0 CONSTRAINT CK_Reference_Rating CHECK (Rating >= 0 AND Rating <= 5),
    ReferenceType TEXT,
    SequenceNumber INT,
    SeriesTitleID GUID,
    ShortTitle TEXT,
    ShortTitleUpdateType INT NOT NULL CONSTRAINT DF_Reference_ShortTitleUpdateType DEFAULT 0,
    SourceOfBibliographicInformation TEXT,
    SpecificField1 TEXT,
    SpecificField2 TEXT,
    SpecificField3 TEXT,
    SpecificField4 TEXT,
    SpecificField5 TEXT,
    SpecificField6 TEXT,
    SpecificField7 TEXT,
    StaticIDs TEXT NOT NULL CONSTRAINT DF_Reference_StaticIDs DEFAULT '[]',
    StorageMedium TEXT,
    Subtitle TEXT,
    SubtitleTagged TEXT,
    TableOfContents TEXT,
    TableOfContentsFormatted TEXT,
    TableOfContentsComplexity TINYINT NOT NULL CONSTRAINT DF_Reference_TableOfContentsComplexity DEFAULT 0,
    TableOfContentsSourceTextFormat INT NOT NULL CONSTRAINT DF_Reference_TableOfContentsSourceTextFormat DEFAULT 0,
    TextLinks TEXT,
    Title TEXT,
    TitleTagged TEXT,
    TitleInOtherLanguages TEXT,
    TitleSupplement TEXT,
    TitleSupplementTagged TEXT,
    TranslatedTitle TEXT,
    UniformTitle TEXT,
    [Volume] TEXT,
    [Year] TEXT,
    ReservedData TEXT);

CREATE TABLE ReferenceAuthor (
    ReferenceID GUID,
    PersonID GUID,
    [Index] INT,
    PRIMARY KEY (ReferenceID, PersonID, [Index]));

CREATE TABLE ReferenceCategory (
    ReferenceID GUID,
    CategoryID GUID,
    PRIMARY KEY (ReferenceID, CategoryID));

CREATE TABLE ReferenceCollaborator (
    ReferenceID GUID,
    PersonID GUID,
    [Index] INT,
    PRIMARY KEY (ReferenceID, PersonID, [Index]));

CREATE TABLE ReferenceEditor (
    ReferenceID GUID,
    PersonID GUID,
    [Index] INT,
    PRIMARY KEY (ReferenceID, PersonID, [Index]));

CREATE TABLE ReferenceGroup (
    ReferenceID GUID,
    GroupID GUID,
    PRIMARY KEY (ReferenceID, GroupID));

CREATE TABLE ReferenceKeyword (
    ReferenceID GUID,
    KeywordID GUID,
    [Index] INT,
    PRIMARY KEY (ReferenceID, KeywordID));

CREATE TABLE ReferenceOrganization (
    ReferenceID GUID,
    PersonID GUID,
    [Index] INT,
    PRIMARY KEY (ReferenceID, PersonID, [Index]));

CREATE TABLE ReferenceOthersInvolved (
    ReferenceID GUID,
    PersonID GUID,
    [Index] INT,
    PRIMARY KEY (ReferenceID, PersonID, [Index]));

CREATE TABLE ReferencePublisher (
    ReferenceID GUID,
    PublisherID GUID,
    [Index] INT,
    PRIMARY KEY (ReferenceID, PublisherID, [Index]));

CREATE TABLE ReferenceReference (
    ParentReferenceID GUID,
    ChildReferenceID GUID,
    PRIMARY KEY (ParentReferenceID, ChildReferenceID));

CREATE TABLE ReferenceTranslator (
    ReferenceID GUID,
    PersonID GUID,
    [Index] INT,
    PRIMARY KEY (ReferenceID, PersonID, [Index]));

CREATE TABLE SeriesTitle (
    ID GUID CONSTRAINT PK_SeriesTitle PRIMARY KEY,
    CreatedBy TEXT,
    CreatedByUserId TEXT,
    CreatedOn DATETIME,
    ModifiedBy TEXT,
    ModifiedByUserId TEXT,
    ModifiedOn DATETIME,
    [Name] TEXT,
    Notes TEXT,
    [Protected] BOOL NOT NULL CONSTRAINT DF_SeriesTitle_Protected DEFAULT 0,
    StandardAbbreviation TEXT,
    UserAbbreviation1 TEXT,
    UserAbbreviation2 TEXT,
    ReservedData TEXT);

CREATE TABLE SeriesTitleEditor (
    SeriesTitleID GUID,
    PersonID GUID,
    [Index] INT,
    PRIMARY KEY (SeriesTitleID, PersonID, [Index]));

CREATE TABLE TaskItem (
    ID GUID CONSTRAINT PK_TaskItem PRIMARY KEY,
    CreatedBy TEXT,
    CreatedByUserId TEXT,
    CreatedOn DATETIME,
    ModifiedBy TEXT,
    ModifiedByUserId TEXT,
    ModifiedOn DATETIME,
    DueDate DATETIME,
    FileLink TEXT,
    Importance INT NOT NULL CONSTRAINT DF_TaskItem_Importance DEFAULT 0,
    [Name] TEXT,
    Notes TEXT,
    ReferenceID GUID,
    [State] INT NOT NULL CONSTRAINT DF_TaskItem_State DEFAULT 0,
    ReservedData TEXT);

-- Deletes cascade as the foreign keys and triggers of the SQL Server schema do: a deleted entity
-- takes its link rows, its dependent entities and the entity links that point at it along.

CREATE TRIGGER Annotation_CascadeDelete AFTER DELETE ON Annotation
BEGIN
    DELETE FROM EntityLink WHERE SourceID = OLD.ID OR TargetID = OLD.ID;
END;

CREATE TRIGGER Category_CascadeDelete AFTER DELETE ON Category
BEGIN
    DELETE FROM CategoryCategory WHERE ParentCategoryID = OLD.ID OR SubcategoryID = OLD.ID;
    DELETE FROM KnowledgeItemCategory WHERE CategoryID = OLD.ID;
    DELETE FROM ReferenceCategory WHERE CategoryID = OLD.ID;
    DELETE FROM EntityLink WHERE SourceID = OLD.ID OR TargetID = OLD.ID;
END;

CREATE TRIGGER Group_CascadeDelete AFTER DELETE ON [Group]
BEGIN
    DELETE FROM KnowledgeItemGroup WHERE GroupID = OLD.ID;
    DELETE FROM ReferenceGroup WHERE GroupID = OLD.ID;
    DELETE FROM EntityLink WHERE SourceID = OLD.ID OR TargetID = OLD.ID;
END;

CREATE TRIGGER ImportGroup_CascadeDelete AFTER DELETE ON ImportGroup
BEGIN
    DELETE FROM ImportGroupReference WHERE ImportGroupID = OLD.ID;
    DELETE FROM EntityLink WHERE SourceID = OLD.ID OR TargetID = OLD.ID;
END;

CREATE TRIGGER Keyword_CascadeDelete AFTER DELETE ON Keyword
BEGIN
    DELETE FROM KnowledgeItemKeyword WHERE KeywordID = OLD.ID;
    DELETE FROM ReferenceKeyword WHERE KeywordID = OLD.ID;
    DELETE FROM EntityLink WHERE SourceID = OLD.ID OR TargetID = OLD.ID;
END;

CREATE TRIGGER KnowledgeItem_CascadeDelete AFTER DELETE ON KnowledgeItem
BEGIN
    DELETE FROM KnowledgeItemCategory WHERE KnowledgeItemID = OLD.ID;
    DELETE FROM KnowledgeItemGroup WHERE KnowledgeItemID = OLD.ID;
    DELETE FROM KnowledgeItemKeyword WHERE KnowledgeItemID = OLD.ID;
    DELETE FROM EntityLink WHERE SourceID = OLD.ID OR TargetID = OLD.ID;
END;

CREATE TRIGGER Library_CascadeDelete AFTER DELETE ON Library
BEGIN
    UPDATE Location SET LibraryID = NULL WHERE LibraryID = OLD.ID;
    DELETE FROM EntityLink WHERE SourceID = OLD.ID OR TargetID = OLD.ID;
END;

CREATE TRIGGER Location_CascadeDelete AFTER DELETE ON Location
BEGIN
    DELETE FROM Annotation WHERE LocationID = OLD.ID;
    DELETE FROM EntityLink WHERE SourceID = OLD.ID OR TargetID = OLD.ID;
END;

CREATE TRIGGER Periodical_CascadeDelete AFTER DELETE ON Periodical
BEGIN
    UPDATE Reference SET PeriodicalID = NULL WHERE PeriodicalID = OLD.ID;
    DELETE FROM EntityLink WHERE SourceID = OLD.ID OR TargetID = OLD.ID;
END;

CREATE TRIGGER Person_CascadeDelete AFTER DELETE ON Person
BEGIN
    DELETE FROM ReferenceAuthor WHERE PersonID = OLD.ID;
    DELETE FROM ReferenceCollaborator WHERE PersonID = OLD.ID;
    DELETE FROM ReferenceEditor WHERE PersonID = OLD.ID;
    DELETE FROM ReferenceOrganization WHERE PersonID = OLD.ID;
    DELETE FROM ReferenceOthersInvolved WHERE PersonID = OLD.ID;
    DELETE FROM ReferenceTranslator WHERE PersonID = OLD.ID;
    DELETE FROM SeriesTitleEditor WHERE PersonID = OLD.ID;
    DELETE FROM EntityLink WHERE SourceID = OLD.ID OR TargetID = OLD.ID;
END;

CREATE TRIGGER Publisher_CascadeDelete AFTER DELETE ON Publisher
BEGIN
    DELETE FROM ReferencePublisher WHERE PublisherID = OLD.ID;
    DELETE FROM EntityLink WHERE SourceID = OLD.ID OR TargetID = OLD.ID;
END;

CREATE TRIGGER Reference_CascadeDelete AFTER DELETE ON Reference
BEGIN
    DELETE FROM ImportGroupReference WHERE ReferenceID = OLD.ID;
    DELETE FROM KnowledgeItem WHERE ReferenceID = OLD.ID;
    DELETE FROM Location WHERE ReferenceID = OLD.ID;
    DELETE FROM ReferenceAuthor WHERE ReferenceID = OLD.ID;
    DELETE FROM ReferenceCategory WHERE ReferenceID = OLD.ID;
    DELETE FROM ReferenceCollaborator WHERE ReferenceID = OLD.ID;
    DELETE FROM ReferenceEditor WHERE ReferenceID = OLD.ID;
    DELETE FROM ReferenceGroup WHERE ReferenceID = OLD.ID;
    DELETE FROM ReferenceKeyword WHERE ReferenceID = OLD.ID;
    DELETE FROM ReferenceOrganization WHERE ReferenceID = OLD.ID;
    DELETE FROM ReferenceOthersInvolved WHERE ReferenceID = OLD.ID;
    DELETE FROM ReferencePublisher WHERE ReferenceID = OLD.ID;
    DELETE FROM ReferenceTranslator WHERE ReferenceID = OLD.ID;
    DELETE FROM TaskItem WHERE ReferenceID = OLD.ID;
    DELETE FROM ReferenceReference WHERE ParentReferenceID = OLD.ID OR ChildReferenceID = OLD.ID;
    DELETE FROM EntityLink WHERE SourceID = OLD.ID OR TargetID = OLD.ID;
END;

CREATE TRIGGER SeriesTitle_CascadeDelete AFTER DELETE ON SeriesTitle
BEGIN
    DELETE FROM SeriesTitleEditor WHERE SeriesTitleID = OLD.ID;
    UPDATE Reference SET SeriesTitleID = NULL WHERE SeriesTitleID = OLD.ID;
    DELETE FROM EntityLink WHERE SourceID = OLD.ID OR TargetID = OLD.ID;
END;

CREATE TRIGGER TaskItem_CascadeDelete AFTER DELETE ON TaskItem
BEGIN
    DELETE FROM EntityLink WHERE SourceID = OLD.ID OR TargetID = OLD.ID;
END;
");
			// Returns all the text written to GenerationEnvironment on this instance, not only the
			// text written by this call.
			return this.GenerationEnvironment.ToString();
		}
	}
}
