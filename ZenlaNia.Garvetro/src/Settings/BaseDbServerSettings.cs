/*
 * Base for settings objects stored whole as one JSON value; Save writes the instance under the
 * subclass's Name, which JsonIgnore keeps out of it.
 */
using Newtonsoft.Json;

namespace ZenlaNia.Garvetro.Settings
{
    public abstract class BaseDbServerSettings
    {
        #region Properties

        [JsonIgnore]
        public abstract string Name { get; }

        #endregion

        #region Methods

        public void Save()
        {
            DbServerSettings.Save(
                Name,
                this
            );
        }

        #endregion
    }
}
