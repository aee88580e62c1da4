using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// One value of a <see cref="CitationStyleAnalysis"/>: a browsable property of it, in the group of its category.
    /// </summary>
    public class CitationStyleAnalysisPropertyDescriptor
    {
        readonly PropertyDescriptor _property;

        CitationStyleAnalysisPropertyDescriptor(PropertyDescriptor property)
        {
            _property = property;
        }

        /// <summary>The property's name, e.g. GeneralId: the name of its column in a table of several styles.</summary>
        public string Name => _property.Name;

        /// <summary>The group the value belongs to, e.g. General.</summary>
        public string Group => _property.Category;

        /// <summary>The name without its group, e.g. Id.</summary>
        public string DisplayName => Name.StartsWith(Group, StringComparison.Ordinal) && Name.Length > Group.Length ? Name.Substring(Group.Length) : Name;

        /// <summary>The type of the values (of a nullable value, its underlying type).</summary>
        public Type PropertyType => Nullable.GetUnderlyingType(_property.PropertyType) ?? _property.PropertyType;

        /// <summary>The analysis's value; DBNull where it has none.</summary>
        public object GetValue(CitationStyleAnalysis analysis)
        {
            return _property.GetValue(analysis) ?? DBNull.Value;
        }

        /// <summary>
        /// The values of an analysis in the order in which CitationStyleAnalysis declares them. With
        /// <paramref name="includeLibrary"/> the values that the program's style library adds to those of the style's
        /// own file would be given too; the style library here (DesktopCitationStyleManager) knows of a style only
        /// its id, name and file, which the General values give already, so the list is the same either way.
        /// </summary>
        public static List<CitationStyleAnalysisPropertyDescriptor> GetPropertyDescriptors(bool includeLibrary = true)
        {
            return TypeDescriptor.GetProperties(typeof(CitationStyleAnalysis)).Cast<PropertyDescriptor>()
                .Where(property => property.IsBrowsable)
                .Select(property => new CitationStyleAnalysisPropertyDescriptor(property))
                .ToList();
        }
    }
}
