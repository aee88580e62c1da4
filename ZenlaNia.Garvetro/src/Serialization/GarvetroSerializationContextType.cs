namespace ZenlaNia.Garvetro.Serialization
{
    /// <summary>
    /// Values start at 1, so a zero value matches no named context.
    /// </summary>
    public enum GarvetroSerializationContextType
    {
        Entities = 1,
        OnlineSearch = 2,
        DesktopCloud = 3,
        WordAddIn = 4,
        /// <summary>Entities with their change state, for the cloud sync and the offline change map.</summary>
        ServerSync = 5,
        /// <summary>Entities as the database holds them (their columns), read from a cloud project's changeset diff.</summary>
        Persistence = 6
    }
}
