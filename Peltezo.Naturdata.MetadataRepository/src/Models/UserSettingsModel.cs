/*
 * Converts between the UserSetting row, which keeps the last working locations as JSON text, and
 * the domain UserSettings, which keeps them as a dictionary keyed by Guid. To reads a row into the
 * domain form and From writes it back, and the other two fields are copied unchanged.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Peltezo.Naturdata.Domain;

namespace Peltezo.Naturdata.MetadataRepository.Models
{
    /// <summary>A UserSetting table row: the last working locations are kept as JSON text.</summary>
    public class UserSettingsModel
    {
        public string MapEditorGeometryColor { get; set; }
        public string MapEditorLastWorkingLocation { get; set; }
        public string MapEditorLastWorkingLocations { get; set; }

        /// <summary>
        /// Null or empty JSON text gives an empty dictionary without calling the deserializer.
        /// </summary>
        public static UserSettings To(UserSettingsModel model)
        {
            return new UserSettings
            {
                MapEditorGeometryColor = model.MapEditorGeometryColor,
                MapEditorLastWorkingLocation = model.MapEditorLastWorkingLocation,
                MapEditorLastWorkingLocations = string.IsNullOrEmpty(model.MapEditorLastWorkingLocations)
                    ? new Dictionary<Guid, string>()
                    : JsonConvert.DeserializeObject<Dictionary<Guid, string>>(model.MapEditorLastWorkingLocations)
            };
        }

        /// <summary>
        /// A null dictionary is serialized as an empty one, "{}", and To reads that back as an
        /// empty dictionary.
        /// </summary>
        public static UserSettingsModel From(UserSettings settings)
        {
            return new UserSettingsModel
            {
                MapEditorGeometryColor = settings.MapEditorGeometryColor,
                MapEditorLastWorkingLocation = settings.MapEditorLastWorkingLocation,
                MapEditorLastWorkingLocations = JsonConvert.SerializeObject(settings.MapEditorLastWorkingLocations ?? new Dictionary<Guid, string>())
            };
        }
    }
}
