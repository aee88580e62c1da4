/*
 * Reduces a sequence of database operations to the one that matters most: a Delete anywhere wins
 * and stops the scan at once, otherwise any Insert wins, otherwise Update.
 */
using System.Collections.Generic;


namespace ZenlaNia.Garvetro.Persistence
{
	static class ChangeTypeUtility
	{
		public static DbOperation GetRelevantOperation( this IEnumerable<DbOperation> operations )
		{
			var hasInserts = false;

			foreach( var operation in operations )
			{
				if( operation == DbOperation.Insert )
					hasInserts = true;

				if( operation == DbOperation.Delete )
					return DbOperation.Delete;
			}

			// Empty input yields Update.
			return hasInserts ? DbOperation.Insert : DbOperation.Update;
		}
	}
}
