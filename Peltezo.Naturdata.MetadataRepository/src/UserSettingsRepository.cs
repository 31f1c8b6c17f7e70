/*
 * Stores the user's map editor settings in a local SQLite table with three nullable text columns
 * and no key. Save replaces every stored row with the given list, converting each item through
 * UserSettingsModel.From, and GetAll reads rows back through UserSettingsModel.To. Unlike the
 * downloaded metadata tables, a server fetch here downloads nothing and only resets the table by
 * dropping and recreating it.
 */
namespace Peltezo.Naturdata.MetadataRepository
{
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Linq;

    using Dapper;

    using Peltezo.Naturdata.Domain;
    using Peltezo.Naturdata.Domain.Metadata;
    using Peltezo.Naturdata.MetadataRepository.Models;

    public class UserSettingsRepository : BaseDbRepository<UserSettings>,
        IUserSettingsRepository,
        IMetadataDbRepository<UserSettings>
    {
        public UserSettingsRepository(ICurrentUser currentUser)
            : base(currentUser)
        {
        }

        public override void DropAndCreateTable()
        {
            var sql = @"DROP TABLE IF EXISTS UserSetting";

            using (SQLiteConnection connection = this.CreateConnection())
            {
                connection.Open();
                connection.Execute(sql);
            }

            // The schema comes from CreateIfNotExists, which can also be called alone to make sure
            // the table exists without losing its rows.
            this.CreateIfNotExists();
        }

        public void CreateIfNotExists()
        {
            var sql = @"CREATE TABLE IF NOT EXISTS UserSetting
                      (
                         MapEditorGeometryColor           nvarchar(255) NULL,
                         MapEditorLastWorkingLocation     nvarchar(255) NULL,
                         MapEditorLastWorkingLocations     nvarchar(255) NULL
                      )";

            using (SQLiteConnection connection = this.CreateConnection())
            {
                // There is no explicit Open here because Dapper opens a closed connection for the
                // call and closes it again afterwards.
                connection.Execute(sql);
            }
        }

        public override void FetchDataFromServer()
        {
            // A server fetch therefore leaves the local settings as an empty table.
            this.DropAndCreateTable();
        }
        
        public List<UserSettings> GetAll()
        {
            var sqlQuery = "SELECT * FROM UserSetting";

            using (SQLiteConnection connection = this.CreateConnection())
            {
                connection.Open();
                var userSettingsModels =
                    connection.Query<UserSettingsModel>(sqlQuery);
                return userSettingsModels.Select(p => UserSettingsModel.To(p)).ToList();
            }
        }

        private void DeleteAll()
        {
            var sqlQuery = "DELETE FROM UserSetting";
            using (SQLiteConnection connection = this.CreateConnection())
            {
                connection.Open();
                connection.Execute(sqlQuery);
            }
        }

        public void Save(List<UserSettings> userSettings)
        {
            // Deletion runs first, so the table ends up holding exactly the passed items, and an
            // empty list leaves it empty.
            this.DeleteAll();
            var sqlQuery = "INSERT INTO UserSetting(MapEditorGeometryColor, MapEditorLastWorkingLocation, MapEditorLastWorkingLocations) VALUES(@MapEditorGeometryColor, @MapEditorLastWorkingLocation, @MapEditorLastWorkingLocations)";

            this.InsertBulk(sqlQuery, userSettings, p => UserSettingsModel.From(p));
        }
    }
}
