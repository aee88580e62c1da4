namespace ZenlaNia.Garvetro.Metadata
{
    internal enum DatabaseType
    {
        /// <summary>
        /// SQLite is the zero value and so the default of this type.
        /// </summary>
        SQLite,
        SqlServer,
        Azure
    }
}
