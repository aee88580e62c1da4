using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// What a citation style holds, one value for each browsable property of this class, grouped by the property's
    /// category (its name begins with it): the general values of the style's file and the settings of its rule sets.
    /// The citation style analysis dialog shows one style's values (<see cref="GetDataTable"/>); a table from
    /// <see cref="GetEmptyDataTable"/> takes one row for each style (<see cref="GetRowData"/>).
    /// </summary>
    public class CitationStyleAnalysis
    {
        public CitationStyleAnalysis(CitationStyle citationStyle)
        {
            CitationStyle = citationStyle ?? throw new ArgumentNullException(nameof(citationStyle));
        }

        [Browsable(false)]
        public CitationStyle CitationStyle { get; private set; }

        /// <summary>The style's id; empty for a style without one.</summary>
        [Category("General")]
        public string GeneralId => CitationStyle.Id == Guid.Empty ? string.Empty : CitationStyle.Id.ToString();

        [Category("General")]
        public string GeneralMasterId => CitationStyle.MasterId ?? string.Empty;

        [Category("General")]
        public string GeneralName => CitationStyle.Name;

        [Category("General")]
        public string GeneralInternalName => CitationStyle.InternalName;

        /// <summary>The name of the style's file, without its folder.</summary>
        [Category("General")]
        public string GeneralFileName => string.IsNullOrEmpty(CitationStyle.FileName) ? string.Empty : Path.GetFileName(CitationStyle.FileName);

        [Category("General")]
        public string GeneralModifiedBy => CitationStyle.ModifiedBy;

        [Category("General")]
        public DateTime? GeneralModifiedOn => CitationStyle.ModifiedOn;

        [Category("General")]
        public string GeneralContentVersion => CitationStyle.ContentVersion;

        [Category("InTextCitation")]
        public string InTextCitationSortOption => CitationStyle.InTextCitationRuleSet.SortOption.ToString();

        [Category("InTextCitation")]
        public bool InTextCitationGroupIndexInBibliography => CitationStyle.InTextCitationRuleSet.GroupIndexInBibliography;

        [Category("Footnote")]
        public string FootnoteSortOption => CitationStyle.FootnoteRuleSet.SortOption.ToString();

        [Category("Bibliography")]
        public bool BibliographySuppressed => CitationStyle.BibliographyRuleSet.SuppressBibliography;

        [Category("Bibliography")]
        public string BibliographyListFormat => CitationStyle.BibliographyRuleSet.ListFormat.ToString();

        /// <summary>The heading above the bibliography; empty where none is inserted.</summary>
        [Category("Bibliography")]
        public string BibliographyHeading => CitationStyle.BibliographyRuleSet.InsertBibliographyHeading ? CitationStyle.BibliographyRuleSet.BibliographyHeading : string.Empty;

        /// <summary>
        /// A table with one column for each value of an analysis (named as the property that gives it), for one row
        /// for each style.
        /// </summary>
        public static DataTable GetEmptyDataTable(string tableName)
        {
            var dataTable = new DataTable(tableName);
            foreach (var property in CitationStyleAnalysisPropertyDescriptor.GetPropertyDescriptors(includeLibrary: false))
                dataTable.Columns.Add(property.Name, property.PropertyType);
            return dataTable;
        }

        /// <summary>This style's values in the order of the columns of <see cref="GetEmptyDataTable"/>.</summary>
        public object[] GetRowData()
        {
            return CitationStyleAnalysisPropertyDescriptor.GetPropertyDescriptors(includeLibrary: false).Select(property => property.GetValue(this)).ToArray();
        }

        /// <summary>
        /// This style's values, one row each: the group (General, InTextCitation, Footnote, Bibliography), the property
        /// and its value. The table is named CitationStyleAnalysis.
        /// </summary>
        public DataTable GetDataTable()
        {
            var dataTable = new DataTable(nameof(CitationStyleAnalysis));
            dataTable.Columns.Add("Group", typeof(string));
            dataTable.Columns.Add("Property", typeof(string));
            dataTable.Columns.Add("Value", typeof(object));
            foreach (var property in CitationStyleAnalysisPropertyDescriptor.GetPropertyDescriptors())
                dataTable.Rows.Add(property.Group, property.DisplayName, property.GetValue(this));
            return dataTable;
        }
    }
}
