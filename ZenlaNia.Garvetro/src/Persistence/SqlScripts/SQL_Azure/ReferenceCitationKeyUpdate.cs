#pragma warning disable 1591

namespace ZenlaNia.Garvetro.Persistence.SqlScripts.SQL_Azure
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class ReferenceCitationKeyUpdate : ReferenceCitationKeyUpdateBase
    {
        public ReferenceCitationKeyUpdate(CloudProjectSubsetParameters parameters)
        {
            Parameters = parameters;
        }

        /// <summary>
        /// Gets or Sets the <see cref="CloudProjectSubsetParameters"/> of this script.
        /// </summary>
        public CloudProjectSubsetParameters Parameters { get; set; }

        public virtual string TransformText()
        {
            this.Write("\r\nSET NOCOUNT ON;\r\n\r\nDECLARE @DistinctReferenceIDs GarvetroFunctions.IDTable;\r\nDEC" +
                    "LARE @ReferenceAuthor TABLE(ReferenceID uniqueidentifier, PersonID uniqueidentifie" +
                    "r);\r\nDECLARE @ReferenceEditor TABLE(ReferenceID uniqueidentifier, PersonID uniquei" +
                    "dentifier);\r\nDECLARE @ReferenceOrganization TABLE(ReferenceID uniqueidentifier, Pe" +
                    "rsonID uniqueidentifier);\r\nDECLARE @ReferenceTranslator TABLE(ReferenceID uniquei" +
                    "dentifier, PersonID uniqueidentifier);\r\n\r\nWITH ReferenceQuery as\r\n(\r\n\tSELECT DIST" +
                    "INCT ReferenceIDs.ID\r\n\tFROM \r\n\t(\r\n\t\tSELECT rp.ReferenceID ID FROM [Garvetro6]" +
                    ".ReferenceAuthor rp INNER JOIN @ModifiedPersons mp ON rp.PersonID = mp.ID WHER" +
                    "E rp.[Index] < 2" +
                    "\r\n\t\tUNION\r\n\t\tSELECT rp.ReferenceID ID FROM [Garvetro6]" +
                    ".ReferenceEditor rp INNER JOIN @ModifiedPersons mp ON rp.PersonID = mp.ID WHER" +
                    "E rp.[Index] < 2" +
                    "\t\t\r\n\t\tUNION\r\n\t\tSELECT rp.ReferenceID ID FROM [Garvetro6]" +
                    ".ReferenceOrganization rp INNER JOIN @ModifiedPersons mp ON rp.PersonID = mp.I" +
                    "D WHERE rp.[Index] < 2" +
                    "\r\n\t\tUNION\r\n\t\tSELECT rp.ReferenceID ID FROM [Garvetro6]" +
                    ".ReferenceTranslator rp INNER JOIN @ModifiedPersons mp ON rp.PersonID = mp.ID W" +
                    "HERE rp.[Index] < 2" +
                    "\r\n\t\tUNION\r\n\t\tSELECT r.ID FROM @Reference r\t\t\r\n\t) ReferenceIDs\r\n)\r\n\r\nINSERT INTO @D" +
                    "istinctReferenceIDs\r\nSELECT ID FROM ReferenceQuery;\r\n\r\nINSERT INTO @ReferenceAut" +
                    "hor\r\nSELECT rp.ReferenceID, rp.PersonID\r\nFROM [Garvetro6]" +
                    ".ReferenceAuthor rp\r\nINNER JOIN @DistinctReferenceIDs r ON rp.ReferenceID = r.ID" +
                    "\r\nWHERE rp.[Index] < 10" +
                    "\r\nORDER BY rp.ReferenceID, rp.[Index];\r\n\r\nINSERT INTO @ReferenceEditor\r\nSELECT rp." +
                    "ReferenceID, rp.PersonID\r\nFROM [Garvetro6]" +
                    ".ReferenceEditor rp\r\nINNER JOIN @DistinctReferenceIDs r ON rp.ReferenceID = r.ID" +
                    "\r\nWHERE rp.[Index] < 10" +
                    "\r\nORDER BY rp.ReferenceID, rp.[Index];\r\n\r\nINSERT INTO @ReferenceOrganization\r\nSELEC" +
                    "T rp.ReferenceID, rp.PersonID\r\nFROM [Garvetro6]" +
                    ".ReferenceOrganization rp\r\nINNER JOIN @DistinctReferenceIDs r ON rp.ReferenceID " +
                    "= r.ID\r\nWHERE rp.[Index] < 10" +
                    "\r\nORDER BY rp.ReferenceID, rp.[Index];\r\n\r\nINSERT INTO @ReferenceTranslator\r\nSELECT " +
                    "rp.ReferenceID, rp.PersonID\r\nFROM [Garvetro6]" +
                    ".ReferenceTranslator rp\r\nINNER JOIN @DistinctReferenceIDs r ON rp.ReferenceID =" +
                    " r.ID\r\nWHERE rp.[Index] < 10" +
                    "\r\nORDER BY rp.ReferenceID, rp.[Index];\r\n\r\n-- Reference\r\n");
            this.Write(Parameters.GetSelectStatementSql(CloudProjectSubset.ReferenceFullWeb, null));
            this.Write("INNER JOIN @DistinctReferenceIDs q ON a.ID = q.ID;\r\n\r\n-- Reference > Authors/E" +
                    "ditors/Organizations/Translator relationship\r\nSELECT * FROM @ReferenceAuthor;\r\n" +
                    "SELECT * FROM @ReferenceEditor;\r\nSELECT * FROM @ReferenceOrganization;\r\nSELECT * F" +
                    "ROM @ReferenceTranslator;\r\n\r\nWITH PersonQuery as\r\n(\r\n\tSELECT DISTINCT PersonIDs" +
                    ".ID\r\n\tFROM \r\n\t(\r\n\t\tSELECT PersonID ID FROM @ReferenceAuthor\r\n\t\tUNION\r\n\t\tSELECT " +
                    "PersonID ID FROM @ReferenceEditor\r\n\t\tUNION\r\n\t\tSELECT PersonID ID FROM @Refere" +
                    "nceOrganization\r\n\t\tUNION\r\n\t\tSELECT PersonID ID FROM @ReferenceTranslator\r\n\t\tUN" +
                    "ION\r\n\t\tSELECT ID FROM @Person\r\n\t) PersonIDs\r\n)\r\n\r\n-- Persons\r\n");
            this.Write(Parameters.GetSelectStatementSql(CloudProjectSubset.PersonCore, null));
            this.Write("INNER JOIN PersonQuery q ON a.ID = q.ID");
            return this.GenerationEnvironment.ToString();
        }
    }
}
#pragma warning restore 1591
