/*
 * Holds one boolean option, AddToKnownProjects, whose backing field starts as true until a caller
 * sets it.
 */
using System.Data.SqlClient;

namespace ZenlaNia.Garvetro
{
    public class OpenProjectOptions
    {
        #region Properties

        public bool AddToKnownProjects
        {
            get => _addToKnownProjects;
            set => _addToKnownProjects = value;
        }
        private bool _addToKnownProjects = true;

        #endregion
    }
}
