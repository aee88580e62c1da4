/*
 * Replaces each "{subset}" placeholder in a SQL string with the select statement built for that
 * subset; a null array returns the string unchanged.
 */
namespace ZenlaNia.Garvetro.Persistence
{
    internal static class CommandUtility
    {
        public static string InjectSubsetSql(this string value, params CloudProjectSubset[] subsets)
        {
            if (subsets == null) return value;

            foreach (var subset in subsets)
                value = value.Replace("{" + subset + "}", DbCommandHelper.GetSelectStatementFromFieldDescriptors(subset, null));

            return value;
        }
    }
}
