/*
 * Holds one user's activity on a database server project: the user id, the project name and the
 * Concurrent flag.
 */
using System.Collections.Generic; namespace ZenlaNia.Garvetro
{
    public class DbServerProjectUser
    {

        public bool Concurrent
        {
            get;
            internal set;
        }

        public string ProjectName
        {
            get;
            internal set;
        }

        public string UserId
        {
            get;
            internal set;
        }
    }
}
