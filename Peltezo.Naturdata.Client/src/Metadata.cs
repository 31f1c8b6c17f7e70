/*
 * Keeps the local list of client metadata in step with the default list and the server's index,
 * and works out which metadata must be downloaded. CreateMetadataIfNotExists prepares the
 * repositories and syncs them with the defaults. CheckMissing calls it and then lists entries not
 * yet present locally. FindOutOfDateOrMissedMetadatas merges that list with entries whose version
 * or dates differ from newer ones. All matching between lists is by ObjectName.
 */
namespace Peltezo.Naturdata.Client {
    using System.Collections.Generic;
    using System.Linq;
    using Peltezo.Naturdata.Client.Infrastructure;
    using Peltezo.Naturdata.Domain;
    using Peltezo.Naturdata.Domain.Infrastructure.Interfaces;
    using Peltezo.Naturdata.Domain.Metadata;
    using Peltezo.Naturdata.Domain.Metadata.FileStorage;

    public class Metadata : IMetadata {
        private readonly IFileRegistry _registry;
        private readonly IClientMetadataRepository _metadataRepository;
        private readonly IOfflineMapAreaRepository _offlineMapRegionRepository;
        private readonly IUserSettingsRepository _userSettingsRepository;

        public Metadata(IFileRegistry registry, IClientMetadataRepository metadataRepository,
            IOfflineMapAreaRepository offlineMapRegionRepository, IUserSettingsRepository userSettingsRepository) {
            _registry = registry;
            _metadataRepository = metadataRepository;
            _offlineMapRegionRepository = offlineMapRegionRepository;
            _userSettingsRepository = userSettingsRepository;
        }

        /// <summary>
        /// Returns all metadata which are stored in external file
        /// </summary>
        public IEnumerable<ClientMetadata> GetMetadatasFromStorage() {
            return _registry.GetListFromStorage<ClientMetadata>("MetadataIndex.json");
        }

        /// <summary>
        /// Returns all metadata which have not been downloaded
        /// </summary>
        public IEnumerable<ClientMetadata> CheckMissing() {
            // Runs first so the repository exists and holds the default entries before it is read.
            CreateMetadataIfNotExists();
            List<ClientMetadata> metadatas = _metadataRepository.GetAll();
            if (metadatas.Count == 0) {
                return metadatas;
            }
            // Requires a logged-in user on the current application context.
            int municipalityId = ApplicationContext.Current.LoggedInUser.UserMetadata.MunicipalityID;
            bool forceDownload = false;

            // These municipality ids, 5 and 1012648738 to 1012648819 inclusive, make every stored
            // entry count as missing.
            if (municipalityId == 5 || (municipalityId >= 1012648738 && municipalityId <= 1012648819)) {
                Logger.Current.Debug("user's myndighed is " + municipalityId + ". Force user to redownload metadata");
                forceDownload = true;
            }

            List<string> existingMetadatas = _metadataRepository.GetExistingMetadatas();
            // Entries whose ObjectName is not among the existing metadatas are kept; for example,
            // stored A, B and C with only A existing gives B and C.
            return metadatas.Where(x => forceDownload || !existingMetadatas.Contains(x.ObjectName)).ToList();
        }

        public IEnumerable<ClientMetadata> FindOutOfDateMetadatas(IEnumerable<ClientMetadata> newMetadatas,
            bool forceDownload) {
            List<ClientMetadata> oldMetadatas = _metadataRepository.GetAll();
            var md = new List<ClientMetadata>();

            foreach (ClientMetadata newMetadata in newMetadatas) {
                ClientMetadata oldMetadata = oldMetadatas.FirstOrDefault(t => t.ObjectName == newMetadata.ObjectName);
                // A new entry is stale if forced, unknown locally, or if its BuiltVersion,
                // ChangedDateTime or LastBuiltDateTime differs from the stored entry with the same
                // ObjectName.
                if (forceDownload || oldMetadata == null || oldMetadata.BuiltVersion != newMetadata.BuiltVersion ||
                    oldMetadata.ChangedDateTime != newMetadata.ChangedDateTime ||
                    oldMetadata.LastBuiltDateTime != newMetadata.LastBuiltDateTime) {
                    md.Add(newMetadata);
                }
            }
            return md;
        }

        public IEnumerable<ClientMetadata> FindOutOfDateOrMissedMetadatas(IEnumerable<ClientMetadata> newMetadatas,
            bool forceDownload = false) {
            var missedMetadatas = CheckMissing();
            List<ClientMetadata> requiredMetadatas =
                FindOutOfDateMetadatas(newMetadatas, forceDownload).ToList();
            // Missing entries are appended only when no stale entry already has the same
            // ObjectName, so a name found in both lists is not added twice; stale A and B plus
            // missing B and C yields A, B, C.
            foreach (ClientMetadata missedMetadata in missedMetadatas) {
                if (!requiredMetadatas.Any(t => t.ObjectName == missedMetadata.ObjectName)) {
                    requiredMetadatas.Add(missedMetadata);
                }
            }
            return requiredMetadatas;
        }

        public void CreateMetadataIfNotExists() {
            _metadataRepository.CreateIfNotExists();
            _offlineMapRegionRepository.CreateIfNotExists();
            _userSettingsRepository.CreateIfNotExists();

            List<ClientMetadata> defaultList = RequiredParameter.GetDefaultMetadataList();
            List<ClientMetadata> existingList = _metadataRepository.GetAll();

            // Defaults whose ObjectName is absent locally are inserted; Insert is called even when
            // this list is empty.
            var metadatasToInsert = defaultList.Where(d => !existingList.Any(e => e.ObjectName == d.ObjectName)).ToList();
            _metadataRepository.Insert(metadatasToInsert);

            // Local entries not in the defaults are deleted, except the one named MetadataIndex.
            var metadatasToDelete = existingList
                .Where(d => !defaultList.Any(e => e.ObjectName == d.ObjectName) && d.ObjectName != "MetadataIndex")
                .ToList();
            foreach (ClientMetadata del in metadatasToDelete) {
                _metadataRepository.Delete(del);
            }
        }

        public void UpdateIndex(ClientMetadata metadataIndex) {
            // A null index is ignored; otherwise it is inserted or replaced through Upsert.
            if (metadataIndex == null) {
                return;
            }
            _metadataRepository.Upsert(metadataIndex);
        }

        public ClientMetadata GetStedMetadata() {
            return _metadataRepository.GetBy("Locations");
        }
    }
}
