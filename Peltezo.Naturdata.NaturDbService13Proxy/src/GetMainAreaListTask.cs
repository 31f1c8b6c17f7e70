using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts;
using Peltezo.Naturdata.Domain.ApiContracts.MainAreas;
using Peltezo.Naturdata.Domain.ApiContracts.Metadata;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Tasks;
using log4net;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    /// <summary>
    /// Downloads the main areas for the user's authority into local storage;
    /// AppliedForRequiredParameter must match the "MainAreas" key used by MetadataTasksBuilder.
    /// </summary>
    public class GetMainAreaListTask : MetatadataTaskBase, IProxyTask<MainAreaDto, MainAreaStructure>
    {
        private readonly IMainAreaRepository _repository;
        private readonly ICurrentUser _currentUser;
        private bool _downloadFailed;

        public GetMainAreaListTask(IMainAreaRepository repository, ICurrentUser currentUser, IClientMetadataRepository metadataRepository, ILog log)
            : base(metadataRepository, log)
        {
            if (repository == null) throw new ArgumentNullException("repository");
            if (currentUser == null) throw new ArgumentNullException("currentUser");
            _repository = repository;
            _currentUser = currentUser;
        }

        public override string Title
        {
            get { return "Henter hovedområder"; }
        }

        /// <summary>
        /// Chooses the path in ExecuteWSCall: true reads the API directly, false leaves the
        /// download to the repository.
        /// </summary>
        public bool IsGettingFromService { get; set; }

        public override IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            // The download version is updated only when the receipts are OK, so a failed fetch is
            // tried again on the next run.
            _downloadFailed = false;
            var receipts = IsGettingFromService
                ? GetMetadataFromService()
                : DownloadMetadata();

            // If the operation was succesfull, then update the download version
            if (IsReceiptOK(receipts) && !_downloadFailed)
                UpdateDownloadVersion();

            return receipts;
        }

        private IEnumerable<ReceiptStructure> GetMetadataFromService()
        {
            var url = ApiUrls.GetMainAreas(_currentUser.GetMetadata().MunicipalityID, true);
            var response = GetApiData<SearchResponse<MainAreaItemDto>>(url);
            // On failure the local table is left untouched and only the receipts report the error.
            if (response.Success)
            {
                var items = response.Data.Items.Select(p => new MainAreaStructure
                {
                    Id = p.Id,
                    Name = p.Name,
                    AuthorityId = p.AuthorityId,
                    UsageType = p.UsageType,
                    ShapeWkt = p.ShapeWkt
                }).ToList();
                // The table is dropped and refilled, so the API result replaces every stored main
                // area rather than being merged.
                _repository.DropAndCreateTable();
                _repository.InsertBulk(items);
            }

            return response.ToReceipts();
        }

        public override IEnumerable<ReceiptStructure> DownloadMetadata()
        {
            // Errors are logged and swallowed; the failure is noted so that the download version
            // is not updated.
            try
            {
                _repository.FetchDataFromServer();
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                _downloadFailed = true;
            }

            return Enumerable.Empty<ReceiptStructure>();
        }

        public string AppliedForRequiredParameter
        {
            get { return "MainAreas"; }
        }
    }
}
