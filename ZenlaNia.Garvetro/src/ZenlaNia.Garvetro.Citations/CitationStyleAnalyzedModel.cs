using System;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// The general values of one analysed style file (<see cref="CitationStyleAnalysis"/>), by which the styles of a
    /// folder are compared: several files of one id, the styles derived from one master.
    /// </summary>
    public class CitationStyleAnalyzedModel
    {
        public string Id { get; set; }

        public string MasterId { get; set; }

        public string FileName { get; set; }

        public string InternalName { get; set; }

        public string LastModifiedBy { get; set; }

        public DateTime? LastModifiedOn { get; set; }

        public string ContentVersion { get; set; }
    }
}
