/*
 * Classifies a person or team: None, Partial, a single person of one gender, or a team by the
 * genders it contains.
 */
namespace ZenlaNia.Garvetro.Citations
{
    public enum PersonTeamIdentityAndGenderStructure
    {
        None,
        Partial,
        SingleFemale,
        SingleMale,
        SingleNeuter,
        TeamOfFemalesOnly,
        TeamOfMalesOnly,
        TeamOfNeutersOnly,
        TeamOfMalesAndFemales,
        TeamOfFemalesAndNeuters,
        TeamOfMalesAndNeuters,
        TeamOfMalesFemalesAndNeuters,
    }
}
