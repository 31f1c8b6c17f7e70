/*
 * User settings store that creates itself if missing, saves a list, and returns all entries.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Metadata
{
    public interface IUserSettingsRepository : IMetadataDbRepository<UserSettings>
    {
        void CreateIfNotExists();
        void Save(List<UserSettings> userSettings);
        List<UserSettings> GetAll();
    }
}
