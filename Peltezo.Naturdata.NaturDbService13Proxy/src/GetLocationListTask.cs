using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts;
using Peltezo.Naturdata.Domain.ApiContracts.Metadata;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Tasks;
using log4net;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    /// <summary>
    /// Downloads the user's authority's locations page by page, either all of them or only those
    /// changed since the last stored update.
    /// </summary>
    public class GetLocationListTask : MetatadataTaskBase, IProxyTask<LocationDto, StedStructure>
    {
        private readonly ICurrentUser _currentUser;
        private readonly ILocationRepository _repository;

        /// <summary>
        /// Set this flag in the caller to download all locations
        /// </summary>
        public bool FreshDownload;

        /// <summary>
        /// Create the task object
        /// </summary>
        /// <param name="currentUser">The current user will be injected</param>
        /// <param name="repository">The repository is injected</param>
        /// <param name="metadataRepository">The Client Metadata repository will be injected</param>
        /// <param name="log">The log object will be injected</param>
        public GetLocationListTask(ICurrentUser currentUser, ILocationRepository repository, IClientMetadataRepository metadataRepository, ILog log)
        : base(metadataRepository, log)
        {
            if (repository == null) throw new ArgumentNullException("repository");
            _currentUser = currentUser;
            _repository = repository;
        }

        public override string Title
        {
            get { return "Henter sted"; }
        }

        public override IEnumerable<ReceiptStructure> DownloadMetadata()
        {
            int skip = 0;
            // Page size; the MaxLocationsToFetch app setting overrides it when it parses as an
            // int.
            int take = 500;

            int newTake;
            if (int.TryParse(ConfigurationManager.AppSettings["MaxLocationsToFetch"], out newTake))
                take = newTake; // Missing or invalid setting in config gets default of 500

            var authorityId = _currentUser.GetMetadata().MunicipalityID;
            string fromAt = String.Empty;

            // If not a fresh download (called by user) we check last updated from repository
            // and drop new table if not set (maybe upgraded from older version)
            if (FreshDownload)
                _repository.DropAndCreateTable();
            else
            {
                // With a stored timestamp only changes since then are requested, in sortable "s"
                // form such as 2020-01-31T14:05:00; without one the table is rebuilt and
                // everything is fetched.
                var lastUpdated = _repository.GetLastUpdatedAt();
                if (lastUpdated != null)
                    fromAt = lastUpdated.Value.ToString("s");
                else
                    _repository.DropAndCreateTable();
            }

            var url = ApiUrls.SearchLocations(skip, take, authorityId, fromAt, true);
            var locations = GetApiData<SearchResponse<LocationDto>>(url);
            if (!locations.Success) return locations.ToReceipts();

            var total = 0;
            // The server's total for the whole query, not the size of this page; it drives both
            // the progress text and the stop condition.
            var totalCount = locations.Data.Total;

            #region Fetching locations in batches

            do
            {
                // skip advances by the take used for the page just stored. If a retry halves take,
                // the next skip grows by the smaller size: for example 500, then 250.
                skip += take;
                total += locations.Data.Items.Count;
                _repository.InsertBulk(locations.Data.Items);
                if (OnProgress != null) OnProgress("Henter sted " + total + " af " + totalCount);

                // Stops once the count stored reaches the server total, so no further empty page
                // is requested.
                if (total >= totalCount) break;

                url = ApiUrls.SearchLocations(skip, take, authorityId, fromAt, false);
                // Up to 5 attempts with 120 passed as the delay; before each retry the page size
                // is halved, but never below 100, and the URL is rebuilt. Example: 500 becomes
                // 250, then 125, then 100.
                locations = RetryHelper.Do(() => GetApiData<SearchResponse<LocationDto>>(url),
                    () =>
                    {
                        // if failed, half the payload and keep trying
                        take = take / 2;
                        if (take < 100) take = 100;
                        url = ApiUrls.SearchLocations(skip, take, authorityId, fromAt, false);
                    }, 5, 120);
            }
            while (locations.Success && locations.Data.Items.Count > 0);

            #endregion

            // Reached both after a normal finish and when a page fails, so the last message may
            // show fewer than the total.
            if (OnProgress != null) OnProgress("Henter sted " + total + " af " + totalCount);

            if (!locations.Success) return locations.ToReceipts();

            return Enumerable.Empty<ReceiptStructure>();
        }

        public string AppliedForRequiredParameter
        {
            get { return "Locations"; }
        }
    }
}
